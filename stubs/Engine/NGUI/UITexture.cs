// Stand-in for NGUI's UITexture: a widget showing one texture (kept by UIWidget) with a shader of its own.
using UnityEngine;

public class UITexture : UIWidget
{
    Shader mShader;

    public Shader shader
    {
        get { return mShader != null ? mShader : material != null ? material.shader : null; }
        set { mShader = value; }
    }
}
