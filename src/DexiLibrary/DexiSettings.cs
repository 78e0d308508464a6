namespace DexiLibrary
{
    /// <summary>
    /// Model settings used by reports and by function import and export.
    /// </summary>
    public class DexiSettings
    {
        /// <summary>Page-break mode of report sections.</summary>
        public int SectionBreak { get; set; }
        /// <summary>Form of values in imported and exported function rules.</summary>
        public ValueStringType FncDataType { get; set; } = ValueStringType.Text;
        /// <summary>Whether function operations consider entered rules only.</summary>
        public bool FncEnteredOnly { get; set; }
    }
}
