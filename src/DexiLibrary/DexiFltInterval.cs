/*
 * Holds a floating-point interval as a DEXi value and maps each conversion its base classes
 * declare (float, integer interval, float interval) onto the stored Low/High pair, using helpers
 * from Values. Most writes pass through the Value property and so through the virtual SetValue.
 * The constructors and Normalize write fValue directly instead. A nested singleton MetaClass
 * reports the runtime type and builds new instances.
 */
using GarneBex;

namespace DexiLibrary
{
    public class DexiFltInterval : DexiFltValue
    {
        /// <summary>
        /// Stored interval; the two-argument constructor puts Low and High in as given, without
        /// reordering them.
        /// </summary>
        protected FltInterval fValue;

        /// <summary>
        /// Virtual accessors behind the Value property, so a subclass can intercept every read and
        /// write that goes through Value.
        /// </summary>
        protected virtual FltInterval GetValue()
        {
            return fValue;
        }

        protected virtual void SetValue(FltInterval aValue)
        {
            fValue = aValue;
        }

        protected override DexiValueType GetValueType()
        {
            return DexiValueType.FltInterval;
        }

        protected override bool GetHasFltSingle()
        {
            // True when collapsing the interval to one float and widening that float back into an
            // interval gives an interval equal to the stored one.
            return Values.FltIntEq(fValue, Values.FltInt(Values.FltSingle(fValue)));
        }

        protected override int GetValueSize()
        {
            return -1;
        }

        protected override double GetAsFloat()
        {
            // Collapses the interval to one float with Values.FltSingle; HasFltSingle tells
            // whether this loses information.
            return Values.FltSingle(fValue);
        }

        protected override void SetAsFloat(double aFloat)
        {
            // The float is widened by Values.FltInt and replaces the whole stored interval, both
            // bounds at once.
            Value = Values.FltInt(aFloat);
        }

        protected override double GetLowFloat()
        {
            return fValue.Low;
        }

        protected override double GetHighFloat()
        {
            return fValue.High;
        }

        protected override IntInterval GetAsIntInterval()
        {
            return Values.IntInt(fValue);
        }

        protected override void SetAsIntInterval(IntInterval aIntInt)
        {
            Value = Values.FltInt(aIntInt);
        }

        protected override FltInterval GetAsFltInterval()
        {
            return fValue;
        }

        protected override void SetAsFltInterval(FltInterval aFltInt)
        {
            Value = aFltInt;
        }

        public DexiFltInterval() : this(0.0, 0.0)
        {
        }

        /// <summary>
        /// Assigns the bounds straight to the field, bypassing SetValue, and keeps them in the
        /// order given.
        /// </summary>
        public DexiFltInterval(double aLow, double aHigh)
        {
            fValue.Low = aLow;
            fValue.High = aHigh;
        }

        /// <summary>
        /// Degenerate interval: DexiFltInterval(2.5) stores Low 2.5 and High 2.5.
        /// </summary>
        public DexiFltInterval(double aLowHigh) : this(aLowHigh, aLowHigh)
        {
        }

        public override void Clear()
        {
            // Resets through Value, so an overriding SetValue sees the reset, unlike construction.
            Value = Values.FltInt(0.0);
        }

        public override string ToString(bool aInvariant = true, int aDecimals = -1)
        {
            return Values.FltIntToStr(fValue, aInvariant, aDecimals);
        }

        public override void FromString(string aStr, bool aInvariant = true)
        {
            Value = Values.StrToFltInt(aStr, aInvariant);
        }

        public override void Normalize(Normalization aNorm = Normalization.normNone)
        {
            // Rewrites fValue in place through the ref parameter, so this change does not pass
            // through SetValue.
            Values.NormFltInt(ref fValue);
        }

        public override bool EqualTo(DexiValue aValue)
        {
            // Compares against the other value's float-interval view, so other DexiValue kinds are
            // compared after conversion; null is never equal.
            return aValue != null && Values.FltIntEq(fValue, aValue.AsFltInterval);
        }

        public override PrefCompare CompareWith(DexiValue aValue)
        {
            // A null argument yields prefDifferent instead of throwing.
            return aValue == null ? PrefCompare.prefDifferent : Values.CompareFltInterval(fValue, aValue.AsFltInterval);
        }

        public override bool CanAssignLosslessly(DexiValue aValue)
        {
            // Float-based sources and sources with an integer interval are accepted; any other
            // source, and null, reports false.
            return aValue != null && (aValue.IsFloat || aValue.HasIntInterval);
        }

        public override void AssignValue(DexiValue aValue)
        {
            // Null resets to the zero interval instead of keeping the old value.
            if (aValue != null)
                Value = aValue.AsFltInterval;
            else
                Clear();
        }

        public override void IntoBounds(double aLow, double aHigh)
        {
            Value = Values.IntoBounds(fValue, aLow, aHigh);
        }

        public FltInterval Value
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
            /// <summary>
            /// Shared instance made by the static constructor; the protected constructor stops
            /// other code from creating more outside subclasses.
            /// </summary>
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
                return typeof(DexiFltInterval);
            }

            public object @new()
            {
                return new DexiFltInterval();
            }

            public object @new(double aLow, double aHigh)
            {
                return new DexiFltInterval(aLow, aHigh);
            }

            public object @new(double aLowHigh)
            {
                return new DexiFltInterval(aLowHigh);
            }
        }
    }
}
