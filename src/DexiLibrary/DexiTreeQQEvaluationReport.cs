/*
 * Tree report that shows offset-based evaluation results, with one table per group of columns.
 * MakeReport splits the prepared columns into groups by Parameters.MaxColumns. For each group it
 * evaluates the columns with Model.EvaluateWithOffsets, stores the result in fAlternatives, and
 * then writes the title, columns, header and attribute rows. TabAtt reads fAlternatives, so it
 * only works inside that loop. Rows are written only for attributes with a discrete scale.
 */
using System.Collections.Generic;
using System.Diagnostics;

using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with evaluation results in tree-like representation.
    /// </summary>
    public class DexiTreeQQEvaluationReport: DexiTreeReport
    {
        /// <summary>
        /// Holds the evaluations of the current column group. It is replaced for each group, so
        /// after MakeReport it holds the last group.
        /// </summary>
        private List<DexiOffAlternative> fAlternatives;

        protected override string GetReportType()
        {
            return "TREEEVALQQ";
        }

        protected override bool AttributeRestricted(DexiAttribute aAtt)
        {
            // Besides the base restriction, excludes attributes with no scale or with a scale that
            // is not a DexiDiscreteScale.
            return base.AttributeRestricted(aAtt) || aAtt?.Scale == null || aAtt?.Scale as DexiDiscreteScale == null;
        }

        protected override string MakeTitle(int[] aColumns)
        {
            // The columns are ignored here, so every group gets the same title, or null when
            // titles are turned off.
            return Parameters.MakeTitle ? "Qualitative-Quantitative evaluation results" : null;
        }

        protected override void TabAtt(RptTable aTable, int[] aColumns, DexiAttribute aAtt)
        {
            // A skipped attribute gets no row, but the recursion below still visits its inputs, so
            // their rows can still appear.
            if (Parameters.IsSelected(aAtt) && !AttributeRestricted(aAtt))
            {
                // start the new row, write attribute name
                RptRow lRow = aTable.NewRow();
                RptCell lCell = lRow.NewCell();
                WrTreeAttribute(lCell, aAtt, fIncludeTreeIndent);

                // process on all columns (alternatives)

                for (int j = 0; j <= fAlternatives.Count - 1; j++)
                {
                    lCell = lRow.NewCell();
                    // The loop runs to fAlternatives.Count and indexes aColumns with the same j,
                    // pairing the two by position. A negative column code writes "Undefined"
                    // instead of a value.
                    int i = aColumns[j];
                    if (i >= 0)
                        // writes the option value in the (current) table
                        lCell.Wr(fScaleStrings.ValueOnScaleComposite(
                            fAlternatives[j].AsIntOffsets(aAtt), aAtt.Scale));
                    else
                        lCell.Wr("Undefined");
                }
            }

            // recursive descent
            for (int i = 0; i < aAtt.InpCount; i++) TabAtt(aTable, aColumns, aAtt[i]);
        }

        public override void MakeReport(bool aClear = true)
        {
            Debug.Assert(Model != null, "(Model <> nil)");
            BeginReport(aClear); // initialization

            // Columns are always taken from the selected columns here, unlike the base MakeReport,
            // which does so only for two report types.
            Columns = Parameters.SelectedColumns;
            int[] lColumns = PrepareColumns(Columns);

            // break columns if necessary
            List<int[]> lBrokenColumns = BreakColumns(lColumns, Parameters.MaxColumns);
            // An empty group list ends the report right after initialization; a null list also
            // skips the loop below.
            if (lBrokenColumns?.Count == 0) return; // nothing to evaluate, bail out

            // calculate evaluation results
            if (lBrokenColumns != null)
                foreach (int[] cs in lBrokenColumns)
                {
                    // Evaluation runs per group before TabAtt, which reads these results.
                    fAlternatives = Model.EvaluateWithOffsets(cs);

                    // TITLE + create the main section
                    string lTitle = MakeTitle(cs);
                    RptSection lMainSec = Report.NewSection(lTitle, Report.SectionBreak);
                    lMainSec.NewLine(1).Wr(lTitle, FormatSection);
                    lMainSec.NewLine(1);

                    // create the table
                    RptTable lTable = lMainSec.NewTable(lTitle);

                    // column names
                    TabColumns(lTable, cs);

                    // table header
                    TabHead(lTable, cs);

                    // go through all the attributes and evaluate them at all alternatives
                    List<DexiAttribute> lAtts = Rooted(Root);
                    if (lAtts != null)
                        foreach (DexiAttribute a in lAtts) TabAtt(lTable, cs, a);

                    lMainSec.NewLine(1);
                }
        } // MakeReport

        /// <summary>
        /// Returns the last evaluated group; it is null until MakeReport has evaluated at least one
        /// group.
        /// </summary>
        public List<DexiOffAlternative> Alternatives
        {
            get { return fAlternatives; }
        }

        public DexiTreeQQEvaluationReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiTreeQQEvaluationReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiTreeQQEvaluationReport
}
