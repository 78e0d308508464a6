/*
 * Tests DexiJsonSettings and the typed reads of JsonReader; each test builds its own settings
 * object or JsonObject, so no state is shared between tests. The settings tests cover which fields
 * SetDefaults leaves alone, how an attribute type filter overrides the structure format, and how
 * copying, Assign and the undo state move every field together. The reader tests call JsonReader
 * through a thin subclass and check both successful typed reads and the exception raised for a
 * value of the wrong JSON type.
 */
using DexiLibrary;
using RemObjects.Elements.RTL;
using Xunit;

namespace DexiLibrary.Tests
{
  public class JsonSettingsTests
  {
    /// <summary>
    /// Only passes the object and key straight to JsonReader's Read methods, so the tests can call
    /// them directly.
    /// </summary>
    private class Reader : JsonReader
    {
      public string Str(JsonObject o, string k) => ReadString(o, k);
      public bool? Bool(JsonObject o, string k) => ReadBoolean(o, k);
      public int? Int(JsonObject o, string k) => ReadInteger(o, k);
      public double? Flt(JsonObject o, string k) => ReadFloat(o, k);
      public JsonObject Obj(JsonObject o, string k) => ReadObject(o, k);
      public JsonArray Arr(JsonObject o, string k) => ReadArray(o, k);
    }

    [Fact]
    public void DefaultsFillOnlyUnsetFields()
    {
      // Presets three fields; the asserts below show SetDefaults keeps these three and fills only
      // the fields left unset, such as IncludeModel, MembershipDecimals, ValueFormat and
      // AlternativeInputs.
      var lSettings = new DexiJsonSettings { FloatDecimals = 3, StructureFormat = DexiJsonStructureFormat.Recursive, IncludeTimeInfo = false };
      lSettings.SetDefaults();
      Assert.Equal(3, lSettings.FloatDecimals);
      Assert.Equal(DexiJsonStructureFormat.Recursive, lSettings.StructureFormat);
      Assert.False(lSettings.IncludeTimeInfo);
      Assert.True(lSettings.IncludeModel);
      Assert.Equal(-1, lSettings.MembershipDecimals);
      Assert.Equal(ValueStringType.Text, lSettings.ValueFormat);
      Assert.Equal(DexiJsonInputs.IDs, lSettings.AlternativeInputs);
      Assert.True(lSettings.IncludesElement(lSettings.ModelElements, DexiJsonAttributeElement.Funct));
      Assert.False(lSettings.IncludesElement(lSettings.ModelElements, DexiJsonAttributeElement.AsValue));
      Assert.True(lSettings.IncludesElement(lSettings.AlternativeElements, DexiJsonAttributeElement.AsOffsets));
      Assert.False(lSettings.IncludesElement(lSettings.AlternativeElements, DexiJsonAttributeElement.Description));
      // The three types listed give 7, so each one adds its own distinct bit among 1, 2 and 4, and
      // the result does not depend on their order in the array.
      Assert.Equal(1 + 2 + 4, DexiJsonSettings.SetAttributeTypes(new[] { DexiJsonAttributeType.Linked, DexiJsonAttributeType.Basic, DexiJsonAttributeType.Aggregate }));
    }

    [Fact]
    public void AttributeTypeFilterForcesFlatStructure()
    {
      var lSettings = new DexiJsonSettings { StructureFormat = DexiJsonStructureFormat.Recursive };
      lSettings.AddType(DexiJsonAttributeType.Aggregate);
      // Once AddType has set a filter, SetDefaults replaces the requested Recursive with Flat.
      lSettings.SetDefaults();
      Assert.Equal(DexiJsonStructureFormat.Flat, lSettings.StructureFormat);
      Assert.True(lSettings.IncludesAttributeType(DexiJsonAttributeType.Aggregate));
      Assert.False(lSettings.IncludesAttributeType(DexiJsonAttributeType.Basic));
    }

    [Fact]
    public void AssignAndUndoStateCopyTheFields()
    {
      var lSettings = new DexiJsonSettings { IncludeModel = false, DistributionFormat = DexiJsonDistributionFormat.Distr };
      var lCopy = new DexiJsonSettings(lSettings);
      Assert.True(lCopy.EqualStateAs(lSettings));
      Assert.Equal(DexiJsonDistributionFormat.Distr, lCopy.DistributionFormat);
      // The undo state is taken before SetDefaults, so restoring it must bring back the settings
      // as they were set, which the copy made above still holds.
      var lState = lSettings.GetUndoState();
      lSettings.SetDefaults();
      Assert.False(lSettings.EqualStateAs(lState));
      lSettings.SetUndoState(lState);
      Assert.True(lSettings.EqualStateAs(lCopy));
      // JsonIndent was never set, and restoring the undo state does not give it a default.
      Assert.Null(lSettings.JsonIndent);
      // Assign(null) resets every field to unset, which is why the copy then equals a freshly
      // constructed settings object.
      lCopy.Assign(null);
      Assert.Null(lCopy.IncludeModel);
      Assert.False(lCopy.EqualStateAs(lSettings));
      Assert.True(lCopy.EqualStateAs(new DexiJsonSettings()));
    }

    [Fact]
    public void ReaderReadsTypedValues()
    {
      var lObject = new JsonObject();
      lObject.Add("name", new JsonStringValue("car"));
      lObject.Add("ok", new JsonBooleanValue(true));
      lObject.Add("count", new JsonIntegerValue(3));
      lObject.Add("weight", new JsonFloatValue(0.5));
      lObject.Add("inner", new JsonObject());
      lObject.Add("list", new JsonArray());
      var lReader = new Reader();
      Assert.Equal("car", lReader.Str(lObject, "name"));
      Assert.True(lReader.Bool(lObject, "ok"));
      Assert.Equal(3, lReader.Int(lObject, "count"));
      Assert.Equal(0.5, lReader.Flt(lObject, "weight"));
      // An integer JSON value is also accepted by the float read: the stored 3 comes back as 3.0.
      Assert.Equal(3.0, lReader.Flt(lObject, "count"));
      Assert.NotNull(lReader.Obj(lObject, "inner"));
      Assert.NotNull(lReader.Arr(lObject, "list"));
      // A missing key gives null rather than an exception, both for scalar reads and for object
      // reads.
      Assert.Null(lReader.Int(lObject, "missing"));
      Assert.Null(lReader.Obj(lObject, "missing"));
    }

    [Fact]
    public void ReaderRejectsWrongTypes()
    {
      var lObject = new JsonObject();
      lObject.Add("name", new JsonStringValue("car"));
      lObject.Add("list", new JsonArray());
      var lReader = new Reader();
      var lError = Assert.Throws<DexiJsonException>(() => lReader.Int(lObject, "name"));
      // The exception message names both the expected type and the key that was read.
      Assert.Equal("Integer value expected with Json key \"name\"", lError.Message);
      Assert.Throws<DexiJsonException>(() => lReader.Bool(lObject, "name"));
      Assert.Throws<DexiJsonException>(() => lReader.Flt(lObject, "name"));
      Assert.Throws<DexiJsonException>(() => lReader.Str(lObject, "list"));
      Assert.Throws<DexiJsonException>(() => lReader.Obj(lObject, "list"));
      Assert.Throws<DexiJsonException>(() => lReader.Arr(lObject, "name"));
    }
  }
}
