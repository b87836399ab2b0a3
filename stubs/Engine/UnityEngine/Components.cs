// Stand-in for UnityEngine's built-in components and assets: camera, colliders, renderers, materials, meshes, animation, audio, physics (the members the game calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The enabled camera tagged "MainCamera", else the first enabled camera among active objects.
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                // Unlike Unity, whose Camera.main is null when no enabled camera is tagged
                // MainCamera, this stub falls back to the first camera found with any tag.
                return cameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? cameras.FirstOrDefault();
            }
        }

        // Nothing is rendered; points are projected as by Unity's default perspective camera
        // (60 degrees of vertical field of view, near plane at 0.3) placed by its transform.
        const float TanHalfFov = 0.57735027f, NearClip = 0.3f;

        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            var dir = new Vector3((2f * position.x / Screen.width - 1f) * TanHalfFov * aspect, (2f * position.y / Screen.height - 1f) * TanHalfFov, 1f);
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * (dir * NearClip), rot * dir);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(0.5f + 0.5f * local.x / (local.z * TanHalfFov * aspect), 0.5f + 0.5f * local.y / (local.z * TanHalfFov), local.z);
        }
    }

    public class Light : Behaviour
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    // Nothing is simulated, and a blank scene has no shapes to aim at: a ray cast during the
    // player's tap hits the collider tapped, while that is enabled on an active object.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Collider touched = TouchState.s_Touched;
            if (touched == null || !touched.enabled || !touched.gameObject.activeInHierarchy) return false;
            hitInfo.collider = touched;
            // The ray itself is never tested, and the hit point is the collider object's position
            // rather than the point on the collider's surface that Unity reports.
            hitInfo.point = touched.transform.position;
            return true;
        }
    }

    public static class LayerMask
    {
        // Unity's built-in layers and the one the project adds.
        static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "CutIn" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Layers, layerName); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>
        /// Unlike Unity, which gives null for a shader it does not have, this stub makes a shader
        /// for any name and caches it under that name.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader { name = name };
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
    }

    // No pixels are kept: a texture has only its size (a blank one has none).
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        /// <summary>
        /// The getter returns the stored material itself, shared with anything else holding it,
        /// whereas Unity's getter gives this renderer its own copy of the material on first read.
        /// </summary>
        public Material material
        {
            // A placeholder's art is missing: it has a blank material.
            get { return m_Materials.Length > 0 ? m_Materials[0] : gameObject.m_bPlaceholder ? material = new Material((Shader)null) { name = name } : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
        public Material[] materials
        {
            // Only the array is copied and its elements are the same material objects, whereas
            // Unity's materials getter hands out per-renderer copies.
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public class ParticleSystem : Component
    {
    }

    public class ParticleEmitter : Component
    {
    }

    public class Mesh : Object
    {
        public int subMeshCount { get; private set; } = 1;

        // No vertices are kept: combining only counts the sub-meshes the result has.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public enum QueueMode { PlayNow = 2 }

    public enum AnimationBlendMode { Blend = 0 }

    public enum AnimationCullingType { AlwaysAnimate = 0 }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // Straight lines between the keys, flat before the first and after the last.
        public float Evaluate(float time)
        {
            // Keyframes here carry no tangents, so Unity's curved interpolation between keys is
            // not followed; keys (0,0) and (2,10) give 2.5 at time 0.5, which is also what Unity's
            // Linear curve gives.
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public string stringParameter = "";
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; private set; }
        public WrapMode wrapMode { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        // No property is animated here; a curve only makes the clip as long as the curve.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null && curve.keys.Length > 0) length = Math.Max(length, curve.keys[curve.keys.Length - 1].time);
        }
    }

    // Unity's AnimationState is a tracked reference: it equals null once it is removed
    // (a queued state once it has played).
    public class AnimationState
    {
        internal readonly Animation m_Owner;
        internal readonly bool m_bQueuedClone;
        internal bool m_bRemoved;
        internal int m_iStarts;
        internal float m_fEventsDoneTo;

        internal AnimationState(Animation owner, AnimationClip clip, string name, bool queuedClone)
        {
            m_Owner = owner;
            m_bQueuedClone = queuedClone;
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip.length; } }

        internal bool Loops
        {
            get
            {
                WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_Owner.wrapMode;
                return mode == WrapMode.Loop;
            }
        }

        static bool IsNull(AnimationState s) { return ReferenceEquals(s, null) || s.m_bRemoved; }
        public static bool operator ==(AnimationState a, AnimationState b)
        {
            bool bNullA = IsNull(a), bNullB = IsNull(b);
            if (bNullA || bNullB) return bNullA && bNullB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(AnimationState a, AnimationState b) { return !(a == b); }
        public override bool Equals(object other) { return other is AnimationState s ? this == s : other == null && m_bRemoved; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    // Keeps its clips by name. Playing states advance with the frame loop, send their clip's
    // events to the game object as the time passes them, and a state that does not loop stops
    // at the end of its clip. Nothing is blended: starting a state stops the others in its layer.
    public class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> s_Playing = new List<Animation>();
        // The states are kept apart from the component's fields, so that a copy made by
        // Instantiate builds its own from the clips it carries, as in Unity.
        static readonly ConditionalWeakTable<Animation, List<AnimationState>> s_States = new ConditionalWeakTable<Animation, List<AnimationState>>();

        readonly List<string> m_ClipNames = new List<string>();
        readonly List<AnimationClip> m_Clips = new List<AnimationClip>();

        AnimationClip m_Clip;
        public AnimationClip clip
        {
            get { return m_Clip ?? (gameObject != null && gameObject.m_bPlaceholder ? m_Clip = new AnimationClip { name = "clip" } : null); }
            set { m_Clip = value; }
        }
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        List<AnimationState> States
        {
            get
            {
                return s_States.GetValue(this, a => a.m_ClipNames.Select((n, i) => new AnimationState(a, a.m_Clips[i], n, false)).ToList());
            }
        }

        // A placeholder's art is missing: it answers any clip name with a blank clip.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = States.FirstOrDefault(s => s.name == name);
                if (state == null && gameObject != null && gameObject.m_bPlaceholder && name != null)
                {
                    AddClip(new AnimationClip { name = name }, name);
                    state = States.FirstOrDefault(s => s.name == name);
                }
                return state;
            }
        }

        public IEnumerator GetEnumerator() { return States.ToList().GetEnumerator(); }

        public bool isPlaying { get { return States.Any(s => s.enabled); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState old = States.FirstOrDefault(s => s.name == newName);
            if (old != null) Remove(old);
            int i = m_ClipNames.IndexOf(newName);
            if (i >= 0)
            {
                m_ClipNames.RemoveAt(i);
                m_Clips.RemoveAt(i);
            }
            m_ClipNames.Add(newName);
            m_Clips.Add(clip);
            States.Add(new AnimationState(this, clip, newName, false));
        }

        public bool Play()
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = Find(animation);
            if (state == null) return false;
            Start(state);
            return true;
        }

        /// <summary>
        /// The state starts at once with no fade, while Unity's CrossFade blends it in, over 0.3
        /// seconds by default.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        /// <summary>
        /// fadeLength and queue are ignored, so the clone starts at once with no fade; Unity's
        /// PlayNow mode also starts it at once but fades it in over fadeLength.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            AnimationState original = Find(animation);
            if (original == null) return null;
            var clone = new AnimationState(this, original.clip, original.name + " - Queued Clone", true)
            {
                layer = original.layer,
                speed = original.speed,
                weight = original.weight,
                wrapMode = original.wrapMode,
                blendMode = original.blendMode,
            };
            States.Add(clone);
            Start(clone);
            return clone;
        }

        public void Stop()
        {
            foreach (AnimationState s in States.ToList()) StopState(s);
        }

        AnimationState Find(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
            return state;
        }

        void Start(AnimationState state)
        {
            foreach (AnimationState other in States.ToList())
                if (other != state && other.layer == state.layer) StopState(other);
            if (!state.enabled)
            {
                state.time = state.speed < 0f ? state.length : 0f;
                state.m_fEventsDoneTo = float.NegativeInfinity;
                state.m_iStarts++;
                state.enabled = true;
            }
            if (!s_Playing.Contains(this)) s_Playing.Add(this);
        }

        void StopState(AnimationState state)
        {
            state.enabled = false;
            state.time = 0f;
            if (state.m_bQueuedClone) Remove(state);
        }

        void Remove(AnimationState state)
        {
            state.m_bRemoved = true;
            state.enabled = false;
            States.Remove(state);
        }

        // The frame loop calls this once a frame, after the scripts' Update.
        internal static void AdvanceAll(float deltaTime)
        {
            foreach (Animation anim in s_Playing.ToList())
            {
                if (anim == null || !anim.isPlaying) s_Playing.Remove(anim);
                else if (anim.enabled && anim.gameObject.activeInHierarchy) anim.Advance(deltaTime);
            }
        }

        void Advance(float deltaTime)
        {
            foreach (AnimationState state in States.ToList())
            {
                if (!state.enabled) continue;
                int iStarts = state.m_iStarts;
                float length = state.length;
                float to = state.time + deltaTime * state.speed;
                bool bLoop = state.Loops;
                if (state.speed >= 0f)
                {
                    bool bEnded = !bLoop && to >= length;
                    // A blank clip is shorter than its events: those past its end come as it ends.
                    if (!SendEvents(state, bEnded ? float.PositiveInfinity : Math.Min(to, length), iStarts)) continue;
                    if (bEnded)
                    {
                        StopState(state);
                        continue;
                    }
                    if (bLoop && to >= length)
                    {
                        if (length <= 0f)
                        {
                            state.time = 0f;
                            continue;
                        }
                        to %= length;
                        state.m_fEventsDoneTo = float.NegativeInfinity;
                        if (!SendEvents(state, to, iStarts)) continue;
                    }
                }
                else if (to <= 0f)
                {
                    if (!bLoop || length <= 0f)
                    {
                        StopState(state);
                        continue;
                    }
                    to = to % length + length;
                }
                state.time = to;
            }
        }

        // False when the events stopped or restarted the state (or removed the animation).
        bool SendEvents(AnimationState state, float upTo, int iStarts)
        {
            foreach (AnimationEvent evt in state.clip.m_Events.ToList())
            {
                if (evt.time <= state.m_fEventsDoneTo || evt.time > upTo) continue;
                state.m_fEventsDoneTo = evt.time;
                gameObject.SendMessage(evt.functionName, evt, SendMessageOptions.DontRequireReceiver);
                if (this == null || !gameObject.activeInHierarchy || !state.enabled || state.m_iStarts != iStarts) return false;
            }
            state.m_fEventsDoneTo = upTo;
            return true;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
    }

    // Nothing is heard: a clip plays for its length (a blank clip is silent at once).
    public class AudioSource : Behaviour
    {
        float m_fVolume = 1f;
        float m_fStartTime;
        bool m_bPlaying;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get { return m_fVolume; } set { m_fVolume = Mathf.Clamp01(value); } }

        public bool isPlaying
        {
            get
            {
                if (!m_bPlaying || clip == null) return false;
                // Playback is measured on Time.time, which Time.timeScale scales, while Unity's
                // audio keeps its own clock; for example, a 2-second clip started at time 5 counts
                // as done from time 7.
                if (!loop && Time.time - m_fStartTime >= clip.length) m_bPlaying = false;
                return m_bPlaying;
            }
        }

        public float time
        {
            get
            {
                if (!isPlaying || clip.length <= 0f) return 0f;
                return (Time.time - m_fStartTime) % clip.length;
            }
        }

        public void Play()
        {
            m_fStartTime = Time.time;
            m_bPlaying = clip != null;
        }

        public void Stop() { m_bPlaying = false; }
    }

    public class AssetBundle : Object
    {
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            // The asset is loaded by name through Resources rather than from this bundle, and the
            // request is already complete on return; Unity's LoadAsync reads from the bundle over
            // later frames.
            return new AssetBundleRequest(Resources.Load(name, type));
        }
    }

    public class AssetBundleRequest
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; }

        public bool isDone { get { return true; } }
        public Object asset { get; private set; }
    }
}
