/*
 * Displays one item slot in the backpack sell list. Setting ItemID above 0 shows the content,
 * starts an icon texture load and picks a quality frame, while 0 or below hides the content. Stack
 * shows an "X" count above 1, and SellItemListIndex only records a list position. Clicks and drags
 * go out through the two delegates, and Clear resets all three values.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIBackpackSellItem : MonoBehaviour
{
    public delegate void BackpackItemClickHandler(GameObject sender);

    public delegate void DragHandler(Vector2 v2);

    public CUIBackpackSellItem.BackpackItemClickHandler fpBackpackItemClickHandler = null;

    public CUIBackpackSellItem.DragHandler fpDragHandler = null;

    /// <summary>
    /// Created in Awake, so ItemID needs Awake to have run first.
    /// </summary>
    private CItemData m_itemData = null;
    int m_iStack = 0;                                               // 単品アイテムには関係がない、アイテムの積み重ね値
    private int m_iSellItemListIndex = -1;                          // 選択アイテムを保持しているリストのインデックス

    private GameObject m_goContent = null;				            // 内容
    private GameObject m_goCardSprite = null;				        // カード
    private UITexture m_txeCardSprite = null;				        // カードアイコン
    private UISprite m_sptBackground = null;				        // 背景
    private UISprite m_sptQuality = null;				            // 品質
    private UILabel m_lblNew = null;				                // 新規
    private UILabel m_lblStack = null;				                // アイテムの積み重ね

    /// <summary>
    /// Background and New label start hidden; child paths are fixed, so a missing child throws
    /// here.
    /// </summary>
    private void Awake()
    {
        // get
        m_sptBackground = base.gameObject.transform.Find("0Background").GetComponent<UISprite>();
        m_sptBackground.enabled = false;
        m_goContent = base.gameObject.transform.Find("1Content").gameObject;
        m_goCardSprite = base.gameObject.transform.Find("1Content/1CardSprite").gameObject;
        m_txeCardSprite = base.gameObject.transform.Find("1Content/1CardSprite").GetComponent<UITexture>();
        m_sptQuality = base.gameObject.transform.Find("1Content/3Quality").GetComponent<UISprite>();
        m_lblNew = base.gameObject.transform.Find("1Content/4New").GetComponent<UILabel>();
        m_lblNew.enabled = false;
        m_lblStack = base.gameObject.transform.Find("1Content/5Stack").GetComponent<UILabel>();
        // The stack label stays enabled; its empty text is what hides the count when it is 1 or
        // less.
        m_lblStack.enabled = true;
        m_itemData = new CItemData();

        // init
        m_iStack = 0;
        m_iSellItemListIndex = -1;
    }

    /// <summary>
    /// アイテムID
    /// </summary>
    public int ItemID
    {
        get
        {
            return m_itemData.m_iItemID;
        }
        set
        {
            m_itemData.m_iItemID = value;
            // IDs of 0 or below mean an empty slot; Clear passes -1.
            if (m_itemData.m_iItemID > 0)
            {
                m_goContent.SetActive(true);

                // icon
                var loader = m_goCardSprite.AddComponent<UIIconTextureLoader>();
                loader.OnIconLoaded = OnIconLoaded;
                loader.UIIconID = CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Icon;

                // 品質
                m_sptQuality.enabled = true;
                // Each known quality picks its frame sprite; any other value hides the frame.
                switch (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Quality)
                {
                    case EItemQuality.WHITE:            // M05_p26-白の四角
                        m_sptQuality.spriteName = "M05_p26";
                        break;

                    case EItemQuality.GREEN:            // M05_p25-緑の四角
                        m_sptQuality.spriteName = "M05_p25";
                        break;

                    case EItemQuality.BLUE:             // M05_p22-青の四角
                        m_sptQuality.spriteName = "M05_p22";
                        break;

                    case EItemQuality.PURPLE:           // M05_p23-紫の四角
                        m_sptQuality.spriteName = "M05_p23";
                        break;

                    case EItemQuality.ORANGE:           // M05_p24-オレンジの四角
                        m_sptQuality.spriteName = "M05_p24";
                        break;

                    default:
                        m_sptQuality.enabled = false;
                        break;
                }
            }
            else
            {
                m_goContent.SetActive(false);
            }
        }
    }

    /// <summary>
    /// アイテムの積み重ね値
    /// </summary>
    public int Stack
    {
        get { return m_iStack; }
        set
        {
            m_iStack = value;
            // A count above 1 shows as, e.g., X3 for 3; 0 and 1 leave the label empty, so single
            // items show no number.
            if (m_iStack > 1)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("X{0}", m_iStack);
                m_lblStack.text = sb.ToString();
                sb = null;
            }
            else
            {
                m_lblStack.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// 選択アイテムを保持しているリストのインデックス
    /// </summary>
    public int SellItemListIndex
    {
        get
        {
            return m_iSellItemListIndex;
        }
        set
        {
            m_iSellItemListIndex = value;
        }
    }

    public void Clear()
    {
        // 表示をクリアする
        this.ItemID = -1;
        // ItemID -1 hides the content and Stack 0 empties the count label.
        this.Stack = 0;
        this.SellItemListIndex = -1;
    }

    private void OnClick()
    {
        // The sender passed out is this slot's GameObject, not the component.
        if (fpBackpackItemClickHandler != null)
        {
            fpBackpackItemClickHandler(base.gameObject);
        }
    }

    /// <summary>
    /// アイテムのドラグ
    /// </summary>
    private void OnDrag(Vector2 v2)
    {
        // The drag delta is forwarded unchanged; with no handler the drag is ignored.
        if (fpDragHandler != null)
        {
            fpDragHandler(v2); 
        }
    }


    /// <summary>
    /// アイテムアイコンのgetの完了
    /// </summary>
    /// <param name="sender"></param>
    void OnIconLoaded(UIIconTextureLoader sender)
    {
        // Fixes the loaded icon texture at 59 by 59.
        sender.transform.localScale = new UnityEngine.Vector3(59, 59, 1);
    }

    private void OnDestroy()
    {
        m_itemData = null;

        MRelease.ClearAllObjectPoint(this);
    }

}
