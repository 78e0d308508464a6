using System;
using System.Collections.Generic;
using System.Diagnostics;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with scales, functions, option sets, etc., related to attributes.
    /// </summary>
    public class DexiAttributeReport: DexiReport
    {
        protected override string GetReportType() {return "ATTRIBUTE";}

        /// <summary>
        /// Creates the title for the report.
        /// </summary>
        protected string MakeTitle()
        {
            if (!Parameters.MakeTitle) return null;
		    // TruePos picks the single selected item among description, scale and function; any
		    // other combination falls back to the generic title.
		    switch (TruePos(Parameters.AttDescription, Parameters.AttScale, Parameters.AttFunction))
            {
                case 0: return "Attribute descriptions";
                case 1: return "Scales";
                case 2: return "Function summary";
                default: return "Attribute information";
            }
        } // MakeTitle

        /// <summary>
        /// Tabulates the information the attribute.
        /// </summary>
        protected void TabAtt(RptSection aSection, DexiAttribute aAtt)
        {
            // process attribute + parameters
            if (aAtt != null && Parameters.IsSelected(aAtt))
            {
                // subsection for current attribute
                RptSection lSec = aSection.NewSection(
                    string.Format("Attribute {0}",aAtt.Name), Model.Settings.SectionBreak);

                // write the attribute name and description
                if (Parameters.AttName) WrName(lSec, aAtt, "Attribute");
                // The scale and function writers below also respect their own flags, so any subset
                // of the four parts can be reported.
                if (Parameters.AttDescription) WrDescription(lSec, aAtt);

                // write the attribute's scale
                if (Parameters.AttScale) WrScale(lSec, aAtt);

                // write the attribute's function (tabular only!)
                if (Parameters.AttFunction && aAtt.IsAggregate) WrFunction(lSec, aAtt, Parameters.Funct);
            }

            // recursive descent to input attributes
            for (int i = 0; i < aAtt.InpCount; i++) TabAtt(aSection, aAtt[i]);
        } // tabAtt

        public override void MakeReport(bool aClear = true)
        {
            Debug.Assert(Model != null, "(Model <> nil)");
            BeginReport(aClear); // initialization

            // title
            string lTitle = MakeTitle();

            // create the main section
            RptSection lMainSec = Report.NewSection(lTitle, Report.SectionBreak);
            // When MakeTitle is off, the section still exists but its title is null and no heading
            // line is written.
            if (Parameters.MakeTitle)
            {
                lMainSec.NewLine(1).Wr(lTitle, FormatSection);
                lMainSec.NewLine(1);
            }

            // go through all the attributes and create the descriptive sections
            List<DexiAttribute> lAtts = Rooted(Root);
            if (lAtts != null)
                foreach (DexiAttribute a in lAtts) TabAtt(lMainSec, a);
        } // MakeReport

        /// <summary>
        /// Root attribute.
        /// </summary>
        public DexiAttribute Root
        {
            get { return Parameters?.Root; }
            set { Parameters.Root = value; }
        }

        public DexiAttributeReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null): base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiAttributeReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null): base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiAttributeReport
}
