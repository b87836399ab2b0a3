/*
 * 公告系统
 */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WebService;
using MiniJSON;

public class CBulltinSystem : MonoBehaviour
{
    // 自己的单例类
    private static CBulltinSystem m_instance = null;

    private static GameObject m_objAttached = null;
	private WWW m_www;
	private Texture2D m_picTexture;
	private string m_text;
	private string m_picPath;
	private string m_url;
	private bool m_bIsNewBulltin = false;

	public CBulltinSystem ()
    {
	
	}

	/// <summary>
	/// Lazily creates the singleton: the first access makes a GameObject named BulltinSystem if
	/// needed and adds this component to it, and later accesses return that same component.
	/// </summary>
	public static CBulltinSystem Instance 
	{
        get {
            if (m_instance == null)
            {
                if (m_objAttached == null)
                {
                    m_objAttached = new GameObject("BulltinSystem");
                }
                m_instance = m_objAttached.AddComponent<CBulltinSystem>();
            }

			return m_instance;
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Requests the bulletin for the current language; the reply arrives asynchronously in
    /// OnNewsResponse, so IsNewBulltin stays false until then.
    /// </summary>
    public void News()
    {
		string st = MutiLanguage.GetCurLanguage();
		Dictionary<string, string> Mydata;
        Mydata = new Dictionary<string, string>{
        	{ "language", st}
        };
		CWebService.RequestWithConnectUI("bulletin/news", MiniJSON.Json.Serialize(Mydata), false, OnNewsResponse);
    }

	void OnNewsResponse(CWebServiceResult result)
	{
		if (result != null)
		{
			var data = result.jsonValue.GetMap();
			// Keys absent from the reply become empty strings, which keeps the Length checks below
			// working.
			m_text = data.ContainsKey("message") ? (string)data["message"] : string.Empty;
			m_picPath = data.ContainsKey("pic") ? (string)data["pic"] : string.Empty;
			m_url = data.ContainsKey("url") ? (string)data["url"] : string.Empty;
			// A picture takes priority: the bulletin only counts as new once the image has loaded,
			// while a text-only reply counts as new at once.
			if (m_picPath.Length > 0)
			{
				StartCoroutine(LoadPic(m_picPath));
			}
			else if (m_text.Length > 0)
			{
				m_bIsNewBulltin = true;
			}
		}
	}

	/// <summary>
	/// Reuses any existing m_www, so a later call waits on the first request instead of loading the
	/// new path; a failed download leaves the flag unset.
	/// </summary>
	private IEnumerator LoadPic(string sPicPath)
	{
		if (m_www == null)
			m_www = new WWW(sPicPath);
		yield return m_www; 
		if (m_www.error == null)
		{
			m_picTexture = m_www.texture;
			if (m_picTexture != null)
			{
				m_bIsNewBulltin = true;
			}
		}
	}

	public bool IsNewBulltin
	{
		get {return m_bIsNewBulltin;}
	}

    /// <summary>
    /// Opens the bulletin window with the loaded picture if there is one, otherwise with the text;
    /// with neither, no window opens and closeEventHandler is not attached.
    /// </summary>
    public void Show(CUIBulltin.CloseEventHandler closeEventHandler)
    {
		if (m_picTexture != null)
		{
            GameObject UIBulltinObject = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIBulltin", null, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
            if (UIBulltinObject != null)
            {
                CUIBulltin UIButton = UIBulltinObject.GetComponent<CUIBulltin>();
                if (UIButton != null)
                {
                    UIButton.Init(UIBulltinObject,m_picTexture,m_url);
                    UIButton.OnCloseEventHandler = closeEventHandler;
                }
            }
		}
        else if (m_text.Length > 0)
        {
            GameObject UIBulltinObject = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UICommon/UIBulltin", null, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
            if (UIBulltinObject != null)
            {
                CUIBulltin UIButton = UIBulltinObject.GetComponent<CUIBulltin>();
                if (UIButton != null)
                {
                    UIButton.Init(UIBulltinObject, m_text, m_url);
                    UIButton.OnCloseEventHandler = closeEventHandler;
                }
            }
        }
    }
	
}
