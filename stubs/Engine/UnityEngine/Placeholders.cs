// Stand-in for what Unity's scenes and prefabs would hold: blank objects that make their
// missing children and components when asked, and serialized fields as deserialization leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        static int s_iDepth;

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
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // Fills a game behaviour's null serialized fields: components and objects with placeholder
        // children named after the field, strings with "", arrays and lists with empty ones.
        internal static void FillFields(Component c)
        {
            if (c.GetType().Assembly == typeof(Placeholders).Assembly || s_iDepth > 3) return;
            s_iDepth++;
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
            finally { s_iDepth--; }
        }
        static object Blank(Transform owner, string name, Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return owner.Find(name).gameObject;
            if (type == typeof(Transform)) return owner.Find(name);
            if (CanMake(type)) return owner.Find(name).gameObject.GetComponent(type);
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
