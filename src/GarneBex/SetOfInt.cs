/*
 * Holds a set of integers in an unsorted array kept in insertion order, searched linearly and
 * regrown by one slot for each added member. Several methods treat the members as positions in
 * some list and renumber them when that list's items are inserted, deleted, swapped or moved,
 * passing each value through the matching Utils helper. IntPair is a plain mutable pair of
 * integers.
 */
namespace GarneBex
{
    using System;
    using System.Collections.Generic;

    public class SetOfInt
    {
        protected int[] fInts;

        public static bool EqualSets(SetOfInt aSet1, SetOfInt aSet2)
        {
            return ((object)aSet1 == (object)aSet2) || (Utils.BothNonNil(aSet1, aSet2) && aSet1.EqualsTo(aSet2));
        }

        public static SetOfInt CopySet(SetOfInt aSet)
        {
            if (aSet == null)
                return null;
            else
                return new SetOfInt(aSet);
        }

        public SetOfInt()
        {
            fInts = new int[0];
        }

        public SetOfInt(int aFrom, int aTo)
        {
            this.All(aFrom, aTo);
        }

        public SetOfInt(int[] aArr)
        {
            fInts = Utils.CopyIntArray(aArr, 0, -1);
            // A null source array gives an empty set rather than a null field.
            if (fInts == null)
                fInts = new int[0];
        }

        public SetOfInt(SetOfInt aSet)
        {
            // Unlike the array constructor, this one has no empty-array fallback; Count, Include
            // and the index methods test fInts for null.
            fInts = Utils.CopyIntArray(aSet == null ? null : aSet.fInts, 0, -1);
        }

        public void Clear()
        {
            fInts = new int[0];
        }

        public void All(int aFrom, int aTo)
        {
            // Fills the array with a consecutive range, e.g. (3, 5) gives [3, 4, 5]; when aTo is
            // below aFrom, the length clamps to 0 and the set is empty.
            fInts = new int[Math.Max(aTo - aFrom + 1, 0)];
            for (int i = 0; i < fInts.Length; i++)
            {
                fInts[i] = aFrom;
                aFrom++;
            }
        }

        public virtual void Include(int aInt)
        {
            // Checking Contains first keeps the members unique. The copy is requested one slot
            // longer and aInt is written into that last slot, so the members stay in insertion
            // order.
            if (!this.Contains(aInt))
            {
                var lCount = fInts != null ? fInts.Length : 0;
                var lInts = Utils.CopyIntArray(fInts, 0, lCount + 1);
                var lNewCount = lInts != null ? lInts.Length : 0;
                lInts[lNewCount - 1] = aInt;
                fInts = lInts;
            }
        }

        public void Include(SetOfInt aSet)
        {
            this.Include(aSet.fInts);
        }

        public void Include(IEnumerable<int> aInts)
        {
            if (aInts != null)
                foreach (var i in aInts)
                    this.Include(i);
        }

        public virtual void Exclude(int aInt)
        {
            var lIndex = Utils.IntArrayIndex(fInts, aInt);
            if (lIndex >= 0)
                fInts = Utils.IntArrayDelete(fInts, lIndex);
        }

        public void Exclude(SetOfInt aSet)
        {
            this.Exclude(aSet.fInts);
        }

        public void Exclude(IEnumerable<int> aInts)
        {
            if (aInts != null)
                foreach (var i in aInts)
                    this.Exclude(i);
        }

        public void IncludeIndex(int aInt)
        {
            // Existing members are renumbered before aInt is added, so the new value itself is not
            // passed through InsertIndex.
            var lCount = fInts != null ? fInts.Length : 0;
            for (int i = 0; i < lCount; i++)
                fInts[i] = Utils.InsertIndex(fInts[i], aInt);
            this.Include(aInt);
        }

        public void ExcludeIndex(int aInt)
        {
            // aInt is removed before renumbering so that DeleteIndex cannot turn it into another
            // index.
            this.Exclude(aInt);
            var lCount = fInts != null ? fInts.Length : 0;
            for (int i = 0; i < lCount; i++)
                fInts[i] = Utils.DeleteIndex(fInts[i], aInt);
        }

        public void Exchange(int aInt1, int aInt2)
        {
            var lCount = fInts != null ? fInts.Length : 0;
            for (int i = 0; i < lCount; i++)
            {
                // Each occurrence of one value becomes the other, e.g. {2, 5} with Exchange(2, 7)
                // becomes {7, 5}. If both values are members, the set is unchanged, and no
                // duplicate can arise.
                if (fInts[i] == aInt1)
                    fInts[i] = aInt2;
                else if (fInts[i] == aInt2)
                    fInts[i] = aInt1;
            }
        }

        public void Move(int aInt1, int aInt2)
        {
            var lCount = fInts != null ? fInts.Length : 0;
            for (int i = 0; i < lCount; i++)
                fInts[i] = Utils.MoveIndex(fInts[i], aInt1, aInt2);
        }

        public bool Contains(int aInt)
        {
            return Utils.IntArrayIndex(fInts, aInt) >= 0;
        }

        public bool EqualsTo(SetOfInt aSet)
        {
            // Order-insensitive mutual containment, so [1, 2] equals [2, 1]; each check is a
            // linear search, so the cost grows with the product of the two sizes.
            var lInts = fInts;
            if (lInts != null)
                foreach (int i in lInts)
                    if (!aSet.Contains(i))
                        return false;
            lInts = aSet.fInts;
            if (lInts != null)
                foreach (int i in lInts)
                    if (!this.Contains(i))
                        return false;
            return true;
        }

        public override string ToString()
        {
            return Utils.IntArrayToStr(fInts);
        }

        public int[] Ints
        {
            // Returns the internal array itself, so writing to it changes this set; Members
            // returns CopyIntArray's result instead.
            get { return fInts; }
        }

        public int[] Members
        {
            get { return Utils.CopyIntArray(fInts, 0, -1); }
        }

        public int Count
        {
            get { return fInts != null ? fInts.Length : 0; }
        }
    }

    public class IntPair
    {
        private int fI1;
        private int fI2;

        public int I1
        {
            get { return fI1; }
            set { fI1 = value; }
        }

        public int I2
        {
            get { return fI2; }
            set { fI2 = value; }
        }

        public IntPair(int aI1, int aI2)
        {
            fI1 = aI1;
            fI2 = aI2;
        }
    }
}
