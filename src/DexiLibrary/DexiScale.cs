using System;
using GarneBex;

namespace DexiLibrary
{
    /// <summary>
    /// Preference order of a scale's values.
    /// </summary>
    public enum DexiOrder { None, Ascending, Descending }

    /// <summary>
    /// Base of the value scales of attributes. Values are ascending by default: the later, the
    /// better.
    /// </summary>
    public class DexiScale : DexiObject
    {
        public DexiScale(string aName = "", string aDescription = "")
            : base(aName, aDescription)
        {
        }

        public virtual bool IsContinuous { get { return false; } }
        /// <summary>Whether values can be sets and distributions over the scale's values.</summary>
        public virtual bool IsDistributable { get { return false; } }
        public DexiOrder Order { get; set; } = DexiOrder.Ascending;
        public bool IsOrdered { get { return Order != DexiOrder.None; } }
        /// <summary>Whether the values are equally spaced.</summary>
        public bool IsInterval { get; set; }
        /// <summary>Number of values; 0 for scales without discrete values.</summary>
        public virtual int Count { get { return 0; } }
        public string ScaleUnit { get; set; }

        // metaclass

        public override DexiObject.MetaClass GetMetaClass()
        {
            return DexiScale.MetaClass.Instance;
        }

        new public class MetaClass : DexiObject.MetaClass
        {
            static new public readonly DexiScale.MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new DexiScale.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(DexiScale);
            }

            /// <summary>
            /// Values of one scale can be assigned to the other when both are missing, or both are
            /// of the same kind with the same number of values.
            /// </summary>
            public bool AssignmentCompatibleScales(DexiScale aScale1, DexiScale aScale2)
            {
                if (aScale1 == null || aScale2 == null)
                    return (aScale1 == null) && (aScale2 == null);
                return (aScale1.GetType() == aScale2.GetType()) && (aScale1.Count == aScale2.Count);
            }

            /// <summary>
            /// Compares two values with aMethod and turns the result into a preference on aScale:
            /// reversed on a descending scale, and only Equal or No on an unordered one. Two
            /// missing values are equal; a missing and a present one are incomparable.
            /// </summary>
            public PrefCompare CompareValues(DexiValue aValue1, DexiValue aValue2, DexiScale aScale, DexiCompareValuesMethod aMethod)
            {
                if (aValue1 == null || aValue2 == null)
                    return (aValue1 == aValue2) ? PrefCompare.Equal : PrefCompare.Incomparable;
                PrefCompare result = aMethod(aValue1, aValue2);
                DexiOrder lOrder = (aScale != null) ? aScale.Order : DexiOrder.Ascending;
                if (lOrder == DexiOrder.Descending)
                {
                    if (result == PrefCompare.Lower)
                        result = PrefCompare.Greater;
                    else if (result == PrefCompare.Greater)
                        result = PrefCompare.Lower;
                }
                else if (lOrder == DexiOrder.None && (result == PrefCompare.Lower || result == PrefCompare.Greater))
                    result = PrefCompare.No;
                return result;
            }
        }
    }
}
