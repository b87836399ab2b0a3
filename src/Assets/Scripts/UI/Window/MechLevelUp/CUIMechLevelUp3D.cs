/*
 * Shows a single character model in a 3D view for a merge or level-up result, along with a
 * matching effect. Awake finds the model node, and Mode must be set before Start, which loads the
 * effect for that mode. Assigning CardID hides the external camera, replaces any earlier model and
 * plays a skill or idle animation. OnDestroy shows the camera again and destroys the model.
 */
using UnityEngine;

/// <summary>
/// 包裹载具的Camera3D界面的控制器。
/// </summary>
public class CUIMechLevelUp3D : MonoBehaviour 
{
	public enum DialogMode
	{
		MechMerge,
		MechLevelUp,
	}

	#region Public Members

	/// <summary>
	/// Hidden while a model is shown. If left unassigned, Awake looks up the object named "Main
	/// Camera".
	/// </summary>
	public GameObject ExternalCamera;

	#endregion Public Members

	#region Private Members

	private Transform m_tfMechModel;		// 该节点下放载具模型，用于修改位置
	private CCharacter m_chRobot;			// 载具数据
	private GameObject m_goSFX;				// 演出效果
	private DialogMode m_dialogMode;		// 模式
	private bool m_bPlaySkill;				// 播放技能

	#endregion Private Members

	#region Unity Support

	private void Awake()
	{
		if (ExternalCamera == null)
		{
			ExternalCamera = GameObject.Find("Main Camera");
		}

		m_tfMechModel = gameObject.transform.Find("MechModel");
		m_chRobot = null;
		m_dialogMode = DialogMode.MechMerge;
		m_bPlaySkill = true;
	}

	#endregion Unity Support

	#region Public Methods

	/// <summary>
	/// 模式
	/// </summary>
	public DialogMode Mode
	{
		get
		{
			return m_dialogMode;
		}

		set
		{
			m_dialogMode = value;
		}
	}

	/// <summary>
	/// 播放技能
	/// </summary>
	public bool PlaySkill
	{
		get
		{
			return m_bPlaySkill;
		}

		set
		{
			m_bPlaySkill = value;
		}
	}

	/// <summary>
	/// 展示的动画
	/// </summary>
	public int CardID
	{
		// The character table entry for value is read several times, so value must be present in
		// that table.
		set
		{
			// 禁用主摄像机
			if (ExternalCamera != null)
			{
				ExternalCamera.SetActive(false);
			}
			
			// 清除旧机甲模型
			if (m_chRobot != null)
			{
				GameObject.Destroy(m_chRobot.m_CharObj);
				m_chRobot.m_CharObj = null;
				m_chRobot = null;
			}
			
			// 显示新机甲模型
			if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[value].m_iCharacterType == (int)CHARACTERTYPE.CT_ROBOT) 
			{
				// Robots get the card ID as the first creation argument and humans as the second.
				// Both stand at (20, 0, 1), turned 180 degrees about Y under the model node, and
				// humans are scaled 2.5 times. Any other character type leaves no model, and the
				// animation calls below are skipped.
				m_chRobot = CDaemon<GameApp>.Instance.CreateCharacter(value, 0, (int)CHARACTERTYPE.CT_ROBOT, EPoseType.eCombine);
				if (m_chRobot != null)
				{
					m_chRobot.SetTransform(new Vector3(20f, 0f, 1f), new Vector3(0f, 180f, 0f), Vector3.one);
                    m_chRobot.SetParent(m_tfMechModel.gameObject);
				}
			}
			else if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[value].m_iCharacterType == (int)CHARACTERTYPE.CT_HUMAN) 
			{
				m_chRobot = CDaemon<GameApp>.Instance.CreateCharacter(0, value, (int)CHARACTERTYPE.CT_HUMAN, EPoseType.eCombine);
				if (m_chRobot != null)
				{
					m_chRobot.SetTransform(new Vector3(20f, 0f, 1f), new Vector3(0f, 180f, 0f), new Vector3(2.5f, 2.5f, 2.5f));
                    m_chRobot.SetParent(m_tfMechModel.gameObject);
				}
			}

			// 如果机体有战技，播放之
			if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[value].m_iActiveSkill > 0)
			{
				// The name comes from the active skill and the character's pose ID; an unknown
				// skill yields an empty name.
				string itemName = GetSkillName(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[value].m_iActiveSkill, CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[value].m_iPoseID);
				if (m_chRobot)
				{
					m_chRobot.m_CharAnim.PlayAnimation(itemName, false);
				}
			}
			else
			{
				// 站立
				string itemName = CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName((int)ANI_INDEX.IDLE, CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[value].m_iPoseID);
				if (m_chRobot)
				{
					m_chRobot.m_CharAnim.PlayAnimation(itemName, false);
				}
			}
		}
	}

	#endregion Public Methods

	#region Private Methods

	private void Start()
	{
		if (m_dialogMode == DialogMode.MechMerge)
		{
			GameObject prefab = Assets.Load<GameObject>("SFX/merge_levelup");

			if (prefab)
			{
				m_goSFX = Instantiate(prefab) as GameObject;
				if (m_goSFX != null)
				{
					// Parenting the effect under the model node, a child of this object, means it
					// is destroyed along with this object.
					m_goSFX.transform.parent = m_tfMechModel;
					m_goSFX.transform.localPosition = new Vector3(0f, 0.3f, 0.8f);
					m_goSFX.transform.localScale = Vector3.one;
				}
			}			
		}
		else if (m_dialogMode == DialogMode.MechLevelUp)
		{
			GameObject prefab = Assets.Load<GameObject>("SFX/change_levelup");

			if (prefab)
			{
				m_goSFX = Instantiate(prefab) as GameObject;
				if (m_goSFX != null)
				{
					m_goSFX.transform.parent = m_tfMechModel;
					m_goSFX.transform.localPosition = new Vector3(0f, 0.3f, 0.8f);
					m_goSFX.transform.localScale = Vector3.one;
				}
			}			
		}
	}

	/// <summary>
	/// Uses the skill's own pose when it is non-zero and falls back to SKILL_3 otherwise. Both are
	/// looked up for weaponType, and an unknown skill ID returns an empty string.
	/// </summary>
	private string GetSkillName(int skillID, int weaponType)
	{
		string animationName = string.Empty;	
		
		if (CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry.ContainsKey(skillID))
		{
			CSkillEntry skill = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[skillID];
			
			if (skill.m_iPoseID != 0)
			{
				animationName = CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName( skill.m_iPoseID, weaponType );
			}
			else
			{
				animationName = CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName( (int)ANI_INDEX.SKILL_3, weaponType );
			}
		}
		
		return animationName;
	}

	private void OnDestroy()
	{
		// Restores the camera hidden by CardID and clears the reference, so it is only reactivated
		// once.
		if (ExternalCamera != null)
		{
			ExternalCamera.SetActive(true);
			ExternalCamera = null;
		}

		// 清除机体
		if (m_chRobot != null)
		{
			GameObject.Destroy(m_chRobot.m_CharObj);
			m_chRobot.m_CharObj = null;
			m_chRobot = null;
		}

		MRelease.ClearAllObjectPoint(this);
	}

	#endregion Private Methods
}
