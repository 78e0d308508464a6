using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// An alternative seen from outside: its name, description and the value of each attribute.
    /// </summary>
    public interface IDexiAlternative
    {
        string Name { get; }
        string Description { get; }
        DexiValue this[DexiAttribute aAtt] { get; }
    }

    /// <summary>
    /// An alternative: a value for each attribute, null where none is set.
    /// </summary>
    public class DexiAlternative : IDexiAlternative
    {
        private string fName;
        private string fDescription;
        private Dictionary<DexiAttribute, DexiValue> fValues;

        public DexiAlternative(string aName, string aDescription)
        {
            fName = aName;
            fDescription = aDescription;
            fValues = new Dictionary<DexiAttribute, DexiValue>();
        }

        public string Name { get { return fName; } }
        public string Description { get { return fDescription; } }

        public DexiValue this[DexiAttribute aAtt]
        {
            get
            {
                DexiValue result;
                return fValues.TryGetValue(aAtt, out result) ? result : null;
            }
            set { fValues[aAtt] = value; }
        }

        /// <summary>
        /// The copy has its own value table, which refers to the same value objects.
        /// </summary>
        public DexiAlternative Copy()
        {
            var result = new DexiAlternative(fName, fDescription);
            result.fValues = new Dictionary<DexiAttribute, DexiValue>(fValues);
            return result;
        }
    }
}
