// Stand-in for NGUI's UIDrawCall: only its clipping kinds, which panels keep; nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}
