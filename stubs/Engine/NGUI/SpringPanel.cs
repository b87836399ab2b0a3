// Stand-in for NGUI's SpringPanel: springs a panel's content to a target, the clip area staying put on screen.
using UnityEngine;

public class SpringPanel : IgnoreTimeScale
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    float mThreshold;
    Vector3 mAimedAt;
    bool mAiming;

    void Update()
    {
        float delta = UpdateRealTimeDelta();
        Transform t = transform;
        Vector3 before = t.localPosition;
        if (!mAiming || mAimedAt != target)
        {
            mAiming = true;
            mAimedAt = target;
            mThreshold = (target - before).magnitude * 0.005f;
        }
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
        bool bArrived = (target - after).magnitude <= mThreshold;
        if (bArrived) after = target;
        t.localPosition = after;

        // Unlike NGUI's SpringPanel, this stub does not tell an attached UIDraggablePanel to
        // update its scrollbars after moving.
        UIPanel[] panels = GetComponents<UIPanel>();
        if (panels.Length > 0)
        {
            Vector4 clip = panels[0].clipRange;
            clip.x -= after.x - before.x;
            clip.y -= after.y - before.y;
            panels[0].clipRange = clip;
        }

        if (bArrived)
        {
            mAiming = false;
            enabled = false;
            if (onFinished != null) onFinished();
        }
    }
}
