/*
 * Fills one purchasable-item cell in the in-game shop: callers push values through write-only
 * properties, and each setter formats the value onto the cell's NGUI widgets, mostly skipping
 * widgets that are not assigned. Start sets the localized section titles and hides the description
 * pair. Several setters share widgets, so the last write wins: HasQualitySprite and QualityID both
 * toggle the quality sprite, and HasActualPrice re-enables the actual-price icon and coin label
 * that ActualPriceMoneyType may have hidden. Icons load through an added UIIconTextureLoader,
 * whose completion either goes to onIconLoaded or applies a default scale.
 */
using UnityEngine;

// 价格的币种: 1 ~ MONEY_TYPE_CONSUM 为游戏币 (图示 m_MoneyTypeIconNameList[value - 1]), MONEY_TYPE_REAL_DOLLAR 为真实货币
public enum ENMoneyType
{
    /// <summary>
    /// Acts as the upper bound of the game-currency range and must equal the length of
    /// m_MoneyTypeIconNameList; for example type 2 selects index 1.
    /// </summary>
    MONEY_TYPE_CONSUM = 3,
    MONEY_TYPE_REAL_DOLLAR = 4,
}

public class UIInGamePurchaseItemProperty : MonoBehaviour
{
    #region Delegation
    public delegate void DelegateEvent(UIInGamePurchaseItemProperty sender);
    #endregion
    #region Event
    /// <summary>
    /// Raised with this cell when its icon finishes loading; when a handler is attached, the
    /// default 95x95 rescale in IconID is skipped, so the handler owns sizing.
    /// </summary>
    public DelegateEvent onIconLoaded;
    #endregion

    /// <summary>
    /// Indexed by money type minus one, so the three entries cover types 1 to 3.
    /// </summary>
    static readonly string[] m_MoneyTypeIconNameList = new string[] {
        "m02_p5",
        "m02_p4", 
        "m02_p3"
    };

    #region UI Components
    [SerializeField]
    private GameObject     m_IconItem;
    [SerializeField]
    private UISprite       m_QualitySprite;
    [SerializeField]
    private UISprite       m_FlagSprite;
    [SerializeField]
    private UILabel        m_ItemNameTextField;
    [SerializeField]
    private UILabel        m_RegualrPriceTextField;
    [SerializeField]
    private UILabel        m_RegualrPriceStrikeField;
    [SerializeField]
    private UISprite       m_RegualrPriceSprite;
    [SerializeField]
    private UILabel        m_RegualrPriceTitleTextField;
    [SerializeField]
    private UILabel        m_RegualrPriceCoinLabel;
    [SerializeField]
    private UILabel        m_ActualPriceTextField;
    [SerializeField]
    private UILabel        m_ActualPriceTitleTextField;
    [SerializeField]
    private UISprite       m_ActualPriceSprite;
    [SerializeField]
    private UILabel        m_ActualPriceCoinLabel;
    [SerializeField]
    private UILabel        m_DescriptionTextField;
    [SerializeField]
    private UILabel        m_DescriptionTitleTextField;
    [SerializeField]
    private GameObject     m_BuyButton;
    [SerializeField]
    private UILabel        m_BuyButtonTextField;
    #endregion

    /// <summary>
    /// Only stored and read back through ProductID; no widget shows it.
    /// </summary>
    private int   m_iProductID = 0;

    #region Public Property
    #region Custom MonoBehaviour

    /// <summary>
    /// The description widgets start hidden; DescriptionText and Description still write into the
    /// label while it is inactive.
    /// </summary>
    void Start()
    {
        m_DescriptionTitleTextField.gameObject.SetActive(false);
        m_DescriptionTextField.gameObject.SetActive(false);
        m_RegualrPriceTitleTextField.text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_ITEM_REGUALR);
        m_ActualPriceTitleTextField.text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_ITEM_ACTUAL);
        m_DescriptionTitleTextField.text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_ITEM_DESCRIPT);
        m_BuyButtonTextField.text = CDaemon<CommonData>.Instance.UIContent((int)EUIContentID.IAP_ITEM_BUY);
    }

    void OnDestroy()
    {
        m_IconItem = null;
        m_QualitySprite = null;
        m_FlagSprite = null;
        m_ItemNameTextField = null;
        m_RegualrPriceTextField = null;
        m_RegualrPriceStrikeField = null;
        m_ActualPriceTextField = null;
        m_DescriptionTextField = null;
        m_BuyButton = null;
        MRelease.ClearAllObjectPoint(this);
    }
    
	#endregion


    public GameObject IconItem { get { return m_IconItem; } }
    public string IconID
    {
        set
        {
            // Each assignment adds another loader component to the icon object, and the callback
            // is attached before UIIconID is set so it is in place when the ID reaches the loader.
            UIIconTextureLoader loader = m_IconItem.AddComponent<UIIconTextureLoader>();
            loader.OnIconLoaded = (UIIconTextureLoader a) => {
                if (onIconLoaded != null) 
                { 
                    onIconLoaded(this);
                }
                else
                {
                    // The Vector2 converts to a Vector3 with z of 0, so the default scale is (95,
                    // 95, 0).
                    loader.gameObject.transform.localScale = new Vector2(95.0f, 95.0f);
                }
            };
            loader.UIIconID = value;
        }
    }
    
    public bool HasQualitySprite
    {
        set
        {
            if (m_QualitySprite == null) { return; }
            m_QualitySprite.enabled = value;
        }
    }
    
    /// <summary>
    /// QualityID is one-based: 1 picks InGamePurchaseQualityIDs[0]; 0, negatives, values past the
    /// array length or an empty entry clear the name and hide the sprite.
    /// </summary>
    public int QualityID
    {
        set
        {
            if (m_QualitySprite == null) { return; }
            
            string qualityName = null;
            if (value > 0 && value <= UICardIconNameStatics.InGamePurchaseQualityIDs.Length)
            {
                qualityName = UICardIconNameStatics.InGamePurchaseQualityIDs[value - 1];
            }
            m_QualitySprite.spriteName = qualityName;
            m_QualitySprite.enabled = (string.IsNullOrEmpty(qualityName) == false);
        }
    }

    /// <summary>
    /// Unlike QualityID this lookup is zero-based: 0 picks InGamePurchaseFlagIDs[0], and a value
    /// equal to the array length already hides the flag.
    /// </summary>
    public int FlagID
    {
        set
        {
            if (m_FlagSprite == null) { return; }
            
            string flagName = null;
            if (value >= 0 && value < UICardIconNameStatics.InGamePurchaseFlagIDs.Length)
            {
                flagName = UICardIconNameStatics.InGamePurchaseFlagIDs[value];
            }
            m_FlagSprite.spriteName = flagName;
            m_FlagSprite.enabled = (string.IsNullOrEmpty(flagName) == false);
        }
    }

    public string ItemNameText
    {
        set
        {
            // Comparing a UnityEngine.Object with true uses Unity's bool conversion, which is
            // false for a missing or destroyed widget.
            if (m_ItemNameTextField == true)
            {
                m_ItemNameTextField.text = value;
            }
        }
    }

    /// <summary>
    /// A positive price writes the number and a same-length run of underscores into the strike
    /// label, e.g. 12.5 gives "12.5" and "____"; zero or a negative price clears both labels
    /// instead.
    /// </summary>
    public float RegularPrice
    {
        set
        {
            if (value > 0)
            {
                // Both labels are required here; if either is missing, a positive price writes
                // nothing at all.
                if (m_RegualrPriceTextField == true && m_RegualrPriceStrikeField == true)
                {
                    string strBackUp = value.ToString();
                    m_RegualrPriceTextField.text = value.ToString();

                    int strLength = strBackUp.Length;
                    char[] anotherName = strBackUp.ToCharArray();
                    for (int i = 0 ; i < strLength ; ++i)
                    {
                        anotherName[i] = '_';
                    }
                    strBackUp = null;
                    strBackUp = new string(anotherName);

                    m_RegualrPriceStrikeField.text = strBackUp;

                    anotherName = null;
                    strBackUp = null;
                }
            }
            else
            {
                // Goes through the RegularPriceText setter so its check on the price label
                // applies.
                RegularPriceText = null;
                if (m_RegualrPriceStrikeField != null)
                {
                    m_RegualrPriceStrikeField.text = string.Empty;
                }
            }
        }
    }

    public string RegularPriceText
    {
        set
        {
            if (m_RegualrPriceTextField == true)
            {
                m_RegualrPriceTextField.text = value;
            }
        }
    }

    public int RegularPriceMoneyType
    {
        set
        {
            // Types 1 to 3 show a currency icon and hide the coin label; type 4 hides the icon and
            // shows "$" in the label; any other value leaves both untouched. Neither branch
            // re-enables what the other hid.
            if (value > 0 && value <= (int)ENMoneyType.MONEY_TYPE_CONSUM && m_RegualrPriceSprite != null)
            {
                m_RegualrPriceCoinLabel.enabled = false;
                m_RegualrPriceSprite.spriteName = m_MoneyTypeIconNameList[value - 1];
            }
            else if (value == (int)ENMoneyType.MONEY_TYPE_REAL_DOLLAR)
            {
                m_RegualrPriceSprite.enabled = false;
                m_RegualrPriceCoinLabel.text  = "$"; 
            }
        }
    }
    /// <summary>
    /// Overwrites the coin label directly, e.g. to replace the "$" that type 4 writes.
    /// </summary>
    public string RegualrPriceCoinLabel
    {
        set
        {
            m_RegualrPriceCoinLabel.text = value;
        }
    }
    /// <summary>
    /// Writes the number as is; unlike RegularPrice there is no special case for zero or negatives.
    /// </summary>
    public float ActualPrice
    {
        set
        {
            if (m_ActualPriceTextField == true)
            {
                m_ActualPriceTextField.text = value.ToString();
            }
        }
    }

    public string ActualPriceText
    {
        set
        {
            if (m_ActualPriceTextField == true)
            {
                m_ActualPriceTextField.text = value;
            }
        }
    }
    
    /// <summary>
    /// Same rules as RegularPriceMoneyType, applied to the actual-price icon and coin label.
    /// </summary>
    public int ActualPriceMoneyType
    {
        set
        {
            if (value > 0 && value <= (int)ENMoneyType.MONEY_TYPE_CONSUM && m_ActualPriceSprite != null)
            {
                m_ActualPriceCoinLabel.enabled = false;
                m_ActualPriceSprite.spriteName = m_MoneyTypeIconNameList[value - 1];
            }
            else if (value == (int)ENMoneyType.MONEY_TYPE_REAL_DOLLAR)
            {
                m_ActualPriceSprite.enabled = false;
                m_ActualPriceCoinLabel.text  = "$"; 
            }
        }
    }

    public string ActualPriceCoinLabel
    {
        set
        {
            m_ActualPriceCoinLabel.text = value;
        }
    }
    
    /// <summary>
    /// Writes the number's text into the same label DescriptionText uses, so whichever setter runs
    /// last decides the text.
    /// </summary>
    public int Description
    {
        set
        {
            if (m_DescriptionTextField == true)
            {
                m_DescriptionTextField.text = value.ToString();
            }
        }
    }
    
    public string DescriptionText
    {
        set
        {
            if (m_DescriptionTextField == true)
            {
                m_DescriptionTextField.text = value;
            }
        }
    }
    
    public GameObject BuyButton { get { return m_BuyButton; } }

    public int ProductID
    {
        get
        {
            return m_iProductID;
        }
        set
        {
            m_iProductID = value;
        }
    }
    #endregion


    /// <summary>
    /// Also toggles the regular price's strike label, so the crossed-out look appears only
    /// alongside an actual price. Setting true re-enables the actual-price icon and coin label, so
    /// call it before ActualPriceMoneyType or the hidden one reappears.
    /// </summary>
    public bool HasActualPrice
    {
        set
        {
            if (m_ActualPriceTitleTextField != null)
            {
                m_ActualPriceTitleTextField.enabled = value;
            }
            if (m_ActualPriceTextField != null)
            {
                m_ActualPriceTextField.enabled = value;
            }
            if (m_RegualrPriceStrikeField != null)
            {
                m_RegualrPriceStrikeField.enabled = value;
            }
            if (m_ActualPriceSprite != null)
            {
                m_ActualPriceSprite.enabled = value;
            }
            if (m_ActualPriceCoinLabel != null)
            {
                m_ActualPriceCoinLabel.enabled = value;
            }
        }
    }
}
