/*
 * Runs delayed and repeating callbacks on real time since startup, unaffected by Time.timeScale.
 * Each Timer registers itself in TimerManager's static dictionary when constructed. Every frame
 * the manager calls Update on each live timer, which fires only once due and then reschedules
 * itself. A timer whose timeout has become NaN, because it was one-shot or disposed, is removed on
 * the next frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TimerManager : MonoBehaviour {
    static readonly Dictionary<int, Timer> timers = new Dictionary<int, Timer>();

    public static bool AddTimer(Timer timer) {
        if (timers.ContainsKey(timer.id)) return false;
        timers.Add(timer.id, timer);
        return true;
    }

    void Awake() {
        // Keeps the manager, and so timer polling, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy() {
        foreach (var i in new List<int>(timers.Keys)) {
            var timer = timers[i];
            if (timer != null) {
                timers[i] = null;
                timer.Dispose();
            }
        }
        timers.Clear();
    }

    void Update() {
        var dead = new List<int>();
        // Enumerates a copy so that callbacks which construct new Timers, and so add to the
        // dictionary, do not alter the collection being looped over.
        foreach (var timer in new List<Timer>(timers.Values)) {
            // 如果Timer周期为NaN（已结束或被销毁），则将其移除
            if (float.IsNaN(timer.timeout))
                dead.Add(timer.id);
            // 更新Timer
            else
                timer.Update();
        }
        foreach (var i in dead) {
            var timer = timers[i];
            if (timer != null) {
                timers[i] = null;
                timer.Dispose();
            }
            timers.Remove(i);
        }
    }
}


[Serializable]
public class Timer : IDisposable {
    [SerializeField]
    float start; // 开始后多久调用一次
    [SerializeField]
    float period; // 调用周期，只调用一次时为NaN
    // 定时处理
    public Action onTimer;

    internal float timeout;

    public Timer(float start, Action onTimer) : this(start, float.NaN, onTimer) { }

    public readonly int id = UnityEngine.Random.Range(0, int.MaxValue);

    public Timer(float start, float period, Action onTimer) {
        // A negative period leaves the timer unregistered, so it never fires.
        if (period < 0) return;
        // On an id collision the id is bumped until a free key is found.
        while (!TimerManager.AddTimer(this))
            ++id;
        this.start = start;
        this.period = period;
        this.timeout = Time.realtimeSinceStartup + start;
        this.onTimer = onTimer;
    }

    public float Period {
        get { return period; }
        set {
            // Only an active repeating timer is shifted: changing the period from 2 to 5 moves the
            // pending timeout 3 seconds later.
            if (!float.IsNaN(period) && !float.IsNaN(timeout)) {
                timeout += value - period;
                period = value;
            }
        }
    }

    public void Update() {
        // The implicit bool conversion makes this true only when the timer is due.
        if (this && onTimer != null) {
            try {
                onTimer();
            }
            catch (Exception exception) {
                Debug.LogException(exception);
            }
            // Reset still runs after a callback throws, so a failing repeating timer keeps its
            // schedule.
            Reset();
        }
    }

    public void Dispose() {
        timeout = period = float.NaN;
    }

    public void Reset() {
        // A one-shot timer gets NaN here and is dropped next frame.
        timeout = float.IsNaN(period) ? float.NaN : Time.realtimeSinceStartup + period;
    }

    public static implicit operator bool(Timer timer) {
        return timer != null && !float.IsNaN(timer.timeout) && Time.realtimeSinceStartup >= timer.timeout;
    }
}
