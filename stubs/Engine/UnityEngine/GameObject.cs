// Stand-in for UnityEngine.GameObject: activity, components, Find, messages, placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_bActiveSelf = true;
        internal bool m_bKeepOnLoad;
        // A placeholder stands for missing art, a prefab or a scene object: its missing
        // children are made when asked for; it carries the components its prefab says.
        internal bool m_bPlaceholder;
        // An asset (a loaded prefab) is not in the scene: only its clones are.
        internal bool m_bAsset;
        // The root of a loaded prefab or of a copy: the object its behaviours are asked for on.
        internal bool m_bPrefab;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Runtime.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            c.name = name;
            m_Components.Add(c);
            if (c is Transform t) m_Transform = t;
        }

        public override string name
        {
            get { return base.name; }
            set { base.name = value; if (m_Components != null) foreach (Component c in m_Components) c.name = value; }
        }
        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public bool activeSelf { get { return m_bActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_bActiveSelf && !m_bDestroyed && (m_Transform.parent == null ? !m_bAsset : m_Transform.parent.gameObject.activeInHierarchy); }
        }
        public void SetActive(bool value)
        {
            if (m_bActiveSelf == value) return;
            bool bWas = activeInHierarchy;
            m_bActiveSelf = value;
            bool bNow = activeInHierarchy;
            if (bWas != bNow) Runtime.OnHierarchyActiveChanged(this, bNow);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (m_bPlaceholder) Placeholders.FillFields(c);
            if (activeInHierarchy) Runtime.Awaken(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(Runtime.FindType(className)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        // What a prefab or scene says a placeholder holds (a serialized field's type, PrefabList.txt): the
        // component, made where it has none. Code asking with GetComponent gets only what is there, as in Unity.
        internal Component Carried(Type type)
        {
            Component held = GetComponent(type);
            if (held != null) return held;
            // A widget's object holds one widget: asked for another kind, it has none.
            if (typeof(UIWidget).IsAssignableFrom(type) && m_Components.Any(c => c is UIWidget)) return null;
            // Below a prefab's root, a behaviour of the game that an owner above carries is not made: code looking upward finds the owner.
            if (m_bPlaceholder && Placeholders.CanMake(type) && (m_bPrefab || Placeholders.Owner(m_Transform.parent, type) == null)) return AddComponent(type);
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return m_Components.Where(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            foreach (Transform child in m_Transform.m_Children)
            {
                Component found = child.gameObject.GetComponentInChildren(type);
                if (found != null) return found;
            }
            return null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(m_Components.Where(type.IsInstanceOfType));
            foreach (Transform child in m_Transform.m_Children) child.gameObject.CollectInChildren(type, includeInactive, found);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool bReceived = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && Runtime.CallMessage(mb, methodName, value, true)) bReceived = true;
            if (!bReceived && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        // By name among active objects, or by path from a root ("Root/Child/Leaf").
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            if (slash >= 0)
            {
                string rootName = path.Substring(0, slash);
                foreach (GameObject root in Runtime.Roots())
                    if (root.name == rootName && root.activeInHierarchy)
                    {
                        Transform t = root.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                // Without a leading '/', the path may start below a root: an object whose own path ends so.
                if (!name.StartsWith("/"))
                    foreach (GameObject go in Runtime.AllGameObjects())
                        if (go.activeInHierarchy && ("/" + go.Path()).EndsWith("/" + path)) return go;
                return null;
            }
            return Runtime.AllGameObjects().FirstOrDefault(go => go.name == path && go.activeInHierarchy);
        }
        string Path() { return m_Transform.parent == null ? name : m_Transform.parent.gameObject.Path() + "/" + name; }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Runtime.AllGameObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }
    }
}
