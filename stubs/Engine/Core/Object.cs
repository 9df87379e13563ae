// Stand-in for Unity's UnityEngine.Object: identity, destroyed-equals-null, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool destroyed;

        public string name
        {
            get { var c = this as Component; return (object)c != null && (object)c.gameObject != null ? c.gameObject.name : m_Name; }
            set { var c = this as Component; if ((object)c != null && (object)c.gameObject != null) c.gameObject.name = value; else m_Name = value; }
        }

        internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, t => { t.position = position; t.rotation = rotation; });
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null) go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in FindAll(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !IsNull(c)) yield return c;
            }
        }
    }
}
