/*
 * Holds settings and derived data for charts. It covers style and layout parameters for
 * multi-attribute charts, the value range and tick labels of one attribute across alternatives,
 * the values with memberships of one alternative, and scatter points that merge entries landing on
 * the same coordinates. DexiFunct3DChartParameters also keeps state for charts of a multi-argument
 * function: two argument indices choose the plotted axes, and a match array fixes a value index
 * for every other argument, which NextChart and PrevChart step through like an odometer. Both
 * parameter classes have copy constructors that build new border, color and font objects. None of
 * these classes draws anything itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using GarneBex;
    
namespace DexiLibrary
{ 
    /// <summary>
    /// Chart settings layered on the inherited attribute and alternative selection: gaps and sizes,
    /// colors, fonts, point radii, line width and the kind of multi-attribute chart. Every property
    /// is a plain get and set with no range checks.
    /// </summary>
    public class DexiChartParameters : DexiSelection
    {

        /// <summary>
        /// Set to Radar by the default constructor.
        /// </summary>
        private DexiMultiAttChartType fMultiChartType;

        private int fGridX;
        private int fGridY;
        private ImgBorder fBorder;
        private ColorInfo fBackgroundColorInfo;
        private ColorInfo fAreaColorInfo;
        private ColorInfo fLightNeutralColorInfo; // (label) grid, axis
        private ColorInfo fUndefColorInfo; // value not defined
        private FontInfo fAttFontInfo;
        private FontInfo fAltFontInfo;
        private FontInfo fValFontInfo;
        private double fLineWidth;
        /// <summary>
        /// Stored as a byte, so it is limited to 0 through 255; the default is 50.
        /// </summary>
        private byte fTransparentAlpha;
        private int fAltGap; // combo box that selects alternative
        private int fAttGap; // attribute names under grid
        private int fScaleGap; // text above points and lines
        private int fValGap; // vertical axis and its values
        private int fLineGap; // horizonzontal gap of region boundaries
        private int fTickLength; // tick length on axis
        private int fLegendWidth;
        private int fLegendHeight;
        private int fLegendGap;
        private int fMinSideGap; // minimal side gap of a chart        
        private double fBarExtent; // half of relative width of bar
        private int fScatterPointRadius;
        private int fRadarPointRadius;
        private int fAbaconPointRadius;
        private string fColorPaletteName; // for altgraph


        /// <summary>
        /// Fills every chart field with fixed defaults: a 1 by 1 grid, a border of 10 on each side,
        /// white background and area, default fonts and a radar multi-attribute chart. The
        /// inherited selection is left as the base constructor sets it.
        /// </summary>
        public DexiChartParameters(DexiSettings aSettings = null) : base()
        {
            fMultiChartType = DexiMultiAttChartType.Radar;

            fGridX = 1;
            fGridY = 1;
            fBorder = new ImgBorder(10, 10, 10, 10);
            fBackgroundColorInfo = new ColorInfo("FFFFFF");
            fAreaColorInfo = new ColorInfo("FFFFFF");
            fLightNeutralColorInfo = new ColorInfo("909090");
            fUndefColorInfo = new ColorInfo("808080");
            fAttFontInfo = FontInfo.DefaultFont();
            fAltFontInfo = FontInfo.DefaultFont();
            fValFontInfo = FontInfo.DefaultFont();
            fLineWidth = 2;
            fTransparentAlpha = 50;
            fAltGap = 5;
            fAttGap = 5;
            fScaleGap = 5;
            fValGap = 5;
            fLineGap = 2;
            fTickLength = 5;
            fLegendWidth = 12;
            fLegendHeight = 8;
            fLegendGap = 5;
            fMinSideGap = 20;
            fBarExtent = 0.5;
            fScatterPointRadius = 10;
            fRadarPointRadius = 3;
            fAbaconPointRadius = 5;
            fColorPaletteName = "Default";
        }

        /// <summary>
        /// Copies every field from aParameters. The border, colors and fonts are rebuilt as new
        /// objects through their copy constructors, so the two parameter sets don't share those
        /// instances. Numbers, the chart type and the palette name are assigned directly.
        /// </summary>
        public DexiChartParameters(DexiChartParameters aParameters)
            : base()
        {
            // A null selection stays null. Otherwise a new list holds the same DexiAttribute
            // objects, so adding or removing attributes in the copy leaves the source's list as it
            // was.
            fSelectedAttributes = (aParameters.SelectedAttributes != null) ? new List<DexiAttribute>(aParameters.SelectedAttributes) : null;
            // Selected alternatives are copied the same way into a new SetOfInt, and null is
            // preserved.
            fSelectedAlternatives = (aParameters.SelectedAlternatives != null) ? new SetOfInt(aParameters.SelectedAlternatives) : null;

            fMultiChartType = aParameters.MultiChartType;

            fGridX = aParameters.GridX;
            fGridY = aParameters.GridY;
            fBorder = new ImgBorder(aParameters.Border);
            fBackgroundColorInfo = new ColorInfo(aParameters.BackgroundColorInfo);
            fAreaColorInfo = new ColorInfo(aParameters.AreaColorInfo);
            fLightNeutralColorInfo = new ColorInfo(aParameters.LightNeutralColorInfo);
            fUndefColorInfo = new ColorInfo(aParameters.UndefColorInfo);
            fAttFontInfo = new FontInfo(aParameters.AttFontInfo);
            fAltFontInfo = new FontInfo(aParameters.AltFontInfo);
            fValFontInfo = new FontInfo(aParameters.ValFontInfo);
            fLineWidth = aParameters.LineWidth;
            fTransparentAlpha = aParameters.TransparentAlpha;
            fAltGap = aParameters.AltGap;
            fAttGap = aParameters.AttGap;
            fScaleGap = aParameters.ScaleGap;
            fValGap = aParameters.ValGap;
            fLineGap = aParameters.LineGap;
            fTickLength = aParameters.TickLength;
            fLegendWidth = aParameters.LegendWidth;
            fLegendHeight = aParameters.LegendHeight;
            fLegendGap = aParameters.LegendGap;
            fMinSideGap = aParameters.MinSideGap;
            fBarExtent = aParameters.BarExtent;
            fScatterPointRadius = aParameters.ScatterPointRadius;
            fRadarPointRadius = aParameters.RadarPointRadius;
            fAbaconPointRadius = aParameters.AbaconPointRadius;
            fColorPaletteName = aParameters.ColorPaletteName;
        }

        public DexiMultiAttChartType MultiChartType
        {
            get
            {
                return fMultiChartType;
            }
            set
            {
                fMultiChartType = value;                
            }
        }

        public int GridX
        {
            get
            {
                return fGridX;
            }
            set
            {
                fGridX = value;
            }
        }

        public int GridY
        {
            get
            {
                return fGridY;
            }
            set
            {
                fGridY = value;
            }
        }

        /// <summary>
        /// Number of chart cells; for example, GridX 3 and GridY 2 give 6.
        /// </summary>
        public int GridSize
        {
            get
            {
                return fGridX * fGridY;
            }
        }

        public ImgBorder Border
        {
            get
            {
                return fBorder;
            }
            // Stores the given object itself rather than a copy, so the caller and these
            // parameters share it afterwards; the same holds for the other color and font setters.
            set
            {
                fBorder = value;
            }
        }

        public ColorInfo BackgroundColorInfo
        {
            get
            {
                return fBackgroundColorInfo;
            }
            set
            {
                fBackgroundColorInfo = value;
            }
        }

        public ColorInfo AreaColorInfo
        {
            get
            {
                return fAreaColorInfo;
            }
            set
            {
                fAreaColorInfo = value;
            }
        }

        public ColorInfo LightNeutralColorInfo
        {
            get
            {
                return fLightNeutralColorInfo;
            }
            set
            {
                fLightNeutralColorInfo = value;
            }
        }

        public ColorInfo UndefColorInfo
        {
            get
            {
                return fUndefColorInfo;
            }
            set
            {
                fUndefColorInfo = value;
            }
        }

        public FontInfo AttFontInfo
        {
            get
            {
                return fAttFontInfo;
            }
            set
            {
                fAttFontInfo = value;
            }
        }

        public FontInfo AltFontInfo
        {
            get
            {
                return fAltFontInfo;
            }
            set
            {
                fAltFontInfo = value;
            }
        }

        public FontInfo ValFontInfo
        {
            get
            {
                return fValFontInfo;
            }
            set
            {
                fValFontInfo = value;
            }
        }

        public double LineWidth
        {
            get
            {
                return fLineWidth;
            }
            set
            {
                fLineWidth = value;
            }
        }

        public byte TransparentAlpha
        {
            get
            {
                return fTransparentAlpha;
            }
            set
            {
                fTransparentAlpha = value;
            }
        }

        public int AltGap
        {
            get
            {
                return fAltGap;
            }
            set
            {
                fAltGap = value;
            }
        }

        public int AttGap
        {
            get
            {
                return fAttGap;
            }
            set
            {
                fAttGap = value;
            }
        }

        public int ScaleGap
        {
            get
            {
                return fScaleGap;
            }
            set
            {
                fScaleGap = value;
            }
        }

        public int ValGap
        {
            get
            {
                return fValGap;
            }
            set
            {
                fValGap = value;
            }
        }

        public int LineGap
        {
            get
            {
                return fLineGap;
            }
            set
            {
                fLineGap = value;
            }
        }

        public int TickLength
        {
            get
            {
                return fTickLength;
            }
            set
            {
                fTickLength = value;
            }
        }

        public int LegendWidth
        {
          get
          {
              return fLegendWidth;
          }
          set
          {
              fLegendWidth = value;
          }
        }

        public int LegendHeight
        {
            get
            {
                return fLegendHeight;
            }
            set
            {
                fLegendHeight = value;
            }
        }

        public int LegendGap
        {
            get
            {
                return fLegendGap;
            }
            set
            {
                fLegendGap = value;
            }
        }

        public int MinSideGap
        {
            get
            {
                return fMinSideGap;
            }
            set
            {
                fMinSideGap = value;
            }
        }

        public double BarExtent
        {
            get
            {
                return fBarExtent;
            }
            set
            {
                fBarExtent = value;
            }
        }

        public int ScatterPointRadius
        {
            get
            {
                return fScatterPointRadius;
            }
            set
            {
                fScatterPointRadius = value;
            }
        }

        public int RadarPointRadius
        {
            get
            {
                return fRadarPointRadius;
            }
            set
            {
                fRadarPointRadius = value;
            }
        }

        public int AbaconPointRadius
        {
            get
            {
                return fAbaconPointRadius;
            }
            set
            {
                fAbaconPointRadius = value;
            }
        }

        public string ColorPaletteName
        {
            get
            {
                return fColorPaletteName;
            }
            set
            {
                fColorPaletteName = value;
            }
        }

    }

    /// <summary>
    /// Describes the span of one attribute's values over a set of alternatives as a minimum, a
    /// maximum, a tick spacing and tick labels. Only the constructor sets these, and Defined tells
    /// whether they are valid.
    /// </summary>
    public class DexiAltValueRange
    {

        DexiAttribute fAttribute;
        bool fDefined; 
        double fMinValue;
        double fMaxValue;
        /// <summary>
        /// Tick labels from MinValue upward in steps of TickSpacing; this stays null unless the
        /// range is defined.
        /// </summary>
        List<String> fTicks;
        double fTickSpacing;

        /// <summary>
        /// A discrete scale takes its range from the scale alone. A continuous scale is fitted to
        /// the values the alternatives actually hold and then passed through ScaleMaker.
        /// </summary>
        public DexiAltValueRange(DexiAttribute aAttribute, IDexiAlternatives aAlternatives)
            : base() 
        {
            fDefined = false;
            fAttribute = aAttribute;
            // A missing attribute, scale or alternatives, or zero alternatives, leaves Defined
            // false and the numeric fields at zero. fAttribute is still stored, so Attribute can
            // be non-null on an undefined range.
            if ((fAttribute?.Scale == null) || (aAlternatives == null) || (aAlternatives.AltCount == 0))
                return;

            // Scales that are neither discrete nor continuous leave the range undefined.
            if (fAttribute.Scale is DexiDiscreteScale)
            {
                var lScale = fAttribute.Scale as DexiDiscreteScale;
                // An empty discrete scale stays undefined. Otherwise the range runs from LowInt to
                // HighInt, with one tick per scale value name and spacing 1, and the alternatives'
                // values are not read at all.
                if (lScale.Count > 0)
                {
                    fMinValue = lScale.LowInt;
                    fMaxValue = lScale.HighInt;
                    fTicks = lScale.NameList();                                
                    fTickSpacing = 1;
                    fDefined = true;
                }
            }
            else if (fAttribute.Scale is DexiContinuousScale)
            {
                // Starting at opposite infinities lets the first defined value replace both
                // bounds. If no value is defined, both stay infinite, and the test below turns
                // that into Defined false.
                double lMinData = Double.PositiveInfinity;
                double lMaxData = Double.NegativeInfinity;

                for (int lAlt = 0; lAlt < aAlternatives.AltCount; lAlt++)
                {
                    // Reads alternative lAlt's value for the attribute through the two-argument
                    // indexer.
                    DexiValue lValue = aAlternatives[lAlt, aAttribute];
                    // Undefined values are skipped. A defined value adds its LowFloat to the
                    // minimum and its HighFloat to the maximum, so a value covering an interval
                    // widens the range on both sides; for example, [2,2], [1,3] and [5,5] give 1
                    // to 5.
                    if (DexiValue.MetaClass.Instance.ValueIsDefined(lValue))
                    {
                        lMinData = System.Math.Min(lMinData, lValue.LowFloat);
                        lMaxData = System.Math.Max(lMaxData, lValue.HighFloat);
                    }
                }

                // True only when at least one defined value was seen and neither bound came out
                // NaN.
                fDefined = (!Double.IsInfinity(lMinData) && !Double.IsInfinity(lMaxData) && 
                           !Double.IsNaN(lMinData) && !Double.IsNaN(lMaxData));

                if (fDefined)
                {
                    // MinValue, MaxValue and TickSpacing come from ScaleMaker's NiceMin, NiceMax
                    // and TickSpacing, not from the raw data bounds.
                    ScaleMaker lScaleMaker = new ScaleMaker(lMinData, lMaxData);
                    fMinValue = lScaleMaker.NiceMin;
                    fMaxValue = lScaleMaker.NiceMax;
                    fTickSpacing = lScaleMaker.TickSpacing;
                    fTicks = new System.Collections.Generic.List<String>();
                    double lValue = fMinValue;
                    // The 1e-12 slack lets the last tick at MaxValue through despite rounding in
                    // the repeated addition; for example, MinValue 0, MaxValue 1 and spacing 0.25
                    // give five ticks.
                    while (lValue < fMaxValue + 1e-12)
                    {
                        fTicks.Add(Utils.FltToStr(lValue, 2, true));
                        lValue += fTickSpacing;                        
                    }
                }
            }
            
        }

        public DexiAttribute Attribute
        {
            get
            {
                return fAttribute;
            }
        }

        public bool Defined
        {
            get
            {
                return fDefined;
            }
        }

        public double MinValue
        {
            get
            {
                return fMinValue;
            }
        }

        public double MaxValue
        {
            get
            {
                return fMaxValue;
            }
        }

        public List<String> Ticks
        {
            get
            {
                return fTicks;
            }
        }

        /// <summary>
        /// Reads fTicks directly, which is null when Defined is false, so check Defined first.
        /// </summary>
        public int TickCount
        {
            get
            {
                return fTicks.Count;
            }
        }

        public double TickSpacing
        {
            get
            {
                return fTickSpacing;
            }
        }

    }

    /// <summary>
    /// Lists the values of one alternative as three parallel arrays: position k holds an index, the
    /// plotted value and its membership.
    /// </summary>
    public class AltValueInfo
    {

        public int[] Indices;
        public double[] Values;
        public double[] Memberships;

        /// <summary>
        /// A single crisp number: one entry with index 0, value aFloat and membership 1.
        /// </summary>
        public AltValueInfo(double aFloat)
            : base() 
        {
            Indices = Utils.NewIntArray(1, 0);
            Values = Utils.NewFltArray(1, aFloat);
            Memberships = Utils.NewFltArray(1, 1);
        }

        /// <summary>
        /// Keeps only those of the first aCount distribution positions whose membership is greater
        /// than 0; zero and negative entries are dropped. For example, memberships 0, 0.4, 1 with
        /// aCount 3 give Indices [1, 2], Values [1.0, 2.0] and Memberships [0.4, 1].
        /// </summary>
        public AltValueInfo(Distribution aDistr, int aCount)
            : base()
        {
            int lIndex;
            double lValue;

            // The first pass counts the positive entries so that the three arrays get their exact
            // length before the second pass fills them.
            int lLen = 0;            
            for (int i = 0; i < aCount; i++)
            {
                lValue = aDistr.GetDistribution(i);                
                if (lValue > 0)
                    lLen++;
            }
            Indices = new int[lLen];
            Values = new double[lLen];
            Memberships = new double[lLen];
            
            lIndex = 0;            
            for (int i = 0; i < aCount; i++)
            {
                lValue = aDistr.GetDistribution(i);
                if (lValue > 0)
                {
                    Indices[lIndex] = i;
                    // For a distribution, the value is the scale index itself, converted to
                    // double.
                    Values[lIndex] = i;
                    Memberships[lIndex] = lValue;
                    lIndex++;
                }
            }
        }

        /// <summary>
        /// Returns 0 when Indices is null. Both constructors assign it, so this happens only if a
        /// caller sets the public field to null.
        /// </summary>
        public int Count
        {
            get
            {
                return (Indices != null) ? Indices.Length : 0;
            }
        }

    }

    /// <summary>
    /// Pairs an alternative index with a point index, exactly as passed to
    /// ScatterPoints.IncludePoint.
    /// </summary>
    public class ScatterAlternative
    {

        private int fAlternative;
        private int fPointIndex;

        public ScatterAlternative(int aAlt, int aPoint)
            : base()    
        {
            fAlternative = aAlt;
            fPointIndex = aPoint;
        }

        public int Alternative
        {
            get
            {
                return fAlternative;
            }
        }

        public int PointIndex
        {
            get
            {
                return fPointIndex;
            }
        }

    }

    /// <summary>
    /// One distinct coordinate pair of a scatter chart, together with every alternative entry added
    /// at it, in insertion order.
    /// </summary>
    public class ScatterPoint
    {

        private double fValueX;
        private double fValueY;
        private List<ScatterAlternative> fAlternatives;

        public ScatterPoint(double aValueX, double aValueY)
            : base() 
        {
            fValueX = aValueX;
            fValueY = aValueY;
            fAlternatives = new List<ScatterAlternative>();
        }

        public void AddAlternative(int aAlt, int aPoint)
        {
            fAlternatives.Add(new ScatterAlternative(aAlt, aPoint));
        }

        public double ValueX
        {
            get
            {
                return fValueX;
            }
        }

        public double ValueY
        {
            get
            {
                return fValueY;
            }
        }

        public List<ScatterAlternative> Alternatives
        {
            get
            {
                return fAlternatives;
            }
        }


    }

    /// <summary>
    /// Collects scatter points so that entries whose coordinates agree within Tolerance share one
    /// ScatterPoint. That point's Alternatives then lists every entry at that spot.
    /// </summary>
    public class ScatterPoints
    {

        private List<ScatterPoint> fPointList;
        private double fTolerance = 1.0E-12;

        public ScatterPoints() : base()
        {
            fPointList = new List<ScatterPoint>();
        }

        /// <summary>
        /// Linear search in insertion order. A point matches only when both X and Y differ by
        /// strictly less than Tolerance, and the first match wins. It returns null when nothing
        /// matches. With the default 1e-12, (1.0, 2.0) matches (1.0 + 1e-13, 2.0) but not (1.0 +
        /// 1e-11, 2.0).
        /// </summary>
        public ScatterPoint FindPoint(double aValueX, double aValueY)
        {
            ScatterPoint lResult = null;
            if (fPointList != null)
                foreach (var lPoint in fPointList)
                {
                    var lDif = lPoint.ValueX - aValueX;
                    if (Math.Abs(lDif) < fTolerance)
                    {
                        lDif = lPoint.ValueY - aValueY;
                        if (Math.Abs(lDif) < fTolerance)
                        {
                            lResult = lPoint;
                            break;
                        }
                    }
                }
            return lResult;
        }
        
        /// <summary>
        /// Reuses a matching point or appends a new one at the exact coordinates given, then adds
        /// the entry. Calling twice with the same arguments adds two identical entries.
        /// </summary>
        public void IncludePoint(double aValueX, double aValueY, int aAlt, int aPoint)
        {

            ScatterPoint lPoint = this.FindPoint(aValueX, aValueY);
            if (lPoint == null)
            {
                lPoint = new ScatterPoint(aValueX, aValueY);
                fPointList.Add(lPoint);
            }
            lPoint.AddAlternative(aAlt, aPoint);
        }

        public List<ScatterPoint> PointList
        {
            get
            {
                return fPointList;
            }
        }

        /// <summary>
        /// A change affects only later lookups; points already created stay merged or separate as
        /// they were.
        /// </summary>
        public double Tolerance
        {
            get
            {
                return fTolerance;
            }
            set
            {
                fTolerance = value;
            }
        }

    }

    /// <summary>
    /// Settings for charts of a function of several arguments, where two arguments form the plotted
    /// axes and every other argument is held at one value index per chart.
    /// </summary>
    public class DexiFunct3DChartParameters
    {

        /// <summary>
        /// Default rotations in degrees, restored by ResetRotation and applied by both
        /// constructors.
        /// </summary>
        private double fDefHorizontal = 225;
        private double fDefVertical = 15;

        /// <summary>
        /// Number of values of each argument. Its length is Args, which sizes fMatch and fReversed.
        /// </summary>
        private int[] fDimension;
        /// <summary>
        /// Indices of the arguments on the two axes. Setting either one through its property
        /// rebuilds fMatch.
        /// </summary>
        private int fAtt1Idx;
        private int fAtt2Idx;
        private bool fRev0;
        /// <summary>
        /// One flag per argument, allocated by the constructors. It can only be changed through the
        /// array that Reversed returns, because that property has no setter.
        /// </summary>
        private bool[] fReversed;
        /// <summary>
        /// Holds one entry per argument: -1 marks the first axis argument and -2 the second. A
        /// value of 0 or more is the value index that argument is fixed at for the current chart.
        /// </summary>
        private int[] fMatch;
        /// <summary>
        /// Rotation in degrees.
        /// </summary>
        private double fHorizontalRotation;
        /// <summary>
        /// Rotation in degrees.
        /// </summary>
        private double fVerticalRotation;
        private ImgBorder fBorder;
        private ColorInfo fBackgroundColorInfo;
        private ColorInfo fAreaColorInfo;
        private ColorInfo fBadColorInfo;
        private ColorInfo fNeutralColorInfo;
        private ColorInfo fGoodColorInfo;
        private ColorInfo fNotEnteredColorInfo;
        private FontInfo fAttFontInfo;
        private FontInfo fValFontInfo;
        private double fLineWidth;
        private int fAttGap; // attribute names under grid
        private int fScaleGap; // text above points and lines
        private int fValGap; // vertical axis and its values
        private int fTickLength; // tick length on axis
        private int fPointRadius;
        /// <summary>
        /// Width of the pillar in pillar chart.
        /// </summary>
        private int fPillarWidth;

        // OverlayX - transparent charts placed over one another 
        private bool fOverlayLinear;
        private bool fOverlayMultilinear;
        private bool fOverlayQQ;
        private bool fOverlayQQ2;

        /// <summary>
        /// Goes through ResetMatch, so changing an axis sends every fixed argument back to value 0.
        /// </summary>
        private void SetAtt1Idx(int aIdx)
        {
            fAtt1Idx = aIdx;
            this.ResetMatch();
        }

        private void SetAtt2Idx(int aIdx)
        {
            fAtt2Idx = aIdx;
            this.ResetMatch();
        }

        /// <summary>
        /// fDimension and both axis indices must be set before ResetMatch, which sizes fMatch from
        /// Args and marks the axes. For Dimension [3, 4, 2], Match becomes [-1, -2, 0].
        /// </summary>
        public DexiFunct3DChartParameters(int[] aDimension)
            : base()
        {
            // The assertion runs only in debug builds. Without it, a null array gives Args 0 with
            // an empty Match and Reversed. A single-argument array leaves axis index 1 unmarked.
            Debug.Assert((aDimension != null) && (aDimension.Length >= 2), "(length(aDimension) >= 2)");
            fDimension = aDimension;
            fAtt1Idx = 0;
            fAtt2Idx = 1;
            this.ResetMatch();
            fRev0 = false;
            // Sized from aDimension with every flag false; the null guard matters only when the
            // assertion is compiled out.
            fReversed = Utils.NewBoolArray((aDimension != null) ? aDimension.Length : 0, false);
            this.ResetRotation();
            fBorder = new ImgBorder(10, 10, 10, 10);
            fBackgroundColorInfo = new ColorInfo("FFFFFF");
            fAreaColorInfo = new ColorInfo("FFFFFF");
            fBadColorInfo = new ColorInfo("FF0000");
            fNeutralColorInfo = new ColorInfo("000080");
            fGoodColorInfo = new ColorInfo("008000");
            fNotEnteredColorInfo = new ColorInfo("808080");
            fAttFontInfo = FontInfo.DefaultFont();
            fValFontInfo = FontInfo.DefaultFont();
            fLineWidth = 2;
            fAttGap = 5;
            fScaleGap = 5;
            fValGap = 5;
            fTickLength = 5;
            fPointRadius = 5;
            fPillarWidth = 3;
            fOverlayLinear = false;
            fOverlayMultilinear = false;
            fOverlayQQ = false;
            fOverlayQQ2 = false;
        }

        /// <summary>
        /// Copies dimension, axis indices and reversal flags into new arrays. Match is rebuilt by
        /// ResetMatch and the rotation reset to the defaults, so the copy starts at the first chart
        /// with the default view, whatever the source showed.
        /// </summary>
        public DexiFunct3DChartParameters(DexiFunct3DChartParameters aParameters)
            : base()
        {
            fDimension = Utils.CopyIntArray(aParameters.Dimension, 0, -1);
            fAtt1Idx = aParameters.Att1Idx;
            fAtt2Idx = aParameters.Att2Idx;
            this.ResetMatch();
            fRev0 = aParameters.Rev0;
            fReversed = Utils.CopyBoolArray(aParameters.Reversed, 0, -1);            
            this.ResetRotation();
            fBorder = new ImgBorder(aParameters.Border);
            fBackgroundColorInfo = new ColorInfo(aParameters.BackgroundColorInfo);
            fAreaColorInfo = new ColorInfo(aParameters.AreaColorInfo);
            fBadColorInfo = new ColorInfo(aParameters.BadColorInfo);
            fNeutralColorInfo = new ColorInfo(aParameters.NeutralColorInfo);
            fGoodColorInfo = new ColorInfo(aParameters.GoodColorInfo);
            fNotEnteredColorInfo = new ColorInfo(aParameters.NotEnteredColorInfo);
            fAttFontInfo = new FontInfo(aParameters.AttFontInfo);
            fValFontInfo = new FontInfo(aParameters.ValFontInfo);
            fLineWidth = aParameters.LineWidth;
            fAttGap = aParameters.AttGap;
            fScaleGap = aParameters.ScaleGap;
            fValGap = aParameters.ValGap;
            fTickLength = aParameters.TickLength;
            fPointRadius = aParameters.PointRadius;
            fPillarWidth = aParameters.PillarWidth;
            fOverlayLinear = aParameters.OverlayLinear;
            fOverlayMultilinear = aParameters.OverlayMultilinear;
            fOverlayQQ = aParameters.OverlayQQ;
            fOverlayQQ2 = aParameters.OverlayQQ2;
        }

        /// <summary>
        /// Assigns both indices, then rebuilds Match once. If the two indices are equal, ResetMatch
        /// writes -2 over -1 at that position.
        /// </summary>
        public void SetAttIndices(int aIdx1, int aIdx2)
        {
            fAtt1Idx = aIdx1;
            fAtt2Idx = aIdx2;
            this.ResetMatch();
        }

        public void SetRotation(double aHorizontal, double aVertical)
        {
            fHorizontalRotation = aHorizontal;
            fVerticalRotation = aVertical;
        }

        /// <summary>
        /// Restores 225 degrees horizontal and 15 degrees vertical.
        /// </summary>
        public void ResetRotation()
        {
            this.SetRotation(fDefHorizontal, fDefVertical);
        }

        /// <summary>
        /// Rebuilds Match as all zeros of length Args, then marks the axis arguments. An axis index
        /// outside 0 to Args-1 is simply not marked.
        /// </summary>
        public void ResetMatch()
        {
            fMatch = Utils.NewIntArray(this.Args, 0);
            if ((0 <= fAtt1Idx) && (fAtt1Idx < this.Args))                        
                fMatch[fAtt1Idx] = -1;
            if ((0 <= fAtt2Idx) && (fAtt2Idx < this.Args))
                fMatch[fAtt2Idx] = -2;
        }

        /// <summary>
        /// Steps to the next combination of fixed values like an odometer, skipping axis positions.
        /// For example, Dimension [3, 4, 2, 3] with Match [-1, -2, 1, 0] becomes [-1, -2, 0, 1].
        /// After the last combination every fixed value wraps to 0, so the charts cycle.
        /// </summary>
        public void NextChart()
        {
            for (int lIdx = 0; lIdx < ((fMatch != null) ? fMatch.Length : 0); lIdx++)
                if (fMatch[lIdx] >= 0)
                {                                        
                    fMatch[lIdx] = fMatch[lIdx] + 1;
                    // Reaching the argument's Dimension wraps it to 0 and lets the loop carry into
                    // the next fixed argument. Otherwise the loop stops after this one step.
                    if (fMatch[lIdx] >= fDimension[lIdx])
                        fMatch[lIdx] = 0;
                    else
                        break;                    
                }
        }

        /// <summary>
        /// Mirror of NextChart: it decrements the first fixed argument and, when that drops below
        /// 0, sets it to its last value and borrows from the next one. From [-1, -2, 0, 1] with
        /// Dimension [3, 4, 2, 3], it gives [-1, -2, 1, 0].
        /// </summary>
        public void PrevChart()
        {
            for (int lIdx = 0; lIdx < ((fMatch != null) ? fMatch.Length : 0); lIdx++)
                if (fMatch[lIdx] >= 0)
                {
                    fMatch[lIdx] = fMatch[lIdx] - 1;
                    if (fMatch[lIdx] < 0)
                    {
                        // Math.Max keeps the value at 0 when an argument has Dimension 0.
                        fMatch[lIdx] = Math.Max(0, fDimension[lIdx] - 1);
                    }
                    else
                        break;
                }
        }

        /// <summary>
        /// Swaps the two axis indices without rebuilding Match, so the -1 and -2 markers stay where
        /// they were. ArgsMatch treats both markers alike, so its results don't change.
        /// </summary>
        public void ExchangeArguments()
        {
            Utils.SwapInt(ref fAtt1Idx, ref fAtt2Idx);
        }

        /// <summary>
        /// Returns true when aArgs has the same length as Match and agrees with it at every fixed
        /// position; axis positions accept any value. For Match [-1, -2, 1], args [0, 3, 1] match
        /// and [0, 3, 0] do not. Two null or empty arrays match.
        /// </summary>
        public Boolean ArgsMatch(int[] aArgs)
        {
            Boolean lResult = false;

            // Mismatched lengths fail at once, which also keeps the loop below within fMatch's
            // bounds.
            if (((aArgs != null) ? aArgs.Length : 0) != ((fMatch != null) ? fMatch.Length : 0)) 
                return lResult;

            for (int lIdx = 0; lIdx < ((aArgs != null) ? aArgs.Length : 0); lIdx++)
                if ((fMatch[lIdx] >= 0) && (fMatch[lIdx] != aArgs[lIdx]))
                    return lResult;

            lResult = true;
            return lResult;
        }



        public int[] Dimension
        {
            get
            {
                return fDimension;
            }
        }

        /// <summary>
        /// Number of arguments; this is 0 when there is no Dimension array.
        /// </summary>
        public int Args
        {
            get
            {
                return (fDimension != null) ? fDimension.Length : 0;
            }
        }

        public int Att1Idx
        {
            get
            {
                return fAtt1Idx;
            }
            set
            {
                this.SetAtt1Idx(value);
            }
        }

        public int Att2Idx
        {
            get
            {
                return fAtt2Idx;
            }
            set
            {
                this.SetAtt2Idx(value);
            }
        }

        public bool Rev0
        {
            get
            {
                return fRev0;
            }
            set
            {
                fRev0 = value;
            }
        }

        public bool[] Reversed
        {
            get
            {
                return fReversed;
            }
        }

        public int[] Match
        {
            get
            {
                return fMatch;
            }
            // Replaces the array as given, with no check of its length or markers. NextChart,
            // PrevChart and ArgsMatch then work on the new array.
            set
            {
                fMatch = value;
            }
        }

        public double HorizontalRotation
        {
            get
            {
                return fHorizontalRotation;
            }
            set
            {
                fHorizontalRotation = value;
            }
        }

        public double VerticalRotation
        {
            get
            {
                return fVerticalRotation;
            }
            set
            {
                fVerticalRotation = value;
            }
        }

        public ImgBorder Border
        {
            get
            {
                return fBorder;
            }
            set
            {
                fBorder = value;
            }
        }

        public ColorInfo BackgroundColorInfo
        {
            get
            {
                return fBackgroundColorInfo;
            }
            set
            {
                fBackgroundColorInfo = value;
            }
        }

        public ColorInfo AreaColorInfo
        {
            get
            {
                return fAreaColorInfo;
            }
            set
            {
                fAreaColorInfo = value;
            }
        }

        public ColorInfo BadColorInfo
        {
            get
            {
                return fBadColorInfo;
            }
            set
            {
                fBadColorInfo = value;
            }
        }

        public ColorInfo NeutralColorInfo
        {
            get
            {
                return fNeutralColorInfo;
            }
            set
            {
                fNeutralColorInfo = value;
            }
        }

        public ColorInfo GoodColorInfo
        {
            get
            {
                return fGoodColorInfo;
            }
            set
            {
                fGoodColorInfo = value;
            }
        }

        public ColorInfo NotEnteredColorInfo
        {
            get
            {
                return fNotEnteredColorInfo;
            }
            set
            {
                fNotEnteredColorInfo = value;
            }
        }

        public FontInfo AttFontInfo
        {
            get
            {
                return fAttFontInfo;
            }
            set
            {
                fAttFontInfo = value;
            }
        }

        public FontInfo ValFontInfo
        {
            get
            {
                return fValFontInfo;
            }
            set
            {
                fValFontInfo = value;
            }
        }

        public double LineWidth
        {
            get
            {
                return fLineWidth;
            }
            set
            {
                fLineWidth = value;
            }
        }

        public int AttGap
        {
            get
            {
                return fAttGap;
            }
            set
            {
                fAttGap = value;
            }
        }

        public int ScaleGap
        {
            get
            {
                return fScaleGap;
            }
            set
            {
                fScaleGap = value;
            }
        }

        public int ValGap
        {
            get
            {
                return fValGap;
            }
            set
            {
                fValGap = value;
            }
        }

        public int TickLength
        {
            get
            {
                return fTickLength;
            }
            set
            {
                fTickLength = value;
            }
        }

        public int PointRadius
        {
            get
            {
                return fPointRadius;
            }
            set
            {
                fPointRadius = value;
            }
        }
        
        public int PillarWidth
        {
            get
            {
                return fPillarWidth;
            }
            set
            {
                fPillarWidth = value;
            }
        }

        public bool OverlayLinear
        {
            get
            {
                return fOverlayLinear;
            }
            set
            {
                fOverlayLinear = value;
            }
        }

        public bool OverlayMultilinear
        {
            get
            {
                return fOverlayMultilinear;
            }
            set
            {
                fOverlayMultilinear = value;
            }
        }

        public bool OverlayQQ
        {
            get
            {
                return fOverlayQQ;
            }
            set
            {
                fOverlayQQ = value;
            }
        }

        public bool OverlayQQ2
        {
            get
            {
                return fOverlayQQ2;
            }
            set
            {
                fOverlayQQ2 = value;
            }
        }

    }

}
