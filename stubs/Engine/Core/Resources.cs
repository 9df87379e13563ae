// Stand-in for Unity's Resources: text files under a Resources folder, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExts = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly string[] s_AudioExts = { ".mp3", ".wav", ".ogg" };
        static string s_Root;

        internal static void Reset() { s_Cache.Clear(); s_Root = null; }

        static string Root
        {
            get
            {
                if (s_Root != null) return s_Root;
                s_Root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                if (string.IsNullOrEmpty(s_Root)) s_Root = Search(Directory.GetCurrentDirectory()) ?? Search(AppDomain.CurrentDomain.BaseDirectory) ?? "Resources";
                return s_Root;
            }
        }

        static string Search(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                var r = Path.Combine(d.FullName, "Resources");
                if (d.Name == "Resources") return d.FullName;
                if (Directory.Exists(r)) return r;
            }
            return null;
        }

        static string FindFile(string path)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && !f.EndsWith(".meta")) return f;
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Trim('/');
            Object o;
            if (s_Cache.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o)) return o;
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_Cache.TryGetValue(key, out o)) return o;
            o = Create(path, systemTypeInstance);
            if (o != null) s_Cache[s_Cache.ContainsKey(path) ? key : path] = o;
            return o;
        }

        static Object Create(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            var file = FindFile(path);
            if (file != null && Array.IndexOf(s_TextExts, Path.GetExtension(file).ToLowerInvariant()) >= 0 && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllText(file)) { name = name };
            if (type == typeof(TextAsset)) return null;
            // A sound file loaded without a type is the clip itself.
            if (file != null && type == typeof(Object) && Array.IndexOf(s_AudioExts, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                return Placeholder.Asset(typeof(AudioClip), name);
            // A path with no file still gives a blank placeholder GameObject here, where Unity's
            // Resources.Load returns null.
            if (type == typeof(Object) || type == typeof(GameObject)) return Prefab(file, name);
            if (typeof(Component).IsAssignableFrom(type)) return Prefab(file, name).FindOrGrow(type);
            // Art the repository holds (a folder of its files) is complete: a name missing from it loads nothing.
            if (file == null && Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))) return null;
            // A type with a parameterless constructor gets a blank asset even with no file, where
            // Unity returns null.
            return Placeholder.Asset(type, name);
        }

        // A .prefab file names the components on its root (full type names); a line starting "child/path:" puts them on
        // that child, and "field=value" after a type sets a string field of it. What else the code asks of it grows.
        static GameObject Prefab(string file, string name)
        {
            var go = Placeholder.Make(name, false, 0);
            if (file != null && file.EndsWith(".prefab"))
                foreach (var line in File.ReadAllLines(file))
                {
                    var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    var target = words.Length > 0 && words[0].EndsWith(":") ? go.transform.Find(words[0].TrimEnd(':')).gameObject : go;
                    Component last = null;
                    foreach (var n in words.Skip(target == go ? 0 : 1))
                    {
                        int eq = n.IndexOf('=');
                        if (eq > 0) { last.GetType().GetField(n.Substring(0, eq)).SetValue(last, n.Substring(eq + 1)); continue; }
                        var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(x => x != null);
                        if (t == null) Debug.LogError("No type " + n + " for " + file); else last = target.AddComponent(t);
                    }
                }
            return go;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            var dir = Path.Combine(Root, path.Trim('/'));
            if (!Directory.Exists(dir)) return list.ToArray();
            var files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                if (f.EndsWith(".meta")) continue;
                var o = Load(path.Trim('/') + "/" + Path.GetFileNameWithoutExtension(f), typeof(T)) as T;
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Does nothing here, where Unity frees unreferenced assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}
