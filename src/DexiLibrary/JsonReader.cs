/*
 * Provides typed readers for values stored under a key in a JSON object, for use by subclasses.
 * Each reader fetches the node through ReadNode and returns null when that gives null. Otherwise
 * it converts the node, and a mismatch is reported as a DexiJsonException whose message names the
 * key.
 */
namespace DexiLibrary;

using System;
using RemObjects.Elements.RTL;

public class JsonReader
{
    //
    // Auxiliary methods for reading Json elements
    //

    //Json node may be any value
    protected JsonNode ReadNode(JsonObject aObject, string aKey)
    {
        // Every typed reader goes through this lookup and treats a null result as an absent value.
        return aObject[aKey];
    }

    //Json node must be a string
    protected string ReadString(JsonObject aObject, string aKey)
    {
        var lNode = ReadNode(aObject, aKey);
        if (lNode == null)
            return null;
        // Any exception from the library accessor is replaced by a DexiJsonException naming the
        // key. The Boolean, integer and float readers below follow the same pattern.
        try
        {
            return lNode.StringValue;
        }
        catch
        {
            throw new DexiJsonException(RemObjects.Elements.RTL.String.Format("String value expected with Json key \"{0}\"", aKey));
        }
    }

    //Json node must be a Boolean
    protected Boolean? ReadBoolean(JsonObject aObject, string aKey)
    {
        var lNode = ReadNode(aObject, aKey);
        if (lNode == null)
            return null;
        try
        {
            return lNode.BooleanValue;
        }
        catch
        {
            throw new DexiJsonException(RemObjects.Elements.RTL.String.Format("Boolean value expected with Json key \"{0}\"", aKey));
        }
    }

    //Json node must be an integer
    protected Int32? ReadInteger(JsonObject aObject, string aKey)
    {
        var lNode = ReadNode(aObject, aKey);
        if (lNode == null)
            return null;
        try
        {
            // The library's integer value is cast down to int before it is wrapped in the nullable
            // result.
            return (int)lNode.IntegerValue;
        }
        catch
        {
            throw new DexiJsonException(RemObjects.Elements.RTL.String.Format("Integer value expected with Json key \"{0}\"", aKey));
        }
    }

    //Json node must be a floating point number
    protected Double? ReadFloat(JsonObject aObject, string aKey)
    {
        var lNode = ReadNode(aObject, aKey);
        if (lNode == null)
            return null;
        try
        {
            return lNode.FloatValue;
        }
        catch
        {
            throw new DexiJsonException(RemObjects.Elements.RTL.String.Format("Float value expected with Json key \"{0}\"", aKey));
        }
    }

    //Json node must be an object
    protected JsonObject ReadObject(JsonObject aObject, string aKey)
    {
        var lNode = ReadNode(aObject, aKey);
        if (lNode == null)
            return null;
        // Objects are checked by type rather than by catching a conversion failure, so a node of
        // another kind throws directly. ReadArray does the same for arrays.
        if (lNode is JsonObject)
            return lNode as JsonObject;
        else
            throw new DexiJsonException(RemObjects.Elements.RTL.String.Format("Json object expected with key \"{0}\"", aKey));
    }

    //Json node must be an array
    protected JsonArray ReadArray(JsonObject aObject, string aKey)
    {
        var lNode = ReadNode(aObject, aKey);
        if (lNode == null)
            return null;
        if (lNode is JsonArray)
            return lNode as JsonArray;
        else
            throw new DexiJsonException(RemObjects.Elements.RTL.String.Format("Json array expected with key \"{0}\"", aKey));
    }
}
