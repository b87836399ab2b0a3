/*
 * Fills one reward row: the reward name goes to a label, and an icon texture loader is attached to
 * the icon object. IconWidget finds the icon widget lazily on first read.
 */
using UnityEngine;

public class UIMissionRewardEntryProperty : MonoBehaviour
{
	[SerializeField]
	private GameObject		m_IconItem;
	private UIWidget		m_IconWidget;
	[SerializeField]
	private UILabel			m_EntryLabel;

	/// <summary>
	/// Prefers a UISprite, then a UITexture, and adds a UITexture when the object has neither.
	/// </summary>
	private void _GetIconWidget()
	{
		m_IconWidget = m_IconItem.GetComponent<UISprite>();

		if (m_IconWidget == null)
			m_IconWidget = m_IconItem.GetComponent<UITexture>();

		if (m_IconWidget == null)
			m_IconWidget = m_IconItem.AddComponent<UITexture>();
	}

	// Getter & Setter
	public string IconID
	{
		set
		{
			if (m_IconItem != null)
			{
				// Each set adds a new loader component. The callback resizes the loaded widget to
				// 50 by 50.
				UIIconTextureLoader iconLoader = m_IconItem.AddComponent<UIIconTextureLoader>();
				iconLoader.OnIconLoaded = delegate(UIIconTextureLoader loader)
				{
					UIWidget rWidget = iconLoader.UIIconWidget;
					if (rWidget != null)
						rWidget.cachedTransform.localScale = new Vector2(50.0f, 50.0f);
				};
				iconLoader.UIIconID = value;
			}  
		}
	}

	public UIWidget IconWidget
	{
		get
		{
			if (m_IconWidget == null)
				_GetIconWidget();
			return m_IconWidget;
		}
	}

	public string RewardName
	{
		set
		{
			if (m_EntryLabel != null)
				m_EntryLabel.text = value;
		}
	}
}
