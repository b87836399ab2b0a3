/*
 * Holds label references for a robot info panel, including type and level, and clears them on
 * destroy.
 */
using UnityEngine;

public class UIRobotInfo : MonoBehaviour {

	/************************************************************************/
	/* Widget, Other Component handle                                       */
	/************************************************************************/
	public UILabel m_uiName;
	public UILabel m_Type;
	public UILabel m_Lv;
	public UILabel m_Cost;
	public UILabel m_HP;
	public UILabel m_Atk;
	public UILabel m_Skill;

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

}
