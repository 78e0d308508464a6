/*
 * Represents a set of integers as an Int32 array, with null used as the cleared state and counted
 * as size 0. Whole-value setters convert incoming values with Values.IntSet and store them through
 * the Value property. Include, Exclude, Normalize, Clear and SetAsDistribution replace fValue
 * directly. The index-editing operations rewrite each member in place with the matching Utils
 * index function. A read-only indexer returns members by array position, and a singleton MetaClass
 * gives the type and the factories.
 */
using System;
using GarneBex;

namespace DexiLibrary {
  public class DexiIntSet : DexiIntValue {

    /// <summary>
    /// Backing array. It is null after Clear or after the default constructor, and the null checks
    /// in GetHasIntSingle, GetValueSize and the remap loops handle that case.
    /// </summary>
    protected Int32[] fValue;

    // not-published methods (written here because they do not update (Un)Modified flags)

    protected virtual Int32[] GetValue() { return fValue; }
    protected virtual void SetValue(int[] aValue) { fValue = aValue; }

    // overriden not-published methods

    protected override DexiValueType GetValueType() { return DexiValueType.IntSet; }

    /// <summary>
    /// Single only when the array has exactly one element. A null array counts as zero elements.
    /// </summary>
    protected override Boolean GetHasIntSingle() { return (fValue != null ? fValue.Length : 0) == 1; }
    /// <summary>
    /// True for a non-empty set equal to the set that Values.IntSet builds from LowValue to
    /// HighValue.
    /// </summary>
    protected override Boolean GetHasIntInterval() { return !Values.IntSetEmpty(fValue) && Values.IntSetEq(fValue, Values.IntSet(this.LowValue, this.HighValue)); }
    protected override Boolean GetHasIntSet() { return true; }

    protected override System.Int32 GetValueSize() { return (fValue != null ? fValue.Length : 0); }

    protected override Int32 GetAsInteger() { return Values.IntSingle(fValue); }
    protected override void SetAsInteger(Int32 aInt) {
      this.Value = Values.IntSet(aInt);
    }

    protected override Double GetAsFloat() { return Values.IntSetMedium(fValue); }

    protected override Int32 GetLowInt() { return Values.IntSetLow(fValue); }

    protected override Int32 GetHighInt() { return Values.IntSetHigh(fValue); }

    protected override void SetAsIntInterval(GarneBex.IntInterval aIntInt) {
      this.Value = Values.IntSet(aIntInt);
    }

    protected override void SetAsFltInterval(GarneBex.FltInterval aFltInt) {
      this.Value = Values.IntSet(Values.IntInt(aFltInt));
    }

    protected override Int32[] GetAsIntSet() {
      // Reads through the Value property rather than fValue, so an override of GetValue supplies
      // the source.
      return Values.IntSet(this.Value);
    }

    /// <summary>
    /// Stores the converted array, then normalizes it in place with Values.NormIntSet.
    /// </summary>
    protected override void SetAsIntSet(Int32[] aIntSet) {
      this.Value = Values.IntSet(aIntSet);
      this.Normalize();
    }

    protected override GarneBex.Distribution GetAsDistribution() {
      return Values.Distr(fValue); ;
    }

    protected override void SetAsDistribution(GarneBex.Distribution aDistr) {
      // Writes fValue directly instead of through Value, so an override of SetValue is not called
      // here.
      fValue = Values.IntSet(aDistr);
    }

    protected override Boolean GetIsEmpty() { return Values.IntSetEmpty(fValue); }

    /// <summary>
    /// Access is by position, not by membership: for the array {1, 5}, index 1 returns 5. A null
    /// array or an out-of-range index throws.
    /// </summary>
    protected virtual Int32 GetElement(Int32 aIdx) {
      return fValue[aIdx];
    }

    // constructors for DexiIntSet

    public DexiIntSet(Int32[] aSet = null) {
      // With the default argument the set starts as null, the cleared state.
      this.Value = aSet;
    }

    /// <summary>
    /// Stores the range aLow..aHigh through the inherited AsIntInterval property.
    /// </summary>
    public DexiIntSet(int aLow, int aHigh) {
      this.AsIntInterval = Values.IntInt(aLow, aHigh);
    }


    // overriden publicly callable methods

    public override void Clear() {
      // Null, not a zero-length array, marks the cleared set.
      fValue = null;
    }

    /// <summary>
    /// aInvariant and aDecimals are ignored here.
    /// </summary>
    public override string ToString(Boolean aInvariant = true, int aDecimals = -1) {
      return Values.IntSetToStr(fValue);
    }

    public override void FromString(string aStr, Boolean aInvariant = true) {
      this.Value = Values.StrToIntSet(aStr);
    }

    public override void Normalize(GarneBex.Normalization aNorm = Normalization.normNone) {
      Values.NormIntSet(ref fValue);
    }

    /// <summary>
    /// Include and Exclude pass fValue by reference, so Values may replace the array.
    /// </summary>
    public virtual void Include(Int32 aInt) {
      Values.IntSetInclude(ref fValue, aInt);
    }

    public virtual void Include(Int32[] aIncl) {
      Values.IntSetInclude(ref fValue, aIncl);
    }

    public virtual void Exclude(Int32 aInt) {
      Values.IntSetExclude(ref fValue, aInt);
    }

    public virtual void Exclude(Int32[] aExcl) {
      Values.IntSetExclude(ref fValue, aExcl);
    }

    /// <summary>
    /// Tests membership by value, unlike the indexer, which works by position.
    /// </summary>
    public override Boolean Member(int aInt) {
      return Values.IntSetMember(fValue, aInt);
    }

    public override void Insert(Int32 aIdx) {
      // Members are remapped in place. The null guard makes the bound 0, so an empty set skips the
      // loop.
      for (Int32 i = 0; i < ((fValue != null) ? fValue.Length : 0); i++) {
        fValue[i] = Utils.InsertIndex(fValue[i], aIdx);
      }
    }

    /// <summary>
    /// Uses the same in-place remapping as Insert. No Normalize call follows, so the remapped
    /// members are left as the loop writes them.
    /// </summary>
    public override void Delete(Int32 aIdx) {
      for (Int32 i = 0; i < ((fValue != null) ? fValue.Length : 0); i++) {
        fValue[i] = Utils.DeleteIndex(fValue[i], aIdx);
      }
    }

    public override void Duplicate(Int32 aIdx) {
      for (Int32 i = 0; i < ((fValue != null) ? fValue.Length : 0); i++) {
        fValue[i] = Utils.DuplicateIndex(fValue[i], aIdx);
      }
    }

    public override void Merge(Int32 aFrom, Int32 aTo) {
      for (Int32 i = 0; i < ((fValue != null) ? fValue.Length : 0); i++) {
        fValue[i] = Utils.MergeIndex(fValue[i], aFrom, aTo);
      }
    }

    public override void Move(Int32 aFrom, Int32 aTo) {
      for (Int32 i = 0; i < ((fValue != null) ? fValue.Length : 0); i++) {
        fValue[i] = Utils.MoveIndex(fValue[i], aFrom, aTo);
      }
    }

    public override void Reverse(Int32 aLow, Int32 aHigh) {
      for (Int32 i = 0; i < ((fValue != null) ? fValue.Length : 0); i++) {
        fValue[i] = Utils.ReverseIndex(fValue[i], aLow, aHigh);
      }
    }

    public override Boolean EqualTo(DexiValue aValue) {
      return (aValue != null) ? Values.IntSetEq(fValue, aValue.AsIntSet) : false;
    }

    public override PrefCompare CompareWith(DexiValue aValue) {
      return (aValue != null) ? Values.CompareIntSet(fValue, aValue.AsIntSet) : PrefCompare.Incomparable;
    }

    /// <summary>
    /// Lossless only when the source HasIntSet. Null is rejected.
    /// </summary>
    public override Boolean CanAssignLosslessly(DexiValue aValue) {
      return aValue != null && aValue.HasIntSet;
    }

    /// <summary>
    /// A null source clears the set to null.
    /// </summary>
    public override void AssignValue(DexiValue aValue) {
      if (aValue != null) this.Value = aValue.AsIntSet;
      else this.Clear();
    }

    public override void IntoBounds(Int32 aLow, Int32 aHigh) {
      this.Value = Values.IntoBounds(fValue, aLow, aHigh);
    }


    // published properties

    public Int32[] Value { get { return GetValue(); } set { SetValue(value); } }

    /// <summary>
    /// A read-only indexer, exposed to other .NET languages under the name Element.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Element")]
    public int this[Int32 aIdx] { get { return GetElement(aIdx); } }


    // metaclass

    public override DexiValue.MetaClass GetMetaClass() {
      return DexiIntSet.MetaClass.Instance;
    }

    /// <summary>
    /// Hides the base MetaClass and holds one Instance, created in the static constructor.
    /// </summary>
    new public class MetaClass : DexiIntValue.MetaClass {

      static new public readonly DexiIntSet.MetaClass Instance;

      protected MetaClass() : base() {
      }

      static MetaClass() {
        Instance = new DexiIntSet.MetaClass();
      }

      public override Type ActualType() {
        return typeof(DexiIntSet);
      }


      // Class methods

      // constructors for DexiIntSet

      public Object @new(Int32[] aSet) {
        // The factory methods mirror the two public constructors.
        return new DexiIntSet(aSet);
      }

      public Object @new(int aLow, int aHigh) {
        return new DexiIntSet(aLow, aHigh);
      }
    }

  }
}
