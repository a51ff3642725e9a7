// Stand-in for Unity's serialized fields (Unity engine). In Unity a scene or prefab fills them; here, when a
// component is added, each serialized field (public, or [SerializeField]) that is still null gets what a plain
// prefab would hold: a list or array an empty one; a [Serializable] class a new instance (filled the same way);
// a Component or GameObject reference a new child GameObject carrying that type (cycles cut); a string "";
// an asset (Sprite, Texture, Material, AudioClip...) a blank placeholder. A part "xY" made this way goes inside
// the "xRoot" made beside it, and the parts of a [Serializable] group inside its "Root", as these prefabs nest
// them. Instantiate copies these fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly List<Type> s_Filling = new List<Type>();

        internal static IEnumerable<FieldInfo> InstanceFields(Type type, Type stopAt)
        {
            for (var t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Fields))
                    yield return f;
            }
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        /// <summary>Is the field serialized by Unity's rules (engine types keep all their state).</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (IsEngineType(f.DeclaringType))
                return true;
            if (f.IsInitOnly)
                return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
                return false;
            if (t.IsValueType)
                return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        /// <summary>Fills the null serialized fields of a new component as a plain prefab would.</summary>
        internal static void Fill(Component component)
        {
            s_Filling.Add(component.GetType());
            try
            {
                FillObject(component, component.GetType(), component.gameObject, 0);
            }
            finally
            {
                s_Filling.RemoveAt(s_Filling.Count - 1);
            }
        }

        static void FillObject(object target, Type type, GameObject owner, int depth)
        {
            if (depth > 8)
                return;
            var made = new Dictionary<string, GameObject>();
            foreach (var f in InstanceFields(type, typeof(Component)))
            {
                if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    continue;
                if (!IsSerializableType(f.FieldType) || f.GetValue(target) != null)
                    continue;
                var value = DefaultValue(f.FieldType, f.Name, owner, depth);
                if (value != null)
                    f.SetValue(target, value);
                var made1 = value as GameObject ?? (value as Component)?.gameObject;
                if (made1 != null)
                    made[f.Name] = made1;
            }
            // these prefabs keep a part inside its root: "x" inside "xRoot", and a group's parts inside its "Root"
            made.TryGetValue("Root", out var groupRoot);
            if (groupRoot == null)
                made.TryGetValue("root", out groupRoot);
            foreach (var pair in made)
            {
                GameObject root = null;
                foreach (var other in made)
                {
                    string part = other.Key.EndsWith("Root") ? other.Key.Substring(0, other.Key.Length - 4) : null;
                    if (part != null && part.Length > 0 && other.Key != pair.Key && pair.Key.StartsWith(part))
                        root = other.Value;
                }
                if (root == null && !(target is Component) && groupRoot != pair.Value)
                    root = groupRoot;
                if (root != null)
                    pair.Value.transform.SetParent(root.transform, false);
            }
        }

        static object DefaultValue(Type t, string fieldName, GameObject owner, int depth)
        {
            if (t == typeof(string))
                return "";
            if (t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(t);
            if (t == typeof(GameObject))
                return NewChild(owner, fieldName);
            if (typeof(Transform).IsAssignableFrom(t))
                return NewChild(owner, fieldName).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract || s_Filling.Contains(t))
                    return null;
                var child = NewChild(owner, fieldName);
                s_Filling.Add(t);
                try
                {
                    return child.AddComponent(t);
                }
                finally
                {
                    s_Filling.RemoveAt(s_Filling.Count - 1);
                }
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null)
                    return null;
                var asset = (Object)Activator.CreateInstance(t);
                asset.name = fieldName;
                return asset;
            }
            if (!t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false))
            {
                var instance = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : FormatterServices.GetUninitializedObject(t);
                FillObject(instance, t, owner, depth + 1);
                return instance;
            }
            return null;
        }

        /// <summary>A new [Serializable] instance or component filled as a plain prefab would fill a list entry:
        /// components and GameObjects become new children of <paramref name="owner"/> (the scene builder uses it
        /// for the lists a scene must hold).</summary>
        public static object NewFilled(Type type, GameObject owner, string name)
        {
            return DefaultValue(type, name, owner, 0);
        }

        static GameObject NewChild(GameObject owner, string name)
        {
            var child = new GameObject(name);
            child.m_IsAsset = owner.m_IsAsset;
            child.transform.SetParent(owner.transform, false);
            return child;
        }

        /// <summary>Copies a value for Instantiate: references inside the copy are remapped, lists and
        /// [Serializable] classes are copied deeply, everything else is shared.</summary>
        internal static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (value is Object uo)
                return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
                return value;
            if (map.TryGetValue(value, out var done))
                return done;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in (IList)value)
                    copy.Add(CloneValue(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
                map[value] = copy;
                foreach (var f in InstanceFields(type, null))
                {
                    if (IsSerialized(f))
                        f.SetValue(copy, CloneValue(f.GetValue(value), map));
                }
                return copy;
            }
            return value;
        }
    }
}
