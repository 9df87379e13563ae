// Stand-in for Unity's Transform and RectTransform: parent/child tree with local/world TRS maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 m_Pos, m_Scale = Vector3.one;
        internal Quaternion m_Rot = Quaternion.identity;

        public Transform parent { get { return m_Parent; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Vector3 localPosition { get { return m_Pos; } set { m_Pos = value; } }

        public Quaternion localRotation { get { return m_Rot; } set { m_Rot = value; } }

        public Vector3 localScale { get { return m_Scale; } set { m_Scale = value; } }

        public Vector3 localEulerAngles { get { return m_Rot.eulerAngles; } set { m_Rot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_Pos : m_Parent.TransformPoint(m_Pos); }
            set { m_Pos = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_Rot : m_Parent.rotation * m_Rot; }
            set { m_Rot = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        Vector3 LossyScale { get { var s = m_Scale; return (object)m_Parent == null ? s : Vector3.Scale(m_Parent.LossyScale, s); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = m_Pos + m_Rot * Vector3.Scale(m_Scale, p);
            return (object)m_Parent == null ? q : m_Parent.TransformPoint(q);
        }

        /// <summary>
        /// Internal here, while Unity's InverseTransformPoint is public.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = Quaternion.Inverse(m_Rot) * (((object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - m_Pos);
            return Vector3.Scale(q, Inv(m_Scale));
        }

        static Vector3 Inv(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == m_Parent) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = LossyScale;
            Quaternion rot = rotation;
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_Scale = p == null ? scale : Vector3.Scale(scale, Inv(p.LossyScale));
            }
            if (gameObject.inScene && was != gameObject.activeInHierarchy) EngineHost.ActivationChanged(gameObject, !was);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity reorders the scene's root
            // objects.
            if ((object)m_Parent == null) return;
            var list = m_Parent.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        /// <summary>
        /// When the game object is a placeholder, a missing path part is created as a new child
        /// instead of giving null, which is all Unity's Find does.
        /// </summary>
        public Transform Find(string name) { return FindPath(name, gameObject.placeholder); }

        public Transform FindChild(string name) { return Find(name); }

        internal Transform FindPath(string path, bool grow)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children)
                    if (c.gameObject.name == part) { next = c; break; }
                if (next == null && grow) next = Placeholder.Child(t.gameObject, part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }

        public void Rotate(Vector3 eulers) { m_Rot = m_Rot * Quaternion.Euler(eulers); }

        public void Rotate(Vector3 axis, float angle) { m_Rot = m_Rot * Quaternion.AngleAxis(angle, axis); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) Rotate(axis, angle);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        internal Transform ReplaceWith(Transform t)
        {
            t.gameObject = gameObject;
            t.m_Pos = m_Pos; t.m_Rot = m_Rot; t.m_Scale = m_Scale; t.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(this)] = t;
            t.children.AddRange(children);
            foreach (var c in children) c.m_Parent = t;
            gameObject.components[gameObject.components.IndexOf(this)] = t;
            destroyed = true;
            return t;
        }
    }

    /// <summary>
    /// anchoredPosition and sizeDelta are plain stored values here and move or size nothing, unlike
    /// Unity's layout.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }

        public Vector2 sizeDelta { get; set; }
    }
}
