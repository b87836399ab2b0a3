/*
 * Displays one mail row and reports its delete button and row clicks through two delegates that
 * pass the slot itself. The list controller fills the row through write-only properties.
 */
using UnityEngine;

public class UIMailSlotController : MonoBehaviour
{
	public delegate void DeleteMailEvent( UIMailSlotController sender );
	public delegate void GetDetailMailEvent( UIMailSlotController sender );
	
	public DeleteMailEvent		onDeleteMailEvent;
	public GetDetailMailEvent	onGetDetailMailEvent;

	public GameObject	m_DownloadIcon		= null;
	public GameObject	m_UnreadIcon		= null;
	public GameObject	m_DeleteButton		= null;
	public UILabel		m_UITitle			= null;
	public UILabel		m_UITime			= null;
	public UILabel		m_UIContent			= null;
	public UILabel		m_UIDeleteButtonLabel	= null;

	public int			m_iMailID			= 0;

	void _AssignUIContent()
	{
		m_UIDeleteButtonLabel.text		= CDaemon<CommonData>.Instance.UIContent(25003);
	}

	/// <summary>
	/// Each assignment adds another icon loader to the download icon. Once the icon loads, its
	/// object is scaled to 60 by 60.
	/// </summary>
	public string SenderIcon
	{
		set
		{
			if (m_DownloadIcon != null)
			{
				UIIconTextureLoader loader = m_DownloadIcon.AddComponent<UIIconTextureLoader>();
				loader.OnIconLoaded = ( UIIconTextureLoader a ) => 
				{
					loader.gameObject.transform.localScale = new Vector2( 60, 60 );
				};
				loader.UIIconID = value;
			}
		}
	}

	/// <summary>
	/// Unread mail shows the unread icon and hides the delete button; read mail does the opposite.
	/// Nothing changes if the unread icon is missing.
	/// </summary>
	public bool UnreadFlag
	{
		set
		{
			if (m_UnreadIcon != null)
			{				
				m_UnreadIcon.SetActive( value );

				if (m_DeleteButton != null)
				{
					if (value)
						m_DeleteButton.SetActive( false );
					else
						m_DeleteButton.SetActive( true );
				}
			}
		}
	}

	public string Tile
	{
		set
		{
			if (m_UITitle != null)
			{
				m_UITitle.text = value;
			}
		}
	}

	public string TimeString
	{
		set
		{
			if (m_UITime != null)
			{
				m_UITime.text = value;
			}
		}
	}

	public string Content
	{
		set
		{
			if (m_UIContent != null)
			{
				m_UIContent.text = value;
			}
		}
	}

	void OnDeleteButtonClick()
	{
		if(onDeleteMailEvent != null)
			onDeleteMailEvent(this);
	}

	void OnUIClick()
	{
		if (onGetDetailMailEvent != null)
			onGetDetailMailEvent( this );
	}

	void Start ()
	{
		_AssignUIContent();
	}
}
