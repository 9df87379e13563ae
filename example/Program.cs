// The start: boots the engine stand-in on the Entry scene, runs the frame loop and turns typed lines into a player's input.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Vuforia;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            EngineHost.SceneBuilder = Scenes.Build;
            EngineHost.Boot(args.Length > 0 ? args[0] : "Entry");
            EngineHost.Run(0.5f);
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                try { Do(line.Trim()); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
                Settle(0.2f);
            }
            Console.WriteLine(EngineHost.QuitRequested ? "quit by the game" : "end of input");
        }

        static void Settle(float seconds)
        {
            float end = Time.time + seconds;
            EngineHost.RunUntil(() => Time.time >= end || EngineHost.QuitRequested, 600);
        }

        // One line of input: press, type, key, card, scan, wait, screen, quit.
        public static void Do(string line)
        {
            var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            switch (w[0])
            {
                case "press": Press(w[1], w[2], w.Skip(3).ToArray()); break;
                case "type": ((InputField)Field(w[1], w[2])).text = string.Join(" ", w.Skip(3)); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
                case "card": Card(w[1], w[2], w.Skip(3).Select(float.Parse).ToArray()); break;
                case "scan": CameraQRCodeScanner.HandCode(string.Join(" ", w.Skip(1))); break;
                case "call": Call(w[1], w[2], w.Skip(3).ToArray()); break;
                case "wait": Settle(float.Parse(w[1])); break;
                case "screen": Console.Write(Screen()); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("? press|type|key|card|scan|call|wait|screen|quit"); break;
            }
        }

        static Component Live(string type)
        {
            var t = Scenes.Find(type);
            var c = Object.FindObjectsOfType<Component>().FirstOrDefault(x => t.IsInstanceOfType(x) && x.gameObject.activeInHierarchy);
            if (c == null) throw new ArgumentException("no active " + type);
            return c;
        }

        // A button press calls the component's public handler, as its Button.onClick would.
        static void Press(string type, string method, string[] args)
        {
            var c = Live(type);
            var m = c.GetType().GetMethods().First(x => x.Name == method && x.GetParameters().Length == args.Length);
            m.Invoke(c, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray());
        }

        // A game method reached by a member path from a type (its statics) or its live component, e.g.
        // "call Global Instance.currRoom.battleClient.SendReady": for tests, the state behind the card-activation check.
        static void Call(string type, string path, string[] args)
        {
            const BindingFlags all = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var t = Scenes.Find(type);
            object o = null;
            var parts = path.Split('.');
            foreach (var name in parts.Take(parts.Length - 1))
            {
                var f = t.GetField(name, all);
                var p = t.GetProperty(name, all);
                bool isStatic = f != null ? f.IsStatic : p.GetGetMethod(true).IsStatic;
                if (!isStatic && o == null) o = Live(type);
                o = f != null ? f.GetValue(isStatic ? null : o) : p.GetValue(isStatic ? null : o, null);
                t = o.GetType();
            }
            var m = t.GetMethods(all).First(x => x.Name == parts.Last() && x.GetParameters().Length == args.Length);
            if (!m.IsStatic && o == null) o = Live(type);
            try { m.Invoke(m.IsStatic ? null : o, m.GetParameters().Select((q, i) => Convert.ChangeType(args[i], q.ParameterType)).ToArray()); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        static object Field(string type, string field)
        {
            var c = Live(type);
            return c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c);
        }

        // A card before the camera: show / move / hide an image target by its name.
        static void Card(string verb, string name, float[] pos)
        {
            var target = Object.FindObjectsOfType<TrackableBehaviour>().First(t => t.TrackableName == name);
            if (pos.Length == 3) target.transform.position = new Vector3(pos[0], pos[1], pos[2]);
            if (verb == "show") target.SetStatus(TrackableBehaviour.Status.TRACKED);
            if (verb == "hide") target.SetStatus(TrackableBehaviour.Status.NOT_FOUND);
        }

        // The screen: the active objects (panels, dialogs) with the game's components on them and their texts.
        public static string Screen()
        {
            var sb = new System.Text.StringBuilder("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n");
            foreach (var t in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Print(t, "", sb);
            return sb.ToString();
        }

        static void Print(Transform t, string path, System.Text.StringBuilder sb)
        {
            if (!t.gameObject.activeSelf) return;
            path += "/" + t.name;
            var own = t.GetComponents<MonoBehaviour>().Where(m => m.GetType().Assembly != typeof(Object).Assembly).Select(m => m.GetType().Name);
            var text = t.GetComponents<Text>().Select(x => x.text).FirstOrDefault(x => !string.IsNullOrEmpty(x));
            sb.Append(path + (own.Any() ? " [" + string.Join(",", own) + "]" : "") + (text != null ? " \"" + text + "\"" : "") + "\n");
            for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), path, sb);
        }
    }
}
