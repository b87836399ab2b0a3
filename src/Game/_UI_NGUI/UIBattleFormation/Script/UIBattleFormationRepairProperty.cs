/*
 * Holds the inspector-assigned widgets of the repair pop-up. Objects are exposed through getters
 * and label texts through write-only setters, and each setter quietly does nothing if its label is
 * unassigned.
 */
using UnityEngine;

/// <summary>
/// UIBattleFormationRepairProperty
/// 战棋系统的非强制整备系统的窗口属性列表
/// </summary>
public class UIBattleFormationRepairProperty : MonoBehaviour
{
	[SerializeField] private GameObject m_OverLay;
	[SerializeField] private GameObject m_UIWindow;
	[SerializeField] private GameObject m_ExitButton;
	[SerializeField] private UILabel m_DescriptionTextField;
	[SerializeField] private GameObject m_CancelButton;
	[SerializeField] private UILabel m_CancelButtonTextField;
	[SerializeField] private GameObject m_ConfirmButton;
	[SerializeField] private UILabel m_ConfirmButtonTextField;

	/// <summary>
	/// Only the description, cancel and confirm references are nulled here before MRelease is
	/// called.
	/// </summary>
	void OnDestroy()
	{
		m_DescriptionTextField = null;
		m_CancelButton = null;
		m_CancelButtonTextField = null;
		m_ConfirmButton = null;
		m_ConfirmButtonTextField = null;

        MRelease.ClearAllObjectPoint(this);
	}

	public GameObject OverLay
	{
		get{ return m_OverLay; }
	}

	public GameObject UIWindow
	{
		get{ return m_UIWindow; }
	}

	public GameObject ExitButton
	{
		get{ return m_ExitButton; }
	}

	/// <summary>
	/// Write-only: there is no getter, and assigning text has no effect when the label is missing.
	/// </summary>
	public string DescriptionText{
		set{ 
			if(m_DescriptionTextField != null)
			{
				m_DescriptionTextField.text = value;
			}
		}
	}

	public GameObject CancelButton
	{
		get{ return m_CancelButton; }
	}
	
	public string CancelButtonText
	{
		set{
			if(m_CancelButtonTextField != null)
			{
				m_CancelButtonTextField.text = value;
			}
		}
	}
	
	public GameObject ConfirmButton
	{
		get{ return m_ConfirmButton; }
	}
	
	public string ConfirmButtonText
	{
		set{
			if(m_ConfirmButtonTextField != null)
			{
				m_ConfirmButtonTextField.text = value;
			}
		}
	}
}
