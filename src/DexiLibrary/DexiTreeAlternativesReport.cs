using System;
using System.Collections.Generic;

using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// DEXi report with alternatives in tree-like representation.
    /// </summary>
    public class DexiTreeAlternativesReport: DexiTreeReport
    {
        protected override string GetReportType()
        {
            return "ALTERNATIVES";
        }
        
        /// <summary>
        /// Flag that designates the given attribute as restricted.
        /// Restricted attributes are not included in the report.
        /// This is used for restricting reports to basic, non-linked attributes.
        /// </summary>
        protected override bool AttributeRestricted(DexiAttribute aAtt)
        {
            // Only basic attributes that are not linked are listed; aggregates and link copies are
            // excluded.
            return !DexiAttribute.MetaClass.Instance.AttributeIsBasicNonLinked(aAtt);
        }

        /// <summary>
        /// Returns the list of attributes that will be evaluated.
        /// Selects only the essential basic attributes.
        /// </summary>
        protected override List<DexiAttribute> AttributeList(DexiAttribute aRoot)
        {
            List<DexiAttribute> lRoot = base.AttributeList(aRoot);
            // Without an input order the plain rooted list is returned, still filtered row by row
            // in TabAtt.
            if (Model.InputAttributeOrder == null)
                return lRoot; // we are not interested in more details
            else
            {
                // build the list of essential basic attributes
                DexiList<DexiAttribute> lEss = new DexiList<DexiAttribute>();
                if (lRoot != null)
                    foreach (DexiAttribute a in lRoot)
                    {
                        if(!AttributeRestricted(a))
                        {
                            lEss.Add(a);
                        }
                        // add essential inputs of the current attribute, except linked attributes
                        a.CollectInputs(lEss, (DexiAttribute att) => !AttributeRestricted(att));
                    }
                // sort them in the canonical order (as found in InputAttributeOrder) and return
                DexiList<DexiAttribute> lSorted = Model.OrderedInputAttributes();
                List<DexiAttribute> lRes = new List<DexiAttribute>();
                // The result follows the model's canonical input order, and Contains removes
                // duplicates reached through several roots.
                if (lSorted != null)
                    foreach (DexiAttribute a in lSorted)
                        if (lEss.Contains(a)) lRes.Add(a);
                return lRes;
            }
        } // AttributeList

        /// <summary>
        /// This creates the report.
        /// </summary>
        public override void MakeReport(bool aClear = true)
        {
            // Must be set before base.MakeReport, which reads it when writing each attribute row.
            fIncludeTreeIndent = false;
            base.MakeReport(aClear);
        }

        public DexiTreeAlternativesReport(DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aParameters, aFormat)
        {
            // EMPTY
        }

        public DexiTreeAlternativesReport(string aTitle, DexiReportParameters aParameters, DexiReportFormat aFormat = null) : base(aTitle, aParameters, aFormat)
        {
            // EMPTY
        }
    } // DexiTreeAlternativesReport
}
