// Stand-in for NGUI's UIAtlas (the members the game calls); there are no sprite sheets.
using UnityEngine;

public class UIAtlas : Object
{
    public Material spriteMaterial { get; set; }
    public UIAtlas replacement { get; set; }
}
