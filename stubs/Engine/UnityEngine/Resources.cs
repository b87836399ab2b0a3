// Stand-in for UnityEngine.Resources and TextAsset: data files under src/Assets/Resources load as
// TextAssets; anything else (prefab, texture, sound...) loads as a blank placeholder of the asked type
// (a prefab holds what PrefabList.txt says of it; asked for none, of the type its [Assets] section names).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        static string s_sRoot;
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        // The folder Resources.Load reads: src/Assets/Resources, found above the program's folder.
        public static string Root
        {
            get
            {
                if (s_sRoot != null) return s_sRoot;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        string candidate = Path.Combine(d.FullName, "src", "Assets", "Resources");
                        if (Directory.Exists(candidate)) return s_sRoot = candidate;
                    }
                return s_sRoot = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
            set { s_sRoot = value; s_Loaded.Clear(); }
        }

        internal static string DataFile(string path)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, file + ".*").OrderBy(f => f).FirstOrDefault() ?? (File.Exists(full) ? full : null);
        }

        public static Object Load(string path) { return Load(path, null); }
        public static Object Load(string path, Type type)
        {
            Type named = type == null && DataFile(path) == null ? AssetType(path) : null;
            Type carried = named != null && typeof(Component).IsAssignableFrom(named) ? named : null;
            if (carried == null) type = type ?? named;
            string key = path + "|" + type;
            if (s_Loaded.TryGetValue(key, out Object cached) && cached) return cached;
            string name = path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            string file = DataFile(path);
            Object asset;
            if (file != null && (type == null || type.IsAssignableFrom(typeof(TextAsset))))
                asset = new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
            else if (type == typeof(TextAsset)) return null;
            else if (type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A path with no asset still yields a placeholder prefab here, where Unity's
                // Resources.Load returns null for a path with nothing under a Resources folder.
                GameObject go = Placeholders.Make(name);
                go.m_bAsset = go.m_bPrefab = true;
                Placeholders.FillPrefab(go, path);
                if (carried != null) go.AddComponent(carried);
                asset = type == null || type == typeof(Object) || type == typeof(GameObject) ? go : (Object)go.Carried(type);
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            return s_Loaded[key] = asset;
        }

        // An untyped load of an asset that is not data: its type as PrefabList.txt's [Assets] section names it
        // ("path prefix: Type"; a behaviour: a prefab carrying it), else a prefab.
        static Type AssetType(string path)
        {
            if (!Placeholders.Sections.TryGetValue("Assets", out List<string> lines)) return null;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && path.StartsWith(line.Substring(0, colon).Trim()))
                    return typeof(Object).Assembly.GetType("UnityEngine." + line.Substring(colon + 1).Trim()) ?? Runtime.FindType(line.Substring(colon + 1).Trim());
            }
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Any asset, a GameObject or Component included, is only dropped from the load cache,
            // so the next Load makes a fresh one; Unity's UnloadAsset refuses GameObjects and
            // Components.
            foreach (string key in s_Loaded.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToArray()) s_Loaded.Remove(key);
        }
        /// <summary>
        /// Nothing is freed: the operation is already done when it is returned, unlike Unity, which
        /// unloads assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_bDone = true }; }
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var found = new List<Object>(s_Loaded.Values.Where(type.IsInstanceOfType));
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.m_Components.Where(type.IsInstanceOfType));
            }
            return Object.Typed(found.Distinct().ToList(), type);
        }
    }
}
