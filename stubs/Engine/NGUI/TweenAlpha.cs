// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget on the object (or the first below it).
using UnityEngine;

/// <summary>
/// Fades only a UIWidget's alpha; NGUI's TweenAlpha can also fade a UIPanel, which this stub never
/// touches.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIWidget mWidget;

    UIWidget widget
    {
        get
        {
            if (mWidget == null)
            {
                UIWidget[] own = GetComponents<UIWidget>();
                mWidget = own.Length > 0 ? own[0] : GetComponentInChildren<UIWidget>();
            }
            return mWidget;
        }
    }

    float alpha
    {
        get { UIWidget w = widget; return w != null ? w.alpha : 0f; }
        set { UIWidget w = widget; if (w != null) w.alpha = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        alpha = from + (to - from) * factor;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        comp.FinishIfInstant();
        return comp;
    }
}
