using System.Collections.Generic;
using System.Diagnostics;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with tabulated evaluation results.
    /// </summary>
    public class DexiTabEvaluationReport: DexiReport
    {
        protected override string GetReportType() {return "TABEVAL";}

        /// <summary>
        /// Prepares the colum headings.
        /// </summary>
        protected void TabColumns(RptTable aTable)
        {
            // first column: alternative name and code
            aTable.AddColumn("Alternative");

            // second column (optional): alternative/case description
            if (Parameters.AltDescription) aTable.AddColumn("Description");

            // subsequent columns: chosen attributes
            List<DexiAttribute> sa =  Parameters.SelectedAttributes;
            // Column order here must match the header in TabHead and the cells in TabAlt: name,
            // optional description, then selected attributes.
            if (sa != null)
                foreach (DexiAttribute a in sa) aTable.AddColumn(a.Name);
        } // tabColumns

        /// <summary>
        /// Writes the table header.
        /// </summary>
        protected void TabHead(RptTable aTable)
        {
            // title row, first column
            RptRow lRow = aTable.NewRow();
            lRow.Liner(1);
            lRow.NewCell().Wr("Alternative", FormatTableHead);
            // write second title column (optional)
            if (Parameters.AltDescription) lRow.NewCell().Wr("Description", FormatTableHead);

            // process other chosen attributes
            List<DexiAttribute> satt = Parameters.SelectedAttributes;
            if (satt != null)
                foreach (DexiAttribute a in satt)
                    lRow.NewCell().Wr(a.Name, AttFormat(a));

            lRow.EndLiner();
        } // tabHead

        /// <summary>
        /// Writes the evaluation results for alternative k.
        /// </summary>
        protected void TabAlt(RptTable aTable, int aAlt)
        {
            // find the alternative/case
            IDexiAlternative lAlt = Model.Alternative(aAlt);

            // write first column
            RptRow lRow = aTable.NewRow();
            RptCell lCell = lRow.NewCell();
            lCell.Wr(lAlt.Name);
            // create second column (optional)
            if (Parameters.AltDescription)
            {
                lCell = lRow.NewCell();
                // This cell exists only with AltDescription on, keeping rows aligned with the
                // optional header column.
                lCell.Wr(lAlt.Description);
            }

            // next columns: evaluation results
            List<DexiAttribute> satt = Parameters.SelectedAttributes;
            if (satt != null)
                // go through selected attributes
                foreach (DexiAttribute a in satt)
                {
                    // writes the option value in the (current) table
                    lCell = lRow.NewCell();
                    // Each alternative gives one row, so the table is transposed relative to the
                    // tree reports.
                    lCell.Wr(fScaleStrings.ValueOnScaleComposite(Model[aAlt, a], a?.Scale));
                }
        } // tabAlt

        public override void MakeReport(bool aClear = true)
        {
            Debug.Assert(Model != null, "(Model <> nil)");
            BeginReport(aClear); // initialization

            // columns for alternative report
            Alternatives = Parameters.SelectedColumns;

            // are there any chosen alternatives? 
            if (Alternatives == null || Alternatives.Length == 0) return; // nothing to evaluate, bail out

            // MAIN section
            string lTitle = "Evaluation table";

            RptSection lMainSec = Report.NewSection(lTitle, Report.SectionBreak);
            lMainSec.NewLine(1)
                .Wr(lTitle, FormatSection);
            lMainSec.NewLine(1);

            // create the table
            RptTable lTable = lMainSec.NewTable(lTitle);

            // initialize columns
            TabColumns(lTable);

            // create table header
            TabHead(lTable);

            // go through all the selected alternatives (columns) 
            if (Alternatives != null)
                foreach (int i in Alternatives)
                    TabAlt(lTable, i);

            lMainSec.NewLine(1);
        } // MakeReport

        /// <summary>
        /// Alternatives shares storage with Parameters.Columns; each value is an alternative index
        /// in the model.
        /// </summary>
        public int[] Alternatives
        {
            get { return Parameters?.Columns; }
            set { Parameters.Columns = value; }
        }

        /// <summary>
        /// Root attribute.
        /// </summary>
        public DexiAttribute Root
        {
            get { return Parameters?.Root; }
            set { Parameters.Root = value; }
        }

        public DexiTabEvaluationReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiTabEvaluationReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiTabEvaluationReport
} // namespace
