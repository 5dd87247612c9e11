// Stand-in for UnityEngine (Unity engine): JsonUtility over serialized fields. Not the real library.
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
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            if (obj == null)
                return "";
            using MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(writer, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default;
            using JsonDocument document = JsonDocument.Parse(json);
            // Malformed text makes JsonDocument.Parse throw a JsonException, while Unity throws an
            // ArgumentException for a JSON parse error.
            if (document.RootElement.ValueKind != JsonValueKind.Object)
                return default;
            // Any type is created with Activator here, while Unity throws an ArgumentException
            // when asked to create a MonoBehaviour or ScriptableObject from JSON.
            object target = Activator.CreateInstance(typeof(T), true);
            ReadFields(document.RootElement, target, 0);
            return (T)target;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            bool unityStruct = type.IsValueType && type.Namespace == "UnityEngine";
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = unityStruct || field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (serialized && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && IsSupported(field.FieldType))
                        yield return field;
                }
            }
        }

        static string KeyOf(FieldInfo field)
        {
            string name = field.Name;
            // An auto-property's backing field is keyed by the property name alone here, while
            // Unity uses the full backing-field name in angle brackets as the key.
            return name.StartsWith('<') ? name.Substring(1, name.IndexOf('>') - 1) : name;
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1)
                return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        static bool IsSupported(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            Type element = ElementType(type);
            if (element != null)
                return ElementType(element) == null && IsSupported(element);
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || (type.Namespace ?? "").StartsWith("System"))
                return false;
            return (type.IsValueType && type.Namespace == "UnityEngine") || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (obj == null && depth < MaxDepth)
                obj = Activator.CreateInstance(type, true);
            if (obj != null)
            {
                foreach (FieldInfo field in SerializedFields(type))
                {
                    writer.WritePropertyName(KeyOf(field));
                    WriteValue(writer, field.GetValue(obj), field.FieldType, depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            Type element = ElementType(type);
            if (type == typeof(string))
                writer.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool))
                writer.WriteBooleanValue((bool)value);
            else if (type == typeof(char))
                writer.WriteNumberValue((char)value);
            else if (type == typeof(float))
                writer.WriteNumberValue((float)value);
            else if (type == typeof(double))
                writer.WriteNumberValue((double)value);
            else if (type == typeof(ulong))
                writer.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive || type.IsEnum)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else if (element != null)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                        WriteValue(writer, item, element, depth);
                }
                writer.WriteEndArray();
            }
            else
                WriteObject(writer, value, type, depth);
        }

        static void ReadFields(JsonElement json, object target, int depth)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (json.TryGetProperty(KeyOf(field), out JsonElement value))
                    field.SetValue(target, ReadValue(value, field.FieldType, field.GetValue(target), depth + 1));
            }
        }

        static object ReadValue(JsonElement json, Type type, object current, int depth)
        {
            Type element = ElementType(type);
            switch (json.ValueKind)
            {
                case JsonValueKind.String when type == typeof(string):
                    return json.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return type == typeof(bool) ? json.GetBoolean() : current;
                case JsonValueKind.Number when type.IsEnum:
                    return Enum.ToObject(type, json.TryGetInt64(out long e) ? e : (long)json.GetDouble());
                case JsonValueKind.Number when type.IsPrimitive && type != typeof(bool):
                    return json.TryGetInt64(out long n) && type != typeof(float) && type != typeof(double)
                        ? Convert.ChangeType(n, type)
                        : Convert.ChangeType(json.GetDouble(), type);
                case JsonValueKind.Array when element != null:
                    IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JsonElement item in json.EnumerateArray())
                        items.Add(ReadValue(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth));
                    if (!type.IsArray)
                        return items;
                    Array array = Array.CreateInstance(element, items.Count);
                    items.CopyTo(array, 0);
                    return array;
                case JsonValueKind.Object when element == null && !type.IsPrimitive && type != typeof(string) && depth < MaxDepth:
                    object target = current ?? Activator.CreateInstance(type, true);
                    ReadFields(json, target, depth);
                    return target;
                default:
                    return current;
            }
        }
    }
}
