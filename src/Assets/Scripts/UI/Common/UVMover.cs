/*
 * Scrolls the renderer's main texture offset by delta every deltaTime seconds and resets it to
 * zero when the component is disabled.
 */
using UnityEngine;

public class UVMover : MonoBehaviour
{
	public float deltaTime;
	public Vector2 delta = Vector2.zero;
    private float expireTime;

	private Vector2 offset = Vector2.zero;

    void Start()
    {
        expireTime = Time.time + deltaTime;
    }

    void OnDisable()
    {
        if ((renderer == null) || (renderer.material == null))
            return;

        offset = Vector2.zero;
        renderer.material.mainTextureOffset = offset;
    }

	// Update is called once per frame
	void Update () 
	{
        if (expireTime > Time.time)
            return;

        expireTime = Time.time + deltaTime;

        if ((renderer == null) || (renderer.material == null))
        {
            // The component turns itself off when there is no renderer or material, so Update
            // stops retrying.
            enabled = false;
            return;
        }

        offset.x += delta.x;
        offset.y += delta.y;
        renderer.material.mainTextureOffset = offset;
	}
}
