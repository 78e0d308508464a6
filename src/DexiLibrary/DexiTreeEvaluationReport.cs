/*
 * Tree report with the type key TREEEVAL. DexiTreeReport.MakeReport tests for this class and then
 * takes its columns from Parameters.SelectedColumns.
 */
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with evaluation results in tree-like representation.
    /// </summary>
    public class DexiTreeEvaluationReport: DexiTreeReport
    {
        protected override string GetReportType()
        {
            return "TREEEVAL";
        }

        public DexiTreeEvaluationReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiTreeEvaluationReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiTreeEvaluationReport
}
