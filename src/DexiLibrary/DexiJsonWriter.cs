/*
 * Serializes a DexiModel, with its attributes, scales, functions and selected alternatives, into a
 * RemObjects JsonObject tree and then into a JSON string or file. The writer is built with its
 * settings. DexiJsonModel assembles the body, DexiJsonDocument adds the header, and
 * SaveModelToString formats the result. Each DexiJsonData call first switches the writer into
 * model or alternatives mode through SetDocumentElement. That mode sets the element mask and input
 * style that ElementIncluded and DexiJsonAttribute then read, so attributes must only be written
 * after that switch. The model section and each alternative's values are written by the same
 * attribute code under different masks.
 */
#pragma warning disable 108
using System;
using RemObjects.Elements.RTL;
using JsonArray = RemObjects.Elements.RTL.JsonArray; using String = System.String;

namespace DexiLibrary {

public class DexiJsonWriter  : JsonWriter  {
//     Writing JSON document from a DexiModel or DexiAlternatives
//     Class DexiJsonWriter is a heir of JsonWriter.
  
  private DexiJsonSettings fSettings;
 
  /// <summary>
  /// Model or alternatives mode; set only by SetDocumentElement and left at whatever the last
  /// DexiJsonData call chose.
  /// </summary>
  private DexiJsonDocumentElement fDocumentElement;
  /// <summary>
  /// Mask of attribute elements to write in the current mode; null means every element is included
  /// (see ElementIncluded).
  /// </summary>
  private Int32? fElements;
  /// <summary>
  /// How an attribute's inputs are written in the current mode: nested full objects (List), ID
  /// lists (IDs), or otherwise not at all.
  /// </summary>
  private DexiJsonInputs fInputs;
  /// <summary>
  /// Value formatter built once from the settings in SetSettings; editing fields of Settings
  /// afterwards does not rebuild it, only assigning Settings does.
  /// </summary>
  private DexiScaleStrings fScaleStrings;
  
  /// <summary>
  /// Builds a new settings object from aSettings, or a default one when aSettings is null, and
  /// calls SetDefaults on that instance rather than on aSettings. The later GetValueOrDefault reads
  /// then see the filled values.
  /// </summary>
  protected void SetSettings(DexiJsonSettings aSettings) 
  {
    fSettings = aSettings != null ? new DexiJsonSettings(aSettings) : new DexiJsonSettings();
    fSettings.SetDefaults();
    // ValueFormat and MembershipDecimals are captured here, so the "string" and "offsets" outputs
    // follow the settings as they were when Settings was last assigned.
    fScaleStrings = new DexiScaleStrings(true, fSettings.ValueFormat.GetValueOrDefault(), fSettings.MembershipDecimals.GetValueOrDefault());
    fScaleStrings.Simple = true;
  }
  
  /// <summary>
  /// Must run before any attribute is written, because ElementIncluded and the input handling in
  /// DexiJsonAttribute read the fields set here.
  /// </summary>
  protected void SetDocumentElement(DexiJsonDocumentElement aDocumentElement) 
  {
    fDocumentElement = aDocumentElement;
    fElements = (fDocumentElement == DexiJsonDocumentElement.Model) ? Settings.ModelElements : Settings.AlternativeElements;
    fInputs = (fDocumentElement == DexiJsonDocumentElement.Model) ? Settings.ModelInputs.GetValueOrDefault() : Settings.AlternativeInputs.GetValueOrDefault();
    // Recursive structure always nests inputs, so List is forced. In flat format, alternatives
    // with List are downgraded to IDs. DexiJsonAttribute writes IDs only when no alternative is
    // given, so flat alternative records end up with no "inputs" at all.
    if (this.Settings.StructureFormat == DexiJsonStructureFormat.Recursive)
      this.fInputs = DexiJsonInputs.@List;
    else if (((this.fDocumentElement == DexiJsonDocumentElement.Alternatives) && (this.fInputs == DexiJsonInputs.@List)))
      this.fInputs = DexiJsonInputs.IDs;
  }
  
  protected Boolean ElementIncluded(DexiJsonAttributeElement aDocumentElement) 
  {
    // A null mask includes everything; otherwise the element's flag is tested against the current
    // mode's mask.
    return fElements != null ? GarneBex.Utils.IncludesFlag(fElements!.Value, (Int32)aDocumentElement) : true;
  }
  
  /// <summary>
  /// A null AttributeTypes includes every attribute. Otherwise the attribute passes if any of its
  /// kinds (basic, aggregate, linked) is flagged. Only the flat structure path calls this filter.
  /// </summary>
  protected Boolean AttTypeIncluded(DexiAttribute aAtt) {
    Int32? flags = this.Settings.AttributeTypes;
    return (flags == null) ||
      (aAtt.IsBasic && GarneBex.Utils.IncludesFlag(flags.GetValueOrDefault(), (int)DexiJsonAttributeType.Basic)) ||
      (aAtt.IsAggregate && GarneBex.Utils.IncludesFlag(flags.GetValueOrDefault(), (int)DexiJsonAttributeType.Aggregate)) ||
      (aAtt.IsLinked && GarneBex.Utils.IncludesFlag(flags.GetValueOrDefault(), (int)DexiJsonAttributeType.Linked));
  }
  
  protected void AddArray(JsonObject aObject, String aKey, Int32[] aArray) 
  {
    if (aArray == null)
      return;
    // With Dexi string values on, the whole array becomes one string value instead of a JSON array
    // of numbers.
    if (this.Settings.UseDexiStringValues.GetValueOrDefault()) 
      this.AddValue(aObject, aKey, GarneBex.Utils.IntArrayToStr(aArray));
    else 
      {
        RemObjects.Elements.RTL.JsonArray array = new RemObjects.Elements.RTL.JsonArray();
        for (var i = 0; i < (aArray != null ? aArray!.Length : 0); i++)
          array.Add(new RemObjects.Elements.RTL.JsonIntegerValue((Int64)aArray[i]));
        aObject.Add(aKey, array);
      }
  }
  
  protected void AddArray(JsonObject aObject, String aKey, Double[] aArray) 
  {
    if (aArray == null)
      return;
    if (this.Settings.UseDexiStringValues.GetValueOrDefault()) 
      this.AddValue(aObject, aKey, GarneBex.Utils.FltArrayToStr(aArray, true));
    else 
      {
        RemObjects.Elements.RTL.JsonArray array = new RemObjects.Elements.RTL.JsonArray();
        for (var i = 0; i < (aArray != null ? aArray!.Length : 0); i++)
          array.Add(new RemObjects.Elements.RTL.JsonFloatValue(aArray[i]));
        aObject.Add(aKey, array);
      }
  }
  
  /// <summary>
  /// aForce bypasses the element mask, so models, functions and alternatives always get their name
  /// and description. A null or empty text is still left out.
  /// </summary>
  protected void AddNameDescription(JsonObject aObject, DexiObject aDexiObject, Boolean aForce) 
  {
    if ((aForce || ElementIncluded(DexiJsonAttributeElement.Name)) && !RemObjects.Elements.RTL.String.IsNullOrEmpty(aDexiObject.Name))
      AddValue(aObject, "name", aDexiObject.Name);
    if ((aForce ||ElementIncluded(DexiJsonAttributeElement.Description)) && !RemObjects.Elements.RTL.String.IsNullOrEmpty(aDexiObject.Description))
      AddValue(aObject, "description", aDexiObject.Description);
  }
  
  protected void AddNameDescription(JsonObject aObject, IDexiAlternative aAlternative, Boolean aForce) 
  {
    if ((aForce || ElementIncluded(DexiJsonAttributeElement.Name)) && !RemObjects.Elements.RTL.String.IsNullOrEmpty(aAlternative.Name))
      AddValue(aObject, "name", aAlternative.Name);
    if ((aForce ||ElementIncluded(DexiJsonAttributeElement.Description)) && !RemObjects.Elements.RTL.String.IsNullOrEmpty(aAlternative.Description))
      AddValue(aObject, "description", aAlternative.Description);
  }
  
  /// <summary>
  /// Writes format metadata so a reader can interpret values. "time" appears only with
  /// IncludeTimeInfo, and each enum is mapped to a fixed lowercase token.
  /// </summary>
  protected virtual void AddHeaderTo(JsonObject aObject) 
  {
    AddValue(aObject, "software", DexiString.DexSoftware);
    AddValue(aObject, "library", DexiLibrary.LibraryString());
    if (Settings.IncludeTimeInfo.GetValueOrDefault())
      AddValue(aObject, "time", GarneBex.Utils.ISODateTimeStr(RemObjects.Elements.RTL.DateTime.UtcNow));
    AddValue(aObject, "structureFormat",
      (Settings.StructureFormat == DexiJsonStructureFormat.Flat) ? "flat" : 
      ((Settings.StructureFormat == DexiJsonStructureFormat.Recursive) ? "recursive" : null));
    AddValue(aObject, "valueFormat", 
        (Settings.ValueFormat == ValueStringType.Zero) ? "zero" : 
        ((Settings.ValueFormat == ValueStringType.One) ? "one" : 
        ((Settings.ValueFormat == ValueStringType.Text) ? "text" : null)));
    AddValue(aObject, "valueStrings", Settings.UseDexiStringValues.GetValueOrDefault());
    AddValue(aObject, "distrFormat", 
      (Settings.DistributionFormat == DexiJsonDistributionFormat.Dict) ? "dict" :
        ((Settings.DistributionFormat == DexiJsonDistributionFormat.Distr) ? "distr" : null));
  }
  
  /// <summary>
  /// Writes a tabular function as a "table" object: its dimension, optional weight strings,
  /// non-default flags, and one rule object per row.
  /// </summary>
  protected void AddFunct(JsonObject aObject, DexiTabularFunction aFunct) 
  {
    var funct = new JsonObject();
    aObject.Add("table", funct);
    if (aFunct.Attribute != null)
      AddArray(funct, "dimension", aFunct.Attribute.Dimension());
    if (aFunct.UseWeights) 
    {
      // Weights are always written as strings here, regardless of UseDexiStringValues, unlike
      // "args" which goes through AddArray.
      AddValue(funct, "weights", GarneBex.Utils.FltArrayToStr(aFunct.RequiredWeights, true));
      AddValue(funct, "weightsLoc", GarneBex.Utils.FltArrayToStr(aFunct.ActualWeights, true));
      AddValue(funct, "weightsLocNorm", GarneBex.Utils.FltArrayToStr(aFunct.NormActualWeights, 2, true));
    }
    // "consist" is written only when it is false, so a reader should treat its absence as true.
    if (!aFunct.UseConsist)
      AddValue(funct, "consist", aFunct.UseConsist);
    if (aFunct.Rounding != 0)
      AddValue(funct, "rounding", GarneBex.Utils.IntToStr(aFunct.Rounding));
    var rules = new JsonArray();
    funct.Add("rules", rules);
    // Rules are written in index order 0..Count-1. "args" follows the UseDexiStringValues switch,
    // while "value" always uses the Dexi string form.
    for (var i = 0; i < aFunct.Count; i++) 
    {
      var rule = new JsonObject();
      AddArray(rule, "args", aFunct.get_ArgValues(i));
      AddValue(rule, "value", DexiValue.MetaClass.Instance.ToString(aFunct.get_RuleValue(i), true, -1));
      AddValue(rule, "entered", aFunct.get_RuleEntered(i));
      rules.Add(rule);
    }
  }
  
  /// <summary>
  /// Writes a discretize function as its inner bounds and its per-interval values.
  /// </summary>
  protected void AddFunct(JsonObject aObject, DexiDiscretizeFunction aFunct) 
  {
    var discretize = new JsonObject();
    aObject.Add("discretize", discretize);
    if (!aFunct.UseConsist)
      AddValue(discretize, "consist", aFunct.UseConsist);
    var bounds = new JsonArray();
    discretize.Add("bounds", bounds);
    // Starting at 1 skips interval 0's low bound, so n intervals give n-1 bounds. For example, 3
    // intervals write bounds for i=1 and i=2 and three interval entries.
    for (var i = 1; i < aFunct.IntervalCount; i++) 
    {
      DexiBound bound = aFunct.get_IntervalLowBound(i);
      var boundObj = new JsonObject();
      AddValue(boundObj, "value", GarneBex.Utils.FltToStr(bound!.Bound, true));
      // Any association other than Down is written as "up".
      AddValue(boundObj, "associate", bound!.Association != DexiBoundAssociation.@Down ? "up" : "down");
      bounds.Add(boundObj);
    }
    var intervals = new JsonArray();
    discretize.Add("intervals", intervals);
    for (var i = 0; i < aFunct.IntervalCount; i++) 
    {
      var inter = new JsonObject();
      AddValue(inter, "value", DexiValue.MetaClass.Instance.ToString(aFunct.get_IntervalValue(i), true, -1));
      AddValue(inter, "entered", aFunct.get_IntervalEntered(i));
      intervals.Add(inter);
    }
  }
  
  /// <summary>
  /// A single discrete value is written as a name, a zero-based index or a one-based index. For
  /// example, index 2 gives the name at position 2 in text format, 2 in zero format and 3 in one
  /// format.
  /// </summary>
  protected void AddAltValueAsInt(JsonObject aObject, DexiDiscreteScale aScale, Int32 aValue) 
  {
    if (Settings.ValueFormat == ValueStringType.Text) 
      AddValue(aObject, "value", aScale.get_Names(aValue));
    else 
      {
        if (Settings.ValueFormat == ValueStringType.One) 
          aValue++;
        AddValue(aObject, "value", aValue);
      }
  }
  
  protected void AddAltValueAsIntSet(JsonObject aObject, DexiDiscreteScale aScale, Int32[] aValue) 
  {
    AddValue(aObject, "valueType", "set");
    // In text format each index becomes its scale name; a null set yields an empty array.
    if (Settings.ValueFormat == ValueStringType.Text) 
      {
        var array = new JsonArray();
        if (aValue != null)
          foreach (var i in aValue)
            array.Add(new JsonStringValue(aScale.get_Names(i)));
        aObject.Add("value", array);
      }
    else 
      {
        // This increments aValue in place; the caller hands in the copy that AsIntSet returns, so
        // the alternative's own set is left as it is.
        if (Settings.ValueFormat == ValueStringType.One) 
          for (var i = 0; i < (aValue != null ? aValue.Length : 0); i++)
            aValue[i]++;
        AddArray(aObject, "value", aValue);
      }
  }
  
  /// <summary>
  /// Distr writes a dense array with one membership per scale value. Dict writes a sparse object
  /// keyed by index or name and skips zero memberships. For example, memberships 0, 0.4 and 0.6 in
  /// One format give {"2":0.4,"3":0.6}.
  /// </summary>
  protected void AddAltValueAsDistribution(JsonObject aObject, DexiDiscreteScale aScale, GarneBex.Distribution aValue) 
  {
    AddValue(aObject, "valueType", "distribution");
    if (Settings.DistributionFormat == DexiJsonDistributionFormat.Distr) 
      {
        var array = GarneBex.Utils.NewFltArray(aScale!.Count, 0d);
        for (var i = 0; i < aScale!.Count; i++)
          array[i] = GarneBex.Values.GetDistribution(aValue, i);
        AddArray(aObject, "value", array);
      }
    else 
      {
        var dict = new JsonObject();
        aObject!.Add("value", dict);
        for (var i = 0; i < aScale!.Count; i++) 
        {
        var flt = GarneBex.Values.GetDistribution(aValue, i);
        // Zero memberships are compared with FloatEq rather than ==, so near-zero values are
        // dropped as well.
        if (GarneBex.Utils.FloatEq(flt, 0.0))
          continue;
        var name = 
            (Settings.ValueFormat == ValueStringType.Zero) ? GarneBex.Utils.IntToStr(i) :
            ((Settings.ValueFormat == ValueStringType.One) ? GarneBex.Utils.IntToStr(i + 1) :
            ((Settings.ValueFormat == ValueStringType.Text) ? aScale.get_Names(i) :
            null));
          AddValue(dict, name, flt);
        }
      }
  }
  
  /// <summary>
  /// Writes an alternative's value for one attribute in up to three forms: a display string, a
  /// typed value and offsets. Each form is gated by its element flag, and nothing is written when
  /// the attribute has no scale.
  /// </summary>
  protected void AddAltValue(JsonObject aObject, DexiAttribute aAtt, DexiValue aValue, Double[] aOffsets = null) 
  {
    if (aAtt?.Scale == null)
      return;
    if (ElementIncluded(DexiJsonAttributeElement.AsString)) 
      if (Settings!.UseDexiStringValues.GetValueOrDefault())
        AddValue(aObject, "string", DexiValue.MetaClass.Instance.ToString(aValue, true, -1));
      else
        AddValue(aObject, "string", fScaleStrings.ValueOnScaleString(aValue, aAtt!.Scale));
    // Checks run in order: a null value gives valueType "null", an undefined value gives
    // "undefined", a continuous scale gives a float, and a discrete scale picks single, set or
    // distribution by the value's shape.
    if (ElementIncluded(DexiJsonAttributeElement.AsValue)) 
      if (aValue == null)
        AddValue(aObject, "valueType", "null");
      else if (!aValue.IsDefined)
        AddValue(aObject, "valueType", "undefined");
      else if (aAtt!.Scale is DexiContinuousScale)
        AddValue(aObject, "value", aValue.AsFloat);
      else 
      {
        var scale = aAtt!.Scale as DexiDiscreteScale;
        if (aValue.HasIntSingle)
          AddAltValueAsInt(aObject, scale, aValue.AsInteger);
        else if (aValue.HasIntSet)
          AddAltValueAsIntSet(aObject, scale, aValue.AsIntSet);
        else
          AddAltValueAsDistribution(aObject, scale, aValue.AsDistribution);
      }
    // Offsets appear only when the caller passed them (from a DexiOffAlternative) and the
    // AsOffsets element is enabled; they are converted to integer offsets before formatting.
    if ((aOffsets != null) && (ElementIncluded(DexiJsonAttributeElement.AsOffsets))) 
    {
      GarneBex.IntOffset[] offsets = Offsets.ClassToIntOffsets(aOffsets);
      AddValue(aObject, "offsets", fScaleStrings.ValueOnScaleString(offsets, aAtt!.Scale));
    }
  }
  
  /// <summary>
  /// Builds the scale description. Order falls back to "none" for anything neither ascending nor
  /// descending, and "interval" is always written.
  /// </summary>
  protected JsonObject DexiJsonScale(DexiScale aScale) {
    var obj = new JsonObject();
    AddValue(obj, "order", 
      (aScale.Order == DexiOrder.@Descending) ? "descending" : 
        ((aScale.Order == DexiOrder.@Ascending) ? "ascending" : "none"));
    if (!RemObjects.Elements.RTL.String.IsNullOrEmpty(aScale!.ScaleUnit))
      AddValue(obj, "unit", aScale!.ScaleUnit);
    AddValue(obj, "interval", aScale!.IsInterval);
    if (aScale is DexiDiscreteScale) 
    {
      var scale = aScale as DexiDiscreteScale;
      AddValue(obj, "type", "discrete");
      var array = new JsonArray();
      obj.Add("values", array);
      for (var i = 0; i < scale!.Count; i++) 
      {
        var value = new JsonObject();
        array.Add(value);
        AddValue(value, "name", scale!.get_Names(i));
        if (!RemObjects.Elements.RTL.String.IsNullOrEmpty(scale!.get_Descriptions(i)))
          AddValue(value, "description", scale!.get_Descriptions(i));
        // IsBad is tested first, so a value reported as both bad and good is written as "bad";
        // values that are neither are "neutral".
        var group = !scale.IsBad(i) ? !scale.IsGood(i) ? "neutral" : "good" : "bad";
        AddValue(value, "group", group);
      }
    }
    if (aScale is DexiContinuousScale) 
    {
      var scale = aScale as DexiContinuousScale;
      AddValue(obj, "type", "continuous");
      // Infinite bounds are omitted, so a missing "low" or "high" means the scale is unbounded on
      // that side.
      if (!RemObjects.Elements.RTL.Consts.IsNegativeInfinity(scale!.BGLow))
        AddValue(obj, "low", scale!.BGLow);
      if (!RemObjects.Elements.RTL.Consts.IsPositiveInfinity(scale!.BGHigh))
        AddValue(obj, "high", scale!.BGHigh);
    }
    return obj;
  }
  
  /// <summary>
  /// Every function not tabular is handled as a discretize function; name and description are
  /// always written.
  /// </summary>
  protected JsonObject DexiJsonFunct(DexiFunction aFunct) 
  {
    var funct = new JsonObject();
    AddNameDescription(funct, aFunct, true);
    if (aFunct is DexiTabularFunction)
      AddFunct(funct, aFunct as DexiTabularFunction);
    else
      AddFunct(funct, aFunct as DexiDiscretizeFunction);
    return funct;
  }
  
  /// <summary>
  /// Builds one attribute object from the enabled elements. When aAlt is given, it also writes that
  /// alternative's value and offsets. In List mode it then recurses into inputs, passing the same
  /// alternative down.
  /// </summary>
  protected JsonObject DexiJsonAttribute(DexiAttribute aAtt, IDexiAlternative aAlt, DexiOffAlternative aOffAlt = null)  
  {
    var attrib = new JsonObject();
    AddNameDescription(attrib, aAtt, false);
    if (ElementIncluded(DexiJsonAttributeElement.Path))
      AddValue(attrib, "path", aAtt!.SecureParentPath());
    if (ElementIncluded(DexiJsonAttributeElement.Id))
      AddValue(attrib, "id", aAtt.ID);
    if (ElementIncluded(DexiJsonAttributeElement.Indices))
      AddValue(attrib, "indices", GarneBex.Utils.IntArrayToStr(aAtt.ParentIndices()));
    if (ElementIncluded(DexiJsonAttributeElement.Type))
    {
      // Kinds are checked as aggregate, then linked, then basic, so only the first match is
      // written as "type".
      var type = aAtt.IsAggregate ? new DexiJsonAttributeType?(DexiJsonAttributeType.Aggregate) : aAtt.IsLinked ? new DexiJsonAttributeType?(DexiJsonAttributeType.Linked) : aAtt.IsBasic ? new DexiJsonAttributeType?(DexiJsonAttributeType.Basic) : default(DexiJsonAttributeType?);
      AddValue(attrib, "type", type == DexiJsonAttributeType.Basic ? "basic" :
                                type == DexiJsonAttributeType.Aggregate ? "aggregate" :
                                type == DexiJsonAttributeType.Linked ? "linked" : null);
    }
    if (ElementIncluded(DexiJsonAttributeElement.Indent))
      AddValue(attrib, "indent", aAtt.TreeIndent());
    if (ElementIncluded(DexiJsonAttributeElement.Level))
      AddValue(attrib, "level", aAtt.Level);
    if (ElementIncluded(DexiJsonAttributeElement.Scale) && (aAtt.Scale != null))
      attrib.Add("scale", DexiJsonScale(aAtt.Scale));
    if (ElementIncluded(DexiJsonAttributeElement.Funct) && (aAtt.Funct != null))
      attrib.Add("function", DexiJsonFunct(aAtt.Funct));
    if (aAlt != null) 
      AddAltValue(attrib, aAtt, aAlt[aAtt], aOffAlt != null ? aOffAlt[aAtt] : null);
    // Leaf attributes return here, so they never get an "inputs" entry.
    if (aAtt.InpCount == 0)
      return attrib;
    if (fInputs == DexiJsonInputs.@List) 
    {
      var inputs = new JsonArray();
      for (var i = 0; i < aAtt!.InpCount; i++)
        inputs.Add(DexiJsonAttribute(aAtt![i], aAlt, aOffAlt));
      attrib.Add("inputs", inputs);
    }
    // ID lists are written only in the model section; alternative records never carry them.
    if ((fInputs == DexiJsonInputs.IDs) && (aAlt == null)) 
    {
      var inputs = new JsonArray();
      for (var i = 0; i < aAtt!.InpCount; i++)
        inputs.Add(new []{aAtt![i].ID});
      attrib.Add("inputs", inputs);
    }
    return attrib;
  }
  
  /// <summary>
  /// Sets the mode from whether aAlt is null, then gathers attributes. Flat lists the collected
  /// inputs under the root, filtered by type. Recursive writes only the root's direct inputs and
  /// lets DexiJsonAttribute nest the rest, so the type filter is not applied there.
  /// </summary>
  protected JsonArray DexiJsonData(DexiModel aModel, IDexiAlternative aAlt, DexiOffAlternative aOffAlt = null)
  {
    if (aAlt == null)
      this.SetDocumentElement(DexiJsonDocumentElement.Model);
    else
      this.SetDocumentElement(DexiJsonDocumentElement.Alternatives);
    var data = new JsonArray();
    if (this.Settings.StructureFormat == DexiJsonStructureFormat.Flat)
    {
      var inputs = aModel!.Root.CollectInputs();
      if (inputs != null)
        foreach (var inp in inputs)
          if (AttTypeIncluded(inp))
            data.Add(DexiJsonAttribute(inp, aAlt, aOffAlt));
    }
    else if (this.Settings.StructureFormat == DexiJsonStructureFormat.Recursive)
      for (var i = 0; i < aModel!.Root.InpCount; i++)
        data.Add(DexiJsonAttribute(aModel.Root[i], aAlt, aOffAlt));
    return data;
  }
  
  /// <summary>
  /// A null argument yields default settings through SetSettings.
  /// </summary>
  public  DexiJsonWriter(DexiJsonSettings aSettings = null)  {
   SetSettings(aSettings);
  }
  
  /// <summary>
  /// Assembles the model body: name, optional timestamps, the model section and the alternatives
  /// section. Each section switches the writer's mode on its own.
  /// </summary>
  public JsonObject DexiJsonModel(DexiModel aModel) 
  {
    var mdl = new JsonObject();
    // Attribute IDs are made unique before any attribute is serialized, so "id" values and ID
    // input lists refer to the IDs set here.
    aModel!.MakeUniqueAttributeIDs(false);
    AddNameDescription(mdl, aModel, true);
    if (Settings!.IncludeTimeInfo.GetValueOrDefault()) 
      {
        AddValue(mdl, "created", aModel!.Created);
        AddValue(mdl, "modified", aModel!.Modified);
      }
    if (Settings!.IncludeModel.GetValueOrDefault())
      mdl.Add("model", DexiJsonData(aModel, null, null));
    // The model serves both as the structure source and as the alternatives collection, paired
    // with its own off-alternatives.
    if (Settings!.IncludeAlternatives.GetValueOrDefault())
      mdl.Add("alternatives", DexiJsonAlternatives(aModel, aModel, aModel!.OffAlternatives!));
    return mdl;
  }
  
  /// <summary>
  /// Writes only alternatives that aModel marks selected. Each one's off-alternative is paired by
  /// the same index i, and is null when the list is missing or shorter than that index.
  /// </summary>
  public JsonArray DexiJsonAlternatives (DexiModel aModel, IDexiAlternatives aAlternatives, System.Collections.Generic.List<DexiOffAlternative> aOffAlternatives = null) 
  {
    if (aOffAlternatives == null)
      aOffAlternatives = aModel!.OffAlternatives;
    var alts = new JsonArray();
    for (var i = 0; i < aAlternatives!.AltCount; i++)
      if (aModel!.get_Selected(i)) 
      {
        var altObj = new JsonObject();
        IDexiAlternative alt = aAlternatives!.get_Alternative(i);
        DexiOffAlternative offAlt = 
          (aOffAlternatives != null) && i >= 0 && i < aOffAlternatives!.Count ? aOffAlternatives![i] : null;
        AddNameDescription(altObj, alt, true);
        altObj.Add("values", DexiJsonData(aModel, alt, offAlt));
        alts.Add(altObj);
      }
    return alts;
  }

  /// <summary>
  /// Reuses the given object when one is passed, so header keys are added into the same object as
  /// the model keys rather than into a wrapper.
  /// </summary>
  public JsonObject DexiJsonDocument(JsonObject aObject, Boolean aWithHeader = true) 
  {
    JsonObject obj = ((aObject == null)) ? new JsonObject() : aObject;
    if (aWithHeader)
      AddHeaderTo(obj);
    return obj;
  }
  
  public String SaveModelToString(DexiModel aModel) 
  {
    var mdl = DexiJsonModel(aModel);
    var doc = DexiJsonDocument(mdl);
    // JsonIndent chooses between human-readable and minimal output.
    JsonFormat format = Settings.JsonIndent.GetValueOrDefault() ? JsonFormat.HumanReadable : JsonFormat.Minimal;
    return doc.ToJsonString(format);
  }
  
  /// <summary>
  /// Builds the full document text through SaveModelToString and writes it to aFileName.
  /// </summary>
  public void SaveModelToFile(DexiModel aModel, String aFileName) 
  {
    var text = SaveModelToString(aModel);
    RemObjects.Elements.RTL.File.WriteText(aFileName, text, null, false);
  }
  
  /// <summary>
  /// Assigning Settings re-runs SetSettings, which re-applies defaults and rebuilds the
  /// scale-string formatter.
  /// </summary>
  public DexiJsonSettings Settings { get => fSettings; set => SetSettings(value); }
}
}
