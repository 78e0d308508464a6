using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with tree-like representation of the model.
    /// </summary>
    public class DexiTreeAttributeReport: DexiTreeReport
    {
        /// <summary>
        /// Behaves exactly as DexiTreeReport; only the report type string differs.
        /// </summary>
        protected override string GetReportType()
        {
            return "TREEATT";
        }

        public DexiTreeAttributeReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiTreeAttributeReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiTreeAttributeReport
}
