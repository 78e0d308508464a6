using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// How attribute reports write a tabular function.
    /// </summary>
    public enum DexiReportFunct
    {
        /// <summary>One row per elementary decision rule.</summary>
        Rules,
        /// <summary>One row per complex rule, covering the rules of each function value.</summary>
        ComplexRules
    }

    /// <summary>
    /// Parameters of the reports: the model reported on and what the reports include.
    /// </summary>
    public class DexiReportParameters
    {
        private DexiModel fModel;
        private List<DexiAttribute> fSelectedAttributes;

        /// <summary>
        /// Reports made with these parameters report on aModel; all its attributes are selected.
        /// </summary>
        public DexiReportParameters(DexiModel aModel)
        {
            fModel = aModel;
            fSelectedAttributes = aModel?.Root?.CollectInputs();
        }

        /// <summary>
        /// A null selection selects every attribute.
        /// </summary>
        public bool IsSelected(DexiAttribute aAtt)
        {
            return fSelectedAttributes == null || fSelectedAttributes.Contains(aAtt);
        }

        public DexiModel Model { get { return fModel; } }

        /// <summary>
        /// Root attribute of reports; null means all the model's top attributes.
        /// </summary>
        public DexiAttribute Root { get; set; }

        /// <summary>
        /// Columns of tree reports: alternative indexes (>= 0), or -1, -2, -3 for attribute
        /// descriptions, scales and functions.
        /// </summary>
        public int[] Columns { get; set; }

        /// <summary>
        /// Indexes of the model's selected alternatives.
        /// </summary>
        public int[] SelectedColumns
        {
            get
            {
                List<int> lColumns = new List<int>();
                if (fModel != null)
                    for (int i = 0; i < fModel.AltCount; i++)
                        if (fModel.get_Selected(i)) lColumns.Add(i);
                return lColumns.ToArray();
            }
        }

        /// <summary>
        /// Attributes included in reports, also the attribute columns of the evaluation table.
        /// </summary>
        public List<DexiAttribute> SelectedAttributes { get { return fSelectedAttributes; } }

        /// <summary>
        /// Most columns in one table of a tree report; 0 or less does not break columns.
        /// </summary>
        public int MaxColumns { get; set; }

        public int FltDecimals { get; set; } = 2;
        public bool MakeTitle { get; set; } = true;
        public bool AttName { get; set; } = true;
        public bool AttDescription { get; set; } = true;
        public bool AttScale { get; set; } = true;
        public bool AttFunction { get; set; } = true;
        public bool AltDescription { get; set; } = true;
        public DexiReportFunct Funct { get; set; } = DexiReportFunct.Rules;
    } // DexiReportParameters
}
