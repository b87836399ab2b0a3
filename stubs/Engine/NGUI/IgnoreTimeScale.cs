// Stand-in for NGUI's IgnoreTimeScale: a behaviour that measures its frames in real time.
using System;
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    bool mTimeStarted;
    float mTimeStart;

    void OnEnable() { mTimeStarted = false; }

    // Real seconds since the previous call (none on the first).
    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        float delta = mTimeStarted ? Math.Max(0f, now - mTimeStart) : 0f;
        mTimeStarted = true;
        mTimeStart = now;
        return delta;
    }
}
