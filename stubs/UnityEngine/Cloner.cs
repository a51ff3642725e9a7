// Stand-in for Object.Instantiate (Unity engine): copies a GameObject hierarchy with its components and their
// serialized field values; references to objects inside the copied hierarchy point at their copies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null)
                return CloneAsset(original);

            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<GameObject, GameObject>>();
            // The root copy keeps the source root's local position, rotation and scale rather than
            // its world pose, while Unity gives an unparented clone the original's world pose, so
            // the two differ when the source root itself has a parent.
            var copyRoot = CopyTree(sourceRoot.transform, null, map, pairs);
            copyRoot.name = sourceRoot.name + "(Clone)";
            copyRoot.m_ActiveSelf = sourceRoot.m_ActiveSelf;

            foreach (var pair in pairs)
            {
                for (int i = 0; i < pair.Key.m_Components.Count; i++)
                {
                    var src = pair.Key.m_Components[i];
                    if (src is Transform || !Object.IsAlive(src))
                        continue;
                    CopyFields(src, (Component)map[src], map);
                }
            }

            var before = new HashSet<GameObject>();
            if (parent != null)
            {
                copyRoot.transform.m_Parent = parent;
                parent.m_Children.Add(copyRoot.transform);
                copyRoot.m_Scene = null;
                foreach (var pair in pairs)
                    pair.Value.m_IsAsset = parent.gameObject.m_IsAsset;
                // Only position and rotation are carried over into the parent's space here, and
                // the local scale stays as copied, while Unity's world-space instantiation also
                // keeps the world scale, so under a scaled parent the clone's world size differs
                // from Unity's.
                if (worldPositionStays)
                {
                    var local = copyRoot.transform;
                    var pos = local.localPosition;
                    var rot = local.localRotation;
                    local.localPosition = parent.InverseTransformPoint(pos);
                    local.localRotation = Quaternion.Inverse(parent.rotation) * rot;
                }
            }
            if (position.HasValue)
                copyRoot.transform.position = position.Value;
            if (rotation.HasValue)
                copyRoot.transform.rotation = rotation.Value;

            EngineLoop.ApplyActivation(copyRoot, before);

            return map.TryGetValue(original, out var result) ? (Object)result : copyRoot;
        }

        static GameObject CopyTree(Transform source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<GameObject, GameObject>> pairs)
        {
            var src = source.gameObject;
            var copy = new GameObject(src.name);
            copy.m_ActiveSelf = false;
            copy.tag = src.tag;
            copy.layer = src.layer;
            var t = copy.transform;
            t.localPosition = source.localPosition;
            t.localRotation = source.localRotation;
            t.localScale = source.localScale;
            if (source is RectTransform srt && t is RectTransform crt)
            {
                crt.anchorMin = srt.anchorMin;
                crt.anchorMax = srt.anchorMax;
                crt.pivot = srt.pivot;
                crt.sizeDelta = srt.sizeDelta;
            }
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            map[src] = copy;
            map[source] = t;
            pairs.Add(new KeyValuePair<GameObject, GameObject>(src, copy));
            foreach (var c in src.m_Components)
            {
                if (c is Transform || !Object.IsAlive(c))
                    continue;
                var cc = copy.AttachNew(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)cc).m_Enabled = b.m_Enabled;
                map[c] = cc;
            }
            foreach (var child in source.m_Children)
            {
                if (!child.gameObject.m_Destroyed)
                    CopyTree(child, t, map, pairs);
            }
            if (parent != null)
                copy.m_ActiveSelf = src.m_ActiveSelf;
            return copy;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            foreach (var f in Serialization.InstanceFields(src.GetType(), typeof(Component)))
            {
                if (f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour))
                    continue;
                if (Serialization.IsSerialized(f))
                    f.SetValue(dst, Serialization.CloneValue(f.GetValue(src), map));
            }
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (var f in Serialization.InstanceFields(original.GetType(), typeof(Object)))
            {
                if (!f.IsStatic && !f.IsInitOnly)
                    f.SetValue(copy, f.GetValue(original));
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
