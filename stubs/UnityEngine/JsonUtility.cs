// Stands in for UnityEngine.JsonUtility: Unity's field rules (public or [SerializeField] fields,
// nested [Serializable] classes, arrays and lists; no properties, no dictionaries) over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UnityFields } }
        };

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) return false;
            // The field's type is never checked for [Serializable], so nested classes without it
            // are still written and read, unlike Unity, which skips such fields.
            Type t = f.FieldType;
            if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
            return !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
        }

        static void UnityFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            Type type = info.Type;
            if (info.CreateObject == null && type.IsClass && !type.IsAbstract) info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = info.Type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => f.GetValue(o);
                    p.Set = (o, v) => f.SetValue(o, v);
                    info.Properties.Add(p);
                }
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Only object types get Unity's field rules; arrays, lists and primitives at the top
            // level are handled by System.Text.Json, though Unity's JsonUtility does not support
            // them there.
            return JsonSerializer.Deserialize(json, type, options);
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var o = prettyPrint ? new JsonSerializerOptions(options) { WriteIndented = true } : options;
            return JsonSerializer.Serialize(obj, obj.GetType(), o);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            var info = options.GetTypeInfo(objectToOverwrite.GetType());
            using (var doc = JsonDocument.Parse(json))
            {
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    foreach (var prop in info.Properties)
                    {
                        if (prop.Name != p.Name) continue;
                        prop.Set(objectToOverwrite, p.Value.Deserialize(prop.PropertyType, options));
                    }
                }
            }
        }
    }
}
