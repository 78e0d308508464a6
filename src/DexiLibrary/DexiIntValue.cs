using System;
using GarneBex;

namespace DexiLibrary {
  /// <summary>
  /// Base of the values over scale indices (single, interval, set, distribution). An empty value
  /// counts as undefined. The index edits follow a scale's edits of its values.
  /// </summary>
  public abstract class DexiIntValue : DexiValue {

    protected virtual Boolean GetIsEmpty() { return false; }

    protected override Boolean GetIsDefined() { return !GetIsEmpty(); }

    /// <summary>
    /// A proper interval: contiguous and wider than one index.
    /// </summary>
    public Boolean IsInterval { get { return HasIntInterval && !HasIntSingle; } }

    public Int32 LowValue { get { return GetLowInt(); } }
    public Int32 HighValue { get { return GetHighInt(); } }

    public abstract void Insert(Int32 aIdx);
    public abstract void Delete(Int32 aIdx);
    public abstract void Duplicate(Int32 aIdx);
    public abstract void Merge(Int32 aFrom, Int32 aTo);
    public abstract void Move(Int32 aFrom, Int32 aTo);
    public abstract void Reverse(Int32 aLow, Int32 aHigh);


    // metaclass

    new public class MetaClass : DexiValue.MetaClass {

      static new public readonly DexiIntValue.MetaClass Instance;

      protected MetaClass() : base() {
      }

      static MetaClass() {
        Instance = new DexiIntValue.MetaClass();
      }

      public override Type ActualType() {
        return typeof(DexiIntValue);
      }
    }

  }
}
