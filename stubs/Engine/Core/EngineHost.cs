// Stand-in for Unity's player loop, driven by the host: frames, lifecycle messages, Invoke, coroutines, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string name;
            public float at, repeat;
        }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Queue<Action> s_Posts = new Queue<Action>();
        static string s_PendingScene;
        static int s_Frame;

        public static Action<string> SceneBuilder;

        // Set by the start: RunUntil's frames keep pace with the wall clock, as on a device (tests run them at once).
        public static bool RealTime;

        // Raised once per frame after the scripts' FixedUpdate (skipped while timeScale is 0).
        public static event Action FixedStep;

        // Raised at the start of each frame, after Time advances and before Start/Update.
        public static event Action FrameStep;

        public static bool QuitRequested { get; internal set; }

        public static readonly List<string> OpenedURLs = new List<string>();

        public static void Boot(string scene)
        {
            for (int pass = 0; pass < 3 && s_Objects.Count > 0; pass++)
                foreach (var go in s_Objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            foreach (var go in s_Objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            s_Objects.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            lock (s_Posts) s_Posts.Clear();
            s_Frame = 0;
            Time.Reset();
            QuitRequested = false;
            OpenedURLs.Clear();
            Resources.Reset();
            PlayerPrefs.Reset();
            Random.Reset();
            Networking.NetworkServer.Shutdown();
            Networking.ClientScene.Reset();
            SceneManager.active = "";
            s_PendingScene = scene;
        }

        public static void Post(Action a)
        {
            lock (s_Posts) s_Posts.Enqueue(a);
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.Step); n > 0; n--) Frame();
        }

        public static bool RunUntil(Func<bool> cond, float realSecondsTimeout)
        {
            var watch = Stopwatch.StartNew();
            float start = Time.unscaledTime;
            while (!cond())
            {
                if (watch.Elapsed.TotalSeconds > realSecondsTimeout) return cond();
                Frame();
                Thread.Sleep(Math.Max(2, RealTime ? (int)((Time.unscaledTime - start - watch.Elapsed.TotalSeconds) * 1000) : 0));
            }
            return true;
        }

        // Turns a scene object and its children into blanks that grow what the code asks of them (see Placeholder).
        public static void MakeBlank(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
            {
                g.placeholder = true;
                foreach (var c in g.components.ToArray()) Placeholder.Fill(c, g.growDepth);
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var t in go.transform.children) Collect(t.gameObject, all);
        }

        // Sends OnApplicationFocus to the running scripts, as when the player leaves or returns to the app.
        public static void Focus(bool hasFocus)
        {
            foreach (var c in Active()) Messages.Send(c, "OnApplicationFocus", hasFocus);
        }

        public static void Frame()
        {
            s_Frame++;
            Action[] posts;
            lock (s_Posts) { posts = s_Posts.ToArray(); s_Posts.Clear(); }
            foreach (var a in posts) Safe(a);
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                foreach (var go in s_Objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
                SceneManager.active = scene;
                if (SceneBuilder != null) Safe(() => SceneBuilder(scene));
            }
            Time.Advance();
            Raise(FrameStep);
            var list = Active();
            foreach (var c in list)
                if (!c.started && Runs(c)) { c.started = true; Messages.Send(c, "Start"); }
            if (Time.timeScale > 0)
            {
                // FixedUpdate runs exactly once per frame here while timeScale is above 0; Unity
                // runs it on its fixed timestep, zero or several times in one frame.
                Each(list, "FixedUpdate");
                Raise(FixedStep);
            }
            Each(list, "Update");
            RunInvokes();
            RunCoroutines();
            Each(list, "LateUpdate");
            // OnGUI is sent once per frame here, with no GUI event; Unity calls it once per GUI
            // event, at least twice a frame for layout and repaint.
            Each(list, "OnGUI");
            foreach (var d in s_Destroys.ToArray())
                if (d.Value <= Time.time) { s_Destroys.Remove(d); DestroyNow(d.Key); }
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogError(e); }
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList()) Safe(h);
        }

        static bool Runs(Component c)
        {
            var b = c as Behaviour;
            return !c.destroyed && c.awoken && (b == null || b.enabled) && c.gameObject.activeInHierarchy;
        }

        static void Each(List<Component> list, string message)
        {
            foreach (var c in list)
                if (c.started && Runs(c)) Messages.Send(c, message);
        }

        static List<Component> Active()
        {
            var list = new List<Component>();
            foreach (var go in s_Objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (Runs(c) && !(c is Transform)) list.Add(c);
            return list;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.destroyed) yield return go;
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static void RequestScene(string name) { s_PendingScene = name; }

        internal static void Send(Component c, string message) { Messages.Send(c, message); }

        internal static void Awaken(Component c)
        {
            c.awoken = true;
            Messages.Send(c, "Awake");
            var b = c as Behaviour;
            if (!c.destroyed && (b == null || b.enabled) && c.gameObject.activeInHierarchy) Messages.Send(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed) continue;
                var b = c as Behaviour;
                if (active)
                {
                    if (!c.awoken) Awaken(c);
                    else if (b == null || b.enabled) Messages.Send(c, "OnEnable");
                }
                else
                {
                    if (c.awoken && (b == null || b.enabled)) Messages.Send(c, "OnDisable");
                    if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && !child.destroyed) ActivationChanged(child.gameObject, active);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            var go = obj as GameObject;
            var c = obj as Component;
            var owner = go ?? (c != null ? c.gameObject : null);
            if (owner != null && !owner.inScene) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (go != null)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (c != null)
            {
                // A Transform is left in place without any message in this stub; Unity refuses
                // too, but logs an error.
                if (c is Transform) return;
                var b = c as Behaviour;
                if (c.awoken && c.gameObject.activeInHierarchy && (b == null || b.enabled)) Messages.Send(c, "OnDisable");
                if (c.awoken) Messages.Send(c, "OnDestroy");
                if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components.ToArray())
                if (c.awoken && !c.destroyed) Messages.Send(c, "OnDestroy");
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            s_Objects.Remove(go);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            s_Invokes.Add(new Invocation { owner = owner, name = name, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && i.name == name);
        }

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.owner.destroyed) { s_Invokes.Remove(inv); continue; }
                if (inv.at > Time.time || !s_Invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.at += inv.repeat;
                else s_Invokes.Remove(inv);
                var m = Messages.Find(inv.owner.GetType(), inv.name, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
                else Messages.Call(inv.owner, m, null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            Step(co);
            if (!co.done) s_Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var co in s_Coroutines)
                if (co.owner == (object)owner && (name == null || co.methodName == name)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                co.done = true;
                return;
            }
            var y = co.routine.Current;
            // Any other yielded value, a Coroutine among them, resumes on the next frame here;
            // Unity waits for a yielded Coroutine to finish.
            co.readyFrame = s_Frame + 1;
            co.resumeAt = 0f;
            co.wait = y as CustomYieldInstruction;
            if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
        }

        static void RunCoroutines()
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                if (co.done || s_Frame < co.readyFrame || Time.time < co.resumeAt) continue;
                if (co.wait != null)
                {
                    bool waiting = true;
                    try { waiting = co.wait.keepWaiting; }
                    catch (Exception e) { Debug.LogError(e); co.done = true; continue; }
                    if (waiting) continue;
                }
                Step(co);
            }
            s_Coroutines.RemoveAll(co => co.done);
        }
    }
}
