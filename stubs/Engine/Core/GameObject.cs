// Stand-in for Unity's GameObject: components, active state, lookup and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool inScene, placeholder, dontDestroy;
        internal int growDepth;
        bool m_Active = true;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool scene)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            components.Add(m_Transform);
            inScene = scene;
            if (scene) EngineHost.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        // The object's layer (0-31), tested by a ray's layer mask.
        public int layer { get; set; }

        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get { return m_Active && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (inScene && was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && Find(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(m_Transform)) m_Transform = m_Transform.ReplaceWith((Transform)Activator.CreateInstance(componentType, true));
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            if (placeholder) Placeholder.Fill(c, growDepth);
            if (inScene && activeInHierarchy) EngineHost.Awaken(c);
            return c;
        }

        internal Component Find(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        internal Component FindOrGrow(Type type)
        {
            var c = Find(type);
            if (c == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) c = AddComponent(type);
            return c;
        }

        /// <summary>
        /// On a placeholder object a missing non-abstract component is added and returned here,
        /// where Unity's GetComponent returns null.
        /// </summary>
        public T GetComponent<T>() { return (T)(object)FindOrGrow(typeof(T)); }

        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            var c = InChildren(this, typeof(T));
            if (c == null && placeholder) c = FindOrGrow(typeof(T));
            return (T)(object)c;
        }

        static Component InChildren(GameObject go, Type type)
        {
            if (!go.activeInHierarchy) return null;
            var c = go.Find(type);
            if (c != null) return c;
            foreach (var child in go.m_Transform.children.ToArray())
                if ((c = InChildren(child.gameObject, type)) != null) return c;
            return null;
        }

        internal T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            CollectChildren(this, typeof(T), list);
            return list.ToArray();
        }

        static void CollectChildren<T>(GameObject go, Type type, List<T> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components)
                if (type.IsInstanceOfType(c) && !c.destroyed) list.Add((T)(object)c);
            foreach (var child in go.m_Transform.children.ToArray()) CollectChildren(child.gameObject, type, list);
        }

        internal T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.parent)
            {
                var c = t.gameObject.Find(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        internal T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T && !c.destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                var m = Messages.Find(mb.GetType(), methodName, 1) ?? Messages.Find(mb.GetType(), methodName, 0);
                if (m == null) continue;
                found = true;
                Messages.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var go in EngineHost.LiveObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                var t = go.m_Transform.FindPath(name.TrimStart('/').Substring(parts[0].Length + 1), false);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
