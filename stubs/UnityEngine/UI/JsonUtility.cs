// Stand-in for the Unity engine: JsonUtility with Unity's serialization rules, over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Public or [SerializeField] instance fields (not readonly, not [NonSerialized]) of primitive, string,
    // enum (as int), [Serializable] class/struct, array and List<T> types; no properties or dictionaries;
    // engine asset references are read from their Resources path and not written; a null nested object
    // is written with its defaults; nesting stops at depth 10.
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null) return string.Empty;
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Any type is constructed here, including MonoBehaviour and ScriptableObject types.
            // Unity's FromJson refuses those with an ArgumentException and leaves them to
            // FromJsonOverwrite.
            object obj = Create(typeof(T));
            FromJsonOverwrite(json, obj);
            return (T)obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Malformed text makes JsonDocument.Parse throw System.Text.Json's JsonException,
            // which passes to the caller. Unity throws an ArgumentException reporting a JSON parse
            // error.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                ReadObject(doc.RootElement, objectToOverwrite, 0);
            }
        }

        private static List<FieldInfo> Fields(Type type, int depth, bool read = false)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType)
                && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
            {
                int at = 0;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (!Supported(f.FieldType, depth) && !(read && IsAsset(f.FieldType))) continue;
                    fields.Insert(at++, f);
                }
            }
            return fields;
        }

        private static bool Supported(Type t, int depth)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t) is Type a && !IsList(a) && Supported(a, depth);
            if (IsList(t)) return Element(t) is Type e && !IsList(e) && Supported(e, depth);
            return IsNested(t) && depth < MaxDepth;
        }

        private static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        private static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        private static bool IsAsset(Type t) => typeof(Object).IsAssignableFrom(IsList(t) ? Element(t) : t);

        private static bool IsNested(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.Assembly != typeof(object).Assembly;

        private static object Create(Type t) => t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType(), depth))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? string.Empty);
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (IsList(t))
            {
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (object item in (IEnumerable)v) WriteValue(w, Element(t), item, depth);
                }
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Create(t), depth + 1);
        }

        private static void ReadObject(JsonElement e, object target, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Fields(target.GetType(), depth, true))
            {
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target), depth));
            }
        }

        private static object ReadValue(JsonElement v, Type t, object current, int depth)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String:
                    if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(v.GetString(), t);
                    return t == typeof(string) ? v.GetString() : current;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return t == typeof(bool) ? v.GetBoolean() : current;
                case JsonValueKind.Number:
                    if (t == typeof(float)) return (float)v.GetDouble();
                    if (t == typeof(double)) return v.GetDouble();
                    if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                    return t.IsPrimitive && t != typeof(bool) ? Convert.ChangeType(Math.Truncate(v.GetDecimal()), t) : current;
                case JsonValueKind.Array:
                    if (!IsList(t)) return current;
                    Type element = Element(t);
                    IList items = t.IsArray ? Array.CreateInstance(element, v.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                    int i = 0;
                    foreach (JsonElement item in v.EnumerateArray())
                    {
                        object value = ReadValue(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth);
                        if (t.IsArray) items[i++] = value;
                        else items.Add(value);
                    }
                    return items;
                case JsonValueKind.Object:
                    if (t.IsPrimitive || t == typeof(string) || t.IsEnum || IsList(t)) return current;
                    object obj = current ?? Create(t);
                    ReadObject(v, obj, depth + 1);
                    return obj;
                default:
                    return current;
            }
        }
    }
}
