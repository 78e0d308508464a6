/*
 * Formats a laid-out report as fixed-width text pages and holds the value types the formatters
 * share: borders, rectangles, colors, fonts, axis scales, chart points and a 3D-to-2D projection.
 * RptTextFormatter walks each formatter page's box tree depth first, writes leaf text into an
 * RptTextPage and draws underlines between matching begin and end liner boxes with a stack of open
 * liner rectangles. Render must run before WriteToFile or the indexer, since they read the text
 * pages Render builds. Most value types parse from and print to a short delimited string through
 * an AsString property.
 */
namespace GarneBex {
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using RemObjects.Elements.RTL; using String = System.String; using Math = System.Math; using Convert = RemObjects.Elements.RTL.Convert;

  #region RptTextPage: List<string>
  // This is just a list of string, each representing a line of text.
  // The list can be sparse, lines may be "".

  public partial class RptTextPage : List<string> {
    /// <summary>
    /// Grows the page with empty lines until index aIdx exists, e.g. aIdx 3 on a one-line page adds
    /// three "" lines; a negative index adds nothing.
    /// </summary>
    protected void AssureLine(Int32 aIdx) {
      while (Count < aIdx + 1)
        Add("");
    }

    protected void AssureLines(FmtRectangle aRect) {
      AssureLine(aRect.Bottom);
    }

    /// <summary>
    /// Makes sure every line from Top to Bottom is asked to reach Right + 1 characters, which
    /// WriteLiner needs before it indexes column Right of the top line.
    /// </summary>
    protected void AssureRect(FmtRectangle aRect) {
      AssureLines(aRect);
      for (var i = aRect.Top; i <= aRect.Bottom; i++)
        AssureLineLength(i, aRect.Right + 1);
    }

    public RptTextPage() {
    }

    /// <summary>
    /// After the text is written an empty line is appended, so the page ends on a fresh empty last
    /// line.
    /// </summary>
    public void WriteLn(String aText) {
      Write(aText);
      Add("");
    }

    /// <summary>
    /// Draws a one-line rule on the top row of the rectangle, overwriting only blank characters so
    /// existing text stays readable through the line. Negative or inverted rectangles are ignored.
    /// </summary>
    public void WriteLiner(FmtRectangle aRect, Char aCh) {
      if ((aRect.Top < 0) || (aRect.Bottom < aRect.Top) || (aRect.Left < 0) || (aRect.Right < aRect.Left))
        return;
      AssureRect(aRect);
      var lLine = this[aRect.Top].ToCharArray();
      for (var i = aRect.Left; i <= aRect.Right; i++)
        if (lLine[i] == ' ') lLine[i] = aCh;
      this[aRect.Top] = new String(lLine);
    }

    /// <summary>
    /// Strips trailing whitespace from every line in place; WriteToFile calls this, so the stored
    /// pages are changed too.
    /// </summary>
    public void TrimPage() {
      for (var li = 0; li < Count; li++)
        this[li] = this[li].TrimEnd();
    }
  }
  #endregion

  /// <summary>
  /// Text formatter whose output is one RptTextPage per formatter page; each begin liner box is
  /// pushed when entered and popped by its end liner, and the end liner draws the rule.
  /// </summary>
  public class RptTextFormatter : RptFormatter {
    #region State

    /// <summary>
    /// A fresh liner stack per context keeps liners from a previous run or page range from being
    /// matched.
    /// </summary>
    protected override void ClearContext() {
      base.ClearContext();
      fLiners = new Stack<FmtRectangle>();
    }

    protected override void BeginBox(FmtBox aBox) {
      base.BeginBox(aBox);
      if (aBox?.Element is RptBeginLiner)
        fLiners.Push(aBox.Rectangle);
    }

    /// <summary>
    /// Pops only while the stack has entries, so an unmatched end liner leaves the stack unchanged.
    /// </summary>
    protected override void EndBox(FmtBox aBox) {
      base.EndBox(aBox);
      if ((aBox?.Element is RptEndLiner) && (fLiners.Count > 0))
        fLiners.Pop();
    }

    /// <summary>
    /// Liner boxes take one text row, or two when LinerBelow is set, giving space for the rule row.
    /// </summary>
    protected override void MeasureBox(FmtBox aBox) {
      base.MeasureBox(aBox);
      if (aBox?.Element is RptBeginLiner || aBox?.Element is RptEndLiner)
        aBox.IntLengths.Vertical = !LinerBelow ? 1 : 2;
    }

    #endregion

    #region Rendering

    /// <summary>
    /// One line maps to LineChar1, any larger count to LineChar2; with the defaults 1 gives '_' and
    /// 2 gives '='.
    /// </summary>
    protected virtual Char LineChar(int aLines) {
      return aLines <= 1 ? LineChar1 : LineChar2;
    }

    #endregion

    /// <summary>
    /// The null check follows the base constructor call, so the base receives the null report
    /// before the exception is raised here.
    /// </summary>
    public RptTextFormatter(RptReport aReport, FmtLengths aPageOffset = null, FmtLengths aPageLengths = null)
      : base(aReport, aPageOffset, aPageLengths) {
      if (aReport == null)
        throw new ArgumentNullException("aReport");
      LineChar1 = '_'; LineChar2 = '=';
      LinerBelow = false;
      fTextPages = new List<RptTextPage>();
    }

    private List<RptTextPage> fTextPages;

    public List<RptTextPage> TextPages { get { return fTextPages; } }

    /// <summary>
    /// The explicit indexer name lets languages without C# indexers reach the pages as TextPage.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("TextPage")]
    public RptTextPage this[int aIdx] { get { return fTextPages[aIdx]; } }

    public Int32 TextPageCount { get { return fTextPages.Count; } }

    #region Line chars & Liners

    public Char LineChar1 { get; set; }
    public Char LineChar2 { get; set; }
    /// <summary>
    /// Read by MeasureBox to choose a liner height of 1 or 2 rows.
    /// </summary>
    public Boolean LinerBelow { get; set; }

    /// <summary>
    /// Rectangles of the begin liners whose boxes are currently open, innermost on top.
    /// </summary>
    private Stack<FmtRectangle> fLiners;
    private RptTextPage fCurrentTextPage;

    /// <summary>
    /// Draws only when both boxes share a bottom row and the begin box does not start right of the
    /// end box; the rule runs on that row from the begin box's left edge to the end box's left
    /// edge.
    /// </summary>
    public void RenderLines(FmtRectangle aBegin, FmtRectangle aEnd, Int32 aLines) {
      if ((aBegin.Bottom != aEnd.Bottom) || (aBegin.Left > aEnd.Right)) return;
      Char lCh = LineChar(aLines);
      var lRect = new FmtRectangle(aBegin.Left, aBegin.Bottom, aEnd.Left - aBegin.Left, 1);
      fCurrentTextPage.WriteLiner(lRect, lCh);
    }

    #endregion
    #region Rendering

    /// <summary>
    /// BeginBox runs before the element is inspected so that a liner pushed by an enclosing box is
    /// already on the stack, and EndBox in the finally block keeps the stack balanced even when
    /// rendering a child throws.
    /// </summary>
    public virtual void RenderBox(FmtBox aBox) {
      BeginBox(aBox);
      try {
        var lElement = aBox.Element;
        var lRect = aBox.Rectangle;
        if (lElement is RptEndLiner) {
          if (fLiners.Count > 0) {
            // Peek rather than Pop: the matching pop happens in EndBox once this box and its
            // children are done.
            RenderLines(fLiners.Peek(), lRect, (lElement as RptEndLiner).BeginLiner.Lines);
          }
        } else
        if (!(lElement is RptGroup)) {
          // leaf node
          String lText = DisplayedText(aBox);
          fCurrentTextPage.Write(lRect, lText);
        }
        for (int i = 0; i < aBox.Count; ++i)
          RenderBox(aBox[i]);
      }
      finally {
        EndBox(aBox);
      }
    }

    /// <summary>
    /// Rebuilds all text pages from scratch; Aborted is checked only before each page, so an abort
    /// request finishes the page in progress first.
    /// </summary>
    public virtual void Render() {
      ClearContext();
      State = FmtState.Rendering;
      Aborted = false;
      fTextPages.Clear();
      for (var p = 0; p < this.PageCount; p++) {
        if (Aborted) break;
        // Set before the page's boxes render so page-dependent text resolves for this page.
        SetPageNumber(p);
        fCurrentTextPage = new RptTextPage();
        fTextPages.Add(fCurrentTextPage);
        // A page without boxes still yields an empty text page, keeping text page indexes aligned
        // with formatter pages.
        if (base[p].Boxes != null)
          foreach (var lBox in base[p].Boxes)
            RenderBox(lBox);
      }
      State = FmtState.Idle;
    }

    /// <summary>
    /// Writes pages aFrom through aTo inclusive; a negative aTo means the last page, so the
    /// defaults write every page.
    /// </summary>
    public void WriteToFile(String aFileName, Int32 aFrom = 0, Int32 aTo = -1) {
      var lText = new List<String>();
      if (aTo < 0)
        aTo = this.PageCount - 1;
      ClearContext();
      for (var i = aFrom; i <= aTo; i++) {
        var lFirstLine = lText.Count;
        var lTextPage = this[i];
        lTextPage.TrimPage();
        // A null text page fails this test and contributes no lines.
        if (lTextPage is List<String>)
          lText.AddRange(lTextPage);
        // A form feed is put in front of the first line of a page only when earlier lines were
        // already collected. The first written page never gets one, and neither does a page whose
        // earlier pages were all empty, nor an empty page.
        if ((lFirstLine > 0) && (lFirstLine < lText.Count))
          lText[lFirstLine] = "\x0C" + lText[lFirstLine];
      }
      File.WriteLines(aFileName, lText);
    }

    #endregion
  }

  #region RptWordBreak : RptText
  // RptWordBreak is an empty RptText with one space as text,
  // intended to force and measure line breaks.
  // Provides word break for graphic formatters.

  class RptWordBreak : RptText {
    /// <summary>
    /// Passing true makes the space stretch both outside and inside its box through Fill alignment.
    /// </summary>
    public RptWordBreak(Boolean aFill)
      : base(null) {
      Text = " ";
      if (aFill) {
        ExtAlign.Horizontal = RptAlign.Fill;
        IntAlign.Horizontal = RptAlign.Fill;
      }
    }
  }
  #endregion
  #region RptParagraphLine : RptLine
  // Provides paragraph end for graphic formatters, aka. newline.

  class RptParagraphLine : RptLine {
    public RptParagraphLine(Double aHeight = 1)
      : base(aHeight) {
    }
  }
  #endregion

  #region ImgBorder -- Integer Border
  public partial class ImgBorder {
    #region Properties and Fields

    private Int32 fLeft;
    private Int32 fRight;
    private Int32 fTop;
    private Int32 fBottom;

    public Int32 Left { get { return fLeft; } set { fLeft = value; } }
    public Int32 Right { get { return fRight; } set { fRight = value; } }
    public Int32 Top { get { return fTop; } set { fTop = value; } }
    public Int32 Bottom { get { return fBottom; } set { fBottom = value; } }
    #endregion
    #region AsString Access

    protected virtual void SetAsString(String aString) {
      // The string must hold exactly four ';'-separated fields in the order Left;Right;Top;Bottom,
      // the same order ToString writes, e.g. "1;2;3;4".
      List<String> lElements = aString.Split(new String[] { ";" }, StringSplitOptions.None).ToList();
      if (lElements.Count != 4)
        throw new ArgumentException($"ImgBorder string format error: \"{aString}\"");
      this.Left = Utils.StrToInt(lElements[0]);
      this.Right = Utils.StrToInt(lElements[1]);
      this.Top = Utils.StrToInt(lElements[2]);
      this.Bottom = Utils.StrToInt(lElements[3]);
    }

    #endregion

    #region Init

    /// <summary>
    /// Reads field aIdx as an integer, falling back to aDef when the list is null, the index is
    /// past its end or the field is empty, and always advances aIdx so consecutive calls walk the
    /// fields in order.
    /// </summary>
    private static void NextDim(ref Int32 aIdx, List<String> aElements, ref Int32 aDim, Int32 aDef) {
      aDim = aIdx < aElements?.Count ? !String.IsNullOrEmpty(aElements[aIdx]) ? Utils.StrToInt(aElements[aIdx]) : aDef : aDef;
      aIdx++;
    }
    #endregion

    public ImgBorder(Int32 aLeft = 0, Int32 aRight = 0, Int32 aTop = 0, Int32 aBottom = 0) {
      fLeft = aLeft; fRight = aRight; fTop = aTop; fBottom = aBottom;
    }

    public ImgBorder(ImgBorder aBorder)
      : this(aBorder.Left, aBorder.Right, aBorder.Top, aBorder.Bottom) {
    }

    public Boolean EqualTo(ImgBorder aBorder) {
      return (fLeft == aBorder.Left) && (fRight == aBorder.Right)
        && (fTop == aBorder.Top) && (fBottom == aBorder.Bottom);
    }

    public override string ToString() {
      return $"{fLeft};{fRight};{fTop};{fBottom}";
    }

    // Returns the delta string, i.e. only for different number fields

    public String RelativeString(ImgBorder aBorder) {
      // Equal borders give null rather than an empty string.
      if (this.EqualTo(aBorder)) return null;
      var lString = "";
      AddDim(ref lString, fLeft, aBorder.Left);
      AddDim(ref lString, fRight, aBorder.Right);
      AddDim(ref lString, fTop, aBorder.Top);
      AddDim(ref lString, fBottom, aBorder.Bottom);
      // Trailing separators are cut off, so the result ends at its last non-separator character.
      while (lString.Length > 0 && lString[lString.Length - 1] == ';')
        lString = lString.Substring(0, lString.Length - 1);
      return lString;
    }

    public String AsString {
      get { return ToString(); }
      set { SetAsString(value); }
    }
  }
  #endregion

  #region ImgRectangle
  public class ImgRectangle {
    private Int32 fLeft;
    private Int32 fTop;
    private Int32 fWidth;
    private Int32 fHeight;

    #region Properties and Fields

    public Int32 Left { get { return fLeft; } set { fLeft = value; } }
    public Int32 X { get { return fLeft; } set { fLeft = value; } }
    public Int32 Top { get { return fTop; } set { fTop = value; } }
    public Int32 Y { get { return fTop; } set { fTop = value; } }
    public Int32 Width { get { return fWidth; } set { fWidth = value; } }
    public Int32 Height { get { return fHeight; } set { fHeight = value; } }


    /// <summary>
    /// Right and Bottom are inclusive: Left 2 with Width 3 covers columns 2, 3 and 4, so Right is
    /// 4.
    /// </summary>
    protected Int32 GetRight() {
      return fLeft + fWidth - 1;
    }

    /// <summary>
    /// Keeps Left fixed and derives the width from the new right edge; Right 4 with Left 2 gives
    /// Width 3.
    /// </summary>
    protected void SetRight(Int32 aRight) {
      fWidth = aRight - fLeft + 1;
    }

    public int Right { get { return GetRight(); } set { SetRight(value); } }

    protected Int32 GetBottom() {
      return fTop + fHeight - 1;
    }

    protected void SetBottom(Int32 aBottom) {
      fHeight = aBottom - fTop + 1;
    }

    public int Bottom { get { return GetBottom(); } set { SetBottom(value); } }

    #endregion

    /// <summary>
    /// Only a present, non-blank field overwrites the target, so "5,,10" changes Left and Width and
    /// leaves Top and Height as they were.
    /// </summary>
    private static void GetField(ref Int32 aField, List<String> aElements, Int32 aIdx) {
      if ((0 <= aIdx) && (aIdx < aElements.Count)) {
        var lStr = aElements[aIdx].Trim();
        if (!String.IsNullOrEmpty(lStr))
          aField = Utils.StrToInt(lStr);
      }
    }

    protected void SetAsString(String aStr) {
      // Splits on ',' and trims each field, which accepts the ", " separators that ToString
      // writes.
      var lElements = aStr.Split(new String[] { "," }, StringSplitOptions.None).ToList();
      GetField(ref fLeft, lElements, 0);
      GetField(ref fTop, lElements, 1);
      GetField(ref fWidth, lElements, 2);
      GetField(ref fHeight, lElements, 3);
    }

    public ImgRectangle(Int32 aLeft = 0, Int32 aTop = 0, Int32 aWidth = 0, Int32 aHeight = 0) {
      fLeft = aLeft;
      fTop = aTop;
      fWidth = aWidth;
      fHeight = aHeight;
    }

    public ImgRectangle(ImgRectangle aImgRect) {
      Assign(aImgRect);
    }

    public ImgRectangle(FmtRectangle aFmtRect) {
      Assign(aFmtRect);
    }

    public void Clear() {
      fLeft = 0; fTop = 0; fWidth = 0; fHeight = 0;
    }

    public ImgRectangle Copy() {
      return new ImgRectangle(this);
    }

    public void Assign(ImgRectangle aRect) {
      fLeft = aRect.Left; fTop = aRect.Top; fWidth = aRect.Width; fHeight = aRect.Height;
    }

    public void Assign(FmtRectangle aRect) {
      fLeft = aRect.Left; fTop = aRect.Top; fWidth = aRect.Width; fHeight = aRect.Height;
    }

    public FmtRectangle ToFmtRectangle() {
      return new FmtRectangle(Left, Top, Width, Height);
    }

    public override String ToString() {
      return $"{fLeft}, {fTop}, {fWidth}, {fHeight}";
    }

    public String AsString {
      get { return ToString(); }
      set { SetAsString(value); }
    }
  }
  #endregion

  #region ColorInfo

  public class ColorInfo {
    private UInt32 fARGB;

    /// <summary>
    /// Bit offsets of each channel inside the packed 0xAARRGGBB value.
    /// </summary>
    const Int32 AlphaShift = 24;
    const Int32 RedShift = 16;
    const Int32 GreenShift = 8;
    const Int32 BlueShift = 0;

    #region Properties and Fields

    public UInt32 ARGB { get { return fARGB; } set { fARGB = value; } }

    protected Byte GetAlpha() {
      return (Byte)((fARGB >> AlphaShift) & 0xFF);
    }

    protected Byte GetRed() {
      return (Byte)((fARGB >> RedShift) & 0xFF);
    }

    protected Byte GetGreen() {
      return (Byte)((fARGB >> GreenShift) & 0xFF);
    }

    protected Byte GetBlue() {
      return (Byte)((fARGB >> BlueShift) & 0xFF);
    }

    /// <summary>
    /// Clears the target byte with a mask and ORs in the new value, e.g. 0xFF112233 with red set to
    /// 0xAA gives 0xFFAA2233. The unchecked int arithmetic lets the alpha byte reach the sign bit
    /// without overflow errors.
    /// </summary>
    protected void SetByte(Byte aByte, Byte aShift) {
      var lMask = ~(0xFF << aShift);
      var lByte = (uint)aByte << aShift;
      fARGB = unchecked((uint)((int)fARGB & lMask | (int)lByte));
    }

    protected void SetAlpha(Byte aAlpha) {
      SetByte(aAlpha, AlphaShift);
    }

    protected void SetRed(Byte aRed) {
      SetByte(aRed, RedShift);
    }

    protected void SetGreen(Byte aGreen) {
      SetByte(aGreen, GreenShift);
    }

    protected void SetBlue(Byte aBlue) {
      SetByte(aBlue, BlueShift);
    }

    public Byte Alpha { get { return GetAlpha(); } set { SetAlpha(value); } }
    public Byte Red { get { return GetRed(); } set { SetRed(value); } }
    public Byte Green { get { return GetGreen(); } set { SetGreen(value); } }
    public Byte Blue { get { return GetBlue(); } set { SetBlue(value); } }
    #endregion
    #region AsString Access

    /// <summary>
    /// Six or fewer hex digits are read as RGB and made opaque, so "FF0000" becomes 0xFFFF0000;
    /// eight digits keep their own alpha, including zero.
    /// </summary>
    protected void SetAsString(String aStr) {
      fARGB = Convert.HexStringToUInt32(aStr);
      if (aStr.Length <= 6)
        Alpha = 255;
    }

    public String AsString { get { return ToString(); } set { SetAsString(value); } }
    #endregion

    public ColorInfo(ColorInfo aColor) {
      fARGB = aColor.fARGB;
    }

    public ColorInfo(UInt32 aARGB) {
      fARGB = aARGB;
    }

    public ColorInfo(Byte aRed, Byte aGreen, Byte aBlue)
      : this((Byte)255, aRed, aGreen, aBlue) {
    }

    /// <summary>
    /// The packed value starts at zero and each setter fills one byte.
    /// </summary>
    public ColorInfo(Byte aAlpha, Byte aRed, Byte aGreen, Byte aBlue) {
      Alpha = aAlpha;
      Red = aRed;
      Green = aGreen;
      Blue = aBlue;
    }

    public ColorInfo(Byte aAlpha, ColorInfo aColor) : this(aColor) {
      Alpha = aAlpha;
    }

    public ColorInfo(String aStr) {
      AsString = aStr;
    }

    public static ColorInfo Copy(ColorInfo aColor) {
      return aColor != null ? new ColorInfo(aColor) : null;
    }

    public Boolean EqualTo(ColorInfo aInfo) {
      if (aInfo == null) return false;
      return fARGB == aInfo.ARGB;
    }

    /// <summary>
    /// Opaque colors print as six digits and others as eight, which SetAsString reads back to the
    /// same value.
    /// </summary>
    public override String ToString() {
      return (Alpha != 255) ? ARGB.ToHexString(8) : (ARGB & 0xFFFFFF).ToHexString(6);
    }

    /// <summary>
    /// Unlike ToString the caller picks the width; without alpha the alpha byte is dropped even
    /// when it is not 255.
    /// </summary>
    public string ToHexString(Boolean aWithAlpha = false) {
      return aWithAlpha ? ARGB.ToHexString(8) : (ARGB & 0xFFFFFF).ToHexString(6);
    }
  }

  #endregion
  #region FontInfo

  public partial class FontInfo {
    private String fName;
    private Double fSize;
    private Boolean fBold;
    private Boolean fItalic;
    private Boolean fUnderline;

    #region Properties and Fields

    public String Name { get { return fName; } set { fName = value; } }
    public Double Size { get { return fSize; } set { fSize = value; } }
    public Boolean Bold { get { return fBold; } set { fBold = value; } }
    public Boolean Italic { get { return fItalic; } set { fItalic = value; } }
    public Boolean Underline { get { return fUnderline; } set { fUnderline = value; } }

    protected String GetStyle() {
      return StyleString(fBold, fItalic, fUnderline);
    }

    /// <summary>
    /// Case-insensitive: every flag is cleared first, each 'B', 'I' or 'U' sets its flag and any
    /// other character is ignored; null leaves all three off.
    /// </summary>
    protected void SetStyle(String aStyle) {
      aStyle = aStyle?.ToUpper();
      fBold = false;
      fItalic = false;
      fUnderline = false;
      if (aStyle != null)
        foreach (var lCh in aStyle) {
          if (lCh == 'B') fBold = true; else if (lCh == 'I') fItalic = true; else if (lCh == 'U') fUnderline = true;
        }
    }

    public String Style { get { return GetStyle(); } set { SetStyle(value); } }
    #endregion
    #region AsString Access

    /// <summary>
    /// Missing fields fall back to an empty name, size 0 and no style, e.g. "Arial;10;bi" gives a
    /// bold italic Arial of size 10.
    /// </summary>
    protected void SetAsString(String aString) {
      // Name;Size;BIU (B=Bold|I=Italic|U=Underline)
      var lElements = aString.Split(new String[] { ";" }, StringSplitOptions.None).ToList();
      this.fName = lElements.Count < 1 ? "" : lElements[0];
      this.fSize = lElements.Count < 2 ? 0.0 : Utils.StrToFlt(lElements[1], true);
      this.SetStyle(lElements.Count < 3 ? "" : lElements[2]);
    }

    public String AsString { get { return ToString(); } set { SetAsString(value); } }
    #endregion

    public FontInfo(String aName, Double aSize, String aStyle = "") {
      fName = aName;
      fSize = aSize;
      SetStyle(aStyle);
    }

    public FontInfo(String aString) {
      AsString = aString;
    }

    /// <summary>
    /// Style is copied by round-tripping through the style string.
    /// </summary>
    public FontInfo(FontInfo aFont) : this(aFont.Name, aFont.Size, aFont.Style) {
    }

    public static FontInfo DefaultFont() {
      return new FontInfo(null, 0, "");
    }

    public static FontInfo Copy(FontInfo aFont) {
      return aFont != null ? new FontInfo(aFont) : null;
    }
  }
  #endregion

  #region ScaleMaker

  /// <summary>
  /// Chooses axis bounds and a tick step of the form 1, 2 or 5 times a power of ten that cover
  /// MinPoint to MaxPoint within about MaxTicks ticks; every setter except Extra recalculates at
  /// once.
  /// </summary>
  public class ScaleMaker {
    private Int32 fMaxTicks = 10;
    private Double fExtra = 0.1;
    private Double fMinPoint;
    private Double fMaxPoint;
    private Double fTickSpacing;
    private Double fRange;
    private Double fNiceMin;
    private Double fNiceMax;

    /// <summary>
    /// Example: 0 to 95 with 10 ticks gives a range of 100, a spacing of 100 / 9 rounded to 10, and
    /// bounds 0 to 100.
    /// </summary>
    protected void Calculate() {
      var lMinPoint = fMinPoint;
      var lMaxPoint = fMaxPoint;

      // A single value is widened by Extra times its size, e.g. 50 with 0.1 becomes 45 to 55,
      // giving spacing 1 and bounds 45 to 55.
      if (lMinPoint == lMaxPoint) {
        var lDelta = fExtra * Math.Abs(lMinPoint);
        lMinPoint -= lDelta;
        lMaxPoint += lDelta;
      }

      // Still equal only when the value is zero, so a fixed -1 to 1 span is used instead.
      if (lMinPoint == lMaxPoint) {
        lMinPoint = -1;
        lMaxPoint = 1;
      }

      fRange = NiceNum(lMaxPoint - lMinPoint, false);
      fTickSpacing = NiceNum(fRange / (fMaxTicks - 1), true);
      // Bounds are snapped outward to multiples of the spacing so the data lies inside them.
      fNiceMin = Math.Floor(lMinPoint / fTickSpacing) * fTickSpacing;
      fNiceMax = Math.Ceiling(lMaxPoint / fTickSpacing) * fTickSpacing;
    }

    /// <summary>
    /// Splits aRange into a power of ten and a fraction from 1 to below 10. Without rounding it
    /// takes the smallest of 1, 2, 5 and 10 not below the fraction, with rounding the nearest by
    /// the thresholds 1.5, 3 and 7; 9.5 gives 10 unrounded and 1.11 gives 1 rounded.
    /// </summary>
    protected Double NiceNum(Double aRange, Boolean aRound) {
      var lExponent = Math.Floor(Math.Log10(aRange));
      var lFraction = aRange / Math.Pow(10, lExponent);
      Int32 lNiceFraction =
        !aRound ?
        (lFraction <= 1) ? 1 :
        (lFraction <= 2) ? 2 :
        (lFraction <= 5) ? 5 : 10
      :
        (lFraction < 1.5) ? 1 :
        (lFraction < 3) ? 2 :
        (lFraction < 7) ? 5 : 10;

      return lNiceFraction * Math.Pow(10, lExponent);
    }

    protected void SetMinPoint(Double aMin) {
      this.SetMinMaxPoints(aMin, fMaxPoint);
    }

    protected void SetMaxPoint(Double aMax) {
      this.SetMinMaxPoints(fMinPoint, aMax);
    }

    protected void SetMaxTicks(Int32 aTicks) {
      fMaxTicks = aTicks;
      this.Calculate();
    }

    public ScaleMaker(Double aMin, Double aMax) {
      this.SetMinMaxPoints(aMin, aMax);
    }

    public void SetMinMaxPoints(Double aMin, Double aMax) {
      fMinPoint = aMin;
      fMaxPoint = aMax;
      this.Calculate();
    }

    /// <summary>
    /// Stored only; a changed Extra takes effect at the next recalculation.
    /// </summary>
    public Double Extra { get { return fExtra; } set { fExtra = value; } }

    public Double MinPoint { get { return fMinPoint; } set { this.SetMinPoint(value); } }
    public Double MaxPoint { get { return fMaxPoint; } set { this.SetMaxPoint(value); } }
    public Int32 MaxTicks { get { return fMaxTicks; } set { this.SetMaxTicks(value); } }

    public Double TickSpacing { get { return fTickSpacing; } }
    public Double NiceMin { get { return fNiceMin; } }
    public Double NiceMax { get { return fNiceMax; } }
  }
  #endregion
  #region ChartPoint

  public class ChartPoint {
    private Double fX;
    private Double fY;

    public ChartPoint(Double aX, Double aY) {
      fX = aX;
      fY = aY;
    }

    public Double X { get { return fX; } set { fX = value; } }
    public Double Y { get { return fY; } set { fY = value; } }

    /// <summary>
    /// Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public Int32 IntX { get { return (Int32)Math.Round(X); } }
    public Int32 IntY { get { return (Int32)Math.Round(Y); } }
  }

  #endregion
  #region Map3to2D

  /// <summary>
  /// Projects 3D points onto a plane after a horizontal rotation about the vertical axis and a
  /// vertical tilt, both in degrees; the trigonometric terms are cached in p1 to p5.
  /// </summary>
  public class Map3to2D {
    private Double fHorizontal;
    private Double fVertical;
    private Double p1;
    private Double p2;
    private Double p3;
    private Double p4;
    private Double p5;

    protected const Double pi180 = Math.PI / 180;
    /// <summary>
    /// Field initializers run before either constructor body, so the parameterless constructor
    /// resets to 225 and 15 degrees.
    /// </summary>
    double fDefHorizontal = 225;
    double fDefVertical = 15;

    public Map3to2D() {
      ResetRotation();
    }

    public Map3to2D(Double aDefHorizontal, Double aDefVertical) {
      fDefHorizontal = aDefHorizontal;
      fDefVertical = aDefVertical;
      ResetRotation();
    }

    #region Properties

    /// <summary>
    /// Both rotation setters go through SetRotation so the cached terms are recomputed; assigning
    /// the angle fields alone would leave them stale.
    /// </summary>
    protected virtual void SetHorizontalRotation(double aDegrees) {
      SetRotation(aDegrees, VerticalRotation);
    }

    protected virtual void SetVerticalRotation(double aDegrees) {
      SetRotation(HorizontalRotation, aDegrees);
    }

    public double HorizontalRotation { get { return fHorizontal; } set { SetHorizontalRotation(value); } }
    public double VerticalRotation { get { return fVertical; } set { SetVerticalRotation(value); } }

    #endregion

    /// <summary>
    /// Caches cos h, sin h, cos v, cos h·sin v and sin h·sin v for the two projection formulas.
    /// </summary>
    public virtual void SetRotation(double aHorizontal, double aVertical) {
      fHorizontal = aHorizontal;
      fVertical = aVertical;
      p1 = Math.Cos(fHorizontal * pi180);
      p2 = Math.Sin(fHorizontal * pi180);
      p3 = Math.Cos(fVertical * pi180);
      p4 = p1 * Math.Sin(fVertical * pi180);
      p5 = p2 * Math.Sin(fVertical * pi180);
    }

    public virtual void ResetRotation() {
      SetRotation(fDefHorizontal, fDefVertical);
    }

    /// <summary>
    /// Screen X ignores z; with the default 225 degrees the point (1, 0, 0) maps to about 0.707.
    /// </summary>
    public Double ProjX(Double x, Double y, Double z) {
      return (y * p1 - x * p2);
    }
    /// <summary>
    /// Screen Y mixes x and y scaled by the tilt's sine with z scaled by its cosine; at 225 and 15
    /// degrees (1, 0, 0) maps to about 0.183.
    /// </summary>
    public Double ProjY(Double x, Double y, Double z) {
      return (-x * p4 - y * p5 + z * p3);
    }

    public ChartPoint Proj(Double x, Double y, Double z) {
      return new ChartPoint(ProjX(x, y, z), ProjY(x, y, z));
    }
  }
  #endregion
}
