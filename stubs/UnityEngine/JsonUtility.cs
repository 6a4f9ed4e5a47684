// Stand-in for UnityEngine.JsonUtility: (de)serializes the serialized fields of plain classes, structs,
// MonoBehaviours and ScriptableObjects; vectors and colours are objects of their fields, enums are numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
            {
                WriteObject(w, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            if (obj is ISerializationCallbackReceiver r)
            {
                r.OnBeforeSerialize();
            }
            w.WriteStartObject();
            foreach (FieldInfo f in Serializer.Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                // A null field is written as JSON null in this stub, unlike Unity, which writes an
                // empty string for a null string and a default-valued object for a null
                // serializable class.
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); break;
                case float f: w.WriteNumberValue(f); break;
                case double d: w.WriteNumberValue(d); break;
                case Object o:
                    w.WriteStartObject();
                    w.WriteNumber("instanceID", o.GetInstanceID());
                    w.WriteEndObject();
                    break;
                case IList l:
                    w.WriteStartArray();
                    foreach (object x in l)
                    {
                        WriteValue(w, x);
                    }
                    w.WriteEndArray();
                    break;
                default:
                    if (v.GetType().IsPrimitive)
                    {
                        w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        WriteObject(w, v);
                    }
                    break;
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object o = Serializer.New(type);
            FromJsonOverwrite(json, o);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Overwrite(doc.RootElement, objectToOverwrite);
            }
        }

        static void Overwrite(JsonElement json, object target)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("JSON parse error: the document root must be an object.");
            }
            var fields = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in Serializer.Fields(target.GetType()))
            {
                fields[f.Name] = f;
            }
            foreach (JsonProperty p in json.EnumerateObject())
            {
                if (fields.TryGetValue(p.Name, out FieldInfo f) && !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(target, Read(p.Value, f.FieldType));
                }
            }
            Serializer.AfterDeserialize(target);
        }

        static object Read(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return v.GetString();
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (Serializer.ElementType(t) is Type et)
            {
                var items = new List<object>();
                foreach (JsonElement x in v.EnumerateArray())
                {
                    items.Add(Read(x, et));
                }
                return Serializer.NewCollection(t, items);
            }
            object o = Serializer.New(t);
            Overwrite(v, o);
            return o;
        }
    }
}
