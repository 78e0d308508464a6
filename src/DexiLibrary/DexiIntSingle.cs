/*
 * Holds one integer as a DexiIntValue, so the value is at once a single, an interval and a set.
 * Its low, high, integer and float views all come from fValue. Intervals, sets and distributions
 * are reduced to one integer with Values.IntSingle and stored through the Value property. The
 * index-editing operations map the integer through the Utils index functions, and a singleton
 * MetaClass gives the type and a factory.
 */
using System;
using GarneBex;

namespace DexiLibrary {
  public class DexiIntSingle : DexiIntValue {

    protected int fValue;

    // not-published methods (written here because they do not update (Un)Modified flags)

    protected virtual int GetValue() { return fValue; }
    protected virtual void SetValue(int aValue) { fValue = aValue; }


    // overriden not-published methods

    protected override DexiValueType GetValueType() { return DexiValueType.IntSingle; }

    /// <summary>
    /// All three queries are true for any value.
    /// </summary>
    protected override Boolean GetHasIntSingle() { return true; }
    protected override Boolean GetHasIntInterval() { return true; }
    protected override Boolean GetHasIntSet() { return true; }

    protected override Int32 GetAsInteger() { return fValue; }
    protected override void SetAsInteger(Int32 aInt) { this.Value = aInt; }

    /// <summary>
    /// The integer is widened to a double, so 3 becomes 3.0.
    /// </summary>
    protected override Double GetAsFloat() { return fValue; }

    protected override Int32 GetLowInt() { return fValue; }

    protected override Int32 GetHighInt() { return fValue; }

    /// <summary>
    /// Each conversion setter relies on Values.IntSingle to reduce its argument to one integer
    /// before storing it.
    /// </summary>
    protected override void SetAsIntInterval(GarneBex.IntInterval aIntInt) {
      this.Value = Values.IntSingle(aIntInt);
    }

    protected override void SetAsFltInterval(GarneBex.FltInterval aFltInt) {
      this.Value = Values.IntSingle(aFltInt);
    }

    protected override Int32[] GetAsIntSet() {
      return Values.IntSet(fValue);
    }

    protected override void SetAsIntSet(Int32[] aIntSet) {
      this.Value = Values.IntSingle(aIntSet);
    }

    protected override GarneBex.Distribution GetAsDistribution() {
      return Values.Distr(fValue);
    }

    protected override void SetAsDistribution(GarneBex.Distribution aDistr) {
      this.Value = Values.IntSingle(aDistr);
    }


    // constructor for DexiIntSingle

    public DexiIntSingle(Int32 aValue = 0) {
      // The default argument gives the value 0, stored through Value.
      this.Value = aValue;
    }


    // overriden publicly callable methods

    public override void Clear() {
      // Writes fValue directly, so 0 is stored without calling SetValue.
      fValue = 0;
    }

    /// <summary>
    /// Ignores both parameters and formats Value with Utils.IntToStr.
    /// </summary>
    public override string ToString(Boolean aInvariant = true, int aDecimals = -1) {
      return Utils.IntToStr(this.Value);
    }

    public override void FromString(string aStr, Boolean aInvariant = true) {
      this.Value = Utils.StrToInt(aStr);
    }

    /// <summary>
    /// Each index operation maps the integer through Utils and stores the result through Value.
    /// </summary>
    public override void Insert(Int32 aIdx) {
      this.Value = Utils.InsertIndex(fValue, aIdx);
    }

    public override void Delete(Int32 aIdx) {
      this.Value = Utils.DeleteIndex(fValue, aIdx);
    }

    public override void Duplicate(Int32 aIdx) {
      this.Value = Utils.DuplicateIndex(fValue, aIdx);
    }

    public override void Merge(Int32 aFrom, Int32 aTo) {
      this.Value = Utils.MergeIndex(fValue, aFrom, aTo);
    }

    public override void Move(Int32 aFrom, Int32 aTo) {
      this.Value = Utils.MoveIndex(fValue, aFrom, aTo);
    }

    public override void Reverse(Int32 aLow, Int32 aHigh) {
      this.Value = Utils.ReverseIndex(fValue, aLow, aHigh);
    }

    public override Boolean EqualTo(DexiValue aValue) {
      // Compares with the other value's AsInteger, so an interval or a distribution is judged only
      // by its single-integer view.
      return (aValue != null) ? fValue == aValue.AsInteger : false;
    }

    public override PrefCompare CompareWith(DexiValue aValue) {
      // The result of Utils.Compare is converted by Values.IntToPrefCompare. A null argument gives
      // Incomparable.
      return (aValue != null) ? Values.IntToPrefCompare(Utils.Compare(fValue, aValue.AsInteger)) : GarneBex.PrefCompare.Incomparable;
    }

    /// <summary>
    /// Lossless only when the source HasIntSingle. Null is rejected.
    /// </summary>
    public override Boolean CanAssignLosslessly(DexiValue aValue) {
      return aValue != null && aValue.HasIntSingle;
    }

    public override void AssignValue(DexiValue aValue) {
      if (aValue != null) this.Value = aValue.AsInteger;
      else this.Clear();
    }

    /// <summary>
    /// Reads the current integer through the Value property before clamping it with
    /// Values.IntoBounds.
    /// </summary>
    public override void IntoBounds(Int32 aLow, Int32 aHigh) {
      this.Value = Values.IntoBounds(this.Value, aLow, aHigh);
    }



    // published properties

    public Int32 Value { get { return GetValue(); } set { SetValue(value); } }


    // metaclass

    public override DexiValue.MetaClass GetMetaClass() {
      return DexiIntSingle.MetaClass.Instance;
    }

    /// <summary>
    /// Hides the base MetaClass and holds one Instance, created in the static constructor.
    /// </summary>
    new public class MetaClass : DexiIntValue.MetaClass {

      static new public readonly DexiIntSingle.MetaClass Instance;

      protected MetaClass() : base() {
      }

      static MetaClass() {
        Instance = new DexiIntSingle.MetaClass();
      }

      public override Type ActualType() {
        return typeof(DexiIntSingle);
      }


      // Class methods

      // constructors for DexiIntSingle

      public Object @new(Int32 aValue) {
        // The only factory, mirroring the constructor but with no default for aValue.
        return new DexiIntSingle(aValue);
      }
    }

  }
}
