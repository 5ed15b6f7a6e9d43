// Stand-in for UnityEngine.Resources/TextAsset (Unity is not on this machine): text files shipped beside the game, blank assets, placeholder prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];
        public TextAsset() { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> scripts = new Dictionary<string, Type>();
        static readonly string[] exts = { ".txt", ".xml", ".bytes", ".json" };

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var t = systemTypeInstance;
            if (t == typeof(Object)) return (Object)LoadText(path) ?? Template(path);
            if (t == typeof(TextAsset)) return LoadText(path);
            // Unity returns null when no prefab is at the path. Here every path gives a
            // placeholder prefab, built once and cached until it is destroyed.
            if (t == typeof(GameObject)) return Template(path);
            if (typeof(Component).IsAssignableFrom(t)) return Template(path).GetComponent(t);
            var key = (path.ToLowerInvariant(), t);
            // Other asset types also get a blank instance, named after the path's last segment,
            // instead of null whenever Filler finds a concrete type with a parameterless
            // constructor.
            if (!cache.TryGetValue(key, out var a)) cache[key] = a = Filler.Asset(t, path.Substring(path.LastIndexOf('/') + 1));
            return a;
        }

        static TextAsset LoadText(string path)
        {
            var key = (path.ToLowerInvariant(), typeof(TextAsset));
            if (cache.TryGetValue(key, out var a)) return (TextAsset)a;
            var file = FindFile(path);
            if (file == null) return null;
            var ta = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            cache[key] = ta;
            return ta;
        }
        static string FindFile(string path)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (var e in exts) { var f = Path.Combine(dir, path + e); if (File.Exists(f)) return f; }
            // Unity's resource paths ignore case
            var cur = dir;
            var parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(cur)) return null;
                cur = Directory.GetDirectories(cur).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (cur == null) return null;
            }
            if (!Directory.Exists(cur)) return null;
            return Directory.GetFiles(cur).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)
                                                             && exts.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }

        // Placeholder prefab: an inactive-in-no-scene template carrying the script named like the path's last segment.
        static GameObject Template(string path)
        {
            var key = (path.ToLowerInvariant(), typeof(GameObject));
            if (cache.TryGetValue(key, out var a) && !a.destroyed) return (GameObject)a;
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var go = new GameObject(name, true) { autoChildren = true };
            var type = Script(name);
            if (type != null) go.AddComponentInternal(type, false);
            if (Host.Prefabs.TryGetValue(path, out var setup))
            {
                Life.assetSetup++;
                try { setup?.Invoke(go); } catch (Exception e) { Host.Report(e); } finally { Life.assetSetup--; }
            }
            foreach (var g in go.Walk(true).ToList()) Filler.FillObject(g, 0);
            cache[key] = go;
            return go;
        }
        static Type Script(string name)
        {
            if (scripts.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().Where(x => x != Serial.Engine && !x.IsDynamic)
                .SelectMany(x => { try { return x.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(y => y != null).ToArray(); } })
                .FirstOrDefault(x => x.Name == name && x.IsSubclassOf(typeof(MonoBehaviour)) && !x.IsAbstract);
            return scripts[name] = t;
        }
    }
}
