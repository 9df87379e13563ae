// Stand-in for Unity's Instantiate: copies a hierarchy's serialized state and remaps references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        sealed class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        static readonly object Skip = new object();
        const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Object Clone(Object original, Action<Transform> place)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (go == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(new RefEq());
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CopyTree(go, map, pairs);
            root.name = go.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            if (place != null) place(root.transform);
            if (root.activeInHierarchy) EngineHost.ActivationChanged(root, true);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, true);
            map[src] = dst;
            dst.placeholder = src.placeholder;
            dst.growDepth = src.growDepth;
            if (!src.activeSelf) dst.SetActive(false);
            var st = src.transform;
            var dt = (Transform)st.ShallowCopy();
            dt.children = new List<Transform>();
            dt.m_Parent = null;
            dt.gameObject = dst;
            dst.components[0] = dst.m_Transform = dt;
            map[st] = dt;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                if (c is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
                dst.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            foreach (var child in st.children)
            {
                var ct = CopyTree(child.gameObject, map, pairs).transform;
                ct.m_Parent = dt;
                dt.children.Add(ct);
            }
            return dst;
        }

        static bool IsCore(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(Transform);
        }

        // Engine types keep all their state; script types keep their public fields, as Unity serializes them.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            bool engine = src.GetType().Assembly == typeof(Object).Assembly;
            for (var t = src.GetType(); t != null && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    // Script types never copy private fields here, even ones Unity serializes
                    // through SerializeField; readonly and NonSerialized fields are skipped as in
                    // Unity.
                    if (f.IsInitOnly || f.IsNotSerialized || (!engine && !f.IsPublic)) continue;
                    var v = Copy(f.GetValue(src), map, engine, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        static object Keep(object v, Dictionary<object, object> map, bool engine, int depth)
        {
            var c = Copy(v, map, engine, depth + 1);
            return c == Skip ? v : c;
        }

        static object Copy(object v, Dictionary<object, object> map, bool engine, int depth)
        {
            if (v == null || v is string || v is ValueType) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            var type = v.GetType();
            if (v is Array)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Keep(a.GetValue(i), map, engine, depth), i);
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) n.Add(Keep(e, map, engine, depth));
                return n;
            }
            // Nested serializable classes stop at depth 8 in this stub, while Unity's limit is 10;
            // past it the clone's field keeps its constructor value, and array or list items keep
            // the original reference.
            if (!engine && depth < 8 && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var n = Activator.CreateInstance(type);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(All))
                        if (f.IsPublic && !f.IsInitOnly && !f.IsNotSerialized) f.SetValue(n, Keep(f.GetValue(v), map, engine, depth));
                return n;
            }
            return Skip;
        }
    }
}
