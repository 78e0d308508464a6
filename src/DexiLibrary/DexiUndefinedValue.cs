using System;
using GarneBex;

namespace DexiLibrary {
  /// <summary>
  /// A value that is explicitly not known, such as an undefined rule value. It equals only other
  /// undefined values, is comparable to nothing and gives no conversion.
  /// </summary>
  public class DexiUndefinedValue : DexiValue {

    protected override DexiValueType GetValueType() { return DexiValueType.Undefined; }

    /// <summary>
    /// Nothing to clear: the value stays undefined.
    /// </summary>
    public override void Clear() {
    }

    public override string ToString(Boolean aInvariant = true, int aDecimals = -1) {
      return DexiString.SDexiUndefinedValue;
    }

    public override void FromString(string aStr, Boolean aInvariant = true) {
      throw UndefinedOperation("FromString");
    }

    public override Boolean EqualTo(DexiValue aValue) {
      return DexiValue.MetaClass.Instance.ValueIsUndefined(aValue);
    }

    public override PrefCompare CompareWith(DexiValue aValue) {
      return PrefCompare.Incomparable;
    }

    public override Boolean CanAssignLosslessly(DexiValue aValue) {
      return DexiValue.MetaClass.Instance.ValueIsUndefined(aValue);
    }

    public override void AssignValue(DexiValue aValue) {
      if (DexiValue.MetaClass.Instance.ValueIsDefined(aValue)) throw UndefinedOperation("AssignValue");
    }

    public override void IntoBounds(Int32 aLow, Int32 aHigh) {
      throw UndefinedOperation("IntoBounds");
    }

  }
}
