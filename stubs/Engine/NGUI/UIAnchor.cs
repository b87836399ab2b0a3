// Stand-in for NGUI's UIAnchor (the members the game calls): the side it holds to; with no screen, it moves nothing.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
}
