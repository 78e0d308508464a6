using System;
using System.Collections.Generic;
using System.Linq;

namespace GarneBex {
  /// <summary>
  /// Class describing a single report dimension
  /// </summary>
  public class RptDimension {
    private double fDistance;
    private RptUnit fUnit;

    /// <summary>
    /// Constructor, distance and unit may be overruled by the printing engine
    /// </summary>
    /// <param name="aDistance">Dimension</param>
    /// <param name="aUnit">Unit</param>
    public RptDimension(double aDistance = 1, RptUnit aUnit = RptUnit.Measure) :base() {
      fDistance = aDistance;
      fUnit = aUnit;
    }
#region Public methods
    /// <summary>
    /// Method returns a copy of this dimension
    /// </summary>
    /// <returns>Copy of dimension</returns>
    public RptDimension Copy() {
      // Creates a new instance, so changing the copy's Distance or Unit does not affect the
      // original.
      return new RptDimension(fDistance, fUnit);
    }
    #endregion

    public override string ToString() {
      return String.Format("{0} {1}", fDistance, fUnit);
    }

    /// <summary>
    /// A new zero dimension on each read, so changing one default changes no other
    /// </summary>
    public static RptDimension Zero { get { return new RptDimension(0, RptUnit.Pixel); } }
    /// <summary>
    /// Distance in units
    /// </summary>
    public double Distance { get { return fDistance; } set { fDistance = value; } } // property Distance
    /// <summary>
    /// Unit of distance
    /// </summary>
    public RptUnit Unit { get { return fUnit; } set { fUnit = value; } } // property Unit
  }

  /// <summary>
  /// Class describing horizontal and vertical report dimensions
  /// </summary>
  public class RptDimensions {
    private RptDimension fHorizontal;
    private RptDimension fVertical;

    /// <summary>
    /// Any direction other than Horizontal maps to the vertical dimension.
    /// </summary>
    protected RptDimension GetDimension(RptDirection aDirection) {
      return (aDirection == RptDirection.Horizontal) ? fHorizontal : fVertical;
    }
    protected void SetDimension(RptDirection aDirection, RptDimension aDimension) {
      if (aDirection == RptDirection.Horizontal)
        fHorizontal = aDimension;
      else
        fVertical = aDimension;
    }

    /// <summary>
    /// Constructor, horizontal and vertical dimension may be overruled by the printing engine
    /// </summary>
    /// <param name="aHorizontal">Horizontal dimension</param>
    /// <param name="aVertical">Vertical dimension</param>
    public RptDimensions(RptDimension aHorizontal = null, RptDimension aVertical = null) :base() {
      fHorizontal = aHorizontal;
      if(fHorizontal == null)
        fHorizontal = RptDimension.Zero;
      fVertical = aVertical;
      if(fVertical == null)
        fVertical = RptDimension.Zero;
    }

#region Public methods
    /// <summary>
    /// Method returns a copy of these dimensions
    /// </summary>
    /// <returns>Copy of dimensions</returns>
    public RptDimensions Copy() {
      // A shallow copy: both copies refer to the same RptDimension objects, so changing one of
      // those objects affects both.
      return new RptDimensions(fHorizontal, fVertical);
    }
    #endregion
    /// <summary>
    /// Getter for horizontal dimension
    /// </summary>
    public RptDimension Horizontal { get { return fHorizontal; } set { fHorizontal = value; } } // property Horizontal
    /// <summary>
    /// Getter for vertical dimension
    /// </summary>
    public RptDimension Vertical { get { return fVertical; } set { fVertical = value; } } // property Vertical
    /// <summary>
    /// Indexed getter for horizontal or vertical dimension
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Dimension")]
    public RptDimension this[RptDirection aDirection]  { get { return GetDimension(aDirection); } set { SetDimension(aDirection, value); } } // indexed property Dimension
  }

  /// <summary>
  /// Class describing report borders
  /// </summary>
  public class RptBorders {
    private RptDimension fLeft;
    private RptDimension fRight;
    private RptDimension fTop;
    private RptDimension fBottom;

    /// <summary>
    /// Constructor, may be overruled by the printing engine
    /// </summary>
    /// <param name="aLeft">Left border dimension</param>
    /// <param name="aRight">Right border dimension</param>
    /// <param name="aTop">Top border dimension</param>
    /// <param name="aBottom">Bottom border dimension</param>
    public RptBorders(RptDimension aLeft = null, RptDimension aRight = null, RptDimension aTop = null, RptDimension aBottom = null) :base() {
      fLeft = aLeft;
      if(fLeft == null)
        fLeft = RptDimension.Zero;
      fRight = aRight;
      if(fRight == null)
        fRight = RptDimension.Zero;
      fTop = aTop;
      if(fTop == null)
        fTop = RptDimension.Zero;
      fBottom = aBottom;
      if(fBottom == null)
        fBottom = RptDimension.Zero;
    }

#region Public methods
    /// <summary> 
    /// Method returns a copy of these borders 
    /// </summary>
    /// <returns>Copy of the borders</returns>
    public RptBorders Copy() {
      // A shallow copy: the four RptDimension objects are shared with the original.
      return new RptBorders(fLeft, fRight, fTop, fBottom);
    }
    #endregion
    /// <summary>
    /// Left border dimension
    /// </summary>
    public RptDimension Left { get { return fLeft; } set { fLeft = value; } } // property Left
    /// <summary>
    /// Right border dimension
    /// </summary>
    public RptDimension Right { get { return fRight; } set { fRight = value; } } // property Right
    /// <summary>
    /// Top border dimension
    /// </summary>
    public RptDimension Top { get { return fTop; } set { fTop = value; } } // property Top
    /// <summary>
    /// Bottom border dimension
    /// </summary>
    public RptDimension Bottom { get { return fBottom; } set { fBottom = value; } } // property Bottom
  }

  /// <summary>
  /// Class describing text attributes, mind that not all attributes are available for all printers
  /// </summary>
  public class RptFormatSettings {
    private string fStyle;
    private double fSizeFactor;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aStyle">Style of the font</param>
    /// <param name="aSizeFactor">Font size multiplication factor</param>
    public RptFormatSettings(string aStyle = null, double aSizeFactor = 1) :base() {
      fStyle = aStyle;
      fSizeFactor = aSizeFactor;
    }

    private string fFontName = null;
    private bool fBold = false;
    private bool fItalic = false;
    private bool fUnderlined = false;

    /// <summary>
    /// An instance with bold format
    /// </summary>
    public static readonly RptFormatSettings BoldFormat;
    /// <summary>
    /// An instance with italic format
    /// </summary>
    public static readonly RptFormatSettings ItalicFormat;
    /// <summary>
    /// Name of the current font
    /// </summary>
    public string FontName { get { return fFontName; } set { fFontName = value; } } // property FontName
    /// <summary>
    /// Bold property
    /// </summary>
    public bool Bold { get { return fBold; } set { fBold = value; } } // property Bold
    /// <summary>
    /// Italic property
    /// </summary>
    public bool Italic { get { return fItalic; } set { fItalic = value; } } // property Italic
    /// <summary>
    /// Underlined property
    /// </summary>
    public bool Underlined { get { return fUnderlined; } set { fUnderlined = value; } } // property Underlined
    /// <summary>
    /// Getter for the style description
    /// </summary>
    public string Style { get { return fStyle; } set { fStyle = value; } } // property Style
    /// <summary>
    /// Getter for the font size multiplication factor
    /// </summary>
    public double SizeFactor { get { return fSizeFactor; } set { fSizeFactor = value; } } // property SizeFactor
    /// <summary>
    /// Builds the two shared instances once, each with exactly one flag set on top of the defaults.
    /// </summary>
    static RptFormatSettings() {
      RptFormatSettings lBold;
      {
          lBold = new RptFormatSettings(null, 1);
          lBold.Bold = true;
      }
      BoldFormat = lBold;
      RptFormatSettings lItalic;
      {
          lItalic = new RptFormatSettings(null, 1);
          lItalic.Italic = true;
      }
      ItalicFormat = lItalic;
    } // constructor
  }

  /// <summary>
  /// Options for aligning in horizontal and vertical direction
  /// </summary>
  public class RptAligns {
    /// <summary>
    /// Alignment in horizontal direction
    /// </summary>
    public RptAlign Horizontal;
    /// <summary>
    /// Alignment in vertical direction
    /// </summary>
    public RptAlign Vertical;

    /// <summary>
    /// Any direction other than Horizontal maps to the vertical alignment.
    /// </summary>
    protected RptAlign GetAlignment(RptDirection aDirection) {
      return (aDirection == RptDirection.Horizontal) ? Horizontal : Vertical;
    }
    protected void SetAlignment(RptDirection aDirection, RptAlign aAlign) {
      if (aDirection == RptDirection.Horizontal)
        Horizontal = aAlign;
      else
        Vertical = aAlign;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aHorizontal">Alignment in horizontal direction</param>
    /// <param name="aVertical">Alignment in vertical direction</param>
    public RptAligns(RptAlign aHorizontal, RptAlign aVertical) :base() {
      Horizontal = aHorizontal;
      Vertical = aVertical;
    }

    public override string ToString() {
      return Horizontal.ToString() + ", " + Vertical.ToString();
    }
    /// <summary>
    /// Getter for horizontal or vertical alignment
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Alignment")]
    public RptAlign this[RptDirection aDirection]  { get { return GetAlignment(aDirection); } set { SetAlignment(aDirection, value); } } // indexed property Alignment
#region Public methods
    /// <summary>
    /// Method returns a copy of these alignments 
    /// </summary>
    /// <returns>Copy of the alignments</returns>
    public RptAligns Copy() {
      // A constructor call never returns null, so the throw branch cannot run. Because RptAlign
      // values are copied, the copy is independent of the original.
      return new RptAligns(Horizontal, Vertical) ?? throw new NullReferenceException("new RptAligns(Horizontal, Vertical)");
    }
    #endregion
  }

  /// <summary>
  /// Class that describes internal and external alignment
  /// </summary>
  public class RptAligned {
    private RptAligns fIntAlign;
    private RptAligns fExtAlign;

    /// <summary> 
    /// Constructor with basic alignment
    /// </summary>
    public RptAligned() :base() {
      // Each instance gets its own RptAligns objects. Setting HIntAlign and the like therefore
      // never changes another element's alignment.
      fIntAlign = new RptAligns(RptAlign.First, RptAlign.First) ?? throw new NullReferenceException("new RptAligns(RptAlign.First, RptAlign.First)");
      fExtAlign = new RptAligns(RptAlign.First, RptAlign.First) ?? throw new NullReferenceException("new RptAligns(RptAlign.First, RptAlign.First)");
    }
    /// <summary>
    /// Constructor with supplied alignment
    /// </summary>
    /// <param name="aAligned">Where to get initial value from</param>
    public RptAligned(RptAligned aAligned) :base() {
      fIntAlign = aAligned.IntAlign.Copy();
      fExtAlign = aAligned.ExtAlign.Copy();
    }
    /// <summary>
    /// Getter for internal alignments
    /// </summary>
    public RptAligns IntAlign {
      get { return fIntAlign; } 
      set { 
        // The two alignment pairs are never null, and the H/V shortcut properties depend on that.
        if (value == null)
          throw new ArgumentNullException("value");
        fIntAlign = value;
      }
    } // property IntAlign
    /// <summary>
    /// Getter for external alignments
    /// </summary>
    public RptAligns ExtAlign {
      get { return fExtAlign; } 
      set { 
        if (value == null)
          throw new ArgumentNullException("value");
        fExtAlign = value;
      }
    } // property ExtAlign

    /// <summary> 
    /// Getter for internal horizontal alignment
    /// </summary>
    public RptAlign HIntAlign  { get { return fIntAlign.Horizontal; } set { fIntAlign.Horizontal = value; } } // property HIntAlign

    /// <summary> 
    /// Getter for internal vertical alignment
    /// </summary>
    public RptAlign VIntAlign  { get { return fIntAlign.Vertical; } set { fIntAlign.Vertical = value; } } // property VIntAlign

    /// <summary> 
    /// Getter for external horizontal alignment
    /// </summary>
    public RptAlign HExtAlign  { get { return fExtAlign.Horizontal; } set { fExtAlign.Horizontal = value; } } // property HExtAlign

    /// <summary> 
    /// Getter for external vertical alignment
    /// </summary>
    public RptAlign VExtAlign  { get { return fExtAlign.Vertical; } set { fExtAlign.Vertical = value; } } // property VExtAlign
  }

  /// <summary>
  /// Class for single report element
  /// </summary>
  public class RptElement: RptAligned {
    private RptDimensions fDimensions;

    /// <summary>
    /// The base element has no text. Subclasses that store text override both accessors, and
    /// setting Text on any other subclass throws.
    /// </summary>
    protected virtual string GetText() {
      return null;
    }
    protected virtual void SetText(string aText) {
      throw new Exception("SetText not available for this class");
    }
    /// <summary>
    /// Elements are horizontal by default. Only subclasses that override SetDirection accept a new
    /// direction.
    /// </summary>
    protected virtual RptDirection GetDirection() {
      return RptDirection.Horizontal;
    }
    protected virtual void SetDirection(RptDirection aDirection) {
      throw new Exception("SetDirection not available for this class");
    }
    /// <summary>
    /// A null dimension on an element with no Dimensions leaves it unallocated, so HDimension keeps
    /// returning null. Any non-null value allocates Dimensions, and the other direction starts at
    /// RptDimension.Zero.
    /// </summary>
    protected void SetHDimension(RptDimension aDimension) {
      if(fDimensions == null) {
          if (aDimension == null)
              return;
          fDimensions = new RptDimensions(null, null);
      }
      fDimensions.Horizontal = aDimension;
    }
    protected void SetVDimension(RptDimension aDimension) {
      if(fDimensions == null) {
          if (aDimension == null)
              return;
          fDimensions = new RptDimensions(null, null);
      }
      fDimensions.Vertical = aDimension;
    }
    /// <summary>
    /// Returns null, not Zero, when Dimensions has never been set.
    /// </summary>
    protected RptDimension GetDimension(RptDirection aDirection) {
      return (aDirection == RptDirection.Horizontal) ? HDimension : VDimension;
    }
    protected void SetDimension(RptDirection aDirection, RptDimension aDimension) {
      if (aDirection == RptDirection.Horizontal)
        SetHDimension(aDimension);
      else
        SetVDimension(aDimension);
    }

    /// <summary>
    /// ReportElement constructor
    /// </summary>
    public RptElement() : base() {
    }

    /// <summary>
    /// Getter for element's text
    /// </summary>
    public string Text { get { return GetText(); } set { SetText(value); } } // property Text
    /// <summary>
    /// Getter for element's direction, only available for the subclass's RptFill, RptTree and RptGroup 
    /// </summary>
    public RptDirection Direction { get { return GetDirection(); } set { SetDirection(value); } } // property Direction
    /// <summary>
    /// Getter for all dimensions
    /// </summary>
    public RptDimensions Dimensions { get { return fDimensions; } set { fDimensions = value; } } // property Dimensions
    /// <summary>
    /// Getter for horizontal dimension
    /// </summary>
    public RptDimension HDimension  { get { {var lDims = fDimensions; return (lDims == null) ? null : lDims.Horizontal; } } set { SetHDimension(value); } } // property HDimension
    /// <summary>
    /// Getter for vertical dimension
    /// </summary>
    public RptDimension VDimension  { get { { var lDims = fDimensions; return (lDims == null) ? null : lDims.Vertical; } } set { SetVDimension(value); } } // property VDimension
    /// <summary>
    /// Getter for horizontal and vertical dimension, only available when Dimensions is not nil
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Dimension")]
    public RptDimension this[RptDirection aDirection]  { get { return GetDimension(aDirection); } set { SetDimension(aDirection, value); } } // indexed property Dimension

    /// <summary>
    /// True when Text is null or empty. For elements without text, such as fills or format markers,
    /// this is always true.
    /// </summary>
    public bool IsNullOrEmpty { get { return RemObjects.Elements.RTL.String.IsNullOrEmpty(Text); } }  // property IsNullOrEmpty
  }

  /// <summary>
  /// Class for report fill elements
  /// </summary>
  public class RptFill: RptElement {
    private RptDirection fDirection;
    private int fStrength;

    protected override RptDirection GetDirection() {
      return fDirection;
    }
    protected override void SetDirection(RptDirection aDirection) {
      fDirection = aDirection;
    }

    /// <summary>
    /// Constructor, direction may not be available on some devices, or overruled by printing engine
    /// </summary>
    /// <param name="aDirection">Direction</param>
    /// <param name="aStrength">Strength (0: no strength)</param>
    public RptFill(RptDirection aDirection = RptDirection.Horizontal, int aStrength = 1) :base() {
      // Only Debug builds check this. In Release a negative strength is stored as given, which
      // HFill and VFill allow for 'weakness'.
      System.Diagnostics.Debug.Assert((aStrength >= 0), "(aStrength >= 0)");
      fDirection = aDirection;
      fStrength = aStrength;
      // Only the alignment in the fill's own direction is set to Fill. The other direction keeps
      // the default First.
      ExtAlign[fDirection] = RptAlign.Fill;
      IntAlign[fDirection] = RptAlign.Fill;
    }
    /// <summary>
    /// Strength means "priority" with which to try to fill the space
    /// </summary>
    public int Strength { get { return fStrength; } set { fStrength = value; } } // property Strength
  }

  /// <summary>
  /// Class for RptText
  /// </summary>
  public class RptText: RptElement {
    private string fText;

    protected override string GetText() {
      return fText;
    }
    protected override void SetText(string aText) {
      fText = aText;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aText">Text to write</param>
    public RptText(string aText = null) :base() {

      // Goes through the virtual Text setter, which subclasses may override. In RptText it just
      // stores the value.
      Text = aText;
    }
  }

  /// <summary>
  /// Class for RptLines
  /// </summary>
  public class RptLines: RptText {
    /// <summary>
    /// Lines always report Vertical, and Direction cannot be set because SetDirection is not
    /// overridden and throws.
    /// </summary>
    protected override RptDirection GetDirection() {
      return RptDirection.Vertical;
    }

    public RptLines(string aText = null) : base(aText) {
    }
  }

  /// <summary>
  /// Class for RptImage
  /// </summary>
  public class RptImage: RptText {
    private IRptImage fImage;
    private double fScaled;
    private bool fAutoScale;

    /// <summary>
    /// Constructor, with optional alternative text
    /// </summary>
    /// <param name="aImage">Image to write</param>
    /// <param name="aText">Alternative text for images that cannot be printed</param>
    public RptImage(IRptImage aImage, string aText = null) : base(aText) {
      fImage = aImage;
      // The image starts at its original scale, and AutoScale defaults to false.
      fScaled = 1;
    }

    /// <summary>
    /// Access to the image
    /// </summary>
    public IRptImage Image { get { return fImage; } set { fImage = value; } } // property Image
    /// <summary>
    /// Scale factor of the image compared to its original scale
    /// </summary>
    public double Scaled { get { return fScaled; } set { fScaled = value; } } // property Scaled
    /// <summary>
    /// Value to force support of image scaling/resizing to available value on devices (eg. EMail)
    /// </summary>
    public bool AutoScale { get { return fAutoScale; } set { fAutoScale = value; } } // property AutoScale
  }

  /// <summary>
  /// Class for RptFormattedText
  /// </summary>
  public class RptFormattedText: RptText {
    private RptFormatSettings fFormat;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aText">Text to write</param>
    /// <param name="aFormat">Text attributes used to write text, if nil then default is used</param>
    public RptFormattedText(string aText = null, RptFormatSettings aFormat = null) : base(aText) {

      RptFormatSettings lFormat;
      // Each element without a format gets its own new default settings. A passed-in format is
      // stored by reference and shared with the caller.
      if (aFormat == null) lFormat = new RptFormatSettings(null, 1) ?? throw new NullReferenceException("new RptFormatSettings()"); else lFormat = aFormat;
      fFormat = lFormat;
    }
    /// <summary>
    /// Access to the text attributes to write the text with
    /// </summary>
    public RptFormatSettings Format { get { return fFormat; } set { fFormat = value; } } // property Format
  }

  /// <summary>
  /// Class for RptBeginFormat
  /// </summary>
  public class RptBeginFormat: RptElement {
    private RptFormatSettings fFormat;
    private RptEndFormat fEnd;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aFormat">Text attributes used to write text, if nil then default is used</param>
    public RptBeginFormat(RptFormatSettings aFormat = null) :base() {

      RptFormatSettings lFormat;
      // Each begin marker without a format gets its own new default settings.
      if (aFormat == null) lFormat = new RptFormatSettings(null, 1) ?? throw new NullReferenceException("new RptFormatSettings()"); else lFormat = aFormat;
      fFormat = lFormat;
      // The matching end is attached later by the RptEndFormat constructor.
      fEnd = null;
    }
    /// <summary>
    /// Access to the text attributes
    /// </summary>
    public RptFormatSettings Format { get { return fFormat; } set { fFormat = value; } } // property Format
    /// <summary>
    /// Access to the corresponding RptEndFormat
    /// </summary>
    public RptEndFormat EndFormat { get { return fEnd; } set { fEnd = value; } } // property EndFormat
  }

  /// <summary>
  /// Class for RptEndFormat
  /// </summary>
  public class RptEndFormat: RptElement {
    private RptBeginFormat fBegin;
    public RptEndFormat(RptBeginFormat aBegin) : base() {
      if (aBegin == null)
        throw new ArgumentNullException("aBegin");
      fBegin = aBegin;
      // Links the pair in both directions. Creating a second end for the same begin moves the
      // begin's link to the newer end.
      fBegin.EndFormat = this;
    }
    /// <summary>
    /// Access to the corresponding RptBeginFormat
    /// </summary>
    public RptBeginFormat BeginFormat  { get { return fBegin; } } // property BeginFormat
  }

  /// <summary>
  /// Class for RptBeginLiner
  /// </summary>
  public class RptBeginLiner: RptElement {
    private int fLines;
    private RptEndLiner fEnd;

    /// <summary>
    /// Constructor, default vertical alignment of beginner and of ender is last
    /// </summary>
    /// <param name="aLines">Minimum number of lines</param> 
    public RptBeginLiner(int aLines = 1) :base() {

        fLines = aLines;
        // Both the begin and end liner default to vertical internal alignment Last.
        VIntAlign = RptAlign.Last;
        fEnd = null;
    }
    /// <summary>
    /// Access to the corresponding RptEndLiner
    /// </summary>
    public RptEndLiner EndLiner { get { return fEnd; } set { fEnd = value; } } // property EndLiner
    /// <summary>
    /// Access to the minimum number of lines
    /// </summary>
    public int Lines { get { return fLines; } set { fLines = value; } } // property Lines
  }

  /// <summary>
  /// Class for RptEndLiner
  /// </summary>
  public class RptEndLiner: RptElement {
    private RptBeginLiner fBegin;
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aBegin">RptBeginLiner to end</param>
    public RptEndLiner(RptBeginLiner aBegin) : base() {
      if (aBegin == null)
        throw new ArgumentNullException("aBegin");

      VIntAlign = RptAlign.Last;
      fBegin = aBegin;
      // Links the pair in both directions, as RptEndFormat does.
      fBegin.EndLiner = this;
    }
    /// <summary>
    /// Access to the corresponding RptBeginLine
    /// </summary>
    public RptBeginLiner BeginLiner  { get { return fBegin; } } // property BeginLiner
  }

  /// <summary>
  /// Class for report composite strings
  /// </summary>
  public class RptComposite: RptElement {
    private CompositeString fComposite;

    protected override string GetText() {
      // Text is read live from the composite on every access and cannot be set, because SetText is
      // not overridden.
      return fComposite.AsString;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aComposite">Composite to write</param>
    public RptComposite(CompositeString aComposite) :base() {
      if (aComposite == null)
        throw new ArgumentNullException("aComposite");
      fComposite = aComposite;
    }
    /// <summary>
    /// Access to the CompositeString instance in RptComposite
    /// </summary>
    public CompositeString Composite { get { return fComposite; } set { 
        // The composite is never null, which GetText relies on.
        if (value == null)
          throw new ArgumentNullException("value");
        fComposite = value;
      }
    } // property Composite
  }

  /// <summary>
  /// Class for RptTreeParent
  /// </summary>
  public class RptTreeParent: RptText {
    public RptTreeParent(string aText = null) :base(aText) {
    }
  }

  /// <summary>
  /// Class for RptTree
  /// </summary>
  public class RptTree: RptText {
    private RptTreeParent fParent;
    private bool fIsParent;
    /// <summary>TreeNone describes an empty space left of a non-last item</summary>
    public const char TreeNone = '.';
    /// <summary>TreeThru describes a vertical line left of an item</summary>
    public const char TreeThru = '|';
    /// <summary>TreeLink describes a connector with children left of an item</summary>
    public const char TreeLink = '*';
    /// <summary>TreeLast describes a connector left of a last item</summary>
    public const char TreeLast = '+';
    /// <summary>TreeLine describes an empty space left of a last item</summary>
    public const char TreeLine = '-';

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aText">Text to write</param>
    /// <param name="aParent">Parent of the tree element, nil if it is the root</param>
    /// <param name="aIsParent">True if tree element has children, false if it is a leaf</param>
    public RptTree(string aText, RptTreeParent aParent = null, bool aIsParent = true) :base(aText) {
      fParent = aParent;
      fIsParent = aIsParent;
    }
    /// <summary>
    /// Access to the parent of the tree element
    /// </summary>
    public RptTreeParent Parent { get { return fParent; } set { fParent = value; } } // property Parent
    /// <summary>
    /// True if tree element has children, false if it is a leaf
    /// </summary>
    public bool IsParent { get { return fIsParent; } set { fIsParent = value; } } // property IsParent
  }

  /// <summary>
  /// Class for RptMacro
  /// </summary>
  public class RptMacro: RptText {
    public RptMacro(string aText = null) :base(aText) {
    }
  }

  /// <summary>
  /// Class for RptGroup
  /// </summary>
  public class RptGroup: RptText {
    private RptDirection fDirection;
    private List<RptElement> fElements;
    private RptBeginFormat fLastFormat;
    private RptBeginLiner fLastLiner;
    private int fLastSectionNumber;
    private int fLastTableNumber;

    protected override RptDirection GetDirection() {
      return fDirection;
    }
    protected override void SetDirection(RptDirection aDirection) {
      fDirection = aDirection;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aDirection">Direction</param>
    public RptGroup(RptDirection aDirection, IEnumerable<RptElement> aElements = null): base(null) {
      // Clear allocates the element list, so it must run before any elements are added.
      fDirection = aDirection;
      Clear();
      if(aElements != null) {
          if (aElements != null)
              fElements.AddRange(aElements);
      }
    }
#region Public methods

    /// <summary>
    /// Generic method to clear the group of elements
    /// </summary>
    public void Clear() {
      // Replaces the list rather than emptying it. A list obtained earlier through Elements keeps
      // the old items. It also resets section and table numbering and any open format or liner.
      fElements = new List<RptElement>();
      fLastFormat = null;
      fLastLiner = null;
      fLastSectionNumber = 0;
      fLastTableNumber = 0;
    }
    /// <summary>
    /// Generic method to add an element
    /// </summary>
    /// <param name="aElement">Element to add</param>
    public void Add(RptElement aElement) {
      fElements.Add(aElement);
    }
    /// <summary>
    /// Method to write text
    /// </summary>
    /// <param name="aText">Text to write</param>
    /// <returns>Reference to text element</returns>
    public RptText Wr(string aText) {
      var lText = new RptText(aText);
      Add(lText);
      return lText;
    }
    /// <summary>
    /// Method to write an image
    /// </summary>
    /// <param name="aImage">Image to write</param>
    /// <param name="aAutoScale">Force support of image scaling/resizing to physical value on devices (eg. EMail)</param>
    /// <param name="aText">Alternative text for images that cannot be printed</param>
    /// <returns>Reference to image element</returns>
    public RptImage Wr(IRptImage aImage, bool aAutoScale = false, string aText = null) {
      System.Diagnostics.Debug.Assert(!(aImage == null), "(aImage <> nil)");
      var lImage = new RptImage(aImage, aText);
      lImage.AutoScale = aAutoScale;
      Add(lImage);
      return lImage;
    }
    /// <summary>
    /// Method to write formatted text
    /// </summary>
    /// <param name="aText">Text to write</param>
    /// <param name="aFormat">Format of text</param>
    /// <returns>Reference to formatted text element</returns>
    public RptFormattedText Wr(string aText, RptFormatSettings aFormat) {
      var lFormattedText = new RptFormattedText(aText, aFormat);
      Add(lFormattedText);
      return lFormattedText;
    }
    /// <summary>
    /// Method to write composite string
    /// </summary>
    /// <param name="aComposite">Composite string to write</param>
    /// <returns>Reference to composite element</returns>
    public RptComposite Wr(CompositeString aComposite) {
      var lComposite = new RptComposite(aComposite);
      Add(lComposite);
      return lComposite;
    }
    /// <summary>
    /// Method to write a macro
    /// </summary>
    /// <param name="aText">Text who's case value is evaluated when printing</param>
    /// <returns>Reference to macro element</returns>
    public RptMacro WrMacro(string aText) {
      var lMacro = new RptMacro(aText);
      Add(lMacro);
      return lMacro;
    }
    /// <summary>
    /// Method to add part of a tree
    /// </summary>
    /// <param name="aText">Text of tree element</param>
    /// <param name="aParent">Parent element</param>
    /// <param name="aIsParent">True if tree element has children, false if it is a leaf</param>
    /// <returns>Reference to tree element</returns>
    public RptTree Tree(string aText, RptTreeParent aParent = null, bool aIsParent = true) {
      var lTree = new RptTree(aText, aParent, aIsParent);
      Add(lTree);
      return lTree;
    }
    /// <summary>
    /// Start text format
    /// </summary>
    /// <param name="aFormat">Object with text attributes</param>
    /// <returns>Reference to begin format element</returns>
    public RptBeginFormat Format(RptFormatSettings aFormat) {
      // Formats cannot nest: each Format call must be closed by EndFormat before another starts.
      // Only Debug builds check this.
      System.Diagnostics.Debug.Assert(fLastFormat == null, "(fLastFormat = nil)");
      var lFormat = new RptBeginFormat(aFormat);
      Add(lFormat);
      fLastFormat = lFormat;
      return lFormat;
    }
    /// <summary>
    /// End text format
    /// </summary>
    /// <returns>Reference to end format element</returns>
    public RptEndFormat EndFormat() {
      // Release builds skip this check, so the RptEndFormat constructor throws
      // ArgumentNullException if no format is open.
      System.Diagnostics.Debug.Assert(!(fLastFormat == null), "(fLastFormat <> nil)");
      var lFormat = new RptEndFormat(fLastFormat);
      Add(lFormat);
      fLastFormat = null;
      return lFormat;
    }
    /// <summary>
    /// Start liner, force lines
    /// </summary>
    /// <param name="aLines">Number of lines</param>
    /// <returns>Reference to begin liner element</returns>
    public RptBeginLiner Liner(int aLines = 1) {
      // Liners cannot nest, following the same rule as Format and EndFormat.
      System.Diagnostics.Debug.Assert(fLastLiner == null, "(fLastLiner = nil)");
      var lLiner = new RptBeginLiner(aLines);
      Add(lLiner);
      fLastLiner = lLiner;
      return lLiner;
    }
    /// <summary>
    /// End liner
    /// </summary>
    /// <returns>Reference to end liner element</returns>
    public RptEndLiner EndLiner() {
      // Release builds skip this check, so the RptEndLiner constructor throws
      // ArgumentNullException if no liner is open.
      System.Diagnostics.Debug.Assert(!(fLastLiner == null), "(fLastLiner <> nil)");
      var lLiner = new RptEndLiner(fLastLiner);
      Add(lLiner);
      fLastLiner = null;
      return lLiner;
    }
    /// <summary>
    /// Add horizontal fill with given strength
    /// </summary>
    /// <param name="aStrength">Strength (>0) or weakness (<0) of fill</param>
    /// <returns>Reference to fill element</returns>
    public RptFill HFill(int aStrength = 1) {
      var lFill= new RptFill(RptDirection.Horizontal, aStrength);
      Add(lFill);
      return lFill;
    }
    /// <summary>
    /// Add vertical fill with given strength
    /// </summary>
    /// <param name="aStrength">Strength (>0) or weakness (<0) of fill</param>
    /// <returns>Reference to fill element</returns>
    public RptFill VFill(int aStrength = 1) {
      var lFill= new RptFill(RptDirection.Vertical, aStrength);
      Add(lFill);
      return lFill;
    }
    /// <summary>
    /// Add new line, new lines will also be created automatically when your text doesn't fit on the current line while using horizontal groups
    /// </summary>
    /// <param name="aHeight">Height factor of the new line</param>
    /// <returns>Reference to horizontal group element</returns>
    public RptLine NewLine(double aHeight = 1) {
      var lLine = new RptLine(aHeight);
      Add(lLine);
      return lLine;
    }
    /// <summary>
    /// Add new half height line
    /// </summary>
    /// <returns>Reference to horizontal group element</returns>
    public RptLine HalfLine() {
      // Reads the static HalfHeight when called, so changing HalfHeight affects every later half
      // line in all groups.
      var lLine = new RptLine(fHalfHeight);
      Add(lLine);
      return lLine;
    }
    /// <summary>
    /// Add new lines, new lines will also be created automatically when your text doesn't fit on the current line while using horizontal groups
    /// </summary>
    /// <param name="aText">Initial text of lines</param>
    /// <returns>Reference to lines element</returns>
    public RptLines NewLines(string aText = null) {
      var lLines = new RptLines(null); {
        lLines.Text = aText;
      }
      Add(lLines);
      return lLines;
    }
    /// <summary>
    /// Add new paragraph
    /// </summary>
    /// <param name="aText">Initial text of paragraph</param>
    /// <returns>Reference to paragraph element</returns>
    public RptParagraph NewParagraph(string aText = null) {
      var lParagraph = new RptParagraph(null); {
        lParagraph.Text = aText;
      }
      Add(lParagraph);
      return lParagraph;
    }
    /// <summary>
    /// Add new section, printing engine may automatically split sections on to a new page
    /// </summary>
    /// <param name="aTitle">Initial title of section</param>
    /// <returns>Reference to section element</returns>
    public RptSection NewSection(string aTitle, int aPageBreak = 0) {
      // Numbers start at 1 and count per group. They restart after Clear, so they are only unique
      // within one group.
      fLastSectionNumber += 1;
      var lSection = new RptSection(aTitle, aPageBreak, fLastSectionNumber);
      Add(lSection);
      return lSection;
    }
    /// <summary>
    /// Add new table, printing engine may automatically split table on to a new page
    /// </summary>
    /// <param name="aTitle">Initial title of table</param>
    /// <returns>Reference to table element</returns>
    public RptTable NewTable(string aTitle, int aPageBreak = 0) {
      fLastTableNumber += 1;
      // Tables are counted separately from sections, and each new table starts with no columns.
      var lTable = new RptTable(aTitle, 0, aPageBreak, fLastTableNumber);
      Add(lTable);
      return lTable;
    }
    #endregion

    /// <summary>
    /// A static setting shared by the whole process. Its default of 0.5 is a half line.
    /// </summary>
    private static double fHalfHeight = 0.5;
    /// <summary>
    /// Constant for half line height
    /// </summary>
    public static double HalfHeight { get { return fHalfHeight; } set { fHalfHeight = value; } } // property HalfHeight
    /// <summary>
    /// Getter for group's text, used with tree parents, sections and tables
    /// </summary>
    public string Title { get { return Text; } set { Text = value; } } // property Title
    /// <summary>
    /// Getter for the list of elements belonging to the group, mind that PrintGroup redefines Elements in a completely different way! 
    /// </summary>
    public List<RptElement> Elements { get { return fElements; } } // property Elements
    /// <summary>
    /// Get elements in list
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Element")]
    public RptElement this[int aIdx]  { get { return fElements[aIdx]; } } // indexed property Element
    /// <summary>
    /// Get number of elements in list
    /// </summary>
    public int Count  { get { return fElements?.Count ?? 0; } } // property Count
  }

  /// <summary>
  /// A horizontal group 
  /// </summary>
  public class RptHorizontalGroup: RptGroup {
    public RptHorizontalGroup(IEnumerable<RptElement> aElements = null) : base(RptDirection.Horizontal, aElements) {
    }
  }

  /// <summary>
  /// A vertical group 
  /// </summary>
  public class RptVerticalGroup: RptGroup {
    public RptVerticalGroup(IEnumerable<RptElement> aElements = null) : base(RptDirection.Vertical, aElements) {
    }
  }

  /// <summary>
  /// Class for a single line, a subclass of RptHorizontalGroup
  /// </summary>
  public class RptLine: RptHorizontalGroup {
    private double fHeight;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aHeight">Height, 1 for full line height and 0.5 (the RptGroup constant HalfHeight value) for half line</param>
    public RptLine(double aHeight = 1): base(null) => fHeight = aHeight; // constructor

    /// <summary>
    /// Getter for the Line height
    /// </summary>
    public double Height { get { return fHeight; } } // property Height
  }

  /// <summary>
  /// Class for a paragraph, a subclass of RptVerticalGroup
  /// </summary>
  public class RptParagraph: RptVerticalGroup {
    public RptParagraph(IEnumerable<RptElement> aElements = null) : base(aElements) {
    }
  }

  /// <summary>
  /// Class for a report section
  /// </summary>
  public class RptSection: RptVerticalGroup {
    private int fNumber;
    private int fPageBreak;
    /// <summary>BreakUncond means page break in any case</summary>
    public const int BreakUncond = -2;
    /// <summary>BreakAll means may move to new page and break free space when not fitting</summary>
    public const int BreakAll = -1;
    /// <summary>BreakNone means never move to new page</summary>
    public const int BreakNone = 0;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aTitle">Title of section</param>
    /// <param name="aPageBreak">Page break option of section</param>
    /// <param name="aNumber">Unique ID of section</param>
    public RptSection(string aTitle = null, int aPageBreak = 0, int aNumber = 0) :base(null) {

      Title = aTitle;
      fPageBreak = aPageBreak;
      fNumber = aNumber;
    }
    /// <summary>
    /// Getter for section's Number
    /// </summary>
    public int Number { get { return fNumber; } set { fNumber = value; } } // property Number
    /// <summary>
    /// Getter for PageBreak
    /// </summary>
    public int PageBreak { get { return fPageBreak; } set { fPageBreak = value; } } // property PageBreak
  }

  /// <summary>
  /// Class for a report table
  /// </summary>
  public class RptTable: RptSection {
    private List<string> fColumns;
    private string fCellGap;

    protected int GetColCount() {
      return fColumns?.Count ?? 0;
    }
    /// <summary>
    /// Grows the list with default names '1', '2' and so on, based on the current count, or trims
    /// names from the end. A negative count clears every column.
    /// </summary>
    protected void SetColCount(int aCount) {
      if (fColumns == null)
        fColumns = new List<string>();

      for (; fColumns.Count < aCount; ) {
        var lName = Utils.IntToStr(fColumns.Count + 1);
        fColumns.Add(lName);
      }

      for (; fColumns.Count > Math.Max(aCount, 0); ) {
        var lIdx = fColumns.Count - 1;
        fColumns.RemoveAt(lIdx);
      }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aTitle">Title of table</param>
    /// <param name="aColCount">Optional number of columns, columns space inbetween may overruled by printing engine</param>
    /// <param name="aPageBreak">Page break option of table</param>
    /// <param name="aNumber">Unique ID of table</param>
    public RptTable(string aTitle = null, int aColCount = 0, int aPageBreak = 0, int aNumber = 0) :base(aTitle, aPageBreak, aNumber) {

      // The gap is set before ColCount so it is ready before any row uses it.
      fCellGap = " ";
      ColCount = aColCount;
    }
#region Public methods
    /// <summary>
    /// Method to add a column title
    /// </summary>
    /// <param name="aName">Title of column</param>
    public void AddColumn(string aName) {
      // Appends without renaming, so ColCount grows by one and duplicate names are allowed.
      if (fColumns == null)
        fColumns = new List<string>();
      fColumns.Add(aName);
    }
    /// <summary>
    /// Add new table row
    /// </summary>
    /// <returns>Reference to row element</returns>
    public RptRow NewRow() {
      // The row keeps a reference to this table, which it uses for the cell gap and to grow
      // ColCount.
      var lRow = new RptRow(this);
      Add(lRow);
      return lRow;
    }
    #endregion

    /// <summary>
    /// Getter for column gap, used when creating new cells within a row
    /// </summary>
    public string CellGap { get { return fCellGap; } set { fCellGap = value; } } // property CellGap
    /// <summary>
    /// Getter for the list of column names/titles that is referenced in cell creation, use with caution (duplicates, references etc), read-only
    /// </summary>
    public List<string> Columns { get { return fColumns; } } // property Columns
    /// <summary>
    /// Getter/setter for the number of columns
    /// </summary>
    public int ColCount { get { return GetColCount(); } set { SetColCount(value); } } // property ColCount
  }

  /// <summary>
  /// Class for RptCell
  /// </summary>
  public class RptCell: RptGroup {
    private RptTable fTable;
    private int fFromColumn;
    private int fToColumn;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aTable">Table to which the added cells belong</param>
    /// <param name="aColumn">Column position of cell to create</param>
    /// <param name="aColSpan">Column span (must be >=1 and available)</param>
    public RptCell(RptTable aTable, int aColumn, int aColSpan = 1) : base(RptDirection.Horizontal, null) {
      if(aTable == null)
          throw new ArgumentNullException("aTable");

      // Only Debug builds check this. With a span below 1, ToColumn comes before FromColumn and
      // ColCount is zero or negative.
      System.Diagnostics.Debug.Assert((aColSpan >= 1), "(aColSpan >= 1)");
      fTable = aTable;
      fFromColumn = aColumn;
      // Column positions are zero-based and inclusive. A cell at column 2 spanning 3 columns
      // covers 2 to 4.
      fToColumn = fFromColumn + aColSpan - 1;
    }
    /// <summary>
    /// Getter for table to which the added cells belong
    /// </summary>
    public RptTable Table  { get { return fTable; } } // property Table
    /// <summary>
    /// Getter for column position where cell starts
    /// </summary>
    public int FromColumn  { get { return fFromColumn; } } // property FromColumn
    /// <summary>
    /// Getter for column position where cell ends
    /// </summary>
    public int ToColumn  { get { return fToColumn; } } // property ToColumn
    /// <summary>
    /// Getter for column span (must be >=1 and available)
    /// </summary>
    public int ColCount  { get { return fToColumn - fFromColumn + 1; } } // property ColCount
  }

  /// <summary>
  /// Class for a single table row, a subclass of RptLine
  /// </summary>
  public class RptRow: RptLine {
    private RptTable fTable;
    private int fNextColumn;
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aTable">Table to which the row belongs</param>
    public RptRow(RptTable aTable) : base(1) {
      if (aTable == null)
        throw new ArgumentNullException("aTable");
      fTable = aTable;
      fNextColumn = 0;
    }

    /// <summary>
    /// Getter for the table
    /// </summary>
    public RptTable Table { get { return fTable; } } // property Table

    #region Public methods
    /// <summary>
    /// Add empty cell
    /// </summary>
    public void SkipColumn() => fNextColumn += 1;
    /// <summary>
    /// Add empty cells
    /// </summary>
    /// <param name="aColumns">Number of columns to skip</param>
    public void SkipColumns(int aColumns) => fNextColumn += aColumns;
    /// <summary>
    /// Add new cell (in next column)
    /// </summary>
    /// <returns>Reference to cell element</returns>
    public RptCell NewCell() {
      return NewMultiCell(1);
    }
    /// <summary>
    /// Add new cell spanning over a number of consecutive columns
    /// </summary>
    /// <param name="aColumns">Number of columns to span</param>
    /// <returns>Reference to cell element</returns>
    public RptCell NewMultiCell(int aColumns) {
      System.Diagnostics.Debug.Assert((aColumns >= 1), "(aColumns >= 1)");
      // A gap text goes before every cell except one at column 0. After skipped columns the gap
      // comes before the first real cell too.
      if(fNextColumn > 0)
        Wr(fTable.CellGap);
      var lCell = new RptCell(fTable, fNextColumn, aColumns);
      fNextColumn += aColumns;
      // Columns grow automatically to fit the widest row, and new columns get default numeric
      // names. A row never shrinks the column count.
      if(fTable.ColCount < fNextColumn)
        fTable.ColCount = fNextColumn;
      Add(lCell);
      return lCell;
    }
    #endregion
  }
}
