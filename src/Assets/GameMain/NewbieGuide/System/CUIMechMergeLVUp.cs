/*
 * Plays a mech card's level and skill gains after a merge. An experience bar fills in steps, the
 * level, ATK and HP labels are raised at each level-up, and then the skill level is raised, each
 * with an effect prefab and a sound. The OK button appears at the end. Init must run before Start,
 * because Start reads m_mainMech and Update reads m_newMech. Update is a frame-driven sequence: a
 * wait timer gates everything, then the level phase (m_bLVProc), the skill phase (m_bSkillProc),
 * and a finishing step. OnSkip jumps straight to the target values and sets m_bSkipProc, so the
 * finishing step replays any level-up or skill-up effect not yet shown. As a newbie-guide listener
 * it also blocks clicks with a modal collider and hooks the guided buttons, and its close tween
 * destroys the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class CUIMechMergeLVUp : MonoBehaviour, INewGuideListener {
	/// <summary>
	/// Depth of the modal blocker's centre. ForceClick moves the guided buttons' collider centres
	/// to -11, so they sit at a different depth than this blocker.
	/// </summary>
	private const int ModalColliderZOrder = -10;

	public delegate void CloseEventHandler();
	/// <summary>
	/// Called from OnCloseTweeningEnd just before m_instance is destroyed, and only while
	/// m_instance is still set.
	/// </summary>
	public CloseEventHandler closeEventHandler = null;

	private GameObject m_parent;
	/// <summary>
	/// Destroyed when the close tween finishes. m_parent instead receives "OnAgain" when this
	/// component is destroyed.
	/// </summary>
	private GameObject m_instance;

	private TweenScale m_tweenScale;

	private CUIBigCardItem m_uiMainMech;
	private UILabel    m_lblAfterLVLabel;
	private UILabel    m_lblAfterLVOldValue;
	private UILabel    m_lblAfterATKLabel;
	private UILabel    m_lblAfterATKValue;	
	private UILabel    m_lblAfterHPLabel;
	private UILabel    m_lblAfterHPValue;
	private UILabel    m_lblAfterSkillLabel;
	private UILabel    m_lblAfterSkillValue;
	private UISprite   m_sptNowExp;
	private GameObject m_goNowExp;
	private GameObject m_goSfx;
	private GameObject m_goOK;

	private GameObject m_goLVUpSFX;
	private BoxCollider m_bcBackground;

	private CCardData  m_mainMech;
	/// <summary>
	/// Field-by-field copy of the target card state. It stays null if Init got null, yet Update and
	/// OnSkip read it.
	/// </summary>
	private CCard      m_newMech;
	private int        m_getExp;

	/// <summary>
	/// Experience needed to finish the displayed level. GetMaxExp returns 0 at max level.
	/// </summary>
	private int   m_iMainMechMaxExp;
	private int   m_iMainMechMaxLV;
	/// <summary>
	/// Float counters so the bar can advance by 1/80 of a level per frame. m_fGetExp is the
	/// experience still to pour in.
	/// </summary>
	private float m_fMainMechExp;
	private float m_fGetExp;

	private BoxCollider m_modalCollider;
	private BoxCollider m_closeBtnCollider;

	private GameObject m_goArrowSFX;

	/// <summary>
	/// While positive, Update only counts it down. It is set to 1.6 seconds after each effect, and
	/// the effect object is destroyed when it expires.
	/// </summary>
	private float  m_fWaitTimer;
	private bool   m_bLVProc;
	private bool   m_bSkillProc;

	/// <summary>
	/// Skip sub-stages: m_bSkipLVProc and m_bSkipSkillProc mark which replayed effect has run. The
	/// m_bIsShow flags record effects already shown during the animated path, so they are not
	/// repeated.
	/// </summary>
	private bool   m_bSkipProc;
	private bool   m_bSkipLVProc;
	private bool   m_bSkipSkillProc;
	private bool   m_bIsShowLVUpSfx;
	private bool   m_bIsShowSkillUpSfx;

	/// <summary>
	/// Caches child widgets by fixed hierarchy paths. Renaming a child breaks the lookup. The tween
	/// is disabled here, so Start normally calls OnStartTweeningEnd directly.
	/// </summary>
	void Awake() {
		m_tweenScale = this.gameObject.GetComponent<TweenScale>();
		m_tweenScale.enabled = false;

		m_bcBackground  = this.gameObject.transform.Find("0Background").GetComponent<BoxCollider>();
		
		m_closeBtnCollider = this.gameObject.transform.Find("2Close").GetComponent<BoxCollider>();
		
		m_uiMainMech        = this.gameObject.transform.Find("3MainMech/UICardItem") .GetComponent<CUIBigCardItem>();
		m_lblAfterLVLabel      = this.gameObject.transform.Find("5MergeAfterInfo/1Right/1Lv/0Label")      .GetComponent<UILabel>();
		m_lblAfterLVOldValue   = this.gameObject.transform.Find("5MergeAfterInfo/1Right/1Lv/1OldValue")   .GetComponent<UILabel>();
		m_lblAfterATKLabel     = this.gameObject.transform.Find("5MergeAfterInfo/1Right/2Atk/0Label")     .GetComponent<UILabel>();
		m_lblAfterATKValue     = this.gameObject.transform.Find("5MergeAfterInfo/1Right/2Atk/1Value")     .GetComponent<UILabel>();
		m_lblAfterHPLabel      = this.gameObject.transform.Find("5MergeAfterInfo/1Right/3HP/0Label")      .GetComponent<UILabel>();
		m_lblAfterHPValue      = this.gameObject.transform.Find("5MergeAfterInfo/1Right/3HP/1Value")      .GetComponent<UILabel>();
		m_lblAfterSkillLabel   = this.gameObject.transform.Find("5MergeAfterInfo/1Right/4Skill/0Label")   .GetComponent<UILabel>();
		m_lblAfterSkillValue   = this.gameObject.transform.Find("5MergeAfterInfo/1Right/4Skill/1Value")   .GetComponent<UILabel>();
		m_goOK                 = this.gameObject.transform.Find("8OK").gameObject;

		m_goNowExp             = this.gameObject.transform.Find("9Exp/2NowExp").gameObject;
		m_sptNowExp            = m_goNowExp.GetComponent<UISprite>();

		m_goSfx                = this.gameObject.transform.Find("10Sfx").gameObject;
	}

	/// <summary>
	/// Must be called before Start. The new card is copied into a fresh CCard, so the popup keeps
	/// the values passed here.
	/// </summary>
	public void Init(GameObject parent, GameObject instance, CCardData mainMech, CCard newMech, int getExp) {
		m_parent = parent;
		m_instance = instance;

		m_mainMech = mainMech;
		if(newMech != null) {
			m_newMech = new CCard();
			m_newMech.uuid = newMech.uuid;
			m_newMech.infoID = newMech.infoID;
			m_newMech.level = newMech.level;
			m_newMech.skillLevel = newMech.skillLevel;
			m_newMech.experience = newMech.experience;
		}
		m_getExp = getExp;
	}

	void Start() {
		// During the guide the close button is disabled, so the popup can only be left through the
		// guided flow.
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
			m_closeBtnCollider.enabled = false;
		}

		m_goOK.SetActive(false);
		if(m_mainMech != null) {
			m_uiMainMech.UUID              = m_mainMech.m_sUUID;
			m_uiMainMech.CardID            = m_mainMech.m_iCardID;
			m_uiMainMech.LV                = m_mainMech.m_iLV;
			m_uiMainMech.SkillLV           = m_mainMech.m_iSkillLV;
			m_uiMainMech.Exp               = m_mainMech.m_iExp;
			
			m_iMainMechMaxExp = GetMaxExp(m_mainMech.m_iCardID, m_mainMech.m_iLV);
			m_iMainMechMaxLV  = GetMaxLV (m_mainMech.m_iCardID);
		}

		// At or above the table's max level, the level label shows UI text 5021 instead of a
		// number.
		int mainMechMaxLV = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[m_mainMech.m_iCardID].m_iMaxLevel;
		m_lblAfterLVLabel.text    = CDaemon<CommonData>.Instance.UIContent(7003);
		if(m_mainMech.m_iLV < mainMechMaxLV) {
			m_lblAfterLVOldValue.text = System.Convert.ToString(m_mainMech.m_iLV);
		} else {
			m_lblAfterLVOldValue.text = CDaemon<CommonData>.Instance.UIContent(5021);
		}

		m_lblAfterATKLabel.text   = CDaemon<CommonData>.Instance.UIContent(7004);
		m_lblAfterATKValue.text   = System.Convert.ToString(GetATK(m_mainMech.m_iCardID, m_mainMech.m_iLV));

		m_lblAfterHPLabel.text    = CDaemon<CommonData>.Instance.UIContent(7005);
		m_lblAfterHPValue.text    = System.Convert.ToString(GetHP(m_mainMech.m_iCardID, m_mainMech.m_iLV));

		StringBuilder sb = new StringBuilder();
		// UI text 7006 is a format string that receives the active skill name as {0}.
		sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7006), GetActiveSkill(m_mainMech.m_iCardID, m_mainMech.m_iSkillLV));
		m_lblAfterSkillLabel.text = sb.ToString();
		sb = null;
		m_lblAfterSkillValue.text = System.Convert.ToString(m_mainMech.m_iSkillLV);

		m_sptNowExp.fillAmount    = (float)m_mainMech.m_iExp / (float)m_iMainMechMaxExp;

		// With no opening tween running, the start step runs at once, before the first Update.
		if(m_tweenScale.enabled == false) {
			OnStartTweeningEnd();
		}
	}

	/// <summary>
	/// Seeds the animation counters from the card widget and registers as a guide listener. If this
	/// has not run, m_fGetExp is 0 and the first Update ends the level phase immediately.
	/// </summary>
	void OnStartTweeningEnd() {
		m_fMainMechExp = (float)m_uiMainMech.Exp;
		m_fGetExp      = (float)m_getExp;

		if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
			CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
		}
	}

	void Update() {
		// Nothing else progresses while an effect is on screen. The frame that expires the timer
		// also returns.
		if(m_fWaitTimer > 0.0f) {
            m_fWaitTimer -= Time.deltaTime;
			if(m_fWaitTimer <= 0.0f) {
                if(m_goLVUpSFX != null) {
                    DestroyImmediate(m_goLVUpSFX);
                    m_goLVUpSFX = null;
                }

				m_fWaitTimer = 0.0f;
			}
            return;
		}
		// Finishing step, reached once the skill phase is done and OK is still hidden. The
		// background collider is removed once. After OK is shown, this branch no longer matches.
		if(m_bSkillProc && m_goOK.activeSelf == false) {
			if(m_bcBackground != null) {
				DestroyImmediate(m_bcBackground);
				m_bcBackground = null;
			}

			// After a skip, the level-up effect and then the skill-up effect are each replayed
			// once. Each sub-stage returns, so the 1.6-second wait separates them.
			if(m_bSkipProc) {
				if(m_bSkipLVProc == false && m_bSkipSkillProc == false) {
					// Compares the starting level with the target level, not with the widget,
					// which OnSkip has already set to the target.
					if(m_mainMech.m_iLV != m_newMech.level && m_bIsShowLVUpSfx == false) {
						if(m_goLVUpSFX == null) {
							GameObject e = Assets.Load<GameObject>("SFX/lvup_text");
							if(e) {
								m_goLVUpSFX = GameObject.Instantiate(e) as GameObject;

			                    if(m_goLVUpSFX != null) {
			                        m_goLVUpSFX.transform.parent        = m_goSfx.transform;

			                        m_goLVUpSFX.transform.localPosition = new Vector3(0.0f, 0.0f, -11.0f);
			                        m_goLVUpSFX.transform.localScale    = new Vector3(500.0f, 500.0f, 500.0f);
			                    }
							}
						}

	                    CDaemon<GameSoundManager>.Instance.PlaySound("Sound_LevelUp");

						m_fWaitTimer = 1.6f;
					}
					m_bSkipLVProc = true;
					return;
				}
				if(m_bSkipLVProc == true && m_bSkipSkillProc == false) {
					if(m_newMech.skillLevel > m_mainMech.m_iSkillLV && m_bIsShowSkillUpSfx == false) {
						if(m_goLVUpSFX == null) {
							GameObject e = Assets.Load<GameObject>("SFX/slvup_text");
							if(e) {
								m_goLVUpSFX = GameObject.Instantiate(e) as GameObject;
								
			                    if(m_goLVUpSFX != null) {
			                        m_goLVUpSFX.transform.parent        = m_goSfx.transform;

			                        m_goLVUpSFX.transform.localPosition = new Vector3(0.0f, 0.0f, -11.0f);
			                        m_goLVUpSFX.transform.localScale    = new Vector3(500.0f, 500.0f, 500.0f);
			                    }
							}
						}

	                    CDaemon<GameSoundManager>.Instance.PlaySound("Sound_LevelUp");

						m_fWaitTimer = 1.6f;
					}
					m_bSkipSkillProc = true;
					return;
				}
			}

			m_goOK.SetActive(true);

			// Tells the guide that the OK button is now available.
			if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
				CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_MECH_MERGE_LVUP_OK, SendMessageOptions.DontRequireReceiver);
			}
		}
		if(m_bLVProc == false) {
			if(m_fGetExp > 0.0f && m_uiMainMech.LV < m_iMainMechMaxLV) {
				// Each frame moves 1/80 of the level's requirement. Example: requirement 400 and
				// 12 to give gives steps of 5, leaving 7, then 2, then -3. The bar gains 15,
				// overshooting by up to one step.
				m_fMainMechExp = m_fMainMechExp + ((float)m_iMainMechMaxExp / 80.0f);
				m_fGetExp      = m_fGetExp - ((float)m_iMainMechMaxExp / 80.0f);
				m_sptNowExp.fillAmount = (float)m_fMainMechExp / (float)m_iMainMechMaxExp;
				// Example of a level-up: 398 + 5 = 403 against 400, so 3 goes back into m_fGetExp
				// and the bar restarts from 0 at the next level.
				if(m_fMainMechExp >= m_iMainMechMaxExp) {
					if(m_goLVUpSFX == null) {
						GameObject e = Assets.Load<GameObject>("SFX/lvup_text");
						if(e) {
							m_goLVUpSFX = GameObject.Instantiate(e) as GameObject;

		                    if(m_goLVUpSFX != null) {
		                        m_goLVUpSFX.transform.parent        = m_goSfx.transform;

		                        m_goLVUpSFX.transform.localPosition = new Vector3(0.0f, 0.0f, -11.0f);
		                        m_goLVUpSFX.transform.localScale    = new Vector3(500.0f, 500.0f, 500.0f);
		                        m_bIsShowLVUpSfx = true;
		                    }
						}
					}

                    CDaemon<GameSoundManager>.Instance.PlaySound("Sound_LevelUp");

					m_uiMainMech.LV++;

					if(m_fMainMechExp > m_iMainMechMaxExp) {
						m_fGetExp = m_fGetExp + (m_fMainMechExp - m_iMainMechMaxExp);
					}
					m_fMainMechExp = 0.0f;
					
					StringBuilder sb = null;
					// The [00ff00] prefix is an NGUI colour tag that shows changed values in
					// green. At max level the label shows text 5021.
					if(m_uiMainMech.LV < m_iMainMechMaxLV) {
						sb = new StringBuilder();
						sb.AppendFormat("[00ff00]{0}", m_uiMainMech.LV);
						m_lblAfterLVOldValue.text = sb.ToString();
						sb = null;
					} else {
						sb = new StringBuilder();
						sb.AppendFormat("[00ff00]{0}", CDaemon<CommonData>.Instance.UIContent(5021));
						m_lblAfterLVOldValue.text    = sb.ToString();
						sb = null;
					}
					sb = new StringBuilder();
					sb.AppendFormat("[00ff00]{0}", GetATK(m_mainMech.m_iCardID, m_uiMainMech.LV));
					m_lblAfterATKValue.text   = sb.ToString();
					sb = null;
					sb = new StringBuilder();
					sb.AppendFormat("[00ff00]{0}", GetHP(m_mainMech.m_iCardID, m_uiMainMech.LV));
					m_lblAfterHPValue.text    = sb.ToString();
					sb = null;

					// The requirement for the new level. At max level it is 0, and the LV < max
					// check ends further steps.
					m_iMainMechMaxExp = GetMaxExp(m_mainMech.m_iCardID, m_uiMainMech.LV);
					m_sptNowExp.fillAmount = (float)m_fMainMechExp / (float)m_iMainMechMaxExp;

					m_fWaitTimer = 1.6f;
				}
			} else {
				// The level phase ends when no experience is left or max level is reached.
				m_bLVProc = true;
			}
		}
		if(m_bLVProc == true && m_bSkillProc == false) {
			// At most one skill increment is animated, whatever the gap. The label jumps straight
			// to the target skill level.
			if(m_newMech.skillLevel > m_uiMainMech.SkillLV) {
				if(m_goLVUpSFX == null) {
					GameObject e = Assets.Load<GameObject>("SFX/slvup_text");
					if(e) {
						m_goLVUpSFX = GameObject.Instantiate(e) as GameObject;
						
	                    if(m_goLVUpSFX != null) {
	                        m_goLVUpSFX.transform.parent        = m_goSfx.transform;

	                        m_goLVUpSFX.transform.localPosition = new Vector3(0.0f, 0.0f, -11.0f);
	                        m_goLVUpSFX.transform.localScale    = new Vector3(500.0f, 500.0f, 500.0f);
	                        m_bIsShowSkillUpSfx = true;
	                    }
					}
				}

                CDaemon<GameSoundManager>.Instance.PlaySound("Sound_LevelUp");

				m_uiMainMech.SkillLV++;
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("[00ff00]{0}", m_newMech.skillLevel);
				m_lblAfterSkillValue.text = sb.ToString();
				sb = null;

				m_fWaitTimer = 1.6f;
			}

			// Set even with no skill gain, so the next frame reaches the finishing step.
			m_bSkillProc = true;
		}
	}

	
	/// <summary>
	/// Jumps to the final state and marks both phases done. tempLV keeps the displayed level so ATK
	/// and HP are only relabelled when they actually change. The widget's SkillLV is not changed
	/// here.
	/// </summary>
	void OnSkip() {
		m_bLVProc    = true;
		m_bSkillProc = true;

		StringBuilder sb = null;
		int tempLV = m_uiMainMech.LV;
		if(m_uiMainMech.LV != m_newMech.level) {
			m_uiMainMech.LV = m_newMech.level;
			if(m_newMech.level < m_iMainMechMaxLV) {
				sb = new StringBuilder();
				sb.AppendFormat("[00ff00]{0}", m_newMech.level);
				m_lblAfterLVOldValue.text = sb.ToString();
				sb = null;
			} else {
				sb = new StringBuilder();
				sb.AppendFormat("[00ff00]{0}", CDaemon<CommonData>.Instance.UIContent(5021));
				m_lblAfterLVOldValue.text = sb.ToString();
				sb = null;
			}
		}
		if(GetATK(m_mainMech.m_iCardID, tempLV) != GetATK(m_mainMech.m_iCardID, m_newMech.level)) {
			sb = new StringBuilder();
			sb.AppendFormat("[00ff00]{0}", GetATK(m_mainMech.m_iCardID, m_newMech.level));
			m_lblAfterATKValue.text = sb.ToString();
			sb = null;
		}
		if(GetHP(m_mainMech.m_iCardID, tempLV) != GetHP(m_mainMech.m_iCardID, m_newMech.level)) {
			sb = new StringBuilder();
			sb.AppendFormat("[00ff00]{0}", GetHP(m_mainMech.m_iCardID, m_newMech.level));
			m_lblAfterHPValue.text = sb.ToString();
			sb = null;
		}
		if(m_uiMainMech.SkillLV != m_newMech.skillLevel) {
			sb = new StringBuilder();
			// The skill name here is looked up with m_newMech.infoID, while the rest of the file
			// uses m_mainMech.m_iCardID.
			sb.AppendFormat(CDaemon<CommonData>.Instance.UIContent(7006), GetActiveSkill(m_newMech.infoID, m_newMech.skillLevel));
			m_lblAfterSkillLabel.text = sb.ToString();
			sb = null;
			sb = new StringBuilder();
			sb.AppendFormat("[00ff00]{0}", m_newMech.skillLevel);
			m_lblAfterSkillValue.text = sb.ToString();
			sb = null;
		}

		m_iMainMechMaxExp = GetMaxExp(m_mainMech.m_iCardID, m_newMech.level);
		// If the new experience reaches the requirement, for example 0 at max level, the bar is
		// shown empty.
		if(m_newMech.experience < m_iMainMechMaxExp) {
			m_sptNowExp.fillAmount    = (float)m_newMech.experience / (float)m_iMainMechMaxExp;
		} else {
			m_sptNowExp.fillAmount    = 0.0f;
		}

		m_bSkipProc = true;
	}

	/// <summary>
	/// In the guide, the arrow's parent collider is returned to z -0.75 before the arrow and the
	/// modal blocker are removed. The popup then scales down to 0.001 and calls OnCloseTweeningEnd.
	/// </summary>
	void OnCloseAnimation() {
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
			if(m_goArrowSFX != null) {
				BoxCollider bc = m_goArrowSFX.gameObject.transform.parent.GetComponentInChildren<BoxCollider>();
				bc.center = new Vector3(bc.center.x, bc.center.y, -0.75f);
				
				GameObject.Destroy(m_goArrowSFX);
				m_goArrowSFX = null;
				
				DestroyModalCollider();
			}
		}

		m_tweenScale.callWhenFinished = "OnCloseTweeningEnd";
		m_tweenScale.method = UITweener.Method.EaseOut;
		m_tweenScale.from     = new Vector3(1.0f, 1.0f, 1.0f);
		m_tweenScale.to       = new Vector3(0.001f, 0.001f, 0.001f);
		m_tweenScale.Reset();
		m_tweenScale.Toggle();
	}

	/// <summary>
	/// Runs its body only once, because m_instance is cleared afterwards.
	/// </summary>
	void OnCloseTweeningEnd() {
		if(m_instance != null) {
			if(closeEventHandler != null) {
				closeEventHandler();
			}
			GameObject.Destroy(m_instance);
			m_instance = null;
		}
	}

	void OnDestroy() {
		// The parent hears "OnAgain" on every destruction, whatever path caused it.
		m_parent.SendMessage("OnAgain", SendMessageOptions.DontRequireReceiver);

		try {
			// Listener removal is wrapped so that any exception from the guide lookup cannot
			// interrupt the rest of OnDestroy.
			if(CDaemon<GameApp>.Instance.GetNewGuide() != null) {
				CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
			}
		} catch { }

		MRelease.ClearAllObjectPoint(this);
	}


	/// <summary>
	/// Returns 0 only when cardLV equals the table's max level. Otherwise it returns the EXP value
	/// of the attribute row for that level.
	/// </summary>
	int GetMaxExp(int cardID, int cardLV) {
		if(CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_iMaxLevel == cardLV) {
			return 0;
		}
		int iCharacterAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].GetAttrID(cardLV);
		return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iCharacterAttrID].m_iEXPIndex;
	}

	int GetMaxLV(int cardID) {
		return CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].m_iMaxLevel;
	}

	/// <summary>
	/// ATK and HP come from the attribute row that the character table maps to the given level.
	/// </summary>
	int GetATK(int cardID, int cardLV) {
		int iCharacterAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].GetAttrID(cardLV);
		return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iCharacterAttrID].m_iAttack;
	}

	int GetHP(int cardID, int cardLV) {
		int iCharacterAttrID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[cardID].GetAttrID(cardLV);
		return CDaemon<CommonData>.Instance.m_pCharacterAttributeTable.m_mapEntry[iCharacterAttrID].m_iHP;
	}

	/// <summary>
	/// Maps the card and skill level to an active skill ID, then to its display name.
	/// </summary>
	string GetActiveSkill(int cardID, int skillLV) {
		int activeSkillID = CDaemon<CommonData>.Instance.GetActiveSkillID(cardID, skillLV);
		return CDaemon<CommonData>.Instance.SkillName(activeSkillID);
	}

	#region INewGuideListener implementation
	/// <summary>
	/// Identifies this listener to the guide by a fixed name.
	/// </summary>
	public string GetInterfaceName() {
		return "CUIMechMergeLVUp";
	}

	public GameObject GetGameObject() {
		return this.gameObject;
	}

	public void BeforePlayAVG() {

	}

	public void AfterPlayAVG() {

	}

	public void EnableUI(int iUIID) {
	}
	
	/// <summary>
	/// Guides a click. It adds the screen blocker, raises the named components' colliders, places
	/// an arrow on the first component, and installs the handlers. An empty list does nothing. If
	/// the first name is not found, it returns before the arrow and the handlers are set.
	/// </summary>
	public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation,
	                       Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler) {
		if(lstUIComponentName.Count == 0) {
			return;
		}
		
		//modal player enable to click UI
		GameObject goClickedComponent = null;
		goClickedComponent = gameObject.transform.Find("0Background").gameObject;
		CreateModalCollider(goClickedComponent);
		
		for(int i=0; i<lstUIComponentName.Count; i++) {
			Transform tf = this.gameObject.transform.Find(lstUIComponentName[i]);
			if(tf != null) {
				goClickedComponent = tf.gameObject;
				
				BoxCollider bc = goClickedComponent.GetComponent<BoxCollider>();
				// -11 separates the guided collider in depth from the blocker at
				// ModalColliderZOrder.
				bc.center = new Vector3(bc.center.x, bc.center.y, -11.0f);
			}
		}
		
		//create particle
		Transform firstTransform = gameObject.transform.Find(lstUIComponentName[0]);
		goClickedComponent = firstTransform != null ? firstTransform.gameObject : null;
		if(goClickedComponent == null) {
			return;
		}
		
        GameObject e1 = Assets.Load<GameObject>("SFX/arrow_UI");
        if(e1) {
            m_goArrowSFX = GameObject.Instantiate(e1) as GameObject;

            if(m_goArrowSFX != null) {
                m_goArrowSFX.transform.parent        = goClickedComponent.transform;

                m_goArrowSFX.transform.localPosition = arrowPosition;
                // The arrow's position, rotation (Euler angles) and scale are local to the first
                // guided component.
                m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
                m_goArrowSFX.transform.localScale    = arrowSize;
            }
        }
		
		for(int i=0; i<lstUIComponentName.Count; i++) {
			Transform tf = this.gameObject.transform.Find(lstUIComponentName[i]);
			if(tf != null) {
				goClickedComponent = tf.gameObject;
				
				UIButtonMessage[] components =  goClickedComponent.GetComponents<UIButtonMessage>();
				foreach(UIButtonMessage component in components) {
					// Only the first OnClick UIButtonMessage on each component gets the handlers.
					// Other triggers are left untouched.
					if(component.trigger == UIButtonMessage.Trigger.OnClick) {
						component.triggerClickHandler = triggerHandler;
						component.hookClickHandler    = hookHandler;
						
						break;
					}
				}
			}
		}
	}
	
	public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize) {

	}
	#endregion

	/// <summary>
	/// Adds a 1366x768 collider to the background, blocking clicks outside the guided buttons. It
	/// is created only once, until DestroyModalCollider clears it.
	/// </summary>
	private void CreateModalCollider(GameObject parent) {
		if(m_modalCollider == null) {
			m_modalCollider = parent.AddComponent<BoxCollider>();
			m_modalCollider.size   = new Vector3(1366.0f, 768.0f, 0.0f);
			m_modalCollider.center = new Vector3(0.0f, 0.0f, ModalColliderZOrder);
		}
	}

	private void DestroyModalCollider() {
		if(m_modalCollider != null) {
			DestroyImmediate(m_modalCollider);
			m_modalCollider = null;
		}
	}
}
