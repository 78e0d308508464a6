using System.Collections.Generic;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// Base of the reports. A report is not an RptReport: it owns one (Report), which MakeReport
    /// fills with sections for an RptFormatter to lay out.
    /// </summary>
    public abstract class DexiReport
    {
        private DexiReportParameters fParameters;
        private DexiReportFormat fFormat;
        private RptReport fReport;
        protected DexiScaleStrings fScaleStrings;

        protected abstract string GetReportType();

        public abstract void MakeReport(bool aClear = true);

        /// <summary>
        /// Clears the report when aClear is set; takes the section break from the model settings
        /// and makes the scale strings for the current parameters.
        /// </summary>
        protected void BeginReport(bool aClear)
        {
            if (aClear) fReport.Clear();
            fReport.SectionBreak = Model.Settings.SectionBreak;
            fScaleStrings = new DexiScaleStrings(false, ValueStringType.Text, Parameters.FltDecimals);
        }

        /// <summary>
        /// The attributes that a report starts from: aRoot, or the model's top attributes when
        /// aRoot is null.
        /// </summary>
        protected List<DexiAttribute> Rooted(DexiAttribute aRoot)
        {
            List<DexiAttribute> lAtts = new List<DexiAttribute>();
            if (aRoot != null)
                lAtts.Add(aRoot);
            else if (Model?.Root != null)
                for (int i = 0; i < Model.Root.InpCount; i++) lAtts.Add(Model.Root[i]);
            return lAtts;
        }

        /// <summary>
        /// Keeps the attribute columns (&lt;0) and the columns of alternatives that the model has.
        /// </summary>
        protected int[] PrepareColumns(int[] aColumns)
        {
            List<int> lColumns = new List<int>();
            if (aColumns != null)
                foreach (int c in aColumns)
                    if (c < Model.AltCount) lColumns.Add(c);
            return lColumns.ToArray();
        }

        /// <summary>
        /// Splits aColumns into consecutive groups of at most aMaxColumns (all in one group when
        /// aMaxColumns &lt;= 0); no columns give no groups.
        /// </summary>
        protected List<int[]> BreakColumns(int[] aColumns, int aMaxColumns)
        {
            List<int[]> lGroups = new List<int[]>();
            if (aColumns == null) return lGroups;
            int lMax = aMaxColumns > 0 ? aMaxColumns : aColumns.Length;
            for (int i = 0; i < aColumns.Length; i += lMax)
                lGroups.Add(aColumns[i..System.Math.Min(i + lMax, aColumns.Length)]);
            return lGroups;
        }

        /// <summary>
        /// Index of the only true flag; -1 when none or more than one is true.
        /// </summary>
        protected int TruePos(params bool[] aFlags)
        {
            int lPos = -1;
            for (int i = 0; i < aFlags.Length; i++)
                if (aFlags[i])
                {
                    if (lPos >= 0) return -1;
                    lPos = i;
                }
            return lPos;
        }

        protected RptFormatSettings AttFormat(DexiAttribute aAtt)
        {
            if (aAtt.IsLinked) return fFormat.FormatAttLink;
            return aAtt.IsAggregate ? fFormat.FormatAttAggregate : fFormat.FormatAttBasic;
        }

        protected string GetAttDescription(DexiAttribute aAtt)
        {
            return aAtt?.Description;
        }

        /// <summary>
        /// Writes the attribute name, after its place in the tree when aIncludeTreeIndent is set.
        /// </summary>
        protected void WrTreeAttribute(RptGroup aGroup, DexiAttribute aAtt, bool aIncludeTreeIndent)
        {
            if (aIncludeTreeIndent) aGroup.Wr(aAtt.TreeIndent());
            aGroup.Wr(aAtt.Name, AttFormat(aAtt));
        }

        protected void WrNameAndDescription(RptGroup aGroup, DexiObject aObject, string aTitle)
        {
            WrName(aGroup, aObject, aTitle);
            WrDescription(aGroup, aObject);
        }

        protected void WrName(RptGroup aGroup, DexiObject aObject, string aTitle)
        {
            RptLine lLine = aGroup.NewLine(1);
            lLine.Wr(aTitle + ": ");
            DexiAttribute lAtt = aObject as DexiAttribute;
            lLine.Wr(aObject.Name, lAtt != null ? AttFormat(lAtt) : RptFormatSettings.BoldFormat);
        }

        /// <summary>
        /// Writes nothing for an empty description.
        /// </summary>
        protected void WrDescription(RptGroup aGroup, DexiObject aObject)
        {
            if (string.IsNullOrEmpty(aObject.Description)) return;
            aGroup.NewLine(1).Wr("Description: " + aObject.Description);
        }

        protected void WrScale(RptGroup aGroup, DexiAttribute aAtt)
        {
            RptLine lLine = aGroup.NewLine(1);
            lLine.Wr("Scale: ");
            lLine.Wr(fScaleStrings.ScaleComposite(aAtt.Scale));
        }

        /// <summary>
        /// Writes the function summary; a tabular function also as a decision table, with
        /// elementary or complex rules as aFunct says.
        /// </summary>
        protected void WrFunction(RptGroup aGroup, DexiAttribute aAtt, DexiReportFunct aFunct)
        {
            RptLine lLine = aGroup.NewLine(1);
            lLine.Wr("Function: ");
            lLine.Wr(aAtt.Funct != null ? aAtt.Funct.FunctString : "Undefined");
            DexiTabularFunction lFunct = aAtt.Funct as DexiTabularFunction;
            if (lFunct == null) return;

            // header: the inputs, then the attribute itself
            RptTable lTable = aGroup.NewTable(aAtt.Name);
            RptRow lRow = lTable.NewRow();
            lRow.Liner(1);
            for (int i = 0; i < lFunct.ArgCount; i++) lRow.NewCell().Wr(aAtt[i].Name, AttFormat(aAtt[i]));
            lRow.NewCell().Wr(aAtt.Name, AttFormat(aAtt));
            lRow.EndLiner();

            if (aFunct == DexiReportFunct.ComplexRules)
                for (int v = 0; v < lFunct.OutValCount; v++)
                    foreach (DexiComplexRule r in lFunct.ComplexRules(v, true))
                    {
                        lRow = lTable.NewRow();
                        for (int i = 0; i < lFunct.ArgCount; i++)
                            lRow.NewCell().Wr(fScaleStrings.ValueOnScaleComposite(new DexiIntInterval(r.Low[i], r.High[i]), aAtt[i].Scale));
                        lRow.NewCell().Wr(fScaleStrings.ValueOnScaleComposite(new DexiIntSingle(v), aAtt.Scale));
                    }
            else
                for (int r = 0; r < lFunct.Count; r++)
                {
                    lRow = lTable.NewRow();
                    for (int i = 0; i < lFunct.ArgCount; i++)
                        lRow.NewCell().Wr(fScaleStrings.ValueOnScaleComposite(new DexiIntSingle(lFunct[i, r]), aAtt[i].Scale));
                    lRow.NewCell().Wr(fScaleStrings.ValueOnScaleComposite(lFunct.get_RuleValue(r), aAtt.Scale));
                }
            aGroup.NewLine(1);
        }

        /// <summary>
        /// The format is copied from aFormat (defaults when null), with the model's file name.
        /// </summary>
        public DexiReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null)
        {
            fParameters = aParameters;
            fFormat = new DexiReportFormat(aFormat, Model);
            fReport = new RptReport();
        }

        public DexiReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : this(aParameters, aFormat)
        {
            fReport.Title = aTitle;
        }

        public DexiModel Model { get { return fParameters?.Model; } }
        public DexiReportParameters Parameters { get { return fParameters; } }
        public RptReport Report { get { return fReport; } }
        public RptFormatSettings FormatSection { get { return fFormat.FormatSection; } }
        public RptFormatSettings FormatTableHead { get { return fFormat.FormatTableHead; } }
    } // DexiReport
}
