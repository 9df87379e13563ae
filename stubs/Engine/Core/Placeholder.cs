// Stand-in for the art the code expects in prefabs: blank objects grow the components, children and references asked of them.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    static class Placeholder
    {
        const int MaxDepth = 3;

        internal static GameObject Make(string name, bool scene, int depth)
        {
            var go = new GameObject(name, scene);
            go.placeholder = true;
            go.growDepth = depth;
            return go;
        }

        internal static Transform Child(GameObject parent, string name, int depth)
        {
            var t = Make(name, parent.inScene, depth).transform;
            t.SetParent(parent.transform, false);
            return t;
        }

        internal static Transform Child(GameObject parent, string name) { return Child(parent, name, parent.growDepth); }

        // A blank asset (Sprite, AudioClip, ...) named as asked; null for types without a parameterless constructor.
        internal static Object Asset(Type t, string name)
        {
            if (t.IsAbstract || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var a = (Object)Activator.CreateInstance(t, true);
            a.name = name;
            return a;
        }

        // Null public reference fields get a child holding the component asked for, or a blank asset.
        internal static void Fill(Component c, int depth)
        {
            if (depth >= MaxDepth || c.GetType().Assembly == typeof(Object).Assembly) return;
            Fill(c, c.gameObject, depth);
        }

        // Also the fields of a [Serializable] plain class the component holds: Unity makes those, never null.
        static void Fill(object c, GameObject go, int depth)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var slots = f.GetValue(c) as Object[];   // an array the script sized itself: each empty slot grows a child
                var et = slots == null ? null : slots.GetType().GetElementType();
                if (et == typeof(GameObject) || (typeof(Component).IsAssignableFrom(et) && !et.IsAbstract))
                    for (int i = 0; i < slots.Length; i++)
                        if (slots[i] == null) slots[i] = Slot(Child(go, f.Name + i, depth + 1).gameObject, et);
                if (f.IsInitOnly || f.GetValue(c) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(GameObject)) v = Child(go, f.Name, depth + 1).gameObject;
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    v = Child(go, f.Name, depth + 1).gameObject.AddComponent(t);
                else if (typeof(Object).IsAssignableFrom(t)) v = Asset(t, f.Name);
                else if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType())) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericArguments().Length == 1 && typeof(Object).IsAssignableFrom(t.GetGenericArguments()[0])
                         && typeof(IList).IsAssignableFrom(t) && !t.IsAbstract) v = Activator.CreateInstance(t);
                else if (depth + 1 < MaxDepth && t.IsClass && t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(string).Assembly
                         && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    Fill(v = Activator.CreateInstance(t), Child(go, f.Name, depth + 1).gameObject, depth + 1);
                if (v != null) f.SetValue(c, v);
            }
        }

        static Object Slot(GameObject go, Type t) { return t == typeof(GameObject) ? (Object)go : go.AddComponent(t); }
    }
}
