/*
 * Wraps one WWW request in a throwaway GameObject that reports back through a delegate when it is
 * destroyed. CreateWWWAssist builds the object and sets the URL and callback. Unity then calls
 * Start, which begins the request and a coroutine that waits for it to finish, records the outcome
 * in the error code and destroys the object. OnDestroy fires the callback and only afterwards
 * disposes the request, so results must be read inside the callback. An empty URL skips the
 * request entirely but still triggers the callback, with IsValid false.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// 使用 WWW 读取数据，使用委托回调
/// </summary>
public class CWWWAssist : MonoBehaviour
{
    String m_sUrl;
    WWW m_WWW = null;

    /// 错误类型枚举
    public enum AssistErrorCode
    {
        undefined = -1,
        None = 0,
        InvalidUrl = 1,
    }

    // action on destroy
    public DelegateEvent onCallback;

    /// <summary>
    /// Stays undefined until Start or the coroutine resolves the request, and the result getters
    /// require it to be None.
    /// </summary>
    AssistErrorCode m_AssistErrorCode = AssistErrorCode.undefined;

    /// 构造方法，传入 url 和 回调方法
    public static CWWWAssist CreateWWWAssist(String url, DelegateEvent Callback)
    {
        GameObject _o = new GameObject();
        _o.name = "_WWWAssist";
        CWWWAssist _w = _o.AddComponent<CWWWAssist>();

        _w.URL = url;
        _w.onCallback = Callback;

        return _w;
    }

    void OnDestroy()
    {
        if (null != onCallback)
        {
            onCallback(this);
        }
        m_sUrl = null;
        // Disposal comes after the callback so the callback can still read text, texture or bytes;
        // after this the instance holds no request.
        if (null != m_WWW) m_WWW.Dispose();
        m_WWW = null;
    }

    void Start()
    {
        // With a null or empty URL no request is made, so IsValid stays false and the callback
        // sees InvalidUrl.
        if (String.IsNullOrEmpty(m_sUrl))
        {
            m_AssistErrorCode = AssistErrorCode.InvalidUrl;
            Destroy(gameObject);
            return;
        }

        m_WWW = new WWW(m_sUrl);

        StartCoroutine(_Check());
    }

    /// 检查服务器返回状态
    IEnumerator _Check()
    {
        if (null != m_WWW)
        {
            while (!m_WWW.isDone)
            {
                yield return null;
            }
        }

        // Any non-empty WWW error, not just a bad address, is reported as InvalidUrl.
        m_AssistErrorCode = String.IsNullOrEmpty(m_WWW.error) ? AssistErrorCode.None : AssistErrorCode.InvalidUrl;

        // Destroying the object is what triggers OnDestroy and thus the callback.
        Destroy(gameObject);
    }

    // ***********************************************************************

    /// 是否有效服务器操作
    /// <summary>
    /// 是否有效服务器操作
    /// </summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    public bool IsValid
    {
        get { return (null != m_WWW); }
    }

    // ***********************************************************************

    /// 获得服务器返回值
    /// <summary>
    /// 获得服务器返回值
    /// </summary>
    /// <value>The error code.</value>
    public AssistErrorCode ErrorCode
    {
        get { return m_AssistErrorCode; }
    }

    // ***********************************************************************

    /// 链接
    /// <summary>
    /// 链接
    /// </summary>
    public String URL
    {
        get { return m_sUrl; }
        set { m_sUrl = value; }
    }

    /// 是否完成
    /// <summary>
    /// 是否完成
    /// </summary>
    public bool IsDone
    {
        get
        {
            if (!IsValid)
            {
                return true;
            }

            return (m_WWW.isDone);
        }
    }

    /// 获取进度
    /// <summary>
    /// 获取进度
    /// </summary>
    public float Progress
    {
        get
        {
            if (!IsValid)
            {
                return 0.0f;
            }

            return m_WWW.progress;
        }
    }

    /// 获取资源对应的 Texture
    public Texture WWWTexture
    {
        get
        {
            if (IsValid && m_WWW.isDone && m_AssistErrorCode == AssistErrorCode.None)
            {
                return m_WWW.texture;
            }
            return null;
        }
    }

    /// 获取资源对应的文本
    public String WWWText
    {
        get
        {
            if (IsValid && m_WWW.isDone && m_AssistErrorCode == AssistErrorCode.None)
            {
                return m_WWW.text;
            }
            return null;
        }
    }

    public WWW WWWData
    {
        get { return m_WWW; }
    }

    /// 获取资源对应的二进制数据流解码后的 String
    public String GetTextFromBytes()
    {
        if( IsValid && m_WWW.isDone && m_AssistErrorCode == AssistErrorCode.None)
        {
            // Decodes the raw bytes as UTF-16 little-endian through Encoding.Unicode, unlike
            // WWWText.
            return Encoding.Unicode.GetString(m_WWW.bytes);
        }

        return null;
    }

    /// 委托方法
    public delegate void DelegateEvent(CWWWAssist sender);
} // end of CWWWAssist
