// Stand-in for what Unity's scenes and prefabs would hold: blank objects that make their missing
// children when asked, carry the components their fields, the scene list and PrefabList.txt say,
// and serialized fields as deserialization leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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
        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Placeholders).Assembly; }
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
                        if (Content(c, t).TryGetValue(f.Name, out string spec) && spec.StartsWith("carries "))
                            f.SetValue(c, ObjectAs(Carry(f.FieldType == typeof(Object) ? ((GameObject)Blank(c.transform, f.Name, f.FieldType)).transform : c.transform.Find(f.Name), spec), f.FieldType));
                        else if (spec != null)
                        {
                            f.SetValue(c, f.FieldType.IsPrimitive ? Convert.ChangeType(spec, f.FieldType, CultureInfo.InvariantCulture) : Blank(c.transform, f.Name, f.FieldType, spec));
                            if (Content(c, t).TryGetValue(f.Name + ".", out string values)) SetMembers(f.GetValue(c) as IList, values);
                        }
                        else if (f.GetValue(c) == null)
                        {
                            // Unlike Unity, where a reference the scene leaves unset stays null, a
                            // null field here gets a placeholder.
                            object value = Blank(c.transform, f.Name, f.FieldType);
                            if (value != null) f.SetValue(c, value);
                        }
                    }
                foreach (var entry in Content(c, c.GetType()))
                    if (entry.Key.Length > 1 && entry.Key.EndsWith(".") || c.GetType().GetField(entry.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) continue;
                    else if (entry.Key.Length > 1 && entry.Key.IndexOf('.') > 0) SetComponentField(c, entry.Key, entry.Value);
                    else if (entry.Value.StartsWith("carries ")) Carry(entry.Key == "." ? c.transform : c.transform.Find(entry.Key), entry.Value);
                    else if (entry.Value.StartsWith("button ")) Button(c, entry.Key, entry.Value.Substring(7).Trim());
                    else AddChildren(entry.Key == "." ? c.transform : c.transform.Find(entry.Key), entry.Value);
            }
            finally { s_Filling.RemoveAt(s_Filling.Count - 1); s_Holders.RemoveAt(s_Holders.Count - 1); }
        }

        // What the prefabs hold where no code sets it (PrefabList.txt, its forms listed at its top):
        // "[Behaviour]" (and "[Prefab: Behaviour]") sections give a behaviour's fields and parts,
        // "[path/of/prefab]" sections the behaviours a prefab carries.
        static Dictionary<string, List<string>> s_Content;
        internal static Dictionary<string, List<string>> Sections { get { return s_Content ?? (s_Content = Runtime.ReadSections("PrefabList.txt")); } }

        // "[child/path/]Component.field: value": a field of a component on the behaviour's object or a child below it.
        static void SetComponentField(Component c, string key, string value)
        {
            int slash = key.LastIndexOf('/'), dot = key.IndexOf('.', slash + 1);
            Transform owner = slash < 0 ? c.transform : c.transform.Find(key.Substring(0, slash));
            Component target = owner.gameObject.Carried(Runtime.FindType(key.Substring(slash + 1, dot - slash - 1)));
            FieldInfo f = target.GetType().GetField(key.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f.FieldType == typeof(string)) f.SetValue(target, value);
            else if (f.FieldType.IsEnum) f.SetValue(target, Enum.Parse(f.FieldType, value));
            else if (f.FieldType.IsPrimitive) f.SetValue(target, Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
            else f.SetValue(target, ObjectAs((value == "." ? c.transform : c.transform.Find(value)).gameObject, f.FieldType));
        }
        // "child/path: button Handler": the child is a button sending Handler to the behaviour's object.
        static void Button(Component c, string path, string handler)
        {
            var button = c.transform.Find(path).gameObject.AddComponent<UIButtonMessage>();
            button.target = c.gameObject;
            button.functionName = handler;
        }
        static object ObjectAs(GameObject go, Type type) { return type == typeof(GameObject) || type == typeof(Object) ? go : (object)go.Carried(type); }
        // "carries Component, ...": the child carries those components (which kind of widget it is).
        static GameObject Carry(Transform t, string spec)
        {
            foreach (string typeName in spec.Substring(8).Split(',')) t.gameObject.Carried(Runtime.FindType(typeName.Trim()));
            return t.gameObject;
        }
        static Dictionary<string, string> Content(Component c, Type t)
        {
            var content = new Dictionary<string, string>();
            foreach (string section in new[] { t.Name, c.gameObject.name.Replace("(Clone)", "").Trim() + ": " + t.Name })
                if (Sections.TryGetValue(section, out List<string> lines))
                    foreach (string line in lines)
                    {
                        int colon = line.IndexOf(':');
                        if (colon <= 0) continue;
                        string key = line.Substring(0, colon).Trim();
                        int dot = key.IndexOf('.');
                        bool member = dot > 0 && Field(c.GetType(), key.Substring(0, dot)) != null;   // else a component's field
                        content[member ? key.Substring(0, dot + 1) : key] = (member ? key.Substring(dot + 1) + "=" : "") + line.Substring(colon + 1).Trim();
                    }
            return content;
        }
        static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            return null;
        }
        // "member=value, value": sets the member (a field; enums by name) of each element in turn.
        static void SetMembers(IList items, string spec)
        {
            int eq = spec.IndexOf('=');
            string[] values = spec.Substring(eq + 1).Split(',').Select(v => v.Trim()).ToArray();
            for (int i = 0; i < values.Length && items != null && i < items.Count; i++)
            {
                FieldInfo f = items[i]?.GetType().GetField(spec.Substring(0, eq), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) f.SetValue(items[i], f.FieldType.IsEnum ? Enum.Parse(f.FieldType, values[i]) : Convert.ChangeType(values[i], f.FieldType));
            }
        }
        // A prefab's own section ("[path/of/prefab]", the scene list's form): "child/path: Behaviour, ..."
        // puts the project's behaviours on it where no code adds them ("." the prefab's own object;
        // behaviours on one object refer to each other where a field asks for the other's type),
        // "child/path: N" gives it N children.
        internal static void FillPrefab(GameObject prefab, string path)
        {
            if (!Sections.TryGetValue(path, out List<string> lines)) return;
            var added = new List<Component>();
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                string at = line.Substring(0, colon).Trim(), spec = line.Substring(colon + 1).Trim();
                Transform t = at == "." ? prefab.transform : prefab.transform.Find(at);
                if (char.IsDigit(spec[0])) { AddChildren(t, spec); continue; }
                foreach (string typeName in spec.Split(','))
                {
                    var c = (Component)Activator.CreateInstance(Runtime.FindType(typeName.Trim()), true);
                    t.gameObject.Attach(c);
                    added.Add(c);
                }
            }
            foreach (Component c in added)
            {
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Component sibling = added.FirstOrDefault(o => o != c && o.gameObject == c.gameObject && f.FieldType.IsInstanceOfType(o));
                        if (IsSerialized(f) && sibling != null && f.GetValue(c) == null) f.SetValue(c, sibling);
                    }
                FillFields(c);
            }
        }
        static object Blank(Transform owner, string name, Type type, string spec)
        {
            if (spec == "none") return null;   // the prefab leaves it empty
            if (spec == ".") return owner.gameObject.Carried(type);
            if (spec[0] == '/')   // below another root object of the scene, made before it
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
                int slash = spec.LastIndexOf('/');
                object placed = Blank(slash < 0 ? owner : owner.Find(spec.Substring(0, slash)), spec.Substring(slash + 1), type);
                if (placed is Component shown && !shown.gameObject.activeSelf) shown.gameObject.SetActive(true);   // a part, not a window
                return placed;
            }
            string[] parts = spec.Split(new[] { " with " }, 2, StringSplitOptions.None);
            string[] head = parts[0].Trim().Split(' ');
            int count = int.Parse(head[0]);
            string[] with = parts.Length > 1 ? parts[1].Split(',').Select(s => s.Trim()).ToArray() : new string[0];
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
            Type declared = element;   // "N Type": elements of a derived type, or objects carrying that component
            if (head.Length > 1 && element != null) element = Runtime.FindType(head[1]);
            if (element == null)
            {
                object value = Blank(owner, name, type);
                AddChildren(value is GameObject go ? go.transform : (value as Component)?.transform, spec);
                return value;
            }
            var items = (IList)Activator.CreateInstance(type, type.IsArray ? new object[] { count } : new object[0]);
            for (int i = 0; i < count; i++)
            {
                object item = Blank(owner, name + i, element, true);
                AddCarriers(item is GameObject go ? go.transform : (item as Component)?.transform, with);
                if (declared == typeof(GameObject) && item is Component carrier) item = carrier.gameObject;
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
            for (int i = 0; i < components.Length; i++) MakeChild(parent, components[i] + i).Carried(Runtime.FindType(components[i]));
        }
        // The game's behaviour of that type on the object or above it: what a reference to the owner of a part points at.
        internal static Component Owner(Transform from, Type type)
        {
            if (IsEngineType(type)) return null;
            for (Transform t = from; t != null; t = t.parent)
                foreach (Component c in t.gameObject.m_Components)
                    if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        // An element of a counted array is a shown part of its window (bShown), not a window of its own.
        static object Blank(Transform owner, string name, Type type, bool bShown = false)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return owner.Find(name).gameObject;
            if (type == typeof(Transform)) return owner.Find(name);
            // A field of the base type refers to an asset: a blank prefab.
            if (type == typeof(Object)) { GameObject prefab = Make(name); prefab.m_bAsset = true; return prefab; }
            if (CanMake(type) && IsEngineType(type)) return owner.Find(name).gameObject.Carried(type);
            // The behaviour being filled that holds this one (the prefab's reference back to it), or one
            // that the behaviour's own object or one above it carries already.
            if (CanMake(type) && s_Filling.Contains(type)) return s_Holders.Last(h => h.GetType() == type);
            if (CanMake(type) && Owner(owner, type) is Component above) return above;
            if (CanMake(type))
            {
                // Another of the game's behaviours: a hidden object, as a window the scene keeps
                // closed until the game shows it.
                GameObject child = owner.Find(name).gameObject;
                // Here the object's starting inactive state follows this rule; in Unity it comes
                // from the scene or prefab data.
                if (!bShown && child.GetComponents(type).Length == 0 && child.m_Components.Count == 1) child.m_bActiveSelf = false;
                return child.Carried(type);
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
