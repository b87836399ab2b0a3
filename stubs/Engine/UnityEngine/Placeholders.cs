// Stand-in for what Unity's scenes and prefabs would hold: blank objects that make their
// missing children and components when asked, and serialized fields as deserialization leaves them.
using System;
using System.Collections.Generic;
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
                        if (!IsSerialized(f) || f.IsInitOnly || f.GetValue(c) != null) continue;
                        object value = Blank(c.transform, f.Name, f.FieldType);
                        if (value != null) f.SetValue(c, value);
                    }
            }
            finally { s_Filling.RemoveAt(s_Filling.Count - 1); }
        }
        static object Blank(Transform owner, string name, Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return owner.Find(name).gameObject;
            if (type == typeof(Transform)) return owner.Find(name);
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
