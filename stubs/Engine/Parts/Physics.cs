// Stand-in for Unity's physics: Raycast against box colliders and OnTriggerEnter for point triggers; no rigid bodies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static class LayerMask
    {
        // The layers the game's scenes use, from user layer 8 up; an unknown name gives -1, as in Unity.
        static readonly string[] userLayers = { "ACTORFIELD", "SUREFIELD", "SKILLFIELD", "DISCARDFIELD", "SCENEFIELD" };

        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(userLayers, layerName);
            return i < 0 ? -1 : 8 + i;
        }
    }

    public class Collider : Component
    {
        static Collider()
        {
            EngineHost.FixedStep += Physics.StepTriggers;
        }

        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        // World centre and the three world half-axes (rotation and every scale up the tree included).
        internal void WorldBox(out Vector3 c, out Vector3[] axes)
        {
            Transform t = transform;
            c = t.TransformPoint(center);
            Vector3 h = size * 0.5f;
            axes = new[]
            {
                t.TransformPoint(center + new Vector3(h.x, 0f, 0f)) - c,
                t.TransformPoint(center + new Vector3(0f, h.y, 0f)) - c,
                t.TransformPoint(center + new Vector3(0f, 0f, h.z)) - c,
            };
        }

        internal bool Contains(Vector3 p)
        {
            Vector3 c; Vector3[] axes;
            WorldBox(out c, out axes);
            foreach (var a in axes)
                if (Math.Abs(Vector3.Dot(p - c, a)) > Vector3.Dot(a, a)) return false;
            return true;
        }
    }

    public static class Physics
    {
        static List<BoxCollider> LiveBoxes()
        {
            var list = new List<BoxCollider>();
            foreach (var b in Object.FindObjectsOfType<BoxCollider>())
                if (b.enabled) list.Add(b);
            return list;
        }

        // Nearest hit along the ray within maxDistance, on every enabled box of an active object whose layer is in
        // layerMask (a ray starting inside a box does not hit it).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero || maxDistance < 0f) return false;
            bool found = false;
            foreach (var box in LiveBoxes())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 c; Vector3[] axes;
                box.WorldBox(out c, out axes);
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                bool miss = false;
                foreach (var a in axes)
                {
                    float h = (float)Math.Sqrt(Vector3.Dot(a, a));
                    if (h == 0f) { miss = true; break; }
                    Vector3 u = a * (1f / h);
                    float o = Vector3.Dot(origin - c, u), s = Vector3.Dot(d, u);
                    if (Math.Abs(s) < 1e-9f)
                    {
                        if (Math.Abs(o) > h) { miss = true; break; }
                        continue;
                    }
                    float t1 = (-h - o) / s, t2 = (h - o) / s;
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                if (miss || tMin > tMax || tMin < 0f || tMin > maxDistance) continue;
                if (found && tMin >= hitInfo.distance) continue;
                found = true;
                hitInfo = new RaycastHit { collider = box, point = origin + d * tMin, distance = tMin };
            }
            return found;
        }

        // Point triggers inside a box at the last fixed step; an OnTriggerEnter is sent only when one enters.
        static HashSet<KeyValuePair<Object, Object>> touching = new HashSet<KeyValuePair<Object, Object>>();
        static readonly Dictionary<Type, MethodInfo> enterMethods = new Dictionary<Type, MethodInfo>();

        // Run on each fixed step. An object with an OnTriggerEnter script but no enabled box collider (the game's bullets
        // carry none) counts as a point trigger at its position: it touches a box that contains that point and gets
        // OnTriggerEnter(box). As in Unity, disabled scripts receive it too.
        internal static void StepTriggers()
        {
            var boxes = LiveBoxes();
            var now = new HashSet<KeyValuePair<Object, Object>>();
            var enters = new List<KeyValuePair<GameObject, Collider>>();
            var boxed = new HashSet<GameObject>();
            foreach (var box in boxes) boxed.Add(box.gameObject);
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (EnterMethod(mb.GetType()) == null || boxed.Contains(mb.gameObject)) continue;
                Vector3 p = mb.transform.position;
                foreach (var box in boxes)
                {
                    if (box.gameObject == mb.gameObject || !box.Contains(p)) continue;
                    var key = new KeyValuePair<Object, Object>(mb.gameObject, box);
                    if (!now.Add(key) || touching.Contains(key)) continue;
                    enters.Add(new KeyValuePair<GameObject, Collider>(mb.gameObject, box));
                }
            }

            touching = now;
            foreach (var e in enters)
            {
                if (!e.Key || !e.Value) continue;
                foreach (var mb in e.Key.transform.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = EnterMethod(mb.GetType());
                    if (m == null || !mb) continue;
                    try { m.Invoke(mb, new object[] { e.Value }); }
                    catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
                }
            }
        }

        static MethodInfo EnterMethod(Type t)
        {
            MethodInfo m;
            if (!enterMethods.TryGetValue(t, out m))
            {
                for (Type k = t; k != null && m == null && k != typeof(MonoBehaviour); k = k.BaseType)
                    m = k.GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, new[] { typeof(Collider) }, null);
                enterMethods[t] = m;
            }
            return m;
        }
    }
}
