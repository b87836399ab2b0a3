/*
 * Shows one card icon in a sold-card list and fills its quality, level, element, job and
 * sold-label widgets from plain values. Awake checks the required references, and the component
 * destroys itself if either one is missing. Each setter looks up a sprite name or formats text,
 * and it hides the widget when no usable value results. IconID either renames an existing card
 * sprite or attaches a texture loader to CardItem, which reports back through OnCardLoaded.
 */
using UnityEngine;

/// <summary>
/// カードの状態 (UISoldCardContainer.CardCondition).
/// </summary>
public enum CardColor
{
	/// <summary>
	/// Compared as an int against the value given to CardCondition.
	/// </summary>
	CardColor_Sold = 1,
}

public class UISoldCardContainer : UICardContainer
{
	/// <summary>
	/// カードを移動する時のデリゲート.
	/// </summary>
	public delegate void	DelegateEvent(UISoldCardContainer sender);
	public readonly DelegateEvent OnCardMoveIn = null;
	public readonly DelegateEvent OnCardMoveOut = null;
	public readonly DelegateEvent OnCardStartDrag = null;
	public DelegateEvent OnCardClick = null;
	public DelegateEvent OnCardLoaded = null;
	
	[SerializeField]
	protected UISprite m_QualitySprite = null;
	[SerializeField]
	protected UISprite m_LevelBackgroundSprite = null;
	[SerializeField]
	protected UISprite m_ElementSprite = null;
	[SerializeField]
	protected UILabel  m_LevelTextField = null;
	[SerializeField]
	protected UILabel  m_SoldTextField = null;
	[SerializeField]
	protected UISprite m_JobSprite = null;
	
	/// <summary>
	/// Destroy(this) removes only this component, not its GameObject. The drag and drop bytes are
	/// set only after both required references are found.
	/// </summary>
	private void Awake()
	{
		if (CardItem == null)
		{
			Debug.LogError("unassign CardItem, self destroy");
            Destroy(this);
		}
		else if (m_SoldTextField == null)
		{
			Debug.LogError("unassign SoldTextField, self destroy");
            Destroy(this);
		}
		else
		{
			_GetCardImage();
			mDragByte = (byte)ContainerType.Drag;
			mDropByte = (byte)ContainerType.Drop;
		}
	}
	/// <summary>
	/// Drops the references to child widgets when the component is destroyed, then passes itself to
	/// MRelease.ClearAllObjectPoint.
	/// </summary>
	private void OnDestroy()
	{
		mCardWidget = null;
		CardItem = null;
		m_QualitySprite = null;
		m_LevelBackgroundSprite = null;
		m_ElementSprite = null;
		m_JobSprite = null;
		m_LevelTextField = null;
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Forwards a click to OnCardClick only when a listener is assigned.
	/// </summary>
	private void OnClick()
	{
		if (OnCardClick != null)
		{
			OnCardClick(this);
		}
	}
	
	private void OnPress(bool bPress)
	{
		
	}
	
	protected override void _CardDragTo(UIDragCard sender, UICardContainer destinationContainer)
	{
		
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
			// The ID is 1-based: value 1 reads index 0. A value of 0, a negative value or a value
			// past the table, such as 6 for a 5-entry table, leaves the name null, which hides the
			// sprite.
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
			// A level of zero or below hides both the label and its background. Otherwise the
			// number is padded to at least two digits, so 7 gives "LV07" and 123 gives "LV123".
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
			// Shows the given text exactly as passed, bypassing the "LV" formatting that Level
			// applies. Null or empty hides the label and its background.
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
			// Uses the same 1-based lookup as QualityID, here against the element table.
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
			// An empty job only disables the sprite and keeps its previous name. Otherwise "_s" is
			// appended, so "knight" becomes "knight_s".
			if ( string.IsNullOrEmpty(value) ){
				m_JobSprite.enabled = false;
			}else{
				m_JobSprite.spriteName = value + "_s";
				m_JobSprite.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// カードの状態.
	/// </summary>
	public int CardCondition
	{
		set
		{
			// The sold state resets the label's z rotation to 0, scales it to 24 and colours it
			// yellow. Any other value scales it to 40 and colours it white, leaving the rotation
			// as it is.
			if (value == (int)global::CardColor.CardColor_Sold)
			{
				//  売却用カードの表示用に変更(回転)
				if (m_SoldTextField)
				{
					Quaternion rot = m_SoldTextField.cachedTransform.localRotation;
					Vector3 euler = rot.eulerAngles;
					euler.z = 0;
					rot.eulerAngles = euler;
					m_SoldTextField.cachedTransform.localRotation = rot;
					
					//  売却用カードの表示用に変更(スケール)
					Vector3 scalse = m_SoldTextField.cachedTransform.localScale;
					scalse = new Vector3(24, 24, 0);
					m_SoldTextField.cachedTransform.localScale = scalse;
					
					m_SoldTextField.color = Color.yellow;
				}
			}
			else
			{
				if (m_SoldTextField)
				{
					//  売却用カードの表示用に変更(スケール)
					Vector3 scalse = m_SoldTextField.cachedTransform.localScale;
					scalse = new Vector3(40, 40, 0);
					m_SoldTextField.cachedTransform.localScale = scalse;
					
					m_SoldTextField.color = Color.white;
				}
			}
		}
	}
	
	/// <summary>
	/// 売却用の文字列.
	/// </summary>
	public string SoldText
	{
		set
		{
			// Writes the text only when the sold label exists.
			if (m_SoldTextField)
			{
				m_SoldTextField.text = value;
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
			// Setting the same ID again does nothing. With a card sprite, the sprite is renamed,
			// hidden when the ID is empty and resized to its pixel size. Without one, each new ID
			// adds another UIIconTextureLoader to CardItem. When the texture loads, OnCardLoaded
			// is called if set; otherwise the texture is scaled to 95x95.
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
						loader.UIIconTexture.cachedTransform.localScale = new Vector2(95f, 95f);
					}
				};
				// The loader copies CardGrayScaled as it is at this moment. This code does not
				// pass later changes of CardGrayScaled on to the loader.
				loader.GrayScaled = CardGrayScaled;
				loader.UIIconID = value;
			}
		}
	}
}
