/*
 * Keeps alternatives in the order they are added, so an alternative's index is its position in
 * that order. The two-index indexer looks the value up on that alternative, which gives null for
 * an attribute it has no value for.
 */
using System.Collections.Generic;

namespace DexiLibrary
{
    /// <summary>
    /// Indexed access to a list of alternatives and their values.
    /// </summary>
    public interface IDexiAlternatives
    {
        int AltCount { get; }
        IDexiAlternative get_Alternative(int aIdx);
        DexiValue this[int aAlt, DexiAttribute aAtt] { get; }
    }

    /// <summary>
    /// A list of alternatives.
    /// </summary>
    public class DexiAlternatives : IDexiAlternatives
    {
        private List<DexiAlternative> fAlternatives = new List<DexiAlternative>();

        public void AddAlternative(DexiAlternative aAlternative)
        {
            fAlternatives.Add(aAlternative);
        }

        public int AltCount { get { return fAlternatives.Count; } }

        public IDexiAlternative get_Alternative(int aIdx)
        {
            return fAlternatives[aIdx];
        }

        /// <summary>
        /// An alternative index outside 0..AltCount-1 throws from the list.
        /// </summary>
        public DexiValue this[int aAlt, DexiAttribute aAtt] { get { return fAlternatives[aAlt][aAtt]; } }
    }
}
