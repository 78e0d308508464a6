namespace GarneBex {
  using System;

  public partial class RptTextPage {
    /// <summary>
    /// Pads line aIdx with blanks to at least aLength characters.
    /// </summary>
    protected void AssureLineLength(Int32 aIdx, Int32 aLength) {
      AssureLine(aIdx);
      if (this[aIdx].Length < aLength)
        this[aIdx] = this[aIdx].PadRight(aLength);
    }

    /// <summary>
    /// Appends aText to the last line, starting the first line on an empty page.
    /// </summary>
    public void Write(String aText) {
      if (Count == 0)
        Add("");
      this[Count - 1] += aText;
    }

    /// <summary>
    /// Overwrites the text's lines into aRect, one line per row from Top, cut to the rectangle's
    /// width and height. A rectangle with a negative edge is ignored, as in WriteLiner.
    /// </summary>
    public void Write(FmtRectangle aRect, String aText) {
      if (String.IsNullOrEmpty(aText) || (aRect.Top < 0) || (aRect.Left < 0) || (aRect.Width <= 0))
        return;
      var lLines = Utils.BreakToLines(aText);
      for (var i = 0; (i < lLines.Count) && (i < aRect.Height); i++) {
        var lText = lLines[i].Length > aRect.Width ? lLines[i].Substring(0, aRect.Width) : lLines[i];
        AssureLineLength(aRect.Top + i, aRect.Left + lText.Length);
        this[aRect.Top + i] = this[aRect.Top + i].Remove(aRect.Left, lText.Length).Insert(aRect.Left, lText);
      }
    }
  }

  public partial class ImgBorder {
    /// <summary>
    /// Appends one ';'-terminated field: the number when it differs from aOtherDim, else nothing,
    /// which NextDim reads back as the default.
    /// </summary>
    private static void AddDim(ref String aString, Int32 aDim, Int32 aOtherDim) {
      aString += (aDim != aOtherDim ? Utils.IntToStr(aDim) : "") + ";";
    }
  }

  public partial class FontInfo {
    /// <summary>
    /// The style letters that SetStyle reads: B, I and U.
    /// </summary>
    public static String StyleString(Boolean aBold, Boolean aItalic, Boolean aUnderline) {
      return (aBold ? "B" : "") + (aItalic ? "I" : "") + (aUnderline ? "U" : "");
    }
  }
}
