// Stand-in for what Unity's scenes and prefabs would hold: blank objects that make their
// missing children and components when asked, and serialized fields as deserialization leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static readonly List<Type> s_Filling = new List<Type>();

        internal static GameObject Make(string name) { return new GameObject(name) { m_bPlaceholder = true }; }
        internal static GameObject MakeChild(Transform parent, string name)
        {
            GameObject go = Make(name);
            go.transform.AttachTo(parent);
            return go;
        }
        internal static bool CanMake(Type t)
        {
            // Effects are art: a placeholder has none unless the code adds one.
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t != typeof(Transform)
                && t != typeof(ParticleSystem) && t != typeof(ParticleEmitter);
        }
        static bool IsEngineType(Type t) { return t.Assembly == typeof(Placeholders).Assembly; }
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // Fills a game behaviour's null serialized fields: components and objects with placeholder
        // children named after the field, strings with "", arrays and lists with empty ones; a
        // behaviour does not fill a field of its own type again below itself.
        internal static void FillFields(Component c)
        {
            if (IsEngineType(c.GetType()) || s_Filling.Contains(c.GetType()) || s_Filling.Count > 6) return;
            s_Filling.Add(c.GetType());
            try
            {
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f) || f.IsInitOnly) continue;
                        if (Content(t).TryGetValue(f.Name, out string spec)) f.SetValue(c, Blank(c.transform, f.Name, f.FieldType, spec));
                        else if (f.GetValue(c) == null)
                        {
                            object value = Blank(c.transform, f.Name, f.FieldType);
                            if (value != null) f.SetValue(c, value);
                        }
                    }
                foreach (var entry in Content(c.GetType()))
                    if (c.GetType().GetField(entry.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) continue;
                    else if (entry.Value.StartsWith("button "))
                    {
                        var button = c.transform.Find(entry.Key).gameObject.AddComponent<UIButtonMessage>();
                        button.target = c.gameObject;
                        button.functionName = entry.Value.Substring(7).Trim();
                    }
                    else AddChildren(entry.Key == "." ? c.transform : c.transform.Find(entry.Key), entry.Value);
            }
            finally { s_Filling.RemoveAt(s_Filling.Count - 1); }
        }

        // What the prefabs hold where the code reads by index or parent (PrefabList.txt): "[Behaviour]"
        // headers, then "field: N" (an array or list of N blank elements, or N children below the field's
        // object) or "child/path: N" (N children below that child, "." the behaviour's own object),
        // optionally "with Component, Component": each element or child gets one child per component;
        // "field: path/name" puts the field's object at that path below the behaviour's object ("."
        // the behaviour's own object); "child/path: button Handler" makes that child a button sending
        // Handler to the behaviour's object.
        static Dictionary<string, List<string>> s_Content;
        static readonly Dictionary<string, string> s_None = new Dictionary<string, string>();
        static Dictionary<string, string> Content(Type t)
        {
            if (s_Content == null) s_Content = Runtime.ReadSections("PrefabList.txt");
            if (!s_Content.TryGetValue(t.Name, out List<string> lines)) return s_None;
            var content = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (colon > 0) content[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return content;
        }
        // A prefab's own section ("[path/of/prefab]", the scene list's form): "child/path: Behaviour, ..."
        // puts the project's behaviours on it ("." the prefab's own object), "child/path: N" N children.
        internal static void FillPrefab(GameObject go, string path)
        {
            if (s_Content == null) s_Content = Runtime.ReadSections("PrefabList.txt");
            if (!s_Content.TryGetValue(path, out List<string> lines)) return;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                string at = line.Substring(0, colon).Trim(), spec = line.Substring(colon + 1).Trim();
                Transform t = at == "." ? go.transform : go.transform.Find(at);
                if (char.IsDigit(spec[0])) AddChildren(t, spec);
                else foreach (string type in spec.Split(',')) t.gameObject.AddComponent(Runtime.FindType(type.Trim()));
            }
        }
        // Art the code loads without a type and casts ("[untyped Type]" sections of path beginnings).
        internal static Type Untyped(string path)
        {
            if (s_Content == null) s_Content = Runtime.ReadSections("PrefabList.txt");
            foreach (var section in s_Content)
                if (section.Key.StartsWith("untyped ") && section.Value.Any(path.StartsWith)) return typeof(Placeholders).Assembly.GetType("UnityEngine." + section.Key.Substring(8));
            return null;
        }
        static object Blank(Transform owner, string name, Type type, string spec)
        {
            if (spec == ".") return owner.gameObject.GetComponent(type);
            if (!char.IsDigit(spec[0]))
            {
                int slash = spec.LastIndexOf('/');
                return Blank(slash < 0 ? owner : owner.Find(spec.Substring(0, slash)), spec.Substring(slash + 1), type);
            }
            string[] parts = spec.Split(new[] { " with " }, 2, StringSplitOptions.None);
            int count = int.Parse(parts[0].Trim());
            string[] with = parts.Length > 1 ? parts[1].Split(',').Select(s => s.Trim()).ToArray() : new string[0];
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
            if (element == null)
            {
                object value = Blank(owner, name, type);
                AddChildren(value is GameObject go ? go.transform : (value as Component)?.transform, spec);
                return value;
            }
            var items = (IList)Activator.CreateInstance(type, type.IsArray ? new object[] { count } : new object[0]);
            for (int i = 0; i < count; i++)
            {
                object item = Blank(owner, name + i, element);
                AddCarriers(item is GameObject go ? go.transform : (item as Component)?.transform, with);
                if (type.IsArray) items[i] = item; else items.Add(item);
            }
            return items;
        }
        static void AddChildren(Transform parent, string spec)
        {
            if (parent == null) return;
            string[] parts = spec.Split(new[] { " with " }, 2, StringSplitOptions.None);
            string[] with = parts.Length > 1 ? parts[1].Split(',').Select(s => s.Trim()).ToArray() : new string[0];
            int count = int.Parse(parts[0].Trim());
            for (int i = parent.childCount; i < count; i++) MakeChild(parent, i.ToString());
            for (int i = 0; i < count; i++) AddCarriers(parent.GetChild(i), with);
        }
        // One child per component, carrying it: what GetComponent(s)InChildren finds below an element.
        static void AddCarriers(Transform parent, string[] components)
        {
            if (parent == null) return;
            for (int i = 0; i < components.Length; i++) MakeChild(parent, components[i] + i).GetComponent(Runtime.FindType(components[i]));
        }
        static object Blank(Transform owner, string name, Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return owner.Find(name).gameObject;
            if (type == typeof(Transform)) return owner.Find(name);
            // A field of the base type refers to an asset: a blank prefab.
            if (type == typeof(Object)) { GameObject prefab = Make(name); prefab.m_bAsset = true; return prefab; }
            if (CanMake(type) && IsEngineType(type)) return owner.Find(name).gameObject.GetComponent(type);
            if (CanMake(type) && !s_Filling.Contains(type))
            {
                // Another of the game's behaviours: a hidden object, as a window the scene keeps
                // closed until the game shows it.
                GameObject child = owner.Find(name).gameObject;
                if (child.GetComponents(type).Length == 0 && child.m_Components.Count == 1) child.m_bActiveSelf = false;
                return child.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            return null;
        }
    }
}
