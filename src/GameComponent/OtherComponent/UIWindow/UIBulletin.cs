/*
 * Displays a bulletin as either text or a picture, with a link button and a close animation. Awake
 * finds child objects by fixed paths. One Init overload then hides the unused half and stores the
 * link, and Start marks the main player as having opened the bulletin. Closing shrinks the window,
 * then destroys the given instance and raises OnCloseEventHandler.
 */
using UnityEngine;
using System.Text;
using System;

// 公告
public class CUIBulltin : MonoBehaviour
{
	public delegate void CloseEventHandler();

	public CloseEventHandler OnCloseEventHandler;

	private GameObject m_instance;

	private UITexture m_txuPic;
	private GameObject m_goText;
	private UILabel m_lblText;
	private UILabel m_lblBtnText;

    private string m_url;

	void Awake()
	{
		// These child paths must exist under the object, or the component lookups fail.
		m_txuPic = gameObject.transform.Find("2Texture").GetComponent<UITexture>();

		m_goText = gameObject.transform.Find("3Text").gameObject;
		m_lblText = gameObject.transform.Find("3Text/0Label").GetComponent<UILabel>();

		m_lblBtnText = gameObject.transform.Find("3Text/1BtnLink/Label").GetComponent<UILabel>();
	}
	
	// Use this for initialization
	public void Init(GameObject instance, string text, string url)
	{		
		m_instance = instance;

		m_txuPic.gameObject.SetActive(false);

        m_lblText.maxLineCount = 0; //这是NGUI的bug，还无法动态增加Label高度
		StringBuilder builder = new StringBuilder();
		builder.Append(text);
		// Turns each literal backslash-n pair in the text into a line break.
		builder.Replace(@"\n", "\n");
		m_lblText.text = builder.ToString();
		builder = null;

        m_url = url;
	}

	public void Init(GameObject instance, Texture2D texture, string url)
	{
		m_instance = instance;

        m_goText.SetActive(false);

		m_txuPic.mainTexture = texture;

		// The picture is scaled to a fixed 912 by 540 size, whatever the texture's own size.
		m_txuPic.gameObject.transform.localScale = new Vector3(912, 540 , 1);

        m_url = url;
	}

	void Start()
	{
		m_lblBtnText.text = CDaemon<CommonData>.Instance.UIContent(23001);

		// 标记为已显示
		CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
		mainPlayer.m_bOpenBulletin = true;
	}
	
	void OnUrl()
	{
		ServerInterface.OpenURL(m_url);
	}

	void OnCloseTweenEnd()
	{
		TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
		gameObject.GetComponent<TweenScale>().onFinished = delegate(UITweener tween)
		{
			OnClose();
		};
	}
	
	void OnClose()
	{
		// Clearing m_instance makes a second OnClose skip both the destroy and the handler.
		if(m_instance)
		{
			UnityEngine.Object.Destroy(m_instance);
			m_instance = null;

			if(OnCloseEventHandler != null)
			{
				OnCloseEventHandler();
			}
		}

		MRelease.ClearAllObjectPoint(this);
	}
}
