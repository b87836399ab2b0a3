/*
 * Shows one card slot on the team arrangement screen and lets one slot hand its card to another.
 * Awake requires CardItem and the background sprite, and the component destroys itself if either
 * is missing. IsFlagged marks a slot as a drop target by turning its background green. MoveCardTo
 * copies the icon and Parameter to the target slot, then raises the move-in and move-out events.
 * Clicks can pass through guide handlers before reaching OnCardClick, and the display setters work
 * like those of the sold-card container.
 */
using UnityEngine;

/// <summary>
/// チーム編成画面用カードコンテナ.
/// </summary>
public class UITeamArrangeCardContainer : UICardContainer
{
	/// <summary>
	/// The card scale.
	/// </summary>
	public Vector2 m_CardScale = new Vector2(95, 95);

	/// <summary>
	/// Hookすかどうか.
	/// </summary>
	public TriggerClickHandler triggerClickHandler = null;
	/// <summary>
	/// Hookすかどうか.
	/// </summary>
	public HookClickHandler hookClickHandler = null;
	/// <summary>
	/// Hookすかどうか.
	/// </summary>
	public DropItemClickHandler dropItemClickHandler = null;

	/// <summary>
	/// カードを移動する時のデリゲート.
	/// </summary>
	public delegate void	DelegateEvent(UITeamArrangeCardContainer sender);
	/// <summary>
	/// Receives the clicked container's GameObject.
	/// </summary>
	public delegate void	DropItemClickHandler(GameObject sender);
	public DelegateEvent OnCardMoveIn = null;
	public DelegateEvent OnCardMoveOut = null;
	public DelegateEvent OnCardStartDrag = null;
	public DelegateEvent OnCardClick = null;
	public DelegateEvent OnCardLoaded = null;

	[SerializeField]
	protected UISprite		m_Background;			//  背景
	[SerializeField]
	protected UISprite 		m_QualitySprite;		//  品質
	[SerializeField]
	protected UISprite		m_LevelBackgroundSprite;//  レベルの背景
	[SerializeField]
	protected UISprite		m_ElementSprite;		//  属性
	[SerializeField]
	protected UILabel 		m_LevelTextField;		//  レベル
	[SerializeField]
	protected UILabel 		m_StateTextField;		//  コスト
	[SerializeField]
	protected UISprite 		m_JobSprite;

	//  コンテナのフラグ
	protected bool m_FlagAsDropContainer = false;
	
	/// <summary>
	/// The background is required because IsFlagged writes its color without a null check.
	/// </summary>
	private void Awake()
	{
		if (CardItem == null)
		{
			Debug.LogError("unassign CardItem, self destroy");
			Destroy(this);
		}
		else if (m_Background == null)
		{
			Debug.LogError("unassign Background, self destroy");
			Destroy(this);
		}
		else
		{
			_GetCardImage();
			mDragByte = (byte)ContainerType.Drag;
			mDropByte = (byte)ContainerType.Drop;
		}
	}
	private void OnDestroy()
	{
		mCardWidget = null;
		CardItem = null;
		m_Background = null;
		m_QualitySprite = null;
		m_LevelBackgroundSprite = null;
		m_ElementSprite = null;
		m_LevelTextField = null;
		m_JobSprite = null;
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// The guide handlers run only when GetNewGuide returns non-null. If triggerClickHandler
	/// returns true, the click stops there and OnCardClick is not raised. Otherwise the drop-item
	/// and hook handlers run, then OnCardClick.
	/// </summary>
	private void OnClick()
	{
		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			bool clickHandled = false;
			if(triggerClickHandler!=null){
				clickHandled = triggerClickHandler(this.gameObject);
			}
			if(clickHandled){
                return;
            }
			if(dropItemClickHandler!=null){
				dropItemClickHandler(this.gameObject);
			}
			if(hookClickHandler!=null){
				hookClickHandler();
            }
		}

        if (OnCardClick != null)
		{
			OnCardClick(this);
		}
	}

	void OnPress(bool bPress)
	{
		
	}

	/// <summary>
	/// ドロップしたら.
	/// </summary>
	/// <param name="sender">ドラッグしたUIアイコン</param>
	protected override void _CardDragTo(UIDragCard sender, UICardContainer destinationContainer)
	{
		//  自分のドラッグ＆ドロップは禁止
	}

	/// <summary>
	/// 他コンテナにドロップしたら.
	/// </summary>
	/// <param name="destinationContainer">ドロップ先のコンテナ</param>
	public void MoveCardTo(UITeamArrangeCardContainer destinationContainer)
	{
		// A null target, this same slot or a target that disallows drops cancels the move.
		// Cancelling restores this card to white and not grayscaled. Otherwise IconID is copied
		// before OnCardMoveIn runs, and Parameter only after it. A move-in listener therefore sees
		// the new icon but the target's old Parameter. OnCardMoveOut on this slot is raised last.
		if (destinationContainer == null 
		    || destinationContainer == this
		    || !destinationContainer.AllowDrop)
		{
			CardColor = Color.white;
			CardGrayScaled = false;
			return;
		}
		
		destinationContainer.IconID = IconID;
		if (destinationContainer.OnCardMoveIn != null)
		{
			destinationContainer.OnCardMoveIn(destinationContainer);
		}
		
		destinationContainer.Parameter = Parameter;
		
		//  ドロップ元のカードを削除
		if (OnCardMoveOut != null)
		{
			OnCardMoveOut(this);
		}
	}
	
	/// <summary>
	/// コンテナのフラグ(ドロップ可能かどうかの判断するための)
	/// </summary>
	public bool IsFlagged
	{
		// True turns the background green and false turns it white. The stored flag is what the
		// getter returns.
		set
		{
			m_FlagAsDropContainer = value;
			if (value){
				m_Background.color = Color.green;
				
			}else{
				m_Background.color = Color.white;
			}
		}
		get
		{
			return m_FlagAsDropContainer;
		}
	}
	
	/// <summary>
	/// 品質.
	/// </summary>
	public int QualityID
	{
		set
		{
			if (m_QualitySprite == null) return;
			
			string qualitySpriteName = null;
			// The ID is 1-based, as in QualityID of the sold container. An ID out of range hides
			// the quality sprite.
			if (value - 1 >= 0 && value - 1 < UICardIconNameStatics.TeamArrangeQualityIDs.Length)
			{
				qualitySpriteName = UICardIconNameStatics.TeamArrangeQualityIDs[value - 1];
			}
			m_QualitySprite.spriteName = qualitySpriteName;
			
			if (string.IsNullOrEmpty(qualitySpriteName))
			{
				m_QualitySprite.enabled = false;
			}
			else
			{
				m_QualitySprite.enabled = (true);
			}
		}
	}

	/// <summary>
	/// レベル.
	/// </summary>
	public int Level
	{
		set
		{
			if (m_LevelBackgroundSprite == null) return;
			if (m_LevelTextField == null) return;
			// Zero or below hides the level. Otherwise 5 is shown as "LV05".
			if (value <= 0)
			{
				m_LevelBackgroundSprite.enabled = false;
				m_LevelTextField.enabled = (false);
				m_LevelTextField.text = string.Empty;
			}
			else
			{
				m_LevelBackgroundSprite.enabled = true;
				m_LevelTextField.enabled = true;
				m_LevelTextField.text = "LV" + value.ToString("00");
			}
		}
	}

	/// <summary>
	/// レベルの文字列の設定.
	/// </summary>
	public string LevelText
	{
		set
		{
			if (m_LevelBackgroundSprite == null) return;
			if (m_LevelTextField == null) return;
			if (string.IsNullOrEmpty(value))
			{
				m_LevelBackgroundSprite.enabled = false;
				m_LevelTextField.enabled = (false);
				m_LevelTextField.text = string.Empty;
			}
			else
			{
				m_LevelBackgroundSprite.enabled = true;
				m_LevelTextField.enabled = true;
				m_LevelTextField.text = value;
			}
		}
	}

	/// <summary>
	/// 属性.
	/// </summary>
	public int ElementID
	{
		set
		{
			if (m_ElementSprite == null) return;
			string elementSpriteName = null;
			// Same 1-based lookup against the element table. An ID out of range hides the sprite.
			if (value - 1 >= 0 && value - 1 < UICardIconNameStatics.TeamArrangeElementIDs.Length)
			{
				elementSpriteName = UICardIconNameStatics.TeamArrangeElementIDs[value - 1];
			}
			m_ElementSprite.spriteName = elementSpriteName;
			if (string.IsNullOrEmpty(elementSpriteName))
			{
				m_ElementSprite.enabled = false;
			}
			else
			{
				m_ElementSprite.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// 仕事.
	/// </summary>
	/// <value>The job.</value>
	public string Job
	{
		set
		{
			if ( m_JobSprite==null ) return;
			if ( string.IsNullOrEmpty(value) ){
				m_JobSprite.enabled = false;
			}else{
				// Appends "_s" to the job name. An empty job only disables the sprite.
				m_JobSprite.spriteName = value + "_s";
				m_JobSprite.enabled = true;
			}
		}
	}

	/// <summary>
	/// Icons the I.
	/// </summary>
	public override string IconID
	{
		get
		{
			return base.IconID;
		}
		set
		{
			// Same flow as the sold container, except that a loaded texture without a listener
			// takes m_CardScale instead of a fixed 95x95.
			if (mIconID == value) return;
			mIconID = value;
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
				UIIconTextureLoader loader = CardItem.AddComponent<UIIconTextureLoader>();
				loader.OnIconLoaded = (UIIconTextureLoader a) =>
				{
					if (OnCardLoaded != null)
					{
						OnCardLoaded(this);
					}
					else
					{
                        loader.UIIconTexture.cachedTransform.localScale = m_CardScale;
                    }
				};
				loader.GrayScaled = CardGrayScaled;
				loader.UIIconID = value;
			}
		}
	}
	
	/// <summary>
	/// State.
	/// </summary>
	/// <value>The state text.</value>
	public	string				StateText{ 
		set
		{ 
			// The text is written exactly as given, including empty, and is skipped only when the
			// label is missing.
			if(m_StateTextField==null){
				return;
			}
			m_StateTextField.text = value;
		} 
	}
}
