using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report on model's attributes and functions, using DEXi's report parameters (see Tools->Report->Settings.
    /// This is meant to serve as a kind of a legacy replacement for the old DEXi model report.
    /// NOTE!!! DexiM's arrangement regarding DEXi's report parameters is not perfect.
    /// </summary>
    public class DexiSingleFunctionReport: DexiAttributeReport
    {
        /// <summary>
        /// Only the type string differs from DexiAttributeReport; content is governed entirely by
        /// the inherited parameters.
        /// </summary>
        protected override string GetReportType() {return "FUNCTION";}

        public DexiSingleFunctionReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null): base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiSingleFunctionReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null): base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiSingleFunctionReport
}
