/*
 * Stores a closed integer range as a GarneBex.IntInterval with Low and High ends, and answers the
 * DexiIntValue queries from those ends or through GarneBex.Values conversions. Values of other
 * kinds are converted with Values.IntInt and stored through the Value property. Only the interval
 * and float-interval setters normalize afterwards. The index-editing operations remap Low and High
 * separately with the Utils index functions, and of these only Reverse normalizes the result. A
 * singleton MetaClass supplies the type and the factory methods.
 */
using System;
using System.Linq;
using GarneBex;

namespace DexiLibrary
{
  public class DexiIntInterval : DexiIntValue {

		/// <summary>
		/// Backing interval. The constructors write its Low and High fields in place.
		/// </summary>
		protected GarneBex.IntInterval fValue;

    // not-published methods (written here because they do not update (Un)Modified flags)

    protected virtual GarneBex.IntInterval GetValue() { return fValue; }
    protected virtual void SetValue(GarneBex.IntInterval aValue) { fValue = aValue; }


    // overriden not-published methods

    protected override DexiValueType GetValueType() { return DexiValueType.IntInterval; }

    /// <summary>
    /// A single integer when both ends are equal, for example Low 3 and High 3.
    /// </summary>
    protected override Boolean GetHasIntSingle() { return fValue.Low == fValue.High; }
    /// <summary>
    /// Every interval is also reported as an interval and as a set, whatever its ends.
    /// </summary>
    protected override Boolean GetHasIntInterval() { return true; }
    protected override Boolean GetHasIntSet() { return true; }

    /// <summary>
    /// Number of integers in the range, ends included: Low 2, High 4 gives 4 - 2 + 1 = 3. The
    /// constructors store the ends unnormalized, so nothing here ensures Low &lt;= High.
    /// </summary>
    protected override System.Int32 GetValueSize() { return fValue.High - fValue.Low + 1; }

    protected override Int32 GetAsInteger() { return Values.IntSingle(fValue); }
    protected override void SetAsInteger(Int32 aInt) { this.Value = Values.IntInt(aInt); }

    /// <summary>
    /// Converts to a float interval first and then asks Values for its single float.
    /// </summary>
    protected override Double GetAsFloat() { return Values.FltSingle(Values.FltInt(fValue)); }

    protected override Int32 GetLowInt() { return fValue.Low; }

    protected override Int32 GetHighInt() { return fValue.High; }

    /// <summary>
    /// The interval and float-interval setters call Normalize after storing. The set and
    /// distribution setters do not.
    /// </summary>
    protected override void SetAsIntInterval(GarneBex.IntInterval aIntInt) {
      this.Value = aIntInt;
      this.Normalize(Normalization.normNone);
    }

    protected override void SetAsFltInterval(GarneBex.FltInterval aFltInt) {
      this.Value = Values.IntInt(aFltInt);
      this.Normalize(Normalization.normNone);
    }

    protected override Int32[] GetAsIntSet() {
      return Values.IntSet(fValue);
    }

    protected override void SetAsIntSet(Int32[] aSet) {
      this.Value = Values.IntInt(aSet);
    }

    protected override GarneBex.Distribution GetAsDistribution() {
      return Values.Distr(fValue);
    }

    protected override void SetAsDistribution(GarneBex.Distribution aDistr) {
      this.Value = Values.IntInt(aDistr);
    }


    // constructors for DexiIntInterval

    public DexiIntInterval() : this(0, 0) { }

    /// <summary>
    /// Stores the ends exactly as given, so (5, 2) keeps Low 5 and High 2.
    /// </summary>
    public DexiIntInterval(Int32 aLow, Int32 aHigh) {
      fValue.Low = aLow;
      fValue.High = aHigh;
    }

    public DexiIntInterval(Int32 aLowHigh) : this(aLowHigh, aLowHigh) { }

    public DexiIntInterval(IntInterval aIntInt) : this(aIntInt.Low, aIntInt.High) { }


    // overriden publicly callable methods

    public override void Clear() {
      // Clearing stores Values.IntInt(0) through Value. It does not set an empty state.
      this.Value = Values.IntInt(0);
    }

    /// <summary>
    /// aInvariant and aDecimals are ignored, and the text comes from Values.IntIntToStr alone.
    /// </summary>
    public override string ToString(Boolean aInvariant = true, int aDecimals = -1) {
      return Values.IntIntToStr(fValue);
    }

    public override void FromString(string aStr, Boolean aInvariant = true) {
      this.Value = Values.StrToIntInt(aStr);
    }

    /// <summary>
    /// aNorm is ignored. Only the interval itself is normalized, by reference, through
    /// Values.NormIntInt.
    /// </summary>
    public override void Normalize(GarneBex.Normalization aNorm = Normalization.normNone) {
      Values.NormIntInt(ref fValue);
    }

    /// <summary>
    /// Widens the range to cover aInt. With a current range of 2..4, Include(7) stores IntInt(2, 7)
    /// and Include(3) stores IntInt(2, 4).
    /// </summary>
    public void Include(Int32 aInt) {
      this.Value = Values.IntInt(Math.Min(this.LowValue, aInt), Math.Max(this.HighValue, aInt));
    }

    /// <summary>
    /// Takes the smaller and larger of aIntInt's own ends, so a reversed argument such as Low 7,
    /// High 3 still widens 4..5 to IntInt(3, 7).
    /// </summary>
    public void Include(IntInterval aIntInt) {
      this.Value = Values.IntInt(Math.Min(this.LowValue, Math.Min(aIntInt.Low, aIntInt.High)), Math.Max(this.HighValue, Math.Max(aIntInt.Low, aIntInt.High)));
    }

    /// <summary>
    /// Each end is shifted on its own by the same Utils index function, and the pair is rebuilt
    /// with Values.IntInt.
    /// </summary>
    public override void Insert(int aIdx) {
      this.Value = Values.IntInt(Utils.InsertIndex(fValue.Low, aIdx), Utils.InsertIndex(fValue.High, aIdx));
    }

    public override void Delete(int aIdx) {
      this.Value = Values.IntInt(Utils.DeleteIndex(fValue.Low, aIdx), Utils.DeleteIndex(fValue.High, aIdx));
    }

    public override void Duplicate(Int32 aIdx) {
      this.Value = Values.IntInt(Utils.DuplicateIndex(fValue.Low, aIdx), Utils.DuplicateIndex(fValue.High, aIdx));
    }

    public override void Merge(Int32 aFrom, Int32 aTo) {
      this.Value = Values.IntInt(Utils.MergeIndex(fValue.Low, aFrom, aTo), Utils.MergeIndex(fValue.High, aFrom, aTo));
    }

    public override void Move(Int32 aFrom, Int32 aTo) {
      this.Value = Values.IntInt(Utils.MoveIndex(fValue.Low, aFrom, aTo), Utils.MoveIndex(fValue.High, aFrom, aTo));
    }

    /// <summary>
    /// This is the only remap followed by Normalize.
    /// </summary>
    public override void Reverse(Int32 aLow, Int32 aHigh) {
      this.Value = Values.IntInt(Utils.ReverseIndex(fValue.Low, aLow, aHigh), Utils.ReverseIndex(fValue.High, aLow, aHigh));
      this.Normalize();
    }

    /// <summary>
    /// Compares against the other value's AsIntInterval. Null gives false here and Incomparable in
    /// CompareWith.
    /// </summary>
    public override Boolean EqualTo(DexiValue aValue) {
      return (aValue != null) ? Values.IntIntEq(fValue, aValue.AsIntInterval) : false;
    }

    public override PrefCompare CompareWith(DexiValue aValue) {
      return (aValue != null) ? Values.CompareIntInterval(fValue, aValue.AsIntInterval) : PrefCompare.Incomparable;
    }

    /// <summary>
    /// Lossless only when the source HasIntInterval. Null is rejected.
    /// </summary>
    public override Boolean CanAssignLosslessly(DexiValue aValue) {
      return aValue != null && aValue.HasIntInterval;
    }

    /// <summary>
    /// A null source goes through Clear, leaving Values.IntInt(0).
    /// </summary>
    public override void AssignValue(DexiValue aValue) {
      if (aValue != null) this.Value = aValue.AsIntInterval;
      else this.Clear();
    }

    public override void IntoBounds(Int32 aLow, Int32 aHigh) {
      this.Value = Values.IntoBounds(this.fValue, aLow, aHigh);
    }



    // published properties

    public GarneBex.IntInterval Value {
      get { return GetValue(); }
      set { SetValue(value); }
    }


    // metaclass

    public override DexiValue.MetaClass GetMetaClass() {
      return DexiIntInterval.MetaClass.Instance;
    }

    /// <summary>
    /// Hides the base MetaClass and holds one Instance, created in the static constructor.
    /// </summary>
    new public class MetaClass : DexiIntValue.MetaClass {

      static new public readonly DexiIntInterval.MetaClass Instance;

      protected MetaClass() : base() {
      }

      static MetaClass() {
        Instance = new DexiIntInterval.MetaClass();
      }

      public override Type ActualType() {
        return typeof(DexiIntInterval);
      }


      // Class methods

      // constructors for DexiIntInterval

      public Object @new() {
        // The factory methods mirror the four public constructors.
        return new DexiIntInterval();
      }

      public Object @new(Int32 aLow, Int32 aHigh) {
        return new DexiIntInterval(aLow, aHigh);
      }

      public Object @new(Int32 aLowHigh) {
        return new DexiIntInterval(aLowHigh);
      }

      public Object @new(GarneBex.IntInterval aIntInt) {
        return new DexiIntInterval(aIntInt);
      }
    }

  }
}
