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
        static readonly List<Component> s_Holders = new List<Component>();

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
            s_Holders.Add(c);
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
                    else if (char.IsDigit(entry.Value[0])) AddChildren(entry.Key == "." ? c.transform : c.transform.Find(entry.Key), entry.Value);
                    else SetValue(c.transform.Find(entry.Key), entry.Value);
            }
            finally { s_Filling.RemoveAt(s_Filling.Count - 1); s_Holders.RemoveAt(s_Holders.Count - 1); }
        }

        // What the prefabs hold where the code reads by index or parent (PrefabList.txt): "[Behaviour]"
        // headers, then "field: N [Type] [shown]" (an array or list of N blank elements, of the element type or
        // the derived Type named, or N children below the field's object) or "child/path: N" (N children below
        // that child, "." the behaviour's own object),
        // optionally "with Component, Component": each element or child gets one child per component;
        // "field: path/name" puts the field's object at that path below the behaviour's object ("../" its parent),
        // "field: carrying Component" makes the field's object a whole one with just that component (no blank others),
        // "field: [path/name] shown" makes another behaviour's object shown rather than kept closed, "field: none"
        // leaves it null (the prefab leaves it for the code to find or make);
        // "field: /Root/path" puts it at that path below another root object of the scene (made before it);
        // "child/path: Component.field = value" gives a component at that path a value.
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
        // A prefab's own behaviours ("[prefab/path]" sections, lines "child/path: Component, Component" as in
        // the scene list, "." the prefab's root): what the code expects its instance to carry already.
        internal static void Carry(GameObject asset, string path)
        {
            if (s_Content == null) s_Content = Runtime.ReadSections("PrefabList.txt");
            if (!s_Content.TryGetValue(path, out List<string> lines)) return;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                Transform at = asset.transform.Find(line.Substring(0, colon).Trim().TrimStart('.'));
                foreach (string component in line.Substring(colon + 1).Split(',')) at.gameObject.GetComponent(Runtime.FindType(component.Trim()));
            }
        }
        static object Blank(Transform owner, string name, Type type, string spec)
        {
            if (spec == "none") return null;
            if (spec[0] == '/')
            {
                string[] path = spec.Substring(1).Split(new[] { '/' }, 2);
                GameObject root = Runtime.Roots().LastOrDefault(r => r.name == path[0]);
                Transform target = root == null ? null : path.Length > 1 ? root.transform.Find(path[1]) : root.transform;
                if (target == null || type == typeof(Transform)) return target;
                return type == typeof(GameObject) ? (object)target.gameObject : target.gameObject.GetComponent(type);
            }
            if (!char.IsDigit(spec[0]))
            {
                for (; spec.StartsWith("../"); spec = spec.Substring(3)) owner = owner.parent;
                string[] words = spec.Split(' ');
                if (words[0] == "carrying")
                {
                    object carrier = Blank(owner, name, type);
                    GameObject go = (carrier as GameObject) ?? (carrier as Component).gameObject;
                    go.GetComponent(Runtime.FindType(words[1]));
                    go.m_bPlaceholder = false;
                    return carrier;
                }
                string path = words[0] == "shown" ? name : words[0];
                int slash = path.LastIndexOf('/');
                object value = Blank(slash < 0 ? owner : owner.Find(path.Substring(0, slash)), path.Substring(slash + 1), type);
                if (words[words.Length - 1] == "shown") (value as Component)?.gameObject.SetActive(true);
                return value;
            }
            string[] parts = spec.Split(new[] { " with " }, 2, StringSplitOptions.None);
            string[] head = parts[0].Trim().Split(' ');
            int count = int.Parse(head[0]);
            string[] with = parts.Length > 1 ? parts[1].Split(',').Select(s => s.Trim()).ToArray() : new string[0];
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
            if (head.Length > 1 && head[1] != "shown" && element != null) element = Runtime.FindType(head[1]);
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
                if (head[head.Length - 1] == "shown") (item as Component)?.gameObject.SetActive(true);
                AddCarriers(item is GameObject go ? go.transform : (item as Component)?.transform, with);
                if (type.IsArray) items[i] = item; else items.Add(item);
            }
            return items;
        }
        // "Component.field = value": a value the prefab gives a component below the behaviour.
        static void SetValue(Transform at, string spec)
        {
            string[] parts = spec.Split('=');
            string[] target = parts[0].Trim().Split('.');
            Component c = at.gameObject.GetComponent(Runtime.FindType(target[0]));
            FieldInfo f = c.GetType().GetField(target[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            string value = parts[1].Trim();
            f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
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
            if (CanMake(type) && IsEngineType(type)) return owner.Find(name).gameObject.GetComponent(type);
            // The behaviour being filled that holds this one: the prefab's reference back to it.
            if (CanMake(type) && s_Filling.Contains(type)) return s_Holders.Last(h => h.GetType() == type);
            // One the behaviour's own object or one above it carries already.
            for (Transform t = owner; CanMake(type) && t != null; t = t.parent)
                if (t.gameObject.GetComponents(type).Length > 0) return t.gameObject.GetComponents(type)[0];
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
