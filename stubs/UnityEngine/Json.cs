// Stands in for Unity's JsonUtility: public and [SerializeField] fields, enums as numbers, nested [Serializable] types, arrays and List<T>.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine;

public static class JsonUtility
{
    public static string ToJson(object o)
    {
        if (o == null) return "";
        var ms = new MemoryStream();
        using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            WriteObj(w, o, 0);
        return Encoding.UTF8.GetString(ms.ToArray());
    }
    public static T FromJson<T>(string s) => (T)FromJson(s, typeof(T));
    public static object FromJson(string s, Type t) => Read(s, Activator.CreateInstance(t, true));

    static object Read(string s, object o)
    {
        if (string.IsNullOrWhiteSpace(s)) throw new ArgumentException("JSON parse error: The document is empty.");
        try { using (var doc = JsonDocument.Parse(s)) return ReadObj(doc.RootElement, o); }
        catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
    }
    static bool Ok(Type t, bool bElem = false)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
        if (t.IsArray || Engine.IsList(t)) return !bElem && (!t.IsArray || t.GetArrayRank() == 1) && Ok(Engine.Elem(t), true);
        // Fields that refer to UnityEngine.Object are skipped here, where Unity's JsonUtility
        // writes them as an instance ID.
        if (typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface) return false;
        return t.IsDefined(typeof(SerializableAttribute), false);
    }
    static void WriteObj(Utf8JsonWriter w, object o, int nDepth)
    {
        w.WriteStartObject();
        if (nDepth <= 10)
            foreach (var f in Engine.Fields(o.GetType()))
                if (Ok(f.FieldType)) { w.WritePropertyName(f.Name); WriteVal(w, f.FieldType, f.GetValue(o), nDepth + 1); }
        w.WriteEndObject();
    }
    static void WriteVal(Utf8JsonWriter w, Type t, object v, int nDepth)
    {
        if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
        else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
        else if (t == typeof(float)) w.WriteNumberValue((float)v);
        else if (t == typeof(double)) w.WriteNumberValue((double)v);
        else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
        else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
        else if (t.IsArray || Engine.IsList(t))
        {
            w.WriteStartArray();
            if (v != null) foreach (var e in (IList)v) WriteVal(w, Engine.Elem(t), e, nDepth);
            w.WriteEndArray();
        }
        else
        {
            if (v == null && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
            if (v == null) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObj(w, v, nDepth);
        }
    }
    static object ReadObj(JsonElement e, object o)
    {
        if (e.ValueKind != JsonValueKind.Object) return o;
        foreach (var f in Engine.Fields(o.GetType()))
            if (Ok(f.FieldType) && e.TryGetProperty(f.Name, out var v))
                try { f.SetValue(o, ReadVal(v, f.FieldType, f.GetValue(o))); } catch (Exception) { }
        return o;
    }
    static object ReadVal(JsonElement v, Type t, object cur)
    {
        var k = v.ValueKind;
        if (k == JsonValueKind.Null) return cur;
        if (t == typeof(string)) return k == JsonValueKind.String ? v.GetString() : v.GetRawText();
        if (t == typeof(bool)) return k == JsonValueKind.True || (k == JsonValueKind.Number && v.GetDouble() != 0);
        if (t.IsEnum) return k == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
        if (t == typeof(float)) return (float)v.GetDouble();
        if (t == typeof(double)) return v.GetDouble();
        if (t.IsPrimitive) return Convert.ChangeType(v.TryGetInt64(out long n) ? n : (long)v.GetDouble(), t);
        if (t.IsArray || Engine.IsList(t))
        {
            if (k != JsonValueKind.Array) return cur;
            var et = Engine.Elem(t);
            var a = v.EnumerateArray().Select(x => ReadVal(x, et, null)).ToArray();
            IList l = t.IsArray ? Array.CreateInstance(et, a.Length) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < a.Length; i++) if (t.IsArray) l[i] = a[i]; else l.Add(a[i]);
            return l;
        }
        return ReadObj(v, cur ?? Activator.CreateInstance(t, true));
    }
}
