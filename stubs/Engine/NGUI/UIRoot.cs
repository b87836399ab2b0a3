// Stand-in for NGUI's UIRoot (the members the game calls): the height the UI is laid out for, and the
// scale that brings its pixels to world units (what world positions of widgets are measured in).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    // The game sets the height it lays out for, so the root keeps to it (NGUI's fixed size).
    public int activeHeight { get { return System.Math.Max(2, manualHeight); } }

    void Update()
    {
        float size = 2f / activeHeight;
        transform.localScale = new Vector3(size, size, size);
    }
}
