/*
 * Gives float-based values their integer and distribution views by deriving each from float
 * members that subclasses supply. Integers come from Values.IntSingle applied to AsFloat, LowFloat
 * or HighFloat. Integer sets come from the low and high integers, and distributions come from the
 * integer interval. Integer writes are forwarded to AsFloat or AsIntInterval, so a subclass needs
 * only the float and interval conversions.
 */
using System;
using GarneBex;

namespace DexiLibrary
{
    public abstract class DexiFltValue : DexiValue
    {
        protected override bool GetHasIntSingle()
        {
            // Integral only if the value is a single float that survives a round trip through
            // Values.IntSingle unchanged: 3.0 can qualify, 3.5 never can, since no int equals 3.5.
            return HasFltSingle && AsFloat == Values.IntSingle(AsFloat);
        }

        protected override bool GetHasIntInterval()
        {
            // Integer interval and set views are offered exactly when a single integer is.
            return HasIntSingle;
        }

        protected override bool GetHasIntSet()
        {
            return HasIntSingle;
        }

        protected override int GetAsInteger()
        {
            return Values.IntSingle(AsFloat);
        }

        protected override void SetAsInteger(int aInt)
        {
            AsFloat = aInt;
        }

        protected override int GetLowInt()
        {
            return Values.IntSingle(LowFloat);
        }

        protected override int GetHighInt()
        {
            return Values.IntSingle(HighFloat);
        }

        protected override int[] GetAsIntSet()
        {
            // The set spans LowInt to HighInt, each converted from its float bound by
            // Values.IntSingle.
            return Values.IntSet(LowInt, HighInt);
        }

        protected override void SetAsIntSet(int[] aIntSet)
        {
            AsIntInterval = Values.IntInt(aIntSet);
        }

        protected override Distribution GetAsDistribution()
        {
            return Values.Distr(AsIntInterval);
        }

        protected override void SetAsDistribution(Distribution aDistr)
        {
            AsIntInterval = Values.IntInt(aDistr);
        }

        public override bool Member(int aInt)
        {
            // Integer arguments are widened to double and handled by the double overload.
            return Member((double)aInt);
        }

        public override void IntoBounds(int aLow, int aHigh)
        {
            IntoBounds((double)aLow, (double)aHigh);
        }

        public double LowValue => GetLowFloat();
        public double HighValue => GetHighFloat();

        protected DexiFltValue()
        {
        }

        public override DexiValue.MetaClass GetMetaClass()
        {
            return DexiFltValue.MetaClass.Instance;
        }

        public class MetaClass : DexiValue.MetaClass
        {
            public static readonly DexiFltValue.MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new DexiFltValue.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(DexiFltValue);
            }

            protected object @new()
            {
                // The abstract class has no instance factory; calling this always throws.
                throw new Exception("abstract method");
            }
        }
    }
}
