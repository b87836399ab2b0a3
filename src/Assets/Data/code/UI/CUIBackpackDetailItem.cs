/*
 * Shows the detail panel for one backpack item and raises use and sell callbacks for it. Setting
 * ItemID pulls the icon, quality frame, name, level limit, wrapped description, category and price
 * from the shared item tables. It also shows or hides the Use and Sell buttons from the item's
 * category and sale flag. Awake must run before any property is set, because the setters rely on
 * the cached child widgets and on m_itemData. While a new-player guide exists, the panel registers
 * as its listener: ForceClick raises a screen-sized blocking collider, puts an arrow on the target
 * widget and hooks its clicks, and OnUse removes the blocker and arrow again.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// This is used for the backpack's sell and use
public class CUIBackpackDetailItem : MonoBehaviour, INewGuideListener
{
    /// <summary>
    /// Depth of the full-screen blocking collider; guided widgets have their collider centers moved
    /// to one less (-11) so they sit in front of it.
    /// </summary>
    private const int ModalColliderZOrder = -10;
    /// <summary>
    /// External button objects hidden by HideButton; they are separate from m_btnUse and m_btnSell
    /// found in Awake, and either may be left unassigned.
    /// </summary>
    public GameObject m_UseButton;
    public GameObject m_SellButton;
    public delegate void SellEventHandler(CItemData itemData);
    public delegate void UseEventHandler(CItemData itemData);
    /// <summary>
    /// OnUse and OnSell pass the panel's own CItemData instance, so handlers see whatever SerialID,
    /// ItemID, Amount and NowType were last set.
    /// </summary>
    public UseEventHandler useEventHandler;
    public SellEventHandler sellEventHandler;
    /// <summary>
    /// Backing record for every item property; created in Awake and set to null in OnDestroy, so
    /// the properties cannot be used after destruction.
    /// </summary>
    private CItemData m_itemData;
    private GameObject m_goCardSprite;
    private UITexture m_txeCardSprite;
    private UISprite m_sptQuality;
    private UILabel m_lblName;
    private UILabel m_lblLVLimit;
    private UILabel m_lblDescTitle;
    private UILabel m_lblDescContent;
    private UILabel m_lblCategory;
    private UILabel m_lblPrice;
    private UILabel m_lblUse;
    private UILabel m_lblSell;
    private UIImageButton m_btnUse;
    private UIImageButton m_btnSell;


    /// <summary>
    /// Full-screen blocker added by CreateModalCollider during a forced click and removed by
    /// DestroyModalCollider; it stays null while no guide step is active.
    /// </summary>
    private BoxCollider m_modalCollider = null;
    /// <summary>
    /// Guide arrow created under the first target widget; OnUse treats a non-null value as a
    /// pending guide step that needs cleanup.
    /// </summary>
    private GameObject m_goArrowSFX = null;
       
    void Awake()
    {
        // Child paths are fixed by the prefab hierarchy; a renamed child makes Find return null
        // and the chained call throw here.
        m_goCardSprite = transform.Find("1Icon/1CardSprite").gameObject;
        m_txeCardSprite = transform.Find("1Icon/1CardSprite").GetComponent<UITexture>();
        m_sptQuality = transform.Find("1Icon/3Quality").GetComponent<UISprite>();
        m_lblName = transform.Find("2Name").GetComponent<UILabel>();
        m_lblLVLimit = transform.Find("3LVLimit").GetComponent<UILabel>();
        m_lblDescTitle = transform.Find("5Desc/0Title").GetComponent<UILabel>();
        m_lblDescContent = transform.Find("5Desc/1Content").GetComponent<UILabel>();
        m_lblCategory = transform.Find("7Category").GetComponent<UILabel>();
        m_lblPrice = transform.Find("8Price").GetComponent<UILabel>();
        m_lblUse = transform.Find("9Use/Text").GetComponent<UILabel>();
        m_lblSell = transform.Find("10Sell/Text").GetComponent<UILabel>();
        m_btnUse = transform.Find("9Use").GetComponent<UIImageButton>();
        m_btnSell = transform.Find("10Sell").GetComponent<UIImageButton>();

        // Created here rather than in Start so that properties set right after instantiation
        // already have a record to write into.
        m_itemData = new CItemData();
    }

    // Use this for initialization
    void Start()
    {
        m_lblDescTitle.text = CDaemon<CommonData>.Instance.UIContent(11009);
        m_lblUse.text = CDaemon<CommonData>.Instance.UIContent(11014);
        m_lblSell.text = CDaemon<CommonData>.Instance.UIContent(11015);

        // Registers for guide callbacks only when a guide object exists at start; OnDestroy
        // unregisters it.
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
        }
    }

    public void HideButton()
    {
        if (m_UseButton != null)
        {
            m_UseButton.SetActive(false);
        }
        if (m_SellButton != null)
        {
            m_SellButton.SetActive(false);
        }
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
            // Any ID above zero fills the panel from the item tables; zero or a negative ID blanks
            // every field and hides both buttons.
            m_itemData.m_iItemID = value;
            StringBuilder sb = null;

            if (m_itemData.m_iItemID > 0)
            {
                m_goCardSprite.SetActive(true);
                // A loader component is added to the sprite object on each positive assignment;
                // OnIconLoaded rescales the icon once the loader reports it.
                UIIconTextureLoader resourcesLoader = m_goCardSprite.AddComponent<UIIconTextureLoader>();
                resourcesLoader.OnIconLoaded = OnIconLoaded;
                resourcesLoader.UIIconID = CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Icon;

                // Re-enabled first because an earlier unknown quality or empty ID may have hidden
                // the frame; the default case hides it again.
                m_sptQuality.enabled = true;
                switch (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Quality)
                {
                    case EItemQuality.WHITE:
                        m_sptQuality.spriteName = "m11_p9";
                        break;
                    case EItemQuality.GREEN:
                        m_sptQuality.spriteName = "m11_p13";
                        break;
                    case EItemQuality.BLUE:
                        m_sptQuality.spriteName = "m11_p10";
                        break;
                    case EItemQuality.PURPLE:
                        m_sptQuality.spriteName = "m11_p11";
                        break;
                    case EItemQuality.ORANGE:
                        m_sptQuality.spriteName = "m11_p12";
                        break;
                    default:
                        m_sptQuality.enabled = false;
                        break;
                }

                m_lblName.text = CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[m_itemData.m_iItemID].m_sName;

                // The level limit shows only for a non-zero UseLevel, formatted into the localized
                // template.
                m_lblLVLimit.gameObject.SetActive(true);
                if (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].UseLevel == 0)
                {
                    m_lblLVLimit.gameObject.SetActive(false);
                }
                else
                {
                    sb = new StringBuilder();
                    sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11008), CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].UseLevel);
                    m_lblLVLimit.text = sb.ToString();
                    sb = null;
                }

                // Inserts a newline after every 14 characters of the original tip, with j shifting
                // each position past the newlines already inserted. For a 30-character tip,
                // inserts land at 14 and then 29, breaking after original characters 14 and 28.
                // The loop stops at i = 42 because the string is now 32 long.
                sb = new StringBuilder(CDaemon<CommonData>.Instance.m_pItemNameTable.m_mapEntry[m_itemData.m_iItemID].m_sTip);
                int i = 14; //init for first checkpoint
                int j = 0; //count for added newline
                while (i < sb.Length)
                {
                    sb.Insert(i + j, "\n");
                    i = i + 14; //update checkpoint
                    j++; //plus one newline
                }
                m_lblDescContent.text = sb.ToString();
                sb = null;

                // A category not listed here leaves the label's previous text in place.
                switch (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Category)
                { 
                    case EItemCategory.CONVERTIBLE:
                        m_lblCategory.text = CDaemon<CommonData>.Instance.UIContent(11010);
                        break;
                    case EItemCategory.USE:
                        m_lblCategory.text = CDaemon<CommonData>.Instance.UIContent(11011);
                        break;
                    case EItemCategory.GIFT:
                        m_lblCategory.text = CDaemon<CommonData>.Instance.UIContent(11012);
                        break;
                    case EItemCategory.LUCKY_BAG:
                        m_lblCategory.text = CDaemon<CommonData>.Instance.UIContent(11013);
                        break;
                }
                    

                // The price label and the Sell button appear together, and only for items flagged
                // as sellable.
                if (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].IsCanSale)
                {
                    m_lblPrice.gameObject.SetActive(true);
                    sb = new StringBuilder();
                    sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(11018), CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Price);
                    m_lblPrice.text = sb.ToString();
                    sb = null;
                    m_btnSell.gameObject.SetActive(true);
                }
                else
                {
                    m_lblPrice.gameObject.SetActive(false);
                    m_btnSell.gameObject.SetActive(false);
                }

                // Use is offered for USE, GIFT and LUCKY_BAG items; CONVERTIBLE and any other
                // category hide it.
                if ((CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Category == EItemCategory.USE) ||
                    (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Category == EItemCategory.GIFT) ||
                    (CDaemon<CommonData>.Instance.ItemTable.Entries[m_itemData.m_iItemID].Category == EItemCategory.LUCKY_BAG))
                {
                    m_btnUse.gameObject.SetActive(true);
                }
                else
                {
                    m_btnUse.gameObject.SetActive(false);
                }
            }
            else
            {
                m_goCardSprite.SetActive(false);
                m_sptQuality.enabled = false;
                m_lblName.text = string.Empty;
                m_lblLVLimit.gameObject.SetActive(false);
                m_lblDescContent.text = string.Empty;
                m_lblCategory.text = string.Empty;
                m_lblPrice.gameObject.SetActive(false);
                m_btnUse.gameObject.SetActive(false);
                m_btnSell.gameObject.SetActive(false);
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

    /// <summary>
    /// Sets the loaded icon to 91 by 91 units, larger than the 59 used by the grid cell in
    /// CUIBackpackItem.
    /// </summary>
    private void OnIconLoaded(UIIconTextureLoader sender)
    {
        sender.transform.localScale = new Vector3(91, 91, 1);
    }

    /// <summary>
    /// A present arrow means the guided click has happened. The arrow's parent collider is moved
    /// back to z -0.75 from -11, and the arrow and blocker are destroyed. The use callback then
    /// fires either way.
    /// </summary>
    private void OnUse()
    {
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null) 
        {
            if (m_goArrowSFX != null)
            {
                BoxCollider boxCollider = m_goArrowSFX.transform.parent.GetComponent<BoxCollider>();
                boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, -0.75f);
                GameObject.DestroyImmediate(m_goArrowSFX);
                m_goArrowSFX = null;

                DestroyModalCollider();
            }
        }

        if (useEventHandler != null)
        {
            useEventHandler(m_itemData);
        }
    }

    private void OnSell()
    {
        if (sellEventHandler != null)
        {
            sellEventHandler(m_itemData);
        }
    }

    /// <summary>
    /// Drops the item record, then unregisters from the guide; any exception from the guide lookup
    /// is swallowed so teardown still reaches the release call.
    /// </summary>
    void OnDestroy()
    {
        m_itemData = null;
        try
        {
            if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
            {
                CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
            }
        }
        catch {}
        MRelease.ClearAllObjectPoint<CUIBackpackDetailItem>(this);
    }


#region INewGuideListener implement
    /// <summary>
    /// Fixed name this listener reports to the guide.
    /// </summary>
    public string GetInterfaceName()
    {
        return "CUIBackpackDetailItem";
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void BeforePlayAVG()
    {
    }

    public void AfterPlayAVG()
    {
    }

    public void EnableUI(int iUIID)
    {
    }

    /// <summary>
    /// Guide step: blocks the rest of the screen, brings the named child widgets in front of the
    /// blocker, puts an arrow on the first one and hooks their clicks. An empty list does nothing.
    /// If the first name is not found, the blocker and z changes stay but no arrow or hooks are
    /// set.
    /// </summary>
    public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
    {
        if (lstUIComponentName.Count == 0)
        {
            return;
        }

        GameObject goComponent = null;

        // Created before the loop; repeated calls reuse the existing blocker.
        CreateModalCollider(this.gameObject);
        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform transform = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (transform != null)
            {
                goComponent = transform.gameObject;
                BoxCollider boxCollider = goComponent.GetComponent<BoxCollider>();
                // Moves only the collider center to z -11, one unit in front of the blocker at
                // -10, so the widget can still be clicked.
                boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y, ModalColliderZOrder - 1);
            }
        }

        Transform firstTransform = this.gameObject.transform.Find(lstUIComponentName[0]);
        goComponent = firstTransform != null ? firstTransform.gameObject : null;
        if (goComponent == null)
        {
            return;
        }

        // If the arrow asset fails to load, the step continues without an arrow, and OnUse then
        // skips its cleanup.
        GameObject arrowResource = Assets.Load<GameObject>("SFX/arrow_UI");
        if (arrowResource)
        {
            m_goArrowSFX = GameObject.Instantiate(arrowResource) as GameObject;
            if (m_goArrowSFX != null)
            {
                m_goArrowSFX.transform.parent = goComponent.transform;
                m_goArrowSFX.transform.localPosition = arrowPosition;
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale = arrowSize;
            }
        }

        for (int i = 0; i < lstUIComponentName.Count; ++i)
        {
            Transform transform = this.gameObject.transform.Find(lstUIComponentName[i]);
            if (transform != null)
            {
                goComponent = transform.gameObject;
                UIButtonMessage[] uiButtonMessages = goComponent.GetComponents<UIButtonMessage>();

                foreach (UIButtonMessage message in uiButtonMessages)
                {
                    // Only the first OnClick-triggered UIButtonMessage on each widget gets the
                    // guide handlers.
                    if (message.trigger == UIButtonMessage.Trigger.OnClick)
                    {
                        message.triggerClickHandler = triggerHandler;
                        message.hookClickHandler = hookHandler;
                        break;
                    }
                }
            }
        }
    }

    public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
    {
        // Ignore.
    }
   

    private void CreateModalCollider(GameObject parent)
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = parent.AddComponent<BoxCollider>();
            // Covers 1366 by 768 units centered on the panel, at z -10.
            m_modalCollider.size = new Vector3(1366, 768, 0);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            GameObject.DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }

#endregion
}
