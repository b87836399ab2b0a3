/*
 * Sets the NGUI root's manual height from the configured screen height at start, if a UIRoot
 * component is attached.
 */
using UnityEngine;

public class CUIRoot : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{
		UIRoot uiRoot = GetComponent<UIRoot>();
		if(uiRoot != null)
		{
			uiRoot.manualHeight = CDaemon<CommonData>.Instance.ScreenHeight;
		}
	}	
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);		
	}
}
