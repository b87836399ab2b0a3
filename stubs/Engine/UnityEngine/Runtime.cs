// Stand-in for the Unity player's inner loop: the objects in the scene, messages called by name,
// the frame step (Start, Update, coroutines, Invoke, LateUpdate, OnGUI, deferred destruction),
// Instantiate and scene loading from the scene list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static string s_sPendingScene;
        internal static AsyncOperation s_PendingLoad;

        class Invocation { public MonoBehaviour m_Owner; public string m_sMethod; public float m_fTime; }

        /// <summary>
        /// Each Step hands this fixed amount to Time.Advance, whatever real time passed, where
        /// Unity's frame time follows the real clock.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        static bool InScene(GameObject go) { return !go.m_bDestroyed && !go.transform.root.gameObject.m_bAsset; }
        internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Where(InScene).ToArray(); }
        public static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(go => go.transform.parent == null); }

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type cached)) return cached;
            // The game's scripts are Unity's Assembly-CSharp, loaded before any scene is.
            try { Assembly.Load("Assembly-CSharp"); } catch (IOException) { }
            Type found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                .FirstOrDefault(t => (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t));
            return s_Types[name] = found;
        }
        static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        // ---- messages -------------------------------------------------------------------------
        static MethodInfo FindMethod(Type type, string name, bool bWithValue)
        {
            string key = type.FullName + ":" + name + ":" + bWithValue;
            if (s_Methods.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo best = null;
            for (Type t = type; t != null && best == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (best == null || (m.GetParameters().Length == 1) == bWithValue) best = m;
                }
            return s_Methods[key] = best;
        }

        // Calls a message by name; returns whether the behaviour has it. A coroutine method is started.
        public static bool CallMessage(MonoBehaviour mb, string name, object value, bool bWithValue)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, bWithValue && value != null);
            if (m == null) return false;
            object result = Call(mb, m, value);
            if (result is IEnumerator routine) StartCoroutine(mb, routine);
            return true;
        }
        internal static object Invoke(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value != null);
            if (m == null) { Debug.LogError("Method " + name + " not found on " + mb.GetType().Name); return null; }
            return Call(mb, m, value);
        }
        static object Call(MonoBehaviour mb, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            // A value typed at the console comes as text: it reaches a bool or number parameter converted,
            // and names the object where the handler takes one (a button sends itself).
            if (value is string path && ps.Length == 1 && ps[0].ParameterType == typeof(GameObject)) value = GameObject.Find(path);
            try
            {
                if (ps.Length > 0 && value is string text && ps[0].ParameterType.IsPrimitive) value = Convert.ChangeType(text, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
                return m.Invoke(mb, args);
            }
            catch (FormatException e) { Debug.LogException(e); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // ---- activation -------------------------------------------------------------------------
        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_bActiveSelf)
                    foreach (GameObject g in ActiveSubtree(child.gameObject)) yield return g;
        }
        internal static void OnHierarchyActiveChanged(GameObject go, bool bActive)
        {
            foreach (GameObject g in ActiveSubtree(go).ToArray())
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (bActive) Awaken(mb);
                    else if (mb.m_bAwoken)
                    {
                        if (mb.enabled) CallMessage(mb, "OnDisable", null, false);
                        StopCoroutines(mb);
                    }
                }
        }
        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_bDestroyed || mb.gameObject.transform.root.gameObject.m_bAsset) return;
            if (!mb.m_bAwoken) { mb.m_bAwoken = true; CallMessage(mb, "Awake", null, false); }
            if (mb.enabled && !mb.m_bDestroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable", null, false);
        }

        // ---- coroutines and Invoke ---------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            if (Advance(co)) s_Coroutines.Add(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == (object)owner).ToArray()) { co.m_bDone = true; s_Coroutines.Remove(co); }
        }
        // Runs a coroutine up to its next yield; false once it has ended.
        static bool Advance(Coroutine co)
        {
            bool bMore;
            try { bMore = !co.m_bDone && co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); bMore = false; }
            if (!bMore) { co.m_bDone = true; return false; }
            object y = co.m_Routine.Current;
            if (y is WaitForSeconds w) y = Time.time + w.m_fSeconds;
            else if (y is IEnumerator nested) y = StartCoroutine(co.m_Owner, nested);
            co.m_Waiting = y;
            return true;
        }
        static bool Ready(Coroutine co)
        {
            object y = co.m_Waiting;
            if (y is float until) return Time.time >= until;
            if (y is Coroutine other) return other.m_bDone;
            if (y is WWW www) return www.isDone;
            if (y is AsyncOperation op) return op.isDone;
            // Anything else yielded (null, WaitForEndOfFrame, WaitForFixedUpdate...) resumes at
            // the next frame's coroutine step; Unity resumes WaitForEndOfFrame at the end of the
            // same frame, after rendering, and WaitForFixedUpdate after the physics step.
            return true;
        }
        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_bDone || !Ready(co)) continue;
                if (co.m_Owner.m_bDestroyed) { co.m_bDone = true; s_Coroutines.Remove(co); continue; }
                if (!Advance(co)) s_Coroutines.Remove(co);
            }
        }
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_Invokes.Add(new Invocation { m_Owner = owner, m_sMethod = method, m_fTime = Time.time + delay });
        }
        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (Time.time < inv.m_fTime || !s_Invokes.Contains(inv)) continue;
                s_Invokes.Remove(inv);
                if (!inv.m_Owner.m_bDestroyed && inv.m_Owner.isActiveAndEnabled) Invoke(inv.m_Owner, inv.m_sMethod, null);
            }
        }

        // ---- the frame ---------------------------------------------------------------------------
        static MonoBehaviour[] LiveBehaviours()
        {
            return AllGameObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<MonoBehaviour>())
                .Where(mb => mb.enabled && mb.m_bAwoken && !mb.m_bDestroyed).ToArray();
        }
        static void Each(MonoBehaviour[] list, string message)
        {
            foreach (MonoBehaviour mb in list)
                if (!mb.m_bDestroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMessage(mb, message, null, false);
        }

        /// <summary>
        /// No FixedUpdate message is sent and no physics step runs, unlike a Unity frame, which may
        /// call FixedUpdate zero or more times before Update.
        /// </summary>
        public static void Step()
        {
            if (s_sPendingScene != null) LoadSceneNow();
            FlushDestroys();   // what a typed line destroyed goes at the end of its frame, before this one
            Time.Advance(FrameTime);
            MonoBehaviour[] live = LiveBehaviours();
            foreach (MonoBehaviour mb in live)
                if (!mb.m_bStarted && !mb.m_bDestroyed && mb.enabled && mb.gameObject.activeInHierarchy) { mb.m_bStarted = true; CallMessage(mb, "Start", null, false); }
            Each(live, "Update");
            RunInvokes();
            RunCoroutines();
            Animation.AdvanceAll(Time.deltaTime);
            Each(LiveBehaviours(), "LateUpdate");
            IMGUIState.BeginPass();
            // OnGUI is called once a frame, for one pass seen as a Repaint event; Unity calls it
            // at least twice a frame (Layout, then Repaint) and once more for each input event.
            Each(LiveBehaviours(), "OnGUI");
            IMGUIState.EndPass();
            FlushDestroys();
        }
        static void FlushDestroys()
        {
            foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
                if (Time.time >= d.Value) { s_Destroys.Remove(d); DestroyNow(d.Key); }
        }

        // ---- destruction ---------------------------------------------------------------------------
        internal static void ScheduleDestroy(Object obj, float delay) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_bDestroyed) return;
            // A Transform passed in takes its whole GameObject with it (the branch below), where
            // Unity refuses to destroy a Transform component and logs an error.
            if (obj is GameObject go)
            {
                // As in Unity, the object's own behaviours are told before its children's.
                bool bActive = go.activeInHierarchy;
                foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, bActive);
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                go.transform.DetachFromParent();
                go.m_bDestroyed = true;
                s_Objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.m_Components.Remove(c); }
            else obj.m_bDestroyed = true;
        }
        static void DestroyComponent(Component c, bool bActive)
        {
            if (c is MonoBehaviour mb && mb.m_bAwoken)
            {
                if (bActive && mb.enabled) CallMessage(mb, "OnDisable", null, false);
                CallMessage(mb, "OnDestroy", null, false);
                StopCoroutines(mb);
                s_Invokes.RemoveAll(i => i.m_Owner == (object)mb);
            }
            c.m_bDestroyed = true;
        }

        // ---- Instantiate ---------------------------------------------------------------------------
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is Component comp)
            {
                var map0 = new Dictionary<Object, Object>();
                CloneHierarchy(comp.gameObject, map0, position, rotation);
                return map0[comp];
            }
            if (!(original is GameObject go)) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            return CloneHierarchy(go, map, position, rotation);
        }
        static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map, Vector3? position, Quaternion? rotation)
        {
            GameObject root = CloneObject(original, map);
            root.name = original.name + "(Clone)";
            root.m_bPrefab = true;
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            if (position.HasValue) root.transform.localPosition = position.Value;
            if (rotation.HasValue) root.transform.localRotation = rotation.Value;
            if (root.activeInHierarchy)
                foreach (GameObject g in ActiveSubtree(root).ToArray())
                    foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray()) Awaken(mb);
            return root;
        }
        static GameObject CloneObject(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { m_bPlaceholder = original.m_bPlaceholder, layer = original.layer, tag = original.tag };
            go.m_bActiveSelf = original.m_bActiveSelf;
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.m_Children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.AttachTo(go.transform);
            }
            return go;
        }
        static bool IsEngineType(Type t) { return t.Assembly == typeof(Runtime).Assembly; }
        // Copies what Unity would serialize: every field of the engine's own components, the public
        // and [SerializeField] fields of the game's; references inside the copied hierarchy follow it.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !IsEngineType(t)) continue;
                    if (IsEngineType(t) ? f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) : !Placeholders.IsSerialized(f)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array arr)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Values that are not engine objects, arrays or List<T> (for example instances of a
            // serializable class) are shared by reference between original and clone, and array
            // and list items are copied shallowly; Unity's serialization gives the clone its own
            // copies.
            return value;
        }

        // ---- scenes ---------------------------------------------------------------------------------
        static Dictionary<string, List<string>> s_Scenes;
        // The scene list: "[Scene]" headers, then "RootObject: Component, Component" lines ("RootObject/child at
        // x y z: ..." places the object where the scene has it).
        public static Dictionary<string, List<string>> Scenes
        {
            get
            {
                if (s_Scenes != null) return s_Scenes;
                return s_Scenes = ReadSections("SceneList.txt");
            }
        }
        internal static Dictionary<string, List<string>> ReadSections(string file)
        {
            var sections = new Dictionary<string, List<string>>();
            List<string> current = null;
            string path = Path.Combine(Resources.Root, file);
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[")) sections[line.Trim('[', ']')] = current = new List<string>();
                else current?.Add(line);
            }
            return sections;
        }
        public static string FirstScene { get { return Scenes.Keys.FirstOrDefault(); } }
        internal static bool RequestScene(string name)
        {
            if (!Scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' is not in the scene list"); return false; }
            s_sPendingScene = name;
            return true;
        }
        static void LoadSceneNow()
        {
            string scene = s_sPendingScene;
            s_sPendingScene = null;
            foreach (GameObject root in Roots().ToArray()) if (!root.m_bKeepOnLoad) DestroyNow(root);
            var made = new List<GameObject>();
            foreach (string line in Scenes[scene])
            {
                int colon = line.IndexOf(':');
                string[] at = (colon < 0 ? line : line.Substring(0, colon)).Split(new[] { " at " }, 2, StringSplitOptions.None);
                string objectPath = at[0].Trim();
                string[] parts = objectPath.Split('/');
                GameObject root = Roots().FirstOrDefault(r => r.name == parts[0] && made.Contains(r));
                if (root == null) { root = Placeholders.Make(parts[0]); root.m_bActiveSelf = false; made.Add(root); }
                GameObject go = parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
                if (at.Length > 1)
                {
                    float[] v = at[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(f => float.Parse(f, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    go.transform.localPosition = new Vector3(v[0], v[1], v[2]);
                }
                if (colon < 0) continue;
                foreach (string typeName in line.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                {
                    Type type = FindType(typeName);
                    if (type == null) Debug.LogError("Scene " + scene + ": no component " + typeName);
                    else go.AddComponent(type);
                }
            }
            Application.s_sLoadedLevelName = scene;
            foreach (GameObject root in made) root.SetActive(true);
            if (s_PendingLoad != null) { s_PendingLoad.m_bDone = true; s_PendingLoad = null; }
            // This message is sent without a value, so a handler taking the level number gets 0
            // (FindMethod falls back to the one-parameter overload and Call passes the default),
            // where Unity passes the loaded scene's build index.
            foreach (MonoBehaviour mb in LiveBehaviours()) CallMessage(mb, "OnLevelWasLoaded", null, false);
        }

        // Drops every object and pending work: a fresh player.
        public static void Reset()
        {
            foreach (GameObject go in s_Objects) { go.m_bDestroyed = true; foreach (Component c in go.m_Components) c.m_bDestroyed = true; }
            s_Objects.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Invokes.Clear();
            s_sPendingScene = null; s_Scenes = null;
            Time.Reset();
        }
    }
}
