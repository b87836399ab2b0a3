/*
 * Drives a sell-confirmation dialog for one backpack item. Awake finds its labels and buttons by
 * child path, and Init takes the parent, the object to destroy and a button mask. Start then adds
 * a screen-sized collider and fills the button captions. Setting ItemID fills the name, a quality
 * line and the price from the common data tables. OK, cancel or close destroys the instance object
 * once, fires closeEventHandler, then reports IDOK or IDCANCEL to one result handler.
 */
using System;
using UnityEngine;

public class CUIBackpackSell : MonoBehaviour
{
    public delegate void CloseEventHandler();

    public delegate void ResultEventHandler(int result);

    public delegate void ResultEventHandlerWithObject(int result, object objData);

    /// <summary>
    /// Bit flags for Init's buttonKind and the codes passed to the result handlers; 3 (IDOK |
    /// IDCANCEL) shows both buttons.
    /// </summary>
    public const int IDOK = 1;
    public const int IDCANCEL = 2;

    /// <summary>
    /// m_parent is stored by Init but not read here; m_instance is the object destroyed when the
    /// dialog closes, and its becoming null marks the dialog closed.
    /// </summary>
    private GameObject m_parent = null;
    private GameObject m_instance = null;
    private BoxCollider m_modalCollider = null;

    public CUIBackpackSell.CloseEventHandler closeEventHandler = null;
    public CUIBackpackSell.ResultEventHandler resultEventHandler = null;
    public CUIBackpackSell.ResultEventHandlerWithObject resultEventHandlerWithObject = null;

    private UILabel m_lblItemName = null;
    private GameObject m_goOK = null;				// 確定
    private GameObject m_goCancel = null;			// キャンセル
    private UILabel m_lblOK = null;
    private UILabel m_lblCancel = null;
    private UILabel m_lblQuality = null;			// 品質
    private UILabel m_lblPrice = null;				// 金額
    private int m_iItemID = -1;
    private string m_sOK = string.Empty;
    private string m_sCancel = string.Empty;
    private object m_objData = null;

    /// <summary>
    /// Child paths are fixed, so a prefab missing any of them throws here. This must run before
    /// Init, which uses m_goOK and m_goCancel.
    /// </summary>
    private void Awake()
    {
        // get
        m_lblItemName = base.gameObject.transform.Find("2ItemName").GetComponent<UILabel>();
        m_goOK = base.gameObject.transform.Find("3OK").gameObject;
        m_lblOK = base.gameObject.transform.Find("3OK/Text").GetComponent<UILabel>();
        m_goCancel = base.gameObject.transform.Find("4Cancel").gameObject;
        m_lblCancel = base.gameObject.transform.Find("4Cancel/Text").GetComponent<UILabel>();
        m_lblQuality = base.gameObject.transform.Find("5Quality").GetComponent<UILabel>();
        m_lblPrice = base.gameObject.transform.Find("6Price").GetComponent<UILabel>();
        m_modalCollider = null;
        m_objData = null;
        m_iItemID = -1;
    }

    public void Init(GameObject parent, GameObject instance, int buttonKind)
    {
        Init(parent, instance, string.Empty, string.Empty, buttonKind);
    }

    /// <summary>
    /// Only this overload sets m_objData; the others leave any earlier value in place.
    /// </summary>
    public void Init(GameObject parent, GameObject instance, int buttonKind, object objData)
    {
        m_objData = objData;
        Init(parent, instance, string.Empty, string.Empty, buttonKind);
    }

    public void Init(GameObject parent, GameObject instance, string sOK, string sCancel, int buttonKind)
    {
        m_parent = parent;
        m_instance = instance;
        m_sOK = sOK;
        m_sCancel = sCancel;

        // 選択肢の
        if ((buttonKind & IDOK) == IDOK)
        {
            m_goOK.SetActive(true);
        }
        else
        {
            m_goOK.SetActive(false);
        }

        if ((buttonKind & IDCANCEL) == IDCANCEL)
        {
            m_goCancel.SetActive(true);
        }
        else
        {
            m_goCancel.SetActive(false);
        }
    }

    private void Start()
    {
        // When Init is called right after instantiation, Start runs later, so the captions below
        // see the strings Init stored; an empty string falls back to UIContent 5025 for OK and
        // 5024 for Cancel.
        CreateModalCollider();

        m_lblOK.text = (m_sOK == string.Empty) ? CDaemon<CommonData>.Instance.UIContent(5025) : m_sOK;
        m_lblCancel.text = (m_sCancel == string.Empty) ? CDaemon<CommonData>.Instance.UIContent(5024) : m_sCancel;

        // OKとキャンセルをUIに表示するためにPositionの値を一旦修正
        if (m_goOK.activeSelf == true && m_goCancel.activeSelf == true)
        {
            m_goOK.transform.localPosition = new Vector3(100, -80, 0);
            m_goCancel.transform.localPosition = new Vector3(-100, -80, 0);
        }
    }

    /// <summary>
    /// Adds one BoxCollider the size of the screen in pixels, centered on this object, so it covers
    /// the screen and catches touches there; a second call does nothing while one exists.
    /// </summary>
    private void CreateModalCollider()
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = base.gameObject.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3((float)Screen.width, (float)Screen.height, 1f);
            m_modalCollider.center = new Vector3(0f, 0f, 0f);
        }
    }

    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            UnityEngine.Object.Destroy(m_modalCollider);
            m_modalCollider = null;
        }
    }

    public int ItemID
    {
        get { return m_iItemID; }
        set
        {
            // The ID indexes the name table and the item table directly, so it must be present in
            // both. Quality GREEN or above shows the UIContent 11017 line and lower hides it. The
            // price is inserted as the single argument of the UIContent 11019 format string.
            m_iItemID = value;

            // アイテム名
            m_lblItemName.text = CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[m_iItemID].m_sName;
            // 品質
            if (CDaemon<CommonData>.Instance.ItemTable.Entries[m_iItemID].Quality >= EItemQuality.GREEN)
            {
                m_lblQuality.enabled = true;
                m_lblQuality.text = CDaemon<CommonData>.Instance.UIContent(11017);
            }
            else
            {
                m_lblQuality.enabled = false;
            }
            // 金額
            System.Text.StringBuilder sbPrice = new System.Text.StringBuilder();
            sbPrice.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11019), CDaemon<CommonData>.Instance.ItemTable.Entries[m_iItemID].Price);
            m_lblPrice.text = sbPrice.ToString();
            sbPrice = null;
        }
    }

    /// <summary>
    /// キャンセル/バックキー
    /// </summary>
    private void OnClose()
    {
        // The null check makes closing happen once: a second call finds m_instance cleared and
        // does nothing. closeEventHandler runs before the result handler.
        if (m_instance != null)
        {
            UnityEngine.Object.Destroy(m_instance);
            m_instance = null;

            // ウインドウが閉まるイベント
            if (closeEventHandler != null)
                closeEventHandler();

            // 結果のイベント
            if (m_objData != null)
            {
                if (resultEventHandlerWithObject != null)
                    resultEventHandlerWithObject(CUIBackpackSell.IDCANCEL, m_objData);
                else
                {
                    if (resultEventHandler != null)
                        resultEventHandler(CUIBackpackSell.IDCANCEL);
                }
            }
            else
            {
                if (resultEventHandler != null)
                    resultEventHandler(CUIBackpackSell.IDCANCEL);
            }
        }
    }

    /// <summary>
    /// OKボタン
    /// </summary>
    private void OnOK()
    {
        // Same close order as OnClose, reporting IDOK instead.
        if (m_instance != null)
        {
            UnityEngine.Object.Destroy(m_instance);
            m_instance = null;

            // ウインドウが閉まるイベント
            if (closeEventHandler != null)
                closeEventHandler();

            // 結果のイベント
            if (m_objData != null)
            {
                if (resultEventHandlerWithObject != null)
                    resultEventHandlerWithObject(CUIBackpackSell.IDOK, m_objData);
                else
                {
                    if (resultEventHandler != null)
                        resultEventHandler(CUIBackpackSell.IDOK);
                }
            }
            else
            {
                if (resultEventHandler != null)
                    resultEventHandler(CUIBackpackSell.IDOK);
            }
        }
    }

    /// <summary>
    /// キャンセルボタン
    /// </summary>
    private void OnCancel()
    {
        // Same as OnClose: reports IDCANCEL.
        if (m_instance != null)
        {
            UnityEngine.Object.Destroy(m_instance);
            m_instance = null;

            // ウインドウが閉まるイベント
            if (closeEventHandler != null)
            {
                closeEventHandler();
            }

            // 結果のイベント
            if (m_objData != null)
            {
                if (resultEventHandlerWithObject != null)
                    resultEventHandlerWithObject(IDCANCEL, m_objData);
                else
                {
                    if (resultEventHandler != null)
                        resultEventHandler(CUIBackpackSell.IDCANCEL);
                }
            }
            else
            {
                if (resultEventHandler != null)
                    resultEventHandler(CUIBackpackSell.IDCANCEL);
            }
        }
    }

    private void OnDestroy()
    {
        // Removes the modal collider if it is still there.
        DestroyModalCollider();
        MRelease.ClearAllObjectPoint(this);
    }

}
