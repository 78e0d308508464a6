/*
 * Holds one floating-point number as a DEXi value and maps the base class conversions onto it.
 * Intervals collapse to one float when assigned and widen back to an interval when read. A
 * distribution is reduced with Values.DistrMedium. Writes go through Value and the virtual
 * SetValue, except Clear, which sets the field directly. A nested singleton MetaClass reports the
 * type and builds instances.
 */
using GarneBex;

namespace DexiLibrary
{
    public class DexiFltSingle : DexiFltValue
    {
        protected double fValue;

        protected virtual double GetValue()
        {
            return fValue;
        }

        protected virtual void SetValue(double aValue)
        {
            fValue = aValue;
        }

        protected override DexiValueType GetValueType()
        {
            return DexiValueType.FltSingle;
        }

        protected override bool GetHasFltSingle()
        {
            // A lone float is always a single float, so another DexiFltSingle always passes
            // CanAssignLosslessly below.
            return true;
        }

        protected override double GetAsFloat()
        {
            return fValue;
        }

        protected override void SetAsFloat(double aFloat)
        {
            Value = aFloat;
        }

        protected override double GetLowFloat()
        {
            // Low and high bounds are both the stored number, so the value behaves as a zero-width
            // interval.
            return fValue;
        }

        protected override double GetHighFloat()
        {
            return fValue;
        }

        protected override IntInterval GetAsIntInterval()
        {
            // Built from AsInteger, which DexiFltValue derives from the float with
            // Values.IntSingle, not from the float itself.
            return Values.IntInt(AsInteger);
        }

        protected override void SetAsIntInterval(IntInterval aIntInt)
        {
            // An integer interval is first turned into a float interval and then collapsed to one
            // float.
            Value = Values.FltSingle(Values.FltInt(aIntInt));
        }

        protected override void SetAsDistribution(Distribution aDistr)
        {
            // Replaces the base version, which goes through an integer interval, and stores the
            // single number Values.DistrMedium gives for the distribution.
            Value = Values.DistrMedium(aDistr);
        }

        protected override FltInterval GetAsFltInterval()
        {
            return Values.FltInt(fValue);
        }

        protected override void SetAsFltInterval(FltInterval aFltInt)
        {
            Value = Values.FltSingle(aFltInt);
        }

        public DexiFltSingle(double aValue = 0.0)
        {
            // Sets the initial value through Value, so SetValue runs during construction.
            Value = aValue;
        }

        public override void Clear()
        {
            // Writes the field directly, unlike the other setters, so SetValue is not called on
            // reset.
            fValue = 0.0;
        }

        public override string ToString(bool aInvariant = true, int aDecimals = -1)
        {
            return Utils.FltToStr(fValue, aDecimals, aInvariant);
        }

        public override void FromString(string aStr, bool aInvariant = true)
        {
            Value = Utils.StrToFlt(aStr, aInvariant);
        }

        public override bool EqualTo(DexiValue aValue)
        {
            return aValue != null && Utils.FloatEq(fValue, aValue.AsFloat);
        }

        public override PrefCompare CompareWith(DexiValue aValue)
        {
            // The integer result of Utils.Compare is mapped to a preference comparison; null gives
            // prefDifferent.
            return aValue == null ? PrefCompare.prefDifferent : Values.IntToPrefCompare(Utils.Compare(fValue, aValue.AsFloat));
        }

        public override bool CanAssignLosslessly(DexiValue aValue)
        {
            // Accepts only sources that report a single float; an interval whose HasFltSingle is
            // false would be collapsed, so it is rejected.
            return aValue != null && aValue.HasFltSingle;
        }

        public override void AssignValue(DexiValue aValue)
        {
            // Null resets to 0.0 instead of keeping the old number.
            if (aValue != null)
                Value = aValue.AsFloat;
            else
                Clear();
        }

        public override void IntoBounds(double aLow, double aHigh)
        {
            Value = Values.IntoBounds(fValue, aLow, aHigh);
        }

        public double Value
        {
            get => GetValue();
            set => SetValue(value);
        }

        public override DexiValue.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public class MetaClass : DexiFltValue.MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(DexiFltSingle);
            }

            public object @new(double aValue)
            {
                return new DexiFltSingle(aValue);
            }
        }
    }
}
