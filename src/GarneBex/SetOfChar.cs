/*
 * Keeps a set of characters as a string and answers membership with a linear IndexOf search.
 * Equality is mutual containment, so character order and repeated characters don't matter. Include
 * and Exclude accept enumerables or other sets and work one character at a time.
 */
namespace GarneBex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class SetOfChar
    {
        private string fChars;

        public static bool EqualSets(SetOfChar aSet1, SetOfChar aSet2)
        {
            // The same reference, including both null, counts as equal; otherwise each set must
            // contain every character of the other, so "ab" equals "bba".
            return ((object)aSet1 == (object)aSet2) || (Utils.BothNonNil(aSet1, aSet2) && aSet1.fChars.All(aSet2.Contains) && aSet2.fChars.All(aSet1.Contains));
        }

        public static SetOfChar CopySet(SetOfChar aSet)
        {
            if (aSet == null)
                return null;
            else
                return new SetOfChar(aSet);
        }

        public SetOfChar()
        {
            fChars = "";
        }

        public SetOfChar(SetOfChar aSet)
        {
            // Sharing the string is enough because strings are immutable, so any later change to
            // this set must assign a new string to fChars.
            fChars = aSet.fChars;
        }

        public SetOfChar(IEnumerable<char> aChars) : this()
        {
            this.Include(aChars);
        }

        public SetOfChar(string aString)
        {
            // The string is taken as given, so it may hold repeats; Contains and EqualSets ignore
            // them.
            fChars = aString;
        }

        public void Include(SetOfChar aSet)
        {
            this.Include(aSet.fChars.ToCharArray());
        }

        public void Include(IEnumerable<char> aChars)
        {
            if (aChars != null)
                foreach (var c in aChars)
                    this.Include(c);
        }

        public void Exclude(SetOfChar aSet)
        {
            this.Exclude(aSet.fChars.ToCharArray());
        }

        public void Exclude(IEnumerable<char> aChars)
        {
            if (aChars != null)
                foreach (var c in aChars)
                    this.Exclude(c);
        }

        public bool Contains(char aChar)
        {
            return fChars.IndexOf(aChar, 0) >= 0;
        }

        public string Chars
        {
            get { return fChars; }
        }
    }
}
