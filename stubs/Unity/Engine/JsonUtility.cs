// Stand-in of Unity's JsonUtility for this game's console player: Unity's field rules over System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4 }))
            {
                WriteObject(writer, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            object target = Serialized.New(typeof(T));
            try
            {
                using JsonDocument document = JsonDocument.Parse(json);
                ReadObject(document.RootElement, target);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            return (T)target;
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj)
        {
            writer.WriteStartObject();
            foreach (FieldInfo field in Serialized.Fields(obj.GetType()))
            {
                // Fields holding a UnityEngine.Object are left out here, as are such array
                // elements, and ReadObject skips them when reading; Unity instead writes such a
                // reference as an instance ID.
                if (typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.GetValue(obj), field.FieldType);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? Array.Empty<object>())
                {
                    if (!typeof(Object).IsAssignableFrom(element))
                    {
                        WriteValue(writer, item, element);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? Serialized.New(type));
            }
        }

        private static void ReadObject(JsonElement element, object target)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo field in Serialized.Fields(target.GetType()))
            {
                if (!typeof(Object).IsAssignableFrom(field.FieldType) && element.TryGetProperty(field.Name, out JsonElement value))
                {
                    field.SetValue(target, ReadValue(value, field.FieldType, field.GetValue(target)));
                }
            }
        }

        private static object ReadValue(JsonElement element, Type type, object current)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return type == typeof(string) ? element.GetString() : current;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return type == typeof(bool) ? element.GetBoolean() : current;
                case JsonValueKind.Number:
                    if (type.IsEnum)
                    {
                        return Enum.ToObject(type, element.GetInt64());
                    }
                    if (!type.IsPrimitive || type == typeof(bool))
                    {
                        return current;
                    }
                    return Convert.ChangeType(element.TryGetInt64(out long whole) ? whole : element.GetDouble(), type);
                case JsonValueKind.Array:
                    if (!type.IsArray && !typeof(IList).IsAssignableFrom(type))
                    {
                        return current;
                    }
                    Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        items.Add(ReadValue(item, itemType, itemType.IsValueType ? Activator.CreateInstance(itemType) : null));
                    }
                    if (type.IsArray)
                    {
                        return items.ToArray(itemType);
                    }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items)
                    {
                        list.Add(item);
                    }
                    return list;
                case JsonValueKind.Object:
                    if (type.IsPrimitive || type == typeof(string) || type.IsArray || typeof(IList).IsAssignableFrom(type))
                    {
                        return current;
                    }
                    object target = Serialized.New(type);
                    ReadObject(element, target);
                    return target;
                default:
                    return current;
            }
        }
    }
}
