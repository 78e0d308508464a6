namespace DexiLibrary {
  /// <summary>
  /// The kind of a DexiValue; Undefined is the kind of DexiUndefinedValue.
  /// </summary>
  public enum DexiValueType { Undefined, IntSingle, IntInterval, IntSet, Distribution, FltSingle, FltInterval }

  /// <summary>
  /// How values are written: as zero-based or one-based indices, or as scale value names.
  /// </summary>
  public enum ValueStringType { Zero, One, Text }
}
