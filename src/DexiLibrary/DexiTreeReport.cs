using System;
using System.Collections.Generic;
using System.Diagnostics;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with tree-like representation of the model.
    /// </summary>
    public partial class DexiTreeReport: DexiReport
    {
        /// <summary>
        /// Alternatives reports clear this before building, so their rows are listed flat rather
        /// than indented by tree depth.
        /// </summary>
        protected bool fIncludeTreeIndent = true;

        protected override string GetReportType()
        {
            return "TREE";
        }

        /// <summary>
        /// Flag that designates the given attribute as restricted.
        /// Restricted attributes are not included in the report.
        /// This is used for restricting reports to basic, non-linked attributes.
        /// </summary>
        protected virtual bool AttributeRestricted(DexiAttribute aAtt)
        {
            return false;
        }

        /// <summary>
        /// Creates the title for the report.
        /// </summary>
        protected virtual string MakeTitle(int[] aColumns)
        {
            // check columns
            bool lColAlts = false;
            // Negative column codes stand for attribute properties and non-negative ones for
            // alternative indexes.
            bool lColNonAlts = false;
            if (aColumns != null)
                foreach (int c in aColumns)
                {
                    if (c < 0)
                        lColAlts = true;
                    if (c >= 0)
                        lColNonAlts = true;
                }

            // try to cook a better title than just the "Attribute tree"
            string lTitle = "Attribute tree";
            // For example, columns {0, 2} give "Evaluation results", {-2} gives "Scales", and {-1,
            // 0} keeps "Attribute tree".
            if (lColNonAlts && !lColAlts)
                lTitle = !(this is DexiTreeAlternativesReport) ? "Evaluation results" : "Alternatives";

            // optional subtitles for '-1' columns (descriptions) or '-2' columns (scales) or '-3' columns (functions)
            if (lColAlts && !lColNonAlts && aColumns.Length == 1)
            {
                if (aColumns[0] == -1) lTitle = "Attribute descriptions";
                else if (aColumns[0] == -2) lTitle = "Scales";
                else if (aColumns[0] == -3) lTitle = "Function summary";
            }

            return lTitle;
        } // MakeTitle

        /// <summary>
        /// Prepares the colum headings.
        /// </summary>
        protected void TabColumns(RptTable aTable, int[] aColumns)
        {
            // write column names, one by one
            aTable.AddColumn("Attribute");
            if (aColumns != null)
                foreach (int j in aColumns)
                {
                    string s;
                    // Codes -1, -2 and -3 map to description, scale and function; any other
                    // negative code is labelled "Undefined".
                    if (j < 0)
                    {
                        // columns: Desc, Scale, Funct, etc.
                        if (j == -1) s = "Description";
                        else if (j == -2) s = "Scale";
                        else if (j == -3) s = "Function";
                        else s = "Undefined";
                    }
                    else
                        // alternative columns
                        s = "Alternative " + Utils.IntToStr(j);
                    aTable.AddColumn(s);
                }
        } // TabColumns

        /// <summary>
        /// Writes the table header.
        /// </summary>
        protected void TabHead(RptTable aTable, int[] aColumns)
        {
            // create title row, first column
            RptRow lRow = aTable.NewRow();
            lRow.Liner(1);
            lRow.NewCell().Wr("Attribute", FormatTableHead);

            // process other columns (alternatives)
            foreach (int j in aColumns)
            {
                string s;
                if (j < 0)
                {
                    // columns: Desc, Scale, Funct
                    if (j == -1) s = "Description";
                    else if (j == -2) s = "Scale";
                    else if (j == -3) s = "Function";
                    else s = "Undefined";
                }
                else
                    // alternative columns
                    s = Model.Alternative(j).Name;
                lRow.NewCell().Wr(s, FormatTableHead);
            }
            lRow.EndLiner();
        } // TabHead

        /// <summary>
        /// Tabulates the attribute.
        /// </summary>
        protected virtual void TabAtt(RptTable aTable, int[] aColumns, DexiAttribute aAtt)
        {
            // process attribute
            if (Parameters.IsSelected(aAtt) && !AttributeRestricted(aAtt))
            {
                // start the new row, write attribute name
                RptRow lRow = aTable.NewRow();
                RptCell lCell = lRow.NewCell();
                WrTreeAttribute(lCell, aAtt, fIncludeTreeIndent);

                // process on all columns (alternatives)
                foreach (int j in aColumns)
                {
                    lCell = lRow.NewCell();
                    if (j < 0)
                    {
                        // columns within attributes (without alternatives)
                        if (j == -1)
                            // description
                            lCell.Wr(GetAttDescription(aAtt) ?? "");
                        else if (j == -2)
                            // scale without description
                            lCell.Wr(fScaleStrings.ScaleComposite(aAtt.Scale));
                        else if (j == -3)
                            // function
                            lCell.Wr(!aAtt.IsAggregate ? "" : aAtt.Funct != null ? aAtt.Funct.FunctString : "Undefined");
                        else
                            // user-defined (undefined)
                            lCell.Wr("Undefined");
                    }
                    else
                    {
                        // writes the option value in the (current) table
                        lCell.Wr(fScaleStrings.ValueOnScaleComposite(Model[j, aAtt], aAtt?.Scale));
                    }
                }
            }

            // recursive descent
            for (int i = 0; i < aAtt.InpCount; i++) TabAtt(aTable, aColumns, aAtt[i]);
        } // TabAtt

        /// <summary>
        /// Returns the list of attributes that will be evaluated.
        /// This method may be overriden to change the way attributes are evaluated an listed in the report.
        /// </summary>
        protected virtual List<DexiAttribute> AttributeList(DexiAttribute aRoot)
        {
            return Rooted(aRoot);
        } // AttributeList

        public override void MakeReport(bool aClear = true)
        {
            Debug.Assert(Model != null, "(Model <> nil)");
            BeginReport(aClear); // initialization

            // columns for alternative report
            if (this is DexiTreeAlternativesReport || this is DexiTreeEvaluationReport)
                Columns = Parameters.SelectedColumns;

            // are all the chosen columns <0 ? 
            int[] lColumns = PrepareColumns(Columns);

            // break columns if necessary
            List<int[]> lBrokenColumns = BreakColumns(lColumns, Parameters.MaxColumns);
            // An empty list means nothing to show; a null list also produces no output, since the
            // loop below is skipped.
            if (lBrokenColumns?.Count == 0) return; // nothing to evaluate, bail out

            // one report section for each broken column
            if (lBrokenColumns != null)
                foreach (int[] cs in lBrokenColumns)
                {
                    // TITLE + create the main section
                    string lTitle = MakeTitle(cs);
                    // Each column group gets its own section and table, so wide reports are split
                    // into pages of at most MaxColumns.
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
                    List<DexiAttribute> lAtts = AttributeList(Root);
                    if (lAtts != null)
                        foreach (DexiAttribute a in lAtts) TabAtt(lTable, cs, a);

                    lMainSec.NewLine(1);
                }
        } // MakeReport

        /// <summary>
        /// Root attribute.
        /// </summary>
        public DexiAttribute Root
        {
            get { return Parameters?.Root; }
            set { Parameters.Root = value; }
        }

        public int[] Columns
        {
            get { return Parameters?.Columns; }
            set { Parameters.Columns = value; }
        }

        public DexiTreeReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiTreeReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiTreeReport
}
