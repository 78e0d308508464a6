using System.Collections.Generic;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// The attributes and alternatives chosen for output. Both selections start empty.
    /// </summary>
    public class DexiSelection
    {
        protected List<DexiAttribute> fSelectedAttributes = new List<DexiAttribute>();
        protected SetOfInt fSelectedAlternatives = new SetOfInt();

        public List<DexiAttribute> SelectedAttributes => fSelectedAttributes;

        public SetOfInt SelectedAlternatives => fSelectedAlternatives;
    }
}
