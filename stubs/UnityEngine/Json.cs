// Part of the Unity engine stand-in: JsonUtility with Unity's serializer rules, on Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return WriteObject(obj, 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // The instance is made with Activator for any type, with no check for MonoBehaviour or
            // ScriptableObject types; Unity's FromJson throws an ArgumentException for those types
            // instead of creating one.
            object obj = New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }
        /// <summary>
        /// Private in this stub, unlike Unity, where JsonUtility.FromJsonOverwrite is public, so
        /// code outside this class can only read JSON into new objects, through FromJson.
        /// </summary>
        static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JToken token;
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                token = JToken.ReadFrom(reader);
            if (!(token is JObject jo)) throw new ArgumentException("JSON parse error: the root is not an object.");
            ReadObject(jo, objectToOverwrite, 0);
        }

        static object New(Type type) => Activator.CreateInstance(type, true);

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => Serialized(f) && Supported(f.FieldType, true));
        }

        // Unity's serializer rules, shared with Instantiate: the instance fields it stores, and the types it stores field by field.
        internal static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.Name.Contains('<') && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static bool IsComposite(Type t) =>
            !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Namespace?.StartsWith("System") != true
                || t.IsValueType && t.Namespace == "UnityEngine");

        static bool Supported(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || IsComposite(t) || typeof(Object).IsAssignableFrom(t)) return t != typeof(IntPtr);
            Type e = ElementType(t);
            return allowCollection && e != null && Supported(e, false);
        }

        static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        // Writing ------------------------------------------------------------------------------

        static JObject WriteObject(object obj, int depth)
        {
            var jo = new JObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                JToken v = WriteValue(f.GetValue(obj), f.FieldType, depth + 1);
                if (v != null) jo[f.Name] = v;
            }
            return jo;
        }

        static JToken WriteValue(object value, Type type, int depth)
        {
            if (type == typeof(string)) return new JValue((string)value ?? "");
            if (type.IsEnum) return new JValue(Convert.ToInt64(value));
            if (type == typeof(bool)) return new JValue((bool)value);
            if (type == typeof(char)) return new JValue((int)(char)value);
            if (type == typeof(float)) return new JValue((float)value);
            if (type == typeof(double)) return new JValue((double)value);
            if (type.IsPrimitive) return new JValue(Convert.ToInt64(value));
            // This stub writes every engine-object reference with instanceID 0, whereas Unity
            // writes the referenced object's own instance ID.
            if (typeof(Object).IsAssignableFrom(type)) return new JObject { ["instanceID"] = 0 };
            Type e = ElementType(type);
            if (e != null)
            {
                var arr = new JArray();
                if (value != null) foreach (object item in (IEnumerable)value) arr.Add(WriteValue(item, e, depth));
                return arr;
            }
            if (depth > MaxDepth) return null;
            return WriteObject(value ?? New(type), depth);
        }

        // Reading ------------------------------------------------------------------------------

        static void ReadObject(JObject jo, object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                object current = f.GetValue(target);
                if (jo.TryGetValue(f.Name, out JToken token))
                {
                    if (TryRead(token, f.FieldType, current, depth + 1, out object v)) f.SetValue(target, v);
                }
                else if (current == null && depth < MaxDepth && (IsComposite(f.FieldType) || ElementType(f.FieldType) != null))
                {
                    f.SetValue(target, Default(f.FieldType, depth + 1));
                }
            }
        }

        static object Default(Type type, int depth)
        {
            Type e = ElementType(type);
            if (e != null) return type.IsArray ? Array.CreateInstance(e, 0) : New(type);
            object obj = New(type);
            ReadObject(new JObject(), obj, depth);
            return obj;
        }

        static bool TryRead(JToken token, Type type, object current, int depth, out object result)
        {
            result = null;
            try
            {
                if (type == typeof(string))
                {
                    result = token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
                    return true;
                }
                if (type.IsEnum)
                {
                    if (token.Type == JTokenType.Integer) { result = Enum.ToObject(type, (long)token); return true; }
                    return false;
                }
                if (type == typeof(bool))
                {
                    if (token.Type == JTokenType.Boolean) { result = (bool)token; return true; }
                    if (token.Type == JTokenType.Integer) { result = (long)token != 0; return true; }
                    return false;
                }
                if (type.IsPrimitive)
                {
                    if (token.Type != JTokenType.Integer && token.Type != JTokenType.Float) return false;
                    result = Convert.ChangeType(token.Type == JTokenType.Float && !(type == typeof(float) || type == typeof(double)) ? Math.Truncate((double)token) : ((JValue)token).Value, type, CultureInfo.InvariantCulture);
                    return true;
                }
                if (typeof(Object).IsAssignableFrom(type)) return false;
                Type e = ElementType(type);
                if (e != null)
                {
                    var items = new List<object>();
                    if (token is JArray arr)
                        foreach (JToken t in arr)
                            items.Add(TryRead(t, e, null, depth, out object item) ? item : e.IsValueType ? Activator.CreateInstance(e) : null);
                    if (type.IsArray)
                    {
                        Array a = Array.CreateInstance(e, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        result = a;
                    }
                    else
                    {
                        var list = (IList)New(type);
                        foreach (object item in items) list.Add(item);
                        result = list;
                    }
                    return true;
                }
                if (depth > MaxDepth) return false;
                object obj = current ?? New(type);
                ReadObject(token as JObject ?? new JObject(), obj, depth);
                result = obj;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }
    }
}
