using System;
using GarneBex;

namespace DexiLibrary {
  /// <summary>
  /// Base of all values. Each value can be viewed as an integer, a float, an integer or float
  /// interval, an integer set or a distribution; a view that a value cannot give raises an error,
  /// so callers ask the Has... properties first.
  /// </summary>
  public abstract class DexiValue {

    // not-published methods, overridden by the value types

    protected abstract DexiValueType GetValueType();

    /// <summary>
    /// Any value of a kind other than Undefined is defined; integer values also need a member.
    /// </summary>
    protected virtual Boolean GetIsDefined() { return GetValueType() != DexiValueType.Undefined; }

    protected virtual Boolean GetHasIntSingle() { return false; }
    protected virtual Boolean GetHasIntInterval() { return false; }
    protected virtual Boolean GetHasIntSet() { return false; }
    /// <summary>
    /// Integer values give a single float exactly when they give a single integer.
    /// </summary>
    protected virtual Boolean GetHasFltSingle() { return HasIntSingle; }

    /// <summary>
    /// A single value has one element; the collections override this.
    /// </summary>
    protected virtual Int32 GetValueSize() { return 1; }

    protected virtual Int32 GetAsInteger() { throw UndefinedOperation("AsInteger"); }
    protected virtual void SetAsInteger(Int32 aInt) { throw UndefinedOperation("AsInteger"); }

    protected virtual Double GetAsFloat() { throw UndefinedOperation("AsFloat"); }
    /// <summary>
    /// Integer values take a float through their float-interval setter.
    /// </summary>
    protected virtual void SetAsFloat(Double aFloat) { SetAsFltInterval(Values.FltInt(aFloat)); }

    protected virtual Int32 GetLowInt() { throw UndefinedOperation("LowInt"); }
    protected virtual Int32 GetHighInt() { throw UndefinedOperation("HighInt"); }

    /// <summary>
    /// Integer values have their float bounds at their integer bounds.
    /// </summary>
    protected virtual Double GetLowFloat() { return LowInt; }
    protected virtual Double GetHighFloat() { return HighInt; }

    /// <summary>
    /// The interval from LowInt to HighInt, so a set {1,3} gives 1..3.
    /// </summary>
    protected virtual IntInterval GetAsIntInterval() { return Values.IntInt(LowInt, HighInt); }
    protected virtual void SetAsIntInterval(IntInterval aIntInt) { throw UndefinedOperation("AsIntInterval"); }

    protected virtual FltInterval GetAsFltInterval() { return Values.FltInt(LowFloat, HighFloat); }
    protected virtual void SetAsFltInterval(FltInterval aFltInt) { throw UndefinedOperation("AsFltInterval"); }

    protected virtual Int32[] GetAsIntSet() { throw UndefinedOperation("AsIntSet"); }
    protected virtual void SetAsIntSet(Int32[] aIntSet) { throw UndefinedOperation("AsIntSet"); }

    protected virtual Distribution GetAsDistribution() { throw UndefinedOperation("AsDistribution"); }
    protected virtual void SetAsDistribution(Distribution aDistr) { throw UndefinedOperation("AsDistribution"); }

    protected Exception UndefinedOperation(string aOperation) {
      return new InvalidOperationException(string.Format(DexiString.SDexiUndefValueOperation, aOperation));
    }


    // publicly callable methods

    public abstract void Clear();

    public abstract string ToString(Boolean aInvariant = true, int aDecimals = -1);

    public abstract void FromString(string aStr, Boolean aInvariant = true);

    public abstract Boolean EqualTo(DexiValue aValue);

    public abstract PrefCompare CompareWith(DexiValue aValue);

    public abstract Boolean CanAssignLosslessly(DexiValue aValue);

    public abstract void AssignValue(DexiValue aValue);

    public virtual Boolean Member(Int32 aInt) {
      return Values.IntSetMember(AsIntSet, aInt);
    }

    public virtual Boolean Member(Double aFloat) {
      return LowFloat <= aFloat && aFloat <= HighFloat;
    }

    public abstract void IntoBounds(Int32 aLow, Int32 aHigh);

    /// <summary>
    /// Integer values are kept within the integers inside aLow..aHigh.
    /// </summary>
    public virtual void IntoBounds(Double aLow, Double aHigh) {
      IntoBounds((Int32)Math.Ceiling(aLow), (Int32)Math.Floor(aHigh));
    }

    /// <summary>
    /// Single values are always normalized; the other kinds override this.
    /// </summary>
    public virtual void Normalize(Normalization aNorm = Normalization.normNone) {
    }


    // published properties

    public Boolean IsDefined { get { return GetIsDefined(); } }
    public Boolean IsInteger {
      get {
        var lType = GetValueType();
        return lType == DexiValueType.IntSingle || lType == DexiValueType.IntInterval || lType == DexiValueType.IntSet || lType == DexiValueType.Distribution;
      }
    }
    public Boolean IsFloat {
      get {
        var lType = GetValueType();
        return lType == DexiValueType.FltSingle || lType == DexiValueType.FltInterval;
      }
    }
    public Boolean HasIntSingle { get { return GetHasIntSingle(); } }
    public Boolean HasIntInterval { get { return GetHasIntInterval(); } }
    public Boolean HasIntSet { get { return GetHasIntSet(); } }
    public Boolean HasFltSingle { get { return GetHasFltSingle(); } }
    public Int32 AsInteger { get { return GetAsInteger(); } set { SetAsInteger(value); } }
    public Double AsFloat { get { return GetAsFloat(); } set { SetAsFloat(value); } }
    public Int32 LowInt { get { return GetLowInt(); } }
    public Int32 HighInt { get { return GetHighInt(); } }
    public Double LowFloat { get { return GetLowFloat(); } }
    public Double HighFloat { get { return GetHighFloat(); } }
    public IntInterval AsIntInterval { get { return GetAsIntInterval(); } set { SetAsIntInterval(value); } }
    public FltInterval AsFltInterval { get { return GetAsFltInterval(); } set { SetAsFltInterval(value); } }
    public Int32[] AsIntSet { get { return GetAsIntSet(); } set { SetAsIntSet(value); } }
    public Distribution AsDistribution { get { return GetAsDistribution(); } set { SetAsDistribution(value); } }


    // metaclass

    public virtual DexiValue.MetaClass GetMetaClass() {
      return DexiValue.MetaClass.Instance;
    }

    public class MetaClass {

      public static readonly DexiValue.MetaClass Instance;

      protected MetaClass() {
      }

      static MetaClass() {
        Instance = new DexiValue.MetaClass();
      }

      public virtual Type ActualType() {
        return typeof(DexiValue);
      }

      /// <summary>
      /// Null, an undefined value and an empty integer value all count as undefined.
      /// </summary>
      public Boolean ValueIsDefined(DexiValue aValue) {
        return aValue != null && aValue.IsDefined;
      }

      public Boolean ValueIsUndefined(DexiValue aValue) {
        return !ValueIsDefined(aValue);
      }

      /// <summary>
      /// Two undefined values are equal; an undefined value equals no defined one.
      /// </summary>
      public Boolean ValuesAreEqual(DexiValue aValue1, DexiValue aValue2) {
        var lDefined = ValueIsDefined(aValue1);
        if (lDefined != ValueIsDefined(aValue2)) return false;
        return !lDefined || aValue1.EqualTo(aValue2);
      }

      public string ToString(DexiValue aValue, Boolean aInvariant, int aDecimals) {
        return (aValue != null) ? aValue.ToString(aInvariant, aDecimals) : DexiString.SDexiUndefinedValue;
      }
    }

  }
}
