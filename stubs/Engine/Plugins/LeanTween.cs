// Stand-in for the LeanTween plug-in (the tweens the game calls).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Tweens run on a hidden object kept across scene loads; each frame they move their value by
// Time.deltaTime towards the end. `optional` may hold an "ease" AnimationCurve over 0..1.
public static class LeanTween
{
    sealed class Tween
    {
        public GameObject target;
        public Vector3 from, to;
        public float time, passed;
        public AnimationCurve ease;
        public Action<Transform, Vector3> set;
    }

    static readonly List<Tween> s_tweens = new List<Tween>();
    static LeanTweenRunner s_runner;

    public static void move(GameObject go, Vector3 to, float time)
    {
        move(go, to, time, null);
    }

    public static void move(GameObject go, Vector3 to, float time, Hashtable optional)
    {
        Add(go, to, time, optional, t => t.position, (t, v) => t.position = v);
    }

    public static void moveLocalY(GameObject go, float to, float time, Hashtable optional)
    {
        Add(go, new Vector3(0f, to, 0f), time, optional,
            t => new Vector3(0f, t.localPosition.y, 0f),
            (t, v) => { Vector3 p = t.localPosition; p.y = v.y; t.localPosition = p; });
    }

    public static void scale(GameObject go, Vector3 to, float time, Hashtable optional)
    {
        Add(go, to, time, optional, t => t.localScale, (t, v) => t.localScale = v);
    }

    public static void scaleZ(GameObject go, float to, float time)
    {
        Add(go, new Vector3(0f, 0f, to), time, null,
            t => new Vector3(0f, 0f, t.localScale.z),
            (t, v) => { Vector3 s = t.localScale; s.z = v.z; t.localScale = s; });
    }

    public static bool isTweening(GameObject go)
    {
        foreach (Tween tween in s_tweens)
            if (tween.target == go && tween.target != null) return true;
        return false;
    }

    public static void cancel(GameObject go)
    {
        s_tweens.RemoveAll(tween => tween.target == go);
    }

    static void Add(GameObject go, Vector3 to, float time, Hashtable optional,
                    Func<Transform, Vector3> get, Action<Transform, Vector3> set)
    {
        var tween = new Tween
        {
            target = go,
            from = get(go.transform),
            to = to,
            time = time,
            ease = optional != null ? optional["ease"] as AnimationCurve : null,
            set = set,
        };
        s_tweens.Add(tween);
        if (s_runner == null)
        {
            var host = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            s_runner = host.AddComponent<LeanTweenRunner>();
        }
    }

    internal static void Advance(float deltaTime)
    {
        foreach (Tween tween in s_tweens.ToArray())
        {
            if (!s_tweens.Contains(tween)) continue;
            if (tween.target == null)
            {
                s_tweens.Remove(tween);
                continue;
            }
            tween.passed += deltaTime;
            float ratio = tween.time > 0f ? Math.Min(1f, tween.passed / tween.time) : 1f;
            float k = tween.ease != null && tween.ease.keys.Length > 0 ? tween.ease.Evaluate(ratio) : ratio;
            Vector3 a = tween.from, b = tween.to;
            tween.set(tween.target.transform, new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k));
            if (ratio >= 1f) s_tweens.Remove(tween);
        }
    }
}

// The hidden behaviour that moves the tweens once a frame.
public class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.Advance(Time.deltaTime);
    }
}
