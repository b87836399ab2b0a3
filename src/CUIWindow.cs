/*
 * Gives a window a full-size collider when it has none, forwards a scale tween's finish event, and
 * on destruction reports its asset path back through OnReleaseHandler.
 */
using UnityEngine;

public class CUIWindow : MonoBehaviour
{
    public delegate void ReleaseHandler(string assetName);

    public ReleaseHandler OnReleaseHandler;
	
	private string m_assetName;
	private BoxCollider m_bcCollider = null;
	
	private GameObject m_tweenScaleEventReceiver;
	private string m_tweenScaleCallWhenFinished;
	
	public string AssetName
	{
		get { return m_assetName;  }
		set { m_assetName = value; }
	}

	void Start()
	{
		// Adds a 1366 by 768 collider only when none exists; only that added one is tracked and
		// destroyed later.
		if(m_bcCollider == null)
		{
			BoxCollider bc = this.gameObject.GetComponent<BoxCollider>();
			if(bc == null)
			{
				m_bcCollider = this.gameObject.AddComponent<BoxCollider>();
				m_bcCollider.size = new Vector3(1366f, 768f, 0f);
				m_bcCollider.center = new Vector3(0f, 0f, 1f);
			}
		}
		
		TweenScale _TweenScale = this.gameObject.GetComponent<TweenScale>();
		if(_TweenScale != null)
		{
			m_tweenScaleEventReceiver = _TweenScale.eventReceiver;
			m_tweenScaleCallWhenFinished = _TweenScale.callWhenFinished;
			
			_TweenScale.eventReceiver = this.gameObject;
			_TweenScale.callWhenFinished = "OnStartTweenScaleEnd";
		}
	}
	
	void OnStartTweenScaleEnd()
	{
		if(m_tweenScaleEventReceiver != null)
			m_tweenScaleEventReceiver.SendMessage(m_tweenScaleCallWhenFinished, SendMessageOptions.DontRequireReceiver);
	}

    void OnDestroy()
    {
		if(m_bcCollider != null) 
		{
			Destroy(m_bcCollider);
			m_bcCollider = null;
		}
		
        // The handler, set by CUITool, removes this path from its open list.
        if (OnReleaseHandler != null)
        {
            OnReleaseHandler(m_assetName);
        }
		
		Assets.UnloadUnusedAssets();
		
		MRelease.ClearAllObjectPoint(this);
    }
}
