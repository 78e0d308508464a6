// Working replacement for the RemObjects.Elements.RTL runtime library, which no registry serves:
// the JSON document nodes that the project builds and reads, written out through System.Text.Json.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace RemObjects.Elements.RTL
{
  /// <summary>
  /// JSON nodes are kept as plain C# objects and are turned into System.Text.Json nodes only when
  /// ToJsonString runs. Each subclass overrides the typed accessors it supports, and the rest throw
  /// InvalidCastException; an integer node also answers FloatValue. Arrays and objects convert
  /// their children recursively, and a null child or a string node holding null is written as JSON
  /// null.
  /// </summary>
  public enum JsonFormat { HumanReadable, Minimal }

  public abstract class JsonNode
  {
    public virtual string StringValue => throw new System.InvalidCastException("Not a JSON string");
    public virtual bool BooleanValue => throw new System.InvalidCastException("Not a JSON boolean");
    public virtual long IntegerValue => throw new System.InvalidCastException("Not a JSON integer");
    public virtual double FloatValue => throw new System.InvalidCastException("Not a JSON number");

    internal abstract System.Text.Json.Nodes.JsonNode ToSystemNode();

    /// <summary>The node as JSON text, indented for HumanReadable and compact for Minimal.</summary>
    public string ToJsonString(JsonFormat aFormat = JsonFormat.HumanReadable)
    {
      var lOptions = new System.Text.Json.JsonSerializerOptions { WriteIndented = aFormat == JsonFormat.HumanReadable, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
      var lNode = ToSystemNode();
      return lNode == null ? "null" : lNode.ToJsonString(lOptions);
    }

  }

  public class JsonStringValue : JsonNode
  {
    private readonly string fValue;
    public JsonStringValue(string aValue) { fValue = aValue; }
    public override string StringValue => fValue;
    internal override System.Text.Json.Nodes.JsonNode ToSystemNode() { return fValue == null ? null : JsonValue.Create(fValue); }
  }

  public class JsonBooleanValue : JsonNode
  {
    private readonly bool fValue;
    public JsonBooleanValue(bool aValue) { fValue = aValue; }
    public override bool BooleanValue => fValue;
    internal override System.Text.Json.Nodes.JsonNode ToSystemNode() { return JsonValue.Create(fValue); }
  }

  public class JsonIntegerValue : JsonNode
  {
    private readonly long fValue;
    public JsonIntegerValue(long aValue) { fValue = aValue; }
    public override long IntegerValue => fValue;
    public override double FloatValue => fValue;
    internal override System.Text.Json.Nodes.JsonNode ToSystemNode() { return JsonValue.Create(fValue); }
  }

  public class JsonFloatValue : JsonNode
  {
    private readonly double fValue;
    public JsonFloatValue(double aValue) { fValue = aValue; }
    public override double FloatValue => fValue;
    internal override System.Text.Json.Nodes.JsonNode ToSystemNode() { return JsonValue.Create(fValue); }
  }

  public class JsonArray : JsonNode
  {
    private readonly List<JsonNode> fItems = new List<JsonNode>();

    public void Add(JsonNode aValue) { fItems.Add(aValue); }

    /// <summary>Adds each of the strings to this array.</summary>
    public void Add(string[] aValues)
    {
      foreach (var lValue in aValues)
        Add(new JsonStringValue(lValue));
    }

    internal override System.Text.Json.Nodes.JsonNode ToSystemNode()
    {
      var lResult = new System.Text.Json.Nodes.JsonArray();
      foreach (var lItem in fItems)
        lResult.Add(lItem?.ToSystemNode());
      return lResult;
    }
  }

  /// <summary>Keys keep the order in which they were added.</summary>
  public class JsonObject : JsonNode
  {
    private readonly List<KeyValuePair<string, JsonNode>> fItems = new List<KeyValuePair<string, JsonNode>>();

    /// <summary>Adds aKey, or replaces its value when it is there already.</summary>
    public void Add(string aKey, JsonNode aValue)
    {
      var lIdx = fItems.FindIndex(lItem => lItem.Key == aKey);
      if (lIdx >= 0)
        fItems[lIdx] = new KeyValuePair<string, JsonNode>(aKey, aValue);
      else
        fItems.Add(new KeyValuePair<string, JsonNode>(aKey, aValue));
    }

    /// <summary>The value under aKey, or null when the key is absent.</summary>
    public JsonNode this[string aKey]
    {
      get
      {
        foreach (var lItem in fItems)
          if (lItem.Key == aKey)
            return lItem.Value;
        return null;
      }
    }

    internal override System.Text.Json.Nodes.JsonNode ToSystemNode()
    {
      var lResult = new System.Text.Json.Nodes.JsonObject();
      foreach (var lItem in fItems)
        lResult[lItem.Key] = lItem.Value?.ToSystemNode();
      return lResult;
    }
  }
}
