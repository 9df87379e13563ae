// The start: boots the engine stand-in on the Entry scene, runs the frame loop and turns typed lines into a player's input.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Vuforia;

namespace Example
{
    public static class Program
    {
        // The game starts at Entry; only the dev scene ActorTest opens on its own, as in the editor.
        public static void Main(string[] args)
        {
            EngineHost.SceneBuilder = Scenes.Build;
            EngineHost.Boot(args.Length > 0 && args[0] == "ActorTest" ? "ActorTest" : "Entry");
            Run(Do);
            Console.WriteLine(EngineHost.QuitRequested ? "quit by the game" : "end of input");
        }

        // The frames keep the clock's pace, as on a device, while lines are typed; each line then has 0.2 s of play.
        public static void Run(Action<string> input)
        {
            EngineHost.RealTime = true;
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            Settle(0.5f);
            while (!EngineHost.QuitRequested && !lines.IsCompleted)
            {
                string line;
                if (!lines.TryTake(out line))
                {
                    EngineHost.RunUntil(() => lines.Count > 0 || lines.IsCompleted || EngineHost.QuitRequested, 600);
                    continue;
                }
                try { input(line.Trim()); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
                Settle(0.2f);
            }
        }

        static void Settle(float seconds)
        {
            float end = Time.time + seconds;
            EngineHost.RunUntil(() => Time.time >= end || EngineHost.QuitRequested, 600);
        }

        // One line of input: press, click, type, set, key, mouse, card, scan, cloud, tap, app, wait, screen, quit.
        public static void Do(string line)
        {
            var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            switch (w[0])
            {
                case "press": Press(w[1], w[2], w.Skip(3).ToArray()); break;
                case "click": Object.FindObjectsOfType<Button>().First(b => b.name == w[1] && b.gameObject.activeInHierarchy).onClick.Invoke(); break;
                case "type": ((InputField)Field(w[1], w[2])).text = string.Join(" ", w.Skip(3)); break;
                case "set": Set(Live(w[1]), w[2], w[3]); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
                case "mouse": Input.Click(new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f), w.Length > 3 ? int.Parse(w[3]) : 0); break;
                case "card": Card(w[1], w[2], w.Skip(3).Select(float.Parse).ToArray()); break;
                case "scan": CameraQRCodeScanner.HandCode(string.Join(" ", w.Skip(1))); break;
                case "cloud": Cloud(w[1], w.Skip(2).ToArray()); break;
                case "tap": Tap(w.Length > 2 ? float.Parse(w[1]) : 0, w.Length > 2 ? float.Parse(w[2]) : 0, w.Length > 3 ? w[3] : null); break;
                case "app": EngineHost.Focus(w[1] == "back"); break;
                case "wait": Settle(float.Parse(w[1])); break;
                case "screen": Console.Write(Screen()); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("? press|click|type|set|key|mouse|card|scan|cloud|tap|app|wait|screen|quit"); break;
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

        // A public field set as in the inspector (the dev scene's actor and skill ids, the network port).
        static void Set(Component c, string field, string value)
        {
            var f = c.GetType().GetField(field);
            f.SetValue(c, Convert.ChangeType(value, f.FieldType));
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

        // The cloud recogniser: an error by its name (init or search), else a result <targetName> <uniqueId> [metadata].
        static void Cloud(string first, string[] rest)
        {
            var reco = Object.FindObjectOfType<CloudRecoBehaviour>();
            TargetFinder.InitState init;
            TargetFinder.UpdateState update;
            if (Enum.TryParse(first, out init)) reco.FailInit(init);
            else if (Enum.TryParse(first, out update)) reco.FailUpdate(update);
            else reco.HandResult(new TargetFinder.TargetSearchResult { TargetName = first, UniqueTargetId = rest[0], MetaData = string.Join(" ", rest.Skip(1)) });
        }

        // A tap at a screen point; over a UI object (by name), that object is the one selected.
        static void Tap(float x, float y, string ui)
        {
            UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject = ui != null ? GameObject.Find(ui) : null;
            Input.Click(new Vector3(x, y, 0));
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
