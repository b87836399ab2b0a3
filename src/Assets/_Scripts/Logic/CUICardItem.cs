/*
 * Displays one card slot in a list (portrait, quality, job, element, level and a tip text), with
 * its values held in a CCardData. The CardID and LV setters update the visuals from the character
 * table, and LV needs CardID to be set first. MechType and componentType choose the tip text. When
 * EdgeFlash is on, clicking an empty slot makes the tip text blink, which Update toggles every
 * half second until another click or a new CardID stops it. Clicks may first be consumed by the
 * tutorial trigger handler, then go to the caller's handler and, during the tutorial, to the hook
 * handler.
 */
using UnityEngine;
using System.Text;

public class CUICardItem : MonoBehaviour
{
	public enum UIType
	{
		None,
		MainMech,
		MaterialMech,
		/// <summary>
		/// CardPairGroup appears only as a MechType tip text; the componentType checks test only
		/// MainMech and MaterialMech.
		/// </summary>
		CardPairGroup,
	}

	public delegate void CardItemClickHandler( GameObject sender );

	// PUBLIC 變數
	public TriggerClickHandler	 triggerClickHandler;
	public HookClickHandler	 hookClickHandler;
	public UICardPageManager	cardPageManager;
	/// <summary>
	/// Chooses which tip texts and blink prompts this slot uses in CardID, Start, OnClick and
	/// OnEdgeFlash.
	/// </summary>
	public UIType				componentType;
	public CardItemClickHandler fpCardItemClickHandler;

	// PRIVATE 變數
	protected CCardData		m_cardData;

	protected Transform		m_tfLV;

	protected UISprite		m_sptBackground;
	protected GameObject	m_goCardSprite;
	protected UITexture		m_txeCardSprite;
	protected UISprite		m_sptOutEdge;
	protected UILabel		m_lblLV;
	protected UISprite		m_sptQuality;
	protected UISprite		m_sptType;
	protected UISprite		m_sptJob;

	private UILabel 		m_lblTipText;

	private UIType			m_mechType;

	/// <summary>
	/// Turns on click-to-blink; only OnClick checks it, and OnEdgeFlash ignores it.
	/// </summary>
	private bool			m_bEdgeFlash;
	/// <summary>
	/// Stored so that OnIconLoaded can apply gray scale to icons that finish loading later.
	/// </summary>
	private bool			m_bCardPairGroup;

	/// <summary>
	/// True while the tip text is blinking; Update reads it, and CardID, OnClick and OnEdgeFlash
	/// switch it off.
	/// </summary>
	private bool			m_bUpdateEdgeFlash;
	/// <summary>
	/// Seconds left until the next blink toggle; reset to 0.5 whenever blinking starts or a toggle
	/// happens.
	/// </summary>
	private float			m_fFlashTimer;

	// 設定函式與更新函式
	private void Awake()
	{
		m_sptBackground	= gameObject.transform.Find( "0Background" ).GetComponent<UISprite>();

		m_goCardSprite	= gameObject.transform.Find( "1CardSprite" ).gameObject;
		m_txeCardSprite = gameObject.transform.Find( "1CardSprite" ).GetComponent<UITexture>();
		m_sptOutEdge		= gameObject.transform.Find( "2OutEdge" ).GetComponent<UISprite>();
		m_sptQuality 	= gameObject.transform.Find( "3Quality" ).GetComponent<UISprite>();

		m_tfLV			= gameObject.transform.Find( "4LV" );
		m_lblLV			= gameObject.transform.Find( "4LV/Text" ).GetComponent<UILabel>();

		m_sptType		= gameObject.transform.Find( "5Type" ).GetComponent<UISprite>();
		m_lblTipText	= gameObject.transform.Find( "6TipText" ).GetComponent<UILabel>();

		m_sptJob		= gameObject.transform.Find( "7Job" ).GetComponent<UISprite>();

		m_cardData		= new CCardData();

		m_mechType		= UIType.None;

		m_bEdgeFlash		= false;

		m_bUpdateEdgeFlash	= false;
		m_fFlashTimer		= 0.5f;

		m_bCardPairGroup	= false;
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
			// Compared before storing, so that an unchanged card ID can skip reloading the icon
			// below.
			bool bChanged = m_cardData.m_iCardID != value;	// 卡牌ID有沒有改變
			m_cardData.m_iCardID = value;

			// Any ID assignment stops blinking; the label is re-enabled below in case a blink left
			// it hidden.
			m_bUpdateEdgeFlash = false;

			// 訊息管理者
			if ( componentType == UIType.MainMech )
			{
				if ( m_cardData.m_iCardID > 0 )
				{
					m_lblTipText.text = string.Empty;
				}
				else
				{
					m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7023 );
				}
			}
			else
			{
				m_lblTipText.text = string.Empty;
			}

			m_lblTipText.enabled = true;

			if ( m_cardData.m_iCardID > 0 )
			{    // 卡牌
				// Same ID as before: the tip text was refreshed above, but the portrait, quality,
				// job and type sprites keep their current state.
				if ( !bChanged )
				{
					return;
				}

				m_goCardSprite.SetActive( true );

				// 卡牌圖片
				UIIconTextureLoader iconLoader = m_goCardSprite.AddComponent<UIIconTextureLoader>();
				// OnIconLoaded sizes the portrait and applies gray scale once it loads; the icon
				// ID is the table's icon name plus "_H".
				iconLoader.OnIconLoaded = OnIconLoaded;
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendFormat( "{0}_H", CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sIcon );
				iconLoader.UIIconID = stringBuilder.ToString();
				stringBuilder = null;

				// 卡牌品質
				m_sptQuality.enabled = true;
				// Quality values 1 to 5 each pick a frame sprite; any other value hides the frame.
				int iQuality = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iQuality;

				switch ( iQuality )
				{
				case 1:
					m_sptQuality.spriteName = "M07_p3";
					break;
				case 2:
					m_sptQuality.spriteName = "M07_p4";
					break;
				case 3:
					m_sptQuality.spriteName = "M07_p5";
					break;
				case 4:
					m_sptQuality.spriteName = "M07_p6";
					break;
				case 5:
					m_sptQuality.spriteName = "M07_p7";
					break;
				default:
					m_sptQuality.enabled = false;
					break;
				}

				// 卡牌職業
				m_sptJob.enabled = true;
				// The job sprite name is the table's job string plus "_s", so a job string "X"
				// selects the sprite "X_s".
				string sJobType  = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_sJobTypeString;

				m_sptJob.spriteName = sJobType + "_s";

				// 卡牌類型
				if ( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1 )
				{    // 機體
					// Only character type 1 shows an element badge; element values outside 1 to 3
					// leave spriteName unchanged.
					m_sptType.enabled = true;
					int iMainElemnet = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iMainElement;

					switch ( iMainElemnet )
					{
					case 1:
						m_sptType.spriteName = "M04_p22";
						break;
					case 2:
						m_sptType.spriteName = "M04_p21";
						break;
					case 3:
						m_sptType.spriteName = "M04_p20";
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
				// Empty slot: the portrait and all three badges are hidden.
				m_goCardSprite.SetActive( false );
				m_sptQuality.enabled = false;
				m_sptType.enabled = false;
				m_sptJob.enabled = false;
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
			// The lookups below use the current CardID, so CardID must be valid whenever LV is
			// above 0; LV of 0 or below only hides the level.
			m_cardData.m_iLV = value;

			if ( m_cardData.m_iLV > 0 )
			{    // 有等級
				if ( CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_cardData.m_iCardID].m_iCharacterType == 1 )
				{    // 機體
					m_tfLV.gameObject.SetActive( true );

					// Below the max level, UIContent(5007) is formatted with the level as {0}; at
					// or above the max, the fixed UIContent(5021) text is shown.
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
			else if ( m_mechType == UIType.CardPairGroup )
			{
				m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7012 );
			}
		}
	}

	public bool EdgeFlash
	{
		get
		{
			return m_bEdgeFlash;
		}
		set
		{
			m_bEdgeFlash = value;
		}
	}

	public CCardData CardData
	{
		get
		{
			return m_cardData;
		}
	}

	public bool CardPairGroup
	{
		get
		{
			return m_bCardPairGroup;
		}
		set
		{
			// The flag is stored for icons that load later, and it is also passed to a temporary
			// loader that is added to the portrait object and removed at once with
			// DestroyImmediate.
			m_bCardPairGroup = value;
			UIIconTextureLoader iconLoader = m_goCardSprite.AddComponent<UIIconTextureLoader>();
			iconLoader.GrayScaled = value;
			DestroyImmediate( iconLoader );
		}
	}

	public bool EdgeFlashState
	{
		get
		{
			return m_bUpdateEdgeFlash;
		}
	}

	/// <summary>
	/// MechType is set first, but CardID then rewrites the tip text, so after Clear a MainMech slot
	/// shows UIContent(7023) and any other slot shows nothing. CardID -1 also stops blinking, and
	/// LV -1 avoids the table lookup.
	/// </summary>
	public void Clear()
	{
		MechType		= UIType.None;
		UUID			= string.Empty;
		CardID			= -1;
		LV				= -1;
		SkillLV			= -1;
		Exp				= -1;
		CardPairGroup	= false;
	}

	private void Start()
	{
		// A MainMech slot starts with the empty-slot prompt that CardID also uses for IDs below 1.
		if ( componentType == UIType.MainMech )
		{
			m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7023 );
		}
	}

	private void Update()
	{
		// With the timer at 0.5 and 0.2 second frames, it goes 0.3, 0.1, then -0.1. At that point
		// the label toggles and the timer resets to 0.5, so the text blinks every half second.
		if ( m_bUpdateEdgeFlash && m_fFlashTimer > 0f )
		{
			m_fFlashTimer -= Time.deltaTime;

			if ( m_fFlashTimer <= 0f )
			{
				m_lblTipText.enabled = !m_lblTipText.enabled;
				m_fFlashTimer = 0.5f;
			}
		}
	}

	/// <summary>
	/// Empty here; being virtual, it lets a subclass supply its own icon loading.
	/// </summary>
	public virtual void LoadIcon()
	{
	}

	// 卡牌滑動事件
	private void OnDrag( Vector2 v2 )
	{
		if ( cardPageManager != null )
		{
			cardPageManager.OnDrag( v2 );
		}
	}

	private void OnClick()
	{
		// During the tutorial, the trigger handler sees the click first; if it returns true, the
		// click stops here and none of the steps below run.
		if ( CDaemon<GameApp>.Instance.GetNewGuide() != null )
		{
			bool bRet = false;

			if ( triggerClickHandler != null )
			{
				bRet = triggerClickHandler.Invoke( gameObject );
			}
			if ( bRet )
			{
				return;
			}
		}

		// Blinking is toggled only when EdgeFlash is on. An empty slot (CardID below 1) starts
		// blinking with a prompt chosen by componentType, and a slot that is already blinking
		// stops and gets its normal tip text back. A filled slot that is not blinking is left as
		// it is.
		if ( m_bEdgeFlash )
		{
			if ( !m_bUpdateEdgeFlash )
			{
				if ( CardID < 1 )
				{
					if ( componentType == UIType.MainMech )
					{
						m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7014 );
					}
					else if ( componentType == UIType.MaterialMech )
					{
						m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7013 );
					}

					// Restarts the timer so that the first toggle comes a full half second after
					// the click.
					m_fFlashTimer = 0.5f;
					m_bUpdateEdgeFlash = true;
				}
			}
			else
			{
				m_bUpdateEdgeFlash = false;

				if ( componentType == UIType.MainMech )
				{
					if ( CardID < 1 )
					{
						m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7023 );
					}
					else
					{
						m_lblTipText.text = string.Empty;
					}
				}
				else
				{
					m_lblTipText.text = string.Empty;
				}

				// Re-enabled because blinking may have stopped while the label was hidden.
				m_lblTipText.enabled = true;
			}
		}

		// Runs after the blink handling, whether or not EdgeFlash is set.
		if ( fpCardItemClickHandler != null )
		{
			fpCardItemClickHandler.Invoke( gameObject );
		}

		// The hook runs last, and only while a tutorial is active.
		if ( CDaemon<GameApp>.Instance.GetNewGuide() != null && hookClickHandler != null )
		{
			hookClickHandler();
		}
	}

	/// <summary>
	/// Same blink toggle as in OnClick, but not gated by EdgeFlash and without calling any click
	/// handler.
	/// </summary>
	private void OnEdgeFlash()
	{
		if ( !m_bUpdateEdgeFlash )
		{
			if ( CardID < 1 )
			{
				if ( componentType == UIType.MainMech )
				{
					m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7014 );
				}
				else if ( componentType == UIType.MaterialMech )
				{
					m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7013 );
				}

				m_fFlashTimer = 0.5f;
				m_bUpdateEdgeFlash = true;
			}
		}
		else
		{
			m_bUpdateEdgeFlash = false;

			if ( componentType == UIType.MainMech )
			{
				if ( CardID < 1 )
				{
					m_lblTipText.text = CDaemon<CommonData>.Instance.UIContent( 7023 );
				}
				else
				{
					m_lblTipText.text = string.Empty;
				}
			}
			else
			{
				m_lblTipText.text = string.Empty;
			}

			m_lblTipText.enabled = true;
		}
	}

	/// <summary>
	/// Icon讀完豐
	/// </summary>
	/// <param name="sender"></param>
	private void OnIconLoaded( UIIconTextureLoader sender )
	{
		// Fixes the portrait at 95 by 95 units and applies the stored pair-group gray scale to the
		// newly loaded icon.
		sender.transform.localScale = new Vector3( 95f, 95f, 1f );
		sender.GrayScaled = m_bCardPairGroup;
	}

	private void OnDestroy()
	{
		m_cardData		= null;
		MRelease.ClearAllObjectPoint( this );
	}
}
