/*
 * Wraps a GarneBex.Distribution as a DEXi integer value and answers the shared DexiIntValue
 * questions (single, interval, set, low and high, integer, float) by calling GarneBex.Values
 * helpers on fValue. Whole-value setters and the index-editing operations (Insert, Delete,
 * Duplicate, Merge, Move, Reverse) build a new distribution and store it through the Value
 * property, so they reach the virtual SetValue. Clear, Clean, Normalize, ExtendBounds, Multiply,
 * Divide and the indexer setter instead pass fValue by reference to Values. A singleton MetaClass
 * reports the type and offers factory methods that mirror the constructors.
 */
using System;
using GarneBex;

namespace DexiLibrary {
  public class DexiDistribution : DexiIntValue {

    /// <summary>
    /// Backing distribution. It is replaced through Value, changed by the ref-taking Values calls,
    /// or has its Base written by SetBase.
    /// </summary>
    protected GarneBex.Distribution fValue;

    // not-published methods (written here because they do not update (Un)Modified flags)

    protected virtual GarneBex.Distribution GetValue() { return fValue; }
    protected virtual void SetValue(GarneBex.Distribution aValue) { fValue = aValue; }

    protected override DexiValueType GetValueType() { return DexiValueType.Distribution; }

    /// <summary>
    /// Counts as a single integer exactly when the inherited LowValue and HighValue are equal.
    /// </summary>
    protected override Boolean GetHasIntSingle() { return this.LowValue == this.HighValue; }
    /// <summary>
    /// True only for a non-empty distribution that Values.DistrEq finds equal to the one
    /// Values.DistrFromTo builds over LowValue..HighValue.
    /// </summary>
    protected override Boolean GetHasIntInterval() { return !Values.DistrEmpty(fValue) && Values.DistrEq(fValue, Values.DistrFromTo(this.LowValue, this.HighValue)); }
    /// <summary>
    /// Converts fValue to an int set and back, and is true when that round trip gives a
    /// distribution equal to fValue.
    /// </summary>
    protected override Boolean GetHasIntSet() { return Values.DistrEq(fValue, Values.Distr(Values.IntSet(fValue))); }

    /// <summary>
    /// Length of the Distr array, with a null array counting as 0.
    /// </summary>
    protected override System.Int32 GetValueSize() { return (fValue.Distr != null ? fValue.Distr.Length : 0); }

    /// <summary>
    /// Normalizes with normProb through Values.Normed before taking the single integer. GetAsFloat
    /// below does the same before taking the medium.
    /// </summary>
    protected override Int32 GetAsInteger() { return Values.IntSingle(Values.Normed(fValue, Normalization.normProb)); }
    protected override void SetAsInteger(Int32 aInt) { this.Value = Values.Distr(aInt); }

    protected override Double GetAsFloat() { return Values.DistrMedium(Values.Normed(fValue, Normalization.normProb)); }

    protected override Int32 GetLowInt() { return Values.DistrLow(fValue); }

    protected override Int32 GetHighInt() { return Values.DistrHigh(fValue); }

    protected override void SetAsIntInterval(GarneBex.IntInterval aIntInt) {
      this.Value = Values.Distr(aIntInt);
    }

    /// <summary>
    /// A float interval is first turned into an int interval, and only then into a distribution.
    /// </summary>
    protected override void SetAsFltInterval(GarneBex.FltInterval aFltInt) {
      this.Value = Values.Distr(Values.IntInt(aFltInt));
    }

    protected override Int32[] GetAsIntSet() {
      return Values.IntSet(fValue);
    }

    protected override void SetAsIntSet(Int32[] aSet) {
      this.Value = Values.Distr(aSet);
    }

    /// <summary>
    /// Returns the result of Values.Distr(fValue), not the fValue reference itself.
    /// </summary>
    protected override GarneBex.Distribution GetAsDistribution() {
      return Values.Distr(fValue);
    }

    protected override void SetAsDistribution(GarneBex.Distribution aDistr) {
      this.Value = Values.Distr(aDistr);
    }

    protected override Boolean GetIsEmpty() { return Values.DistrEmpty(fValue); }

    protected Int32 GetBase() { return fValue.Base; }

    /// <summary>
    /// Writes Base on the current fValue without going through Value, so an override of SetValue is
    /// not called.
    /// </summary>
    protected void SetBase(Int32 aBase) { fValue.Base = aBase; }

    protected double[] GetDistr() { return Utils.CopyFltArray(fValue.Distr, 0, -1); }

    protected Int32 GetLowIndex() { return Values.DistrLowIndex(fValue); }

    protected Int32 GetHighIndex() { return Values.DistrHighIndex(fValue); }

    protected double GetElement(Int32 aIdx) {
      return Values.GetDistribution(fValue, aIdx);
    }

    /// <summary>
    /// Values.SetDistribution receives fValue by reference and may replace it.
    /// </summary>
    protected void SetElement(Int32 aIdx, double aFlt) {
      Values.SetDistribution(ref fValue, aIdx, aFlt, true);
    }

    protected virtual double GetMin() {
      return Values.DistrMin(fValue);
    }

    protected virtual double GetMax() {
      return Values.DistrMax(fValue);
    }

    protected virtual double GetSum() {
      return Values.DistrSum(fValue);
    }


    // constructors for DexiDistribution

    public DexiDistribution() {
      fValue = Values.EmptyDistr();
    }

    public DexiDistribution(GarneBex.Distribution aDistr) {
      // Assigns through the Value property, so a subclass override of SetValue runs during
      // construction.
      this.Value = aDistr;
    }

    /// <summary>
    /// Builds the distribution with Values.Distr(aBase, aDistr) and chains to the single-argument
    /// constructor above.
    /// </summary>
    public DexiDistribution(int aBase, double[] aDistr) : this(Values.Distr(aBase, aDistr)) { }


    // overriden publicly callable methods

    public override void Clear() {
      Values.DistrClear(ref fValue);
    }

    public virtual void Clean() {
      Values.DistrClean(ref fValue);
    }

    public override string ToString(Boolean aInvariant = true, int aDecimals = -1) {
      return Values.DistrToStr(fValue, aInvariant, aDecimals);
    }

    public override void FromString(string aStr, Boolean aInvariant = true) {
      this.Value = Values.StrToDistr(aStr, aInvariant);
    }

    public override void Normalize(Normalization aNorm = GarneBex.Normalization.normNone) {
      Values.NormDistr(ref fValue, aNorm);
    }

    /// <summary>
    /// SetBounds and IntoBounds do the same work: they store Values.IntoBounds(fValue, aLow, aHigh)
    /// through Value.
    /// </summary>
    public void SetBounds(Int32 aLow, Int32 aHigh) {
      this.Value = Values.IntoBounds(fValue, aLow, aHigh);
    }

    /// <summary>
    /// Calls Values.DistrExpand with aLow first and then with aHigh, and each call updates fValue
    /// by reference.
    /// </summary>
    public void ExtendBounds(Int32 aLow, Int32 aHigh) {
      Values.DistrExpand(ref fValue, aLow);
      Values.DistrExpand(ref fValue, aHigh);
    }

    public void Multiply(double aMul) {
      Values.DistrMul(ref fValue, aMul);
    }

    public void Divide(double aDiv) {
      Values.DistrDiv(ref fValue, aDiv);
    }

    /// <summary>
    /// Membership means the element at index aInt, read through the indexer, is strictly greater
    /// than 0. An element of 0 is not a member.
    /// </summary>
    public override bool Member(int aInt) {
      return this[aInt] > 0;
    }

    public override void Insert(int aIdx) {
      this.Value = Values.DistrInsertValue(fValue, aIdx);
    }
    public override void Delete(int aIdx) {
      this.Value = Values.DistrDeleteValue(fValue, aIdx);
    }

    public override void Duplicate(int aIdx) {
      this.Value = Values.DistrDuplicateValue(fValue, aIdx);
    }

    /// <summary>
    /// This override always merges with normNone. The overload below lets the caller choose the
    /// normalization.
    /// </summary>
    public override void Merge(int aFrom, int aTo) {
      this.Value = Values.DistrMergeValue(fValue, aFrom, aTo, Normalization.normNone);
    }

    public void Merge(int aFrom, int aTo, Normalization aNorm) {
      this.Value = Values.DistrMergeValue(fValue, aFrom, aTo, aNorm);
    }

    public override void Move(int aFrom, int aTo) {
      this.Value = Values.DistrMoveValue(fValue, aFrom, aTo);
    }

    public override void Reverse(int aLow, int aHigh) {
      this.Value = Values.DistrReverse(fValue, aLow, aHigh);
    }

    /// <summary>
    /// Compares against the other value's AsDistribution. A null argument gives false here and
    /// Incomparable in CompareWith.
    /// </summary>
    public override Boolean EqualTo(DexiValue aValue) {
      return (aValue != null) ? Values.DistrEq(fValue, aValue.AsDistribution) : false;
    }

    public override PrefCompare CompareWith(DexiValue aValue) {
      return (aValue != null) ? Values.CompareDistr(fValue, aValue.AsDistribution) : PrefCompare.Incomparable;
    }

    /// <summary>
    /// Accepts a source that IsInteger or HasIntInterval, and rejects null.
    /// </summary>
    public override Boolean CanAssignLosslessly(DexiValue aValue) {
      return aValue != null && (aValue.IsInteger || aValue.HasIntInterval);
    }

    /// <summary>
    /// A null source clears this value instead of assigning one.
    /// </summary>
    public override void AssignValue(DexiValue aValue) {
      if (aValue != null) this.Value = aValue.AsDistribution;
      else this.Clear();
    }

    public override void IntoBounds(Int32 aLow, Int32 aHigh) {
      this.Value = Values.IntoBounds(this.fValue, aLow, aHigh);
    }

    // published properties

    public GarneBex.Distribution Value { get { return GetValue(); } set { SetValue(value); } }
    public Int32 LowIndex { get { return GetLowIndex(); } }
    public Int32 HighIndex { get { return GetHighIndex(); } }
    public Int32 Base { get { return GetBase(); } set { SetBase(value); } }
    public double[] Distr { get { return GetDistr(); } }

    /// <summary>
    /// IndexerName makes the indexer appear to other .NET languages as Element instead of the
    /// default Item.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Element")]
    public double this[Int32 aIdx] {
      get { return GetElement(aIdx); }
      set { SetElement(aIdx, value); }
    }

    public double Min { get { return GetMin(); } }

    public double Max { get { return GetMax(); } }

    public double Sum { get { return GetSum(); } }


    // metaclass

    public override DexiValue.MetaClass GetMetaClass() {
      // Every instance returns the same shared metaclass singleton.
      return DexiDistribution.MetaClass.Instance;
    }

    /// <summary>
    /// Hides the base MetaClass. Its Instance is created once by the static constructor, and the
    /// protected constructor keeps outside code from creating more.
    /// </summary>
    new public class MetaClass : DexiIntValue.MetaClass {

      static new public readonly DexiDistribution.MetaClass Instance;

      protected MetaClass() : base() {
      }

      static MetaClass() {
        Instance = new DexiDistribution.MetaClass();
      }

      public override Type ActualType() {
        return typeof(DexiDistribution);
      }


      // Class methods

      // constructors for DexiDistribution

      public Object @new() {
        // The factory methods mirror the three public constructors and return the new object typed
        // as Object.
        return new DexiDistribution();
      }

      public Object @new(GarneBex.Distribution aDistr) {
        return new DexiDistribution(aDistr);
      }

      public Object @new(Int32 aBase, double[] aDistr) {
        return new DexiDistribution(aBase, aDistr);
      }
    }

  }
}
