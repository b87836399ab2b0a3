// Stand-in for UnityEngine.Object: names, null once destroyed, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_iNextID = 1;
        int m_iInstanceID = s_iNextID++;
        internal bool m_bDestroyed;
        string m_sName = "";

        public virtual string name { get { return m_sName; } set { m_sName = value ?? ""; } }
        internal Object CloneAsset() { var copy = (Object)MemberwiseClone(); copy.m_iInstanceID = s_iNextID++; return copy; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return m_iInstanceID; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_bDestroyed; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool bNullA = IsNull(a), bNullB = IsNull(b);
            if (bNullA || bNullB) return bNullA && bNullB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Runtime.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of the whole hierarchy is kept on load, even when the target is a child;
            // Unity applies DontDestroyOnLoad only to root GameObjects (or components on them) and
            // only warns for a child.
            if (go != null) go.transform.root.gameObject.m_bKeepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Runtime.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Runtime.Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Clone(original, null, null); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
            }
            return Typed(found, type);
        }
        internal static Object[] Typed(List<Object> found, Type type)
        {
            var typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }
    }
}
