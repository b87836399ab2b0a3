/*
 * Holds label references for a character info panel and clears them on destroy.
 */
using UnityEngine;

public class UIHumanInfo : MonoBehaviour {

	/************************************************************************/
	/* Widget, Other component handle                                       */
	/************************************************************************/
	public UILabel m_uiName;
	public UILabel m_Cost;
	public UILabel m_HP;
	public UILabel m_Atk;
	public UILabel m_Skill;
	
	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}


}
