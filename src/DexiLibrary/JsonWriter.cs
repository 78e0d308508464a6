/*
 * Base for JSON writers: the protected AddValue overloads wrap a string, Boolean, int or double in
 * the matching RemObjects Elements JSON value and add it under the key to the given JsonObject.
 */
using System;

using GarneBex;

namespace DexiLibrary
{
    public class JsonWriter
    {
        
        protected void AddValue(RemObjects.Elements.RTL.JsonObject aObject, String aKey, String aValue)
        {
            aObject.Add(aKey, new RemObjects.Elements.RTL.JsonStringValue(aValue));
        }

        protected void AddValue(RemObjects.Elements.RTL.JsonObject aObject, String aKey, Boolean aValue)
        {
            aObject.Add(aKey, new RemObjects.Elements.RTL.JsonBooleanValue(aValue));
        }

        protected void AddValue(RemObjects.Elements.RTL.JsonObject aObject, String aKey, int aValue)
        {
            aObject.Add(aKey, new RemObjects.Elements.RTL.JsonIntegerValue(aValue));
        }

        protected void AddValue(RemObjects.Elements.RTL.JsonObject aObject, String aKey, double aValue)
        {
            // JSON numbers can't hold infinity or NaN, so such doubles are stored as strings from
            // Utils.FltToStr instead.
            if (Double.IsInfinity(aValue) || Double.IsNaN(aValue))
                aObject.Add(aKey, new RemObjects.Elements.RTL.JsonStringValue(Utils.FltToStr(aValue, true)));
            else
                aObject.Add(aKey, new RemObjects.Elements.RTL.JsonFloatValue(aValue));
        }

    }

}
