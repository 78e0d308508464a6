/*
 * Builds a report with one section holding the model's name and description. MakeReport first
 * initializes the report through BeginReport. It then opens a section titled "Model description",
 * writes that heading between single blank lines, and passes the section to WrNameAndDescription.
 */
using System.Diagnostics;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi model report (name and description).
    /// </summary>
    public class DexiModelReport: DexiReport
    {
        protected override string GetReportType() {return "MODEL";}

        public override void MakeReport(bool aClear = true)
        {
            Debug.Assert(Model != null, "(Model <> nil)");
            // Initialization comes first, so the section below goes into the report prepared for
            // this run. aClear is passed on unchanged.
            BeginReport(aClear); // initialization

            // create the MODEL section
            RptSection lSecMod = Report.NewSection("Model description", Report.SectionBreak);
            lSecMod.NewLine(1)
                .Wr("Model description",FormatSection);
            lSecMod.NewLine(1);
            
            // write model name and description
            WrNameAndDescription(lSecMod, Model, "Model name");
        }

        public DexiModelReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null): base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiModelReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null): base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiModelReport
}
