/*
 * Shows one unit card in the battle formation UI: level, attack and HP labels, a state label, and
 * a card icon drawn either from a sprite or from a texture loaded on the CardItem object. Setting
 * Dead or TerrainError re-runs CheckStateText and CheckStateImage, which write the state label,
 * restart its alpha tween and gray the card. Clicks go out through OnCardClick. When AllowDrag is
 * on, a drag spawns a separate drag card under UIBattleFormationDragCardRoot and hands the touch
 * to it. KeyText and PositionIndex only hold values for other code.
 */
using UnityEngine;

public class UIBattleFormationCardContainer : UICardContainer
{
    public UICardContainer.DelegateEvent OnCardClick;
    public UICardContainer.DelegateEvent OnCardLoaded;

    [SerializeField]
    private UILabel m_LvTextField;
    [SerializeField]
    private UILabel m_AttackTextField;
    [SerializeField]
    private UILabel m_HpTextField;
    [SerializeField]
    private UILabel m_StateTextField;
    private TweenAlpha m_StateTextTweenAlpha;
    [SerializeField]
    private UIImageButton m_ImageButton;
    [SerializeField]
    private GameObject m_JobIcon;
    [SerializeField]
    private GameObject m_MainElementIcon;
    /// <summary>
    /// Dead and terrain-error flags: either one grays the card and fills the state label, and the
    /// dead text wins the label when both are set.
    /// </summary>
    private bool bDead;
    private bool bTerrainError;

    private string m_sRobotKey = string.Empty;
    private int m_iPositionIndex = -1;


    /// <summary>
    /// Each serialized reference is required: a missing one logs and destroys only this component,
    /// not its GameObject, and skips the set-up below.
    /// </summary>
    void Awake()
    {
        if (CardItem == null)
        {
            Debug.LogError("unassign CardItem, self destroy");
            GameObject.Destroy(this);
            return;
        }

        if (m_StateTextField == null)
        {
            Debug.LogError("unassign StateTextField, self destroy");
            GameObject.Destroy(this);
            return;
        }

        if (m_LvTextField == null)
        {
            Debug.LogError("unassign LvTextField, self destroy");
            GameObject.Destroy(this);
            return;
        }

        if (m_AttackTextField == null)
        {
            Debug.LogError("unassign AttackTextField, self destroy");
            GameObject.Destroy(this);
            return;
        }

        if (m_HpTextField == null)
        {
            Debug.LogError("unassign HpTextField, self destroy");
            GameObject.Destroy(this);
            return;
        }

        if (m_ImageButton == null)
        {
            Debug.LogError("unassign ImageButton, self destroy");
            GameObject.Destroy(this);
            return;
        }

        if (m_JobIcon == null)
        {
            Debug.LogError("unassign JobIcon, self destroy");
            GameObject.Destroy(this);
            return;
        }

        if (m_MainElementIcon == null)
        {
            Debug.LogError("unassign MainElementIcon, self destroy");
            GameObject.Destroy(this);
            return;
        }

        // Runs after the checks, so the state label exists. This first call also creates the
        // label's TweenAlpha through _StateTextTweenAlpha and leaves it opaque, since both flags
        // start false.
        CheckStateText();
        _GetCardImage();

        mDragByte = (byte)ContainerType.Drag;
        mDropByte = (byte)ContainerType.Drop;
    }

    void OnDestroy()
    {
        mCardWidget = null;
        CardItem = null;
        m_StateTextField = null;
        m_LvTextField = null;
        m_AttackTextField = null;
        m_HpTextField = null;
        m_ImageButton = null;
        m_JobIcon = null;
        m_MainElementIcon = null;

        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        // OnDrag reads UIBattleFormationDragCardRoot.Instance without a null check, so a draggable
        // card with no root removes itself here.
        if(AllowDrag && UIBattleFormationDragCardRoot.Instance == null)
        {
            Debug.LogError("unassign UIBattleFormationDragCardRoot.Instance, self destroy");
            GameObject.Destroy(this);
            return;
        }
    }


    /// <summary>
    /// 切換至戰鬥介面時 用
    /// </summary>
    public void SetPosition()
    {
        // Sets the card widget to scale 150 and y -37 for the battle screen; the drag card built
        // in OnDrag gets the same scale but y +37.
        CardWidget.cachedTransform.localScale = new Vector2(150, 150); // 128 => 150
        Vector3 v3 = CardWidget.cachedTransform.localPosition;
        v3.y = -37; // -30 => -37
        CardWidget.cachedTransform.localPosition = v3;
    }


    void OnPress(bool bPress)
    {

    }

    void OnClick()
    {
        if (OnCardClick != null)
            OnCardClick(this);
    }

    void OnDrag(Vector2 delta)
    {
        if (AllowDrag)
        {
            // The drag card copies this card's grayscale state and icon ID so it looks like the
            // card being dragged.
            GameObject goDragCard = UIBattleFormationDragCardRoot.Instance.CreateDragCard();
            UIDragCard dragCard = goDragCard.GetComponent<UIDragCard>();
            // The callback is attached before CardID is set below; once the drag card reports its
            // icon loaded, its widget gets scale 150 and y 37.
            dragCard.OnCardLoad = delegate(UIDragCard soure)
            {
                dragCard.CardWidget.cachedTransform.localScale = new Vector2(150, 150); // 128 => 150
                Vector3 v3 = dragCard.CardWidget.cachedTransform.localPosition;
                v3.y = 37; // 30 => 37
                dragCard.CardWidget.cachedTransform.localPosition = v3;
            };
            dragCard.CardGrayScaled = this.CardGrayScaled;
            dragCard.CardID = this.IconID;
            // Pointing NGUI's current touch at the drag card sends the rest of this drag gesture
            // to that object instead of this container.
            UICamera.currentTouch.current = goDragCard;
            UICamera.currentTouch.pressed = goDragCard;
            UICamera.currentTouch.dragged = goDragCard;
            // The drop is reported back to this container through _CardDragTo, and OnPress(true)
            // puts the drag card into its pressed state before OnCardStartDrag fires.
            dragCard.OnCardDropTo = _CardDragTo;
            dragCard.OnPress(true);


            if (OnCardStartDrag != null)
                OnCardStartDrag(this);
        }
    }

    void CheckStateText()
    {
        // Cleared first so the label ends empty when neither flag is set; with both set, the dead
        // text (8010) is chosen over the terrain text (8011).
        StateText = "";
        if (bDead)
        {
            StateText = CDaemon<CommonData>.Instance.UIContent(8010);
        }
        else if (bTerrainError)
        {
            StateText = CDaemon<CommonData>.Instance.UIContent(8011);
        }

        // Tween
        if (_StateTextTweenAlpha != null)
        {
            // Error states blink the label by ping-ponging alpha from 0 to 1; the normal state
            // plays once from 1 to 1, holding it fully visible. Reset then Play(true) restart the
            // tween from its start on every call.
            if (bDead || bTerrainError)
            {
                _StateTextTweenAlpha.style = UITweener.Style.PingPong;
                _StateTextTweenAlpha.from = 0;
                _StateTextTweenAlpha.to = 1;
            }
            else
            {
                // Loop不正確被過渡使用
                _StateTextTweenAlpha.style = UITweener.Style.Once;
                _StateTextTweenAlpha.from = 1;
                _StateTextTweenAlpha.to = 1;
            }

            _StateTextTweenAlpha.Reset();
            _StateTextTweenAlpha.Play(true);
        }
    }

    void CheckStateImage()
    {
        if (bDead || bTerrainError)
        {
            CardGrayScaled = true;
        }
        else
        {
            CardGrayScaled = false;
        }
    }

    #region Property
    /// <summary>
    /// Lazily adds a TweenAlpha to the state label's GameObject on first access and caches it;
    /// returns null if the state label is unassigned.
    /// </summary>
    protected TweenAlpha _StateTextTweenAlpha
    {
        get
        {
            if (m_StateTextTweenAlpha == null && m_StateTextField != null)
            {
                m_StateTextTweenAlpha = m_StateTextField.gameObject.AddComponent<TweenAlpha>();
            }

            return m_StateTextTweenAlpha;
        }
    }

    /// <summary>
    /// These text setters drop the write when their label is missing; Unity's overloaded bool test
    /// also treats a destroyed label as missing, and OnDestroy nulls them.
    /// </summary>
    public string LvText
    {
        set
        {
            if (m_LvTextField)
            {
                m_LvTextField.text = value;
            }
        }
    }

    public string AttackText
    {
        set
        {
            if (m_AttackTextField)
            {
                m_AttackTextField.text = value;
            }
        }
    }

    public string HpText
    {
        set
        {
            if (m_HpTextField)
            {
                m_HpTextField.text = value;
            }
        }
    }

    public UILabel LvTextField
    {
        get
        {
            return m_LvTextField;
        }
    }

    public UILabel AttackTextField
    {
        get
        {
            return m_AttackTextField;
        }
    }

    public UILabel HpTextField
    {
        get
        {
            return m_HpTextField;
        }
    }

    public string StateText
    {
        set
        {
            if (m_StateTextField)
            {
                m_StateTextField.text = value;
            }
        }
    }

    public UIImageButton ImageButton
    {
        get
        {
            return m_ImageButton;
        }
    }

    public GameObject JobIcon  
    {
        get
        {
            return m_JobIcon;
        }
    }

    public GameObject MainElementIcon
    {
        get
        {
            return m_MainElementIcon;
        }
    }

    /// <summary>
    /// Every set, even to the same value, rewrites the state label, restarts its tween and
    /// reapplies grayscale.
    /// </summary>
    public bool Dead
    {
        get
        {
            return bDead;
        }
        set
        {
            bDead= value;
            CheckStateText();
            CheckStateImage();
        }
    }

    public bool TerrainError
    {
        get
        {
            return bTerrainError;
        }
        set
        {
            bTerrainError = value;
            CheckStateText();
            CheckStateImage();
        }
    }

    /// <summary>
    /// formation json DataName
    /// </summary>
    public string KeyText
    {
        get
        {
            return m_sRobotKey;
        }
        set
        {
            m_sRobotKey = value;
        }

    }

    public int PositionIndex
    {
        get
        {
            return m_iPositionIndex; 
        }
        set
        {
            m_iPositionIndex = value;
        }
    }

    public override string IconID
    {
        get
        {
            return base.IconID;
        }
        set
        {
            // Returns early when the ID is unchanged, so repeating an ID neither reloads the icon
            // nor recomputes grayscale here; null and an empty string still count as different.
            if (mIconID == value)
            {
                return;
            }
            mIconID = value;


            // With a card sprite the ID is used as a sprite name: empty or null hides the sprite,
            // and MakePixelPerfect resizes the widget to the sprite's own size.
            if (CardUISprite != null)
            {
                CardUISprite.spriteName = mIconID;

                if (string.IsNullOrEmpty(mIconID))
                {
                    CardUISprite.enabled = false;
                }
                else
                {
                    CardUISprite.enabled = true;
                }
                CardUISprite.MakePixelPerfect();
            }
            else
            {
                // Without a sprite, the texture loader on CardItem is reused if present. Its load
                // callback is attached only when the loader is first added here, so later ID
                // changes keep that first callback.
                UIIconTextureLoader loader = CardItem.GetComponent<UIIconTextureLoader>();
                if (loader == null)
                {
                    loader = CardItem.AddComponent<UIIconTextureLoader>();
                    // When loaded, a listener on OnCardLoaded takes over sizing; with no listener
                    // the texture falls back to 128 by 128.
                    loader.OnIconLoaded = delegate(UIIconTextureLoader return_loader) {
                        if (OnCardLoaded != null)
                        {
                            OnCardLoaded(this);
                        }
                        else
                        {
                            loader.UIIconTexture.cachedTransform.localScale = new Vector2(128, 128);
                        }
                    };
                }
                // Grayscale is set from the flags before the ID is passed, so the loader receives
                // the current state together with the icon.
                CardGrayScaled = bDead || bTerrainError;
                loader.GrayScaled = CardGrayScaled;
                loader.UIIconID = value;
            }
        }
    }
    #endregion    
}
