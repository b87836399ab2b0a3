/*
 * Displays one card in large form (portrait, quality frame, element badge, level and a tip text),
 * backed by a CCardData that the properties both write to and render from. Setting CardID loads
 * the portrait through a UIIconTextureLoader and picks the quality and element sprites from the
 * character table. Setting LV reads the same table entry, so CardID must be set before LV. Clear
 * resets every field to its empty value in that order. Drags are forwarded to the card page
 * manager, and clicks go to a caller-supplied handler.
 */
using UnityEngine;
using System.Text;

public class CUIBigCardItem : MonoBehaviour
{
    /// <summary>
    /// Tip text mode for MechType: None clears the text, and each of the other two shows its own
    /// UIContent text.
    /// </summary>
    public enum UIType
    {
        None            = 0,
        MainMech        = 1,
        MaterialMech    = 2,
    }

    public delegate void CardItemClickHandler( GameObject sender );

    // PUBLIC 變數
    public UICardPageManager    cardPageManager;
    /// <summary>
    /// Called by OnClick with this card's GameObject; may be left null, in which case clicks do
    /// nothing.
    /// </summary>
    public CardItemClickHandler fpCardItemClickHandler;

    // PRIVATE 變數
    protected CCardData     m_cardData;

    /// <summary>
    /// Looked up by name with Shader.Find, which returns null when the shader is not available.
    /// </summary>
    protected Shader        m_normalShader;
    protected Shader        m_grayScaleShader;

    protected Transform     m_tfLV;
    protected GameObject    m_goCardSprite;

    protected UITexture     m_txeCardSprite;
    protected UILabel       m_lblLV;
    protected UISprite      m_sptQuality;
    protected UISprite      m_sptType;

    private UILabel         m_lblTipText;
    private UIType          m_mechType;


    // 設定函式與更新函式
	private void Awake()
	{
        m_normalShader      = Shader.Find( "Unlit/Transparent Colored" );
        m_grayScaleShader   = Shader.Find( "NGUICustom/GrayScale" );

        m_goCardSprite      = gameObject.transform.Find( "1CardSprite" ).gameObject;

        m_txeCardSprite     = gameObject.transform.Find( "1CardSprite" ).GetComponent<UITexture>();
        m_sptQuality        = gameObject.transform.Find( "3Quality" ).GetComponent<UISprite>();

        m_tfLV              = gameObject.transform.Find( "4LV" );
        m_lblLV             = gameObject.transform.Find( "4LV/Text" ).GetComponent<UILabel>();

        m_sptType           = gameObject.transform.Find( "5Type" ).GetComponent<UISprite>();
        m_lblTipText        = gameObject.transform.Find( "6TipText" ).GetComponent<UILabel>();


        // Every property reads and writes this object, so it must exist before any setter runs; it
        // starts with -1 IDs and levels.
        m_cardData          = new CCardData();

        m_mechType          = UIType.None;
	}

	public string UUID
	{
		get
		{
			return m_cardData.m_sUUID;
		}
		set
		{
			m_cardData.m_sUUID = value;
		}
	}

	public virtual int CardID
	{
		get
		{
			return m_cardData.m_iCardID;
		}
		set
		{
			m_cardData.m_iCardID = value;

			// Only IDs above 0 count as a card; 0 or a negative ID takes the empty branch and
			// skips every table lookup.
			if ( m_cardData.m_iCardID > 0 )
			{    // 卡牌
				m_goCardSprite.SetActive( true );

				// 卡牌圖片
				UIIconTextureLoader iconLoader = m_goCardSprite.AddComponent<UIIconTextureLoader>();

				// OnIconLoaded resizes the portrait once the texture arrives. The icon ID is the
				// table's icon name with "_H" appended, so an icon named "A01" loads "A01_H".
				iconLoader.OnIconLoaded = OnIconLoaded;
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendFormat( "{0}_H", CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sIcon );
				iconLoader.UIIconID = stringBuilder.ToString();
				stringBuilder = null;

				// 卡牌品質
				m_sptQuality.enabled = true;
				// Quality values 1 to 5 each pick a frame sprite; any other value hides the frame
				// through the default case.
				int iQuality = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iQuality;

				switch ( iQuality )
				{
                    case 1:
                        m_sptQuality.spriteName = "m14_p15";
                        break;

                    case 2:
                        m_sptQuality.spriteName = "m14_p16";
                        break;

                    case 3:
                        m_sptQuality.spriteName = "m14_p17";
                        break;

                    case 4:
                        m_sptQuality.spriteName = "m14_p14";
                        break;

                    case 5:
                        m_sptQuality.spriteName = "m14_p13";
                        break;

                    default:
                        m_sptQuality.enabled = false;
                        break;
				}

				// 卡牌類型
				if ( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1 )
				{    // 機體
					m_sptType.enabled = true;
					// Only character type 1 shows the element badge. Element values 1 to 3 select
					// a sprite; other values leave spriteName as it was.
					int iMainElemnet = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMainElement;

					switch ( iMainElemnet )
					{
                        case 1:
                            m_sptType.spriteName = "m14_p08";
                            break;

                        case 2:
                            m_sptType.spriteName = "m14_p07";
                            break;

                        case 3:
                            m_sptType.spriteName = "m14_p06";
                            break;
					}
				}
				else
				{    // 特兵
					m_sptType.enabled = false;
				}
			}
			else
			{    // 沒有牌
				// Hides all three visuals; the level display is handled separately by the LV
				// setter.
				m_goCardSprite.SetActive( false );
				m_sptQuality.enabled = false;
				m_sptType.enabled = false;
			}
		}
	}

	public virtual int LV
	{
		get
		{
			return m_cardData.m_iLV;
		}
		set
		{
			// The table lookup below uses the current CardID, so CardID must hold a valid ID
			// whenever LV is above 0; LV of 0 or below only hides the level, with no lookup.
			m_cardData.m_iLV = value;

			if ( m_cardData.m_iLV > 0 )
			{    // 有等級
				if ( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1 )
				{    // 機體
					m_tfLV.gameObject.SetActive( true );

					// Below the max level, UIContent(5007) is used as a format string with the
					// level as {0}; at or above the max, the fixed UIContent(5021) text is shown
					// instead. With a max of 50, LV 49 is formatted and LV 50 shows the fixed
					// text.
					if ( m_cardData.m_iLV < CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMaxLevel )
					{
						StringBuilder stringBuilder = new StringBuilder();
						stringBuilder.AppendFormat( CDaemon<CommonData>.Instance.UIContent( 5007 ), m_cardData.m_iLV );
						m_lblLV.text = stringBuilder.ToString();
					}
					else
					{
						m_lblLV.text = CDaemon<CommonData>.Instance.UIContent( 5021 );
					}
				}
				else
				{    // 特兵
					m_tfLV.gameObject.SetActive( false );
				}
			}
			else
			{    // 沒有卡牌
				m_tfLV.gameObject.SetActive( false );
			}
		}
	}

    public int SkillLV
    {
        get
        {
            return m_cardData.m_iSkillLV;
        }
        set
        {
            m_cardData.m_iSkillLV = value;
        }
    }

    public int Exp
    {
        get
        {
            return m_cardData.m_iExp;
        }
        set
        {
            m_cardData.m_iExp = value;
        }
    }

    public UIType MechType
    {
        get
        {
            return m_mechType;
        }
        set
        {
            m_mechType = value;

            if ( m_mechType == UIType.None )
            {
                m_lblTipText.text = string.Empty;
            }
            else if ( m_mechType == UIType.MainMech )
            {
                m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7001 );
            }
            else if ( m_mechType == UIType.MaterialMech )
            {
                m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7002 );
            }
        }
    }

	/// <summary>
	/// Returns the live object rather than a copy, so changes made through it skip the setters and
	/// do not refresh the visuals.
	/// </summary>
	public CCardData CardData
	{
		get
		{
			return m_cardData;
		}
	}

    /* 關閉物件 */
    public void Clear()
    {
		// CardID is reset before LV, and LV -1 takes the branch with no table lookup, so clearing
		// never reads the character table.
		UUID		= string.Empty;
		CardID		= -1;
		LV			= -1;
		SkillLV		= -1;
        Exp         = -1;

        MechType	= UIType.None;
    }

	// 卡牌滑動事件
	private void OnDrag( Vector2 v2 )
	{
		// Passes the drag delta on, so the page manager also receives drags that start on this
		// card.
		if ( cardPageManager != null )
		{
			cardPageManager.OnDrag( v2 );
        }
	}

    private void OnClick()
    {
        if ( fpCardItemClickHandler != null )
        {
            fpCardItemClickHandler.Invoke( gameObject );
        }
    }
    
	/// <summary>
	/// Icon讀完豐
	/// </summary>
	/// <param name="sender"></param>
	private void OnIconLoaded( UIIconTextureLoader sender )
	{
		// Fixes the portrait at 163 by 163 units once its texture is ready.
		sender.transform.localScale = new Vector3( 163f, 163f, 1f );
    }

    private void OnDestroy()
    {
        m_cardData      = null;
        MRelease.ClearAllObjectPoint( this );
    }
}
