// Part of the Unity engine stand-in: Object.Instantiate, copying a hierarchy as Unity's serializer would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Type[] stopTypes = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object) };

        internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcRoot is null)
            {
                Object copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CloneTree(srcRoot, null, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            Transform t = root.transform;
            t.Attach(null);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            if (root.activeInHierarchy) Runtime.ActivationChanged(root, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent is not null) go.transform.Attach(parent);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Create(c.GetType());
                copy.go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) CloneTree(child.go, go.transform, map);
            return go;
        }

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && !stopTypes.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (JsonUtility.Serialized(f) && TryCopy(f.GetValue(src), f.FieldType, map, depth, out object v)) f.SetValue(dst, v);
            if (src is Behaviour b) ((Behaviour)dst).enabledValue = b.enabledValue;
        }

        // Copies a field value as Unity's serializer would (a null string becomes ""); false when Unity would not
        // serialize it, and for a null list or class, where the copy keeps its own initializer.
        static bool TryCopy(object value, Type type, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (typeof(Delegate).IsAssignableFrom(type) || depth > 7) return false;
            // Where that initializer leaves a list or serializable class null, the copy stays
            // null, while Unity's serializer would give it an empty list or a new instance.
            if (value is null)
            {
                if (type == typeof(string)) { result = ""; return true; }
                return typeof(Object).IsAssignableFrom(type);
            }
            if (type.IsPrimitive || type.IsEnum || value is string) return true;
            if (value is Object o) { result = map.TryGetValue(o, out object m) ? m : o; return true; }
            if (value is UnityEventBase ev) { result = ev.CloneFor(map); return true; }
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType() ?? arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (TryCopy(arr.GetValue(i), copy.GetType().GetElementType(), map, depth + 1, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Create(type);
                Type et = type.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                    list.Add(TryCopy(item, et, map, depth + 1, out object e) ? e : null);
                result = list;
                return true;
            }
            if (!JsonUtility.IsComposite(type)) return false;
            if (type.IsValueType) return true;
            object clone = Create(value.GetType());
            CopyFields(value, clone, map, depth + 1);
            result = clone;
            return true;
        }
    }
}
