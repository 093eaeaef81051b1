/*
 * Converts class objects to and from compact JSON through one shared FullSerializer instance,
 * keyed by the static type T; failures or warnings throw, and FromJson yields null if the result
 * isn't a T.
 */
using UnityEngine;
using FullSerializer;

public class FSerializer
{
    private static readonly fsSerializer _serializer = new fsSerializer();
    public FSerializer() { }

    public static string ToJson<T>(T obj) where T : class 
    {
        fsData data;
        _serializer.TrySerialize(typeof(T), obj, out data).AssertSuccessWithoutWarnings();
        return fsJsonPrinter.CompressedJson(data);
    }
    public static T FromJson<T>(string json) where T : class
    {
        fsData data    = fsJsonParser.Parse(json);
        object deserialized = null;
        _serializer.TryDeserialize(data, typeof(T), ref deserialized).AssertSuccessWithoutWarnings();
        return (deserialized as T);
    }
}
