/*
 * Displays one backpack grid cell: an item icon with a quality frame, a new marker, and gray
 * tinting when selected or unsellable. Properties write into a CItemData created in Awake. Setting
 * ItemID loads the icon and frame, or hides the whole content for non-positive IDs. Clicks go
 * first to an optional guide trigger that can consume them, then to the owner's click handler,
 * then to the guide hook; drags are forwarded to the page manager.
 */
using UnityEngine;

public class CUIBackpackItem : MonoBehaviour
{
    public delegate void BackpackItemClickHandler(GameObject sender);
    /// <summary>
    /// Guide handlers: triggerClickHandler can consume a click by returning true, and
    /// hookClickHandler runs after the owner's handler; both are consulted only while a new-player
    /// guide exists.
    /// </summary>
    public TriggerClickHandler triggerClickHandler;
    public HookClickHandler hookClickHandler;
    public UICardPageManager cardPageManager;
    public BackpackItemClickHandler fpBackpackItemClickHandler;
    private CItemData m_itemData;
    private bool m_bNew;
    private bool m_bSelect;
    
    private GameObject m_goContent;
    private GameObject m_goCardSprite;
    private UITexture m_txeCardSprite;
    private UISprite m_sptQuality;
    private UILabel m_lblNew;
    private UILabel m_lblStack;
    private UILabel m_lblTip;

    void Awake()
    {
        m_goContent = transform.Find("1Content").gameObject;
        m_goCardSprite = transform.Find("1Content/1CardSprite").gameObject;
        m_txeCardSprite = transform.Find("1Content/1CardSprite").GetComponent<UITexture>();
        m_sptQuality = transform.Find("1Content/3Quality").GetComponent<UISprite>();
        // The new label starts hidden and is shown only through the New property.
        m_lblNew = transform.Find("1Content/4New").GetComponent<UILabel>(); m_lblNew.enabled = false;
        m_lblStack = transform.Find("1Content/5Stack").GetComponent<UILabel>(); m_lblStack.enabled = false;
        m_lblTip = transform.Find("1Content/6Tip").GetComponent<UILabel>();

        m_itemData = new CItemData();
        m_bNew = false;
        m_bSelect = false;
    }

    public ulong SerialID
    {
        get
        {
            return m_itemData.m_ulSerialID;
        }
        set
        {
            m_itemData.m_ulSerialID = value;
        }

    }
    public int ItemID
    {
        get
        {
            return m_itemData.m_iItemID;
        }
        set
        {
            m_itemData.m_iItemID = value;

            // Non-positive IDs hide the whole content node; Clear uses -1 for this.
            if (m_itemData.m_iItemID > 0)
            {
                m_goContent.SetActive(true);
                // A loader is added on every positive assignment; OnIconLoaded scales the result
                // to 59 by 59.
                UIIconTextureLoader resourcesLoader = m_goCardSprite.AddComponent<UIIconTextureLoader>();
                resourcesLoader.OnIconLoaded = OnIconLoaded;
                resourcesLoader.UIIconID = CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Icon;

                m_sptQuality.enabled = true;
                switch (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Quality)
                {
                    case EItemQuality.WHITE:
                        m_sptQuality.spriteName = "M05_p26";
                        break;
                    case EItemQuality.GREEN:
                        m_sptQuality.spriteName = "M05_p25";
                        break;
                    case EItemQuality.BLUE:
                        m_sptQuality.spriteName = "M05_p22";
                        break;
                    case EItemQuality.PURPLE:
                        m_sptQuality.spriteName = "M05_p23";
                        break;
                    case EItemQuality.ORANGE:
                        m_sptQuality.spriteName = "M05_p24";
                        break;
                    // An unknown quality hides the frame until the next assignment re-enables it.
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
    public int Amount
    {
        get
        {
            return m_itemData.m_iAmount;
        }
        set
        {
            m_itemData.m_iAmount = value;
        }
    }
    public int NowType
    {
        get
        {
            return m_itemData.m_iNowType;
        }
        set
        {
            m_itemData.m_iNowType = value;
        }
    }

    public CItemData ItemData
    {
        get
        {
            return m_itemData;
        }
    }

    public bool New
    {
        get
        {
            return m_bNew;
        }
        set
        {
            m_bNew = value;
            if (m_bNew)
            {
                m_lblNew.enabled = true;
            }
            else
            {
                m_lblNew.enabled = false;
            }
        }
    }

    /// <summary>
    /// A selected cell grays the icon and shows the localized tip; deselecting restores white and
    /// clears the tip.
    /// </summary>
    public bool Select
    {
        get
        {
            return m_bSelect;
        }
        set
        {
            m_bSelect = value;

            if (m_bSelect)
            {
                UITexture texture = m_goCardSprite.GetComponent<UITexture>();
                texture.color = Color.gray;

                m_lblTip.text = CDaemon<CommonData>.Instance.UIContent(11027);
            }
            else
            {
                UITexture texture = m_goCardSprite.GetComponent<UITexture>();
                texture.color = Color.white;

                m_lblTip.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Write-only: false grays the icon and true restores white. It shares the texture color with
    /// Select, so whichever of the two is assigned last decides the tint.
    /// </summary>
    public bool IsSell
    {
        set
        {
            if (!value)
            {
                UITexture texture = m_goCardSprite.GetComponent<UITexture>();
                texture.color = Color.gray;
            }
            else
            {
                UITexture texture = m_goCardSprite.GetComponent<UITexture>();
                texture.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Resets to the empty state: ItemID -1 hides the content, and Amount -1 and NowType 0 are
    /// stored as given. New and Select keep their values.
    /// </summary>
    public void Clear()
    {
        SerialID = 0;
        ItemID = -1;
        Amount = -1;
        NowType = 0;
    }

    private void OnDrag(Vector2 v2)
    {
        if (cardPageManager != null)
        {
            cardPageManager.OnDrag(v2);
        }
    }

    /// <summary>
    /// With a guide present, a true return from triggerClickHandler ends the click before the
    /// owner's handler runs; otherwise the owner's handler runs, then hookClickHandler. Without a
    /// guide, only the owner's handler runs.
    /// </summary>
    private void OnClick()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            bool b = false;
            if (triggerClickHandler != null)
            {
                b = triggerClickHandler(this.gameObject);
            }

            if (b)
            {
                return;
            }
        }

        if (fpBackpackItemClickHandler != null)
        {
            fpBackpackItemClickHandler(this.gameObject);
        }

        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            if (hookClickHandler != null)
            {
                hookClickHandler();
            }
        }
    }

    private void OnIconLoaded(UIIconTextureLoader sender)
    {
        sender.transform.localScale = new Vector3(59, 59, 1);
    }

    void OnDestroy()
    {
        m_itemData = null;
        MRelease.ClearAllObjectPoint<CUIBackpackItem>(this);
    }
}
