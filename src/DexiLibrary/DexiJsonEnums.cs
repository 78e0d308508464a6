namespace DexiLibrary {
  /// <summary>
  /// Attribute tree written as one flat list or nested through inputs.
  /// </summary>
  public enum DexiJsonStructureFormat { Flat, Recursive }

  /// <summary>
  /// Distributions written as a dictionary of value: membership, or as an array.
  /// </summary>
  public enum DexiJsonDistributionFormat { Dict, Distr }

  /// <summary>
  /// Inputs of an attribute written as full nested attributes or as their IDs.
  /// </summary>
  public enum DexiJsonInputs { List, IDs }

  /// <summary>
  /// Flags (combined by Utils.AddFlag) selecting the parts written per attribute.
  /// </summary>
  public enum DexiJsonAttributeElement {
    Name = 1, Description = 2, Id = 4, Path = 8, Type = 16, Scale = 32, Funct = 64,
    AsString = 128, AsValue = 256, AsOffsets = 512, Indices = 1024, Indent = 2048, Level = 4096
  }

  /// <summary>
  /// Flags selecting attribute kinds; DexiJsonWriter relies on the values 1, 2 and 4.
  /// </summary>
  public enum DexiJsonAttributeType { Basic = 1, Aggregate = 2, Linked = 4 }

  /// <summary>
  /// Part of the document being written: model structure or alternatives' values.
  /// </summary>
  public enum DexiJsonDocumentElement { Model, Alternatives }
}
