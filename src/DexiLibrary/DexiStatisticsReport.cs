/*
 * Tabulates the model's statistics as a two-column Indicator/Value table. MakeReport fills a
 * StatisticsContext with the new table, a back reference to the report and the statistics from
 * Model.Statistics(). It then passes the context by ref through static helpers. tabStatistics
 * decides which rows appear and at which level, and TabDim adds a right-aligned value cell to the
 * row that tabMisc returns for a label and level. The table and the statistics must be in the
 * context before TabColumns and tabStatistics run.
 */
using System.Diagnostics;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with model's statistics.
    /// </summary>
    public partial class DexiStatisticsReport: DexiReport
    {
        protected override string GetReportType() {return "STATISTICS";}

        public override void MakeReport(bool aClear = true)
        {
            #region declarations
            // specific variables for DexiStatisticsReport
            StatisticsContext lContext = new StatisticsContext();
            // Owner lets the static helpers reach the report's Parameters; the double overload of
            // TabDim reads FltDecimals through it.
            lContext.Owner = this;
            #endregion

            #region frame
            Debug.Assert(Model != null, "(Model <> nil)");

            // Indent is three non-breaking spaces, built by Utils.ChStr, and is kept in the
            // context for the row-writing helpers.
            lContext.Indent = Utils.ChStr(3, '\xA0');
            BeginReport(aClear); // initialization

            // create the MODEL STATISTICS section
            RptSection lSecSt = Report.NewSection("Model statistics", Report.SectionBreak);
            lSecSt.NewLine(1)
                .Wr("Model statistics", FormatSection);
            lSecSt.NewLine(1);

            // create table
            lContext.Table = lSecSt.NewTable("Statistics");
            // Statistics are taken once here, and every row reads the same snapshot.
            lContext.Statistics = Model.Statistics();
            // Both columns are declared before any row is added, so each row fills Indicator first
            // and then Value.
            TabColumns(ref lContext);
            tabStatistics(ref lContext);
            lSecSt.NewLine(1);
            #endregion
        } // MakeReport

        /// <summary>
        /// Initializes the columns of report table
        /// </summary>
        private static void TabColumns(ref StatisticsContext aContext)
        {
            aContext.Table.AddColumn("Indicator");
            aContext.Table.AddColumn("Value");
        } // tabColumns

        /// <summary>
        /// Writes the line consisting of aText and aInt.
        /// </summary>
        private static void TabDim(ref StatisticsContext aContext, string aText, int aValue, int aLev)
        {
            RptRow lRow = tabMisc(ref aContext, aText, aLev);
            RptCell lCell = lRow.NewCell();
            // Integer counts go through Utils.IntToStr and are aligned to the last position, so
            // the figures line up in the Value column.
            lCell.Wr(Utils.IntToStr(aValue));
            lCell.HIntAlign = RptAlign.Last;
        }

        /// <summary>
        /// Writes the line consisting of aText and aValue.
        /// </summary>
        private static void TabDim(ref StatisticsContext aContext, string aText, double aValue, int aLev)
        {
            RptRow lRow = tabMisc(ref aContext, aText, aLev);
            RptCell lCell = lRow.NewCell();
            // Averages arrive as double and select this overload, which formats them with the
            // report's FltDecimals setting.
            lCell.Wr(Utils.FltToStr(aValue, aContext.Owner.Parameters.FltDecimals, false));
            lCell.HIntAlign = RptAlign.Last;
        }

        /// <summary>
        /// Tabulates model statistics.
        /// </summary>
        private static void tabStatistics(ref StatisticsContext aContext)
        {
            // This row carries only a label. Levels nest the rows, for example Functions (0), then
            // Tabular (1), then Average size (2), then Min and Max (3).
            tabMisc(ref aContext, "Model dimensions", 0);
            TabDim(ref aContext, "Depth", aContext.Statistics.Depth, 1);
            // Width figures appear only when there is at least one aggregate attribute; otherwise
            // Model dimensions shows Depth alone.
            if (aContext.Statistics.AggregateAttributes > 0)
            {
                TabDim(ref aContext, "Average width", aContext.Statistics.Width, 1);
                TabDim(ref aContext, "Min", aContext.Statistics.MinWidth, 2);
                TabDim(ref aContext, "Max", aContext.Statistics.MaxWidth, 2);
            }

            TabDim(ref aContext, "Attributes", aContext.Statistics.Attributes, 0);
            // Subcategories with a zero count are left out. For example, a model with 5 basic
            // attributes and nothing else shows Attributes 5 and Basic 5, with no Aggregate or
            // Linked row.
            if (aContext.Statistics.BasicAttributes > 0)
                TabDim(ref aContext, "Basic", aContext.Statistics.BasicAttributes, 1);
            if (aContext.Statistics.AggregateAttributes > 0)
                TabDim(ref aContext, "Aggregate", aContext.Statistics.AggregateAttributes, 1);
            if (aContext.Statistics.LinkedAttributes > 0)
                TabDim(ref aContext, "Linked", aContext.Statistics.LinkedAttributes, 1);

            TabDim(ref aContext, "Scales", aContext.Statistics.Scales, 0);
            if (aContext.Statistics.DiscrScales > 0)
                TabDim(ref aContext, "Discrete", aContext.Statistics.DiscrScales, 1);
            if (aContext.Statistics.ContScales > 0)
                TabDim(ref aContext, "Continuous", aContext.Statistics.ContScales, 1);
            if (aContext.Statistics.UndefScales > 0)
                TabDim(ref aContext, "Undefined", aContext.Statistics.UndefScales, 1);

            TabDim(ref aContext, "Functions", aContext.Statistics.Functions, 0);
            // Rule-size rows sit under Tabular and appear only when at least one tabular function
            // exists.
            if (aContext.Statistics.TabularFunctions > 0)
            {
                TabDim(ref aContext, "Tabular", aContext.Statistics.TabularFunctions, 1);
                TabDim(ref aContext, "Average size", aContext.Statistics.Rules, 2);
                TabDim(ref aContext, "Min", aContext.Statistics.MinRules, 3);
                TabDim(ref aContext, "Max", aContext.Statistics.MaxRules, 3);
            }
            if (aContext.Statistics.DiscretizeFunctions > 0)
                TabDim(ref aContext, "Discretize", aContext.Statistics.DiscretizeFunctions, 1);
            if (aContext.Statistics.UndefFunctions > 0)
                TabDim(ref aContext, "Undefined", aContext.Statistics.UndefFunctions, 1);

            // Alternatives is written unconditionally, even when the count is 0.
            TabDim(ref aContext, "Alternatives", aContext.Statistics.Alternatives, 0);
        } // tabStatistics

        public DexiStatisticsReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiStatisticsReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }

        /// <summary>
        /// Data shared by the table-writing helpers.
        /// </summary>
        private struct StatisticsContext
        {
            /// <summary>
            /// Table receives every row the helpers write.
            /// </summary>
            public RptTable Table;
            public string Indent;
            public DexiStatisticsReport Owner;
            /// <summary>
            /// Statistics is read-only input for tabStatistics.
            /// </summary>
            public DexiModelStatistics Statistics;
        }
    } // DexiStatisticsReport
} // namespace
