/*
 * One combat character is driven by a per-frame step machine. Goto or Attack set a destination,
 * and Update walks there. On arrival it plays an attack or cut-in pose and waits for the animation
 * to clear, then walks back to the character's original position and reports through callbacks.
 * Skill attacks take pose names and move types from the shared skill and pose tables, split damage
 * over the skill's hits and choose a destination from the move type. Animation events call
 * OnAttack, which hands each target's Damage to that target's animation and controller for hit
 * reactions, HP updates and labels. Init must supply the character before Update will move
 * anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharController : MonoBehaviour
{
	public Camera m_mainCamera;

	private CCharacterAttr		m_CharAttr;
	public CCharacter			m_pCharacter			= null;
	private CharAnimation		m_pCharAnim				= null;

	/// <summary>
	/// eWait fires the move-end callback once, eTarget walks to the destination, eCutInAttack and
	/// eAttack wait for the pose to finish, and eBack walks home.
	/// </summary>
	private enum EStep
	{
		eWait,
		eTarget,
		eCutInAttack,
		eAttack,
		eBack
	}
	private EStep m_eStep = EStep.eWait;

	private Vector3 m_TargetPos = Vector3.zero;
	private bool m_bMoveBack = true;
	private bool m_bStand = false;
	private bool m_bCallMoveEnd = false;
	private System.Action m_fnMoveEnd = null;
	private string m_sCutInAttackPose = string.Empty;
	private string m_sAttackPose = string.Empty;
	private Vector3 m_vAttackDir = Vector3.zero;
	public Dictionary<CCharacter, Damage> m_TargetDamage = null;
	/// <summary>
	/// Distance per frame, scaled by Time.timeScale rather than deltaTime, so real speed depends on
	/// frame rate.
	/// </summary>
	private float m_fMoveSpeed = 0.08f;

	private bool m_bIsCutInSkill = false;
	private float m_fCutInTimeCon = 0f;
	/// <summary>
	/// Seconds after which the cut-in end callback fires even if the cut-in animation is still
	/// playing.
	/// </summary>
	public float m_fMaxCutInTime;
	private System.Action<bool> m_fnOnCutInSkillStart = null;
	private System.Action<bool> m_fnOnCutInSkillEnd = null;
	private System.Action<bool> m_fnOnAttackEnd = null;
	
	public GameObject	m_Shadow;

	public FightingUIController	m_pUI		= null;
	public Vector2				m_vHPBarSize= Vector2.zero;
	public Vector2				m_vHPBarPos	= Vector2.zero;

	public void FadeOutUI( float fAlpha )
	{
		if( m_pCharacter != null && m_pUI != null )
		{
			m_pUI.FadeOutLifeBar( m_pCharacter. m_iFightingIndex, fAlpha );
			m_pUI.FadeOutBossLabel( m_pCharacter. m_iFightingIndex, fAlpha );
		}
	}

	public void Init( CCharacter ch )
	{
		m_pCharacter = ch;
	}
	public void Goto( Vector3 pos )
	{
		Goto( pos, m_fMoveSpeed, true, false, null );
	}
	/// <summary>
	/// Clearing the attack pose makes arrival end in eBack or eWait instead of an attack. Resetting
	/// m_bCallMoveEnd lets the callback fire again on the next eWait, which with bBack comes only
	/// after the walk home.
	/// </summary>
	public void Goto( Vector3 pos, float speed, bool bBack, bool bStand, System.Action callback )
	{
		m_TargetPos = pos;
		m_fMoveSpeed = speed;
		m_bMoveBack = bBack;
		m_bStand = bStand;
		m_fnMoveEnd = callback;
		m_bCallMoveEnd = false;
		m_eStep = EStep.eTarget;
		m_sAttackPose = string.Empty;
		m_fnOnAttackEnd = null;
	}

	/// <summary>
	/// Divides each Damage value in place with integer division and keeps a floor of 1. For
	/// example, 10 over 3 hits gives 3 per hit, and 2 over 3 hits gives 0, raised to 1.
	/// </summary>
	private void _SkillHitCount( int skillID, ref Dictionary<CCharacter, Damage> targets )
	{
		if( CDaemon<CommonData >.Instance. m_pSkillTable.m_mapEntry.ContainsKey ( skillID ) )
		{
			CSkillEntry skill = CDaemon<CommonData>.Instance.m_pSkillTable.m_mapEntry[skillID];
			if( skill.m_iHitCount > 1 )
			{
				foreach( Damage dmg in targets.Values )
				{
					dmg.m_iValue = dmg.m_iValue / skill.m_iHitCount;
					if( dmg.m_iValue == 0 )
					{
						dmg.m_iValue = 1;
					}
				}
			}
		}
	}

	private bool _SkillAttack( int skillID, int weaponType, Dictionary<CCharacter, Damage> targets, Vector3 move_pos, System.Action<bool> fnOnAttackEnd )
	{
		string pose = _GetSkillName( skillID, weaponType, m_pCharacter. m_eFightingType );
		// An unknown skill or a missing pose yields an empty name, which reports failure through
		// the callback without moving.
		if( pose.Length == 0 )
		{
			Debug.Log( "Can't find skill.SkillID:" + skillID + " WeaponType:" + weaponType );
			if( fnOnAttackEnd != null )
			{
				fnOnAttackEnd( false );
			}
			return false;
		}
		_SkillHitCount( skillID, ref targets );
		Vector3 pos = Vector3.zero;
		Vector3 dir = m_pCharacter. m_OriDir;
		switch( CDaemon<CommonData >.Instance.m_pSkillTable.GetMoveType( skillID ) )
		{
		case EMoveType.eNone :
			pos = m_pCharacter. m_OriPos;
			// Skills whose damage type is 3 keep the original facing; others face the first target
			// standing at a different position.
			if( !_IsSkillHeal( skillID ) )
			{
				foreach( CCharacter ch in targets.Keys )
				{
					if( ch != null && ch.m_CharObj != null && ch.m_CharObj.transform.position != transform.position )
					{
						dir = ( ch.m_CharObj.transform.position - transform.position );
						break;
					}
				}
			}
			break;
		case EMoveType.eTarget :
			if( move_pos != Vector3.zero )
			{
				pos = move_pos;
			}
			else
			{
				// Only the first key is examined because the break is outside the null test; if
				// that target has no object, pos stays Vector3.zero.
				foreach( CCharacter ch in targets.Keys )
				{
					if( ch != null && ch.m_CharObj != null )
					{
						pos = ch.GetForwardPosition();
					}
					break;
				}
			}
			break;
		case EMoveType.eCenter :
			pos = m_pCharacter. m_CenterPos;
			break;
		}
		Attack( pos, dir,
		        pose,
				targets, fnOnAttackEnd );
		return true;
	}
	public bool Attack( int skillID, int weaponType, Dictionary<CCharacter, Damage> targets, Vector3 move_pos, System.Action<bool> fnOnAttackEnd )
	{
		// Clears cut-in state so callbacks left over from an earlier CutInAttack cannot fire
		// during a plain attack.
		m_bIsCutInSkill = false;
		m_fnOnCutInSkillStart = null;
		m_fnOnCutInSkillEnd = null;
		m_sCutInAttackPose = string.Empty;
		return _SkillAttack( skillID, weaponType, targets, move_pos, fnOnAttackEnd );
	}

	public bool CutInAttack( int skillID, int weaponType, Dictionary<CCharacter, Damage> targets, Vector3 move_pos,
	                         System.Action<bool> fnOnCutInSkillStart,
	                         System.Action<bool> fnOnCutInSkillEnd, System.Action<bool> fnOnAttackEnd )
	{
		m_bIsCutInSkill = true;
		m_fnOnCutInSkillStart = fnOnCutInSkillStart;
		m_fnOnCutInSkillEnd = fnOnCutInSkillEnd;
		// Ground characters use pose 501 and flying ones pose 502; other fighting types leave
		// m_sCutInAttackPose unchanged.
		if( m_pCharacter.m_eFightingType == EFightingType.eGround )
		{
			m_sCutInAttackPose = CDaemon<CommonData >.Instance.m_pPoseTable.GetPoseName( 501, weaponType );
		}
		else if( m_pCharacter.m_eFightingType == EFightingType.eFly )
		{		
			m_sCutInAttackPose = CDaemon<CommonData >.Instance.m_pPoseTable.GetPoseName( 502, weaponType );
		}
		if( m_sCutInAttackPose.Length == 0 )
		{
			if( fnOnAttackEnd != null )
			{
				fnOnAttackEnd( false );
			}
			return false;
		}
		return _SkillAttack( skillID, weaponType, targets, move_pos, fnOnAttackEnd );
	}

	public void Attack( Vector3 pos, Vector3 dir, string pose, Dictionary<CCharacter, Damage> targets, System.Action<bool> fnOnAttackEnd )
	{
		// When m_CharAttr is not yet cached, as before Start, the death check is skipped.
		if( m_CharAttr && m_CharAttr.IsDead () )
		{
			if( fnOnAttackEnd != null )
			{
				fnOnAttackEnd( false );
			}
			return;
		}
		
		m_TargetPos = pos;
		m_eStep = EStep.eTarget;
		m_sAttackPose = pose;
		m_vAttackDir = dir;
		m_TargetDamage = targets;
		m_fnOnAttackEnd = fnOnAttackEnd;
	}

	private bool _IsSkillHeal( int skillID )
	{
		if( CDaemon<CommonData >.Instance.m_pSkillTable.m_mapEntry.ContainsKey ( skillID ) )
		{
			CSkillEntry skill = CDaemon<CommonData >.Instance.m_pSkillTable.m_mapEntry[ skillID ];
			// Damage type 3 marks a heal; unknown skills count as not healing.
			return ( skill.m_iDamageType == 3 );
		}
		return false;
	}

	private string _GetSkillName( int skillID, int weaponType, EFightingType eType )
	{
		string pose = string.Empty;
		if( CDaemon<CommonData >.Instance.m_pSkillTable.m_mapEntry.ContainsKey ( skillID ) )
		{
			CSkillEntry skill = CDaemon<CommonData >.Instance.m_pSkillTable.m_mapEntry[ skillID ];

			// A pose ID of 0 falls back to pose 101; flying characters use the ID one above the
			// skill's pose.
			if( skill.m_iPoseID != 0 )
			{
				if( eType == EFightingType.eFly )
				{
					pose = CDaemon<CommonData >.Instance.m_pPoseTable.GetPoseName( skill.m_iPoseID + 1, weaponType );
				}
				else
				{
					pose = CDaemon<CommonData >.Instance.m_pPoseTable.GetPoseName( skill.m_iPoseID, weaponType );
				}
			}
			else
			{
				pose = CDaemon<CommonData >.Instance.m_pPoseTable.GetPoseName( 101, weaponType );
			}
		}
		return pose;
	}
	
	private void Start()
	{
		m_pCharAnim = GetComponent<CharAnimation>();
		m_CharAttr = GetComponent<CCharacterAttr>();

		//Initialize camera for hp bar.
		GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
		if (camera)
			m_mainCamera = camera.camera;
	}

	private bool _Move( Vector3 target_pos )
	{
		return _Move( target_pos, false );
	}

	/// <summary>
	/// Each call moves one step. When already at the target it faces the original direction and
	/// reports arrival. Otherwise it faces the target, advances m_fMoveSpeed times timeScale, and
	/// snaps to the target when the remainder is shorter than a step. For example, with speed 0.08
	/// and a timeScale of 1, a gap of 0.1 becomes 0.02 after one step, which snaps and ends the
	/// move.
	/// </summary>
	private bool _Move( Vector3 target_pos, bool bLocal )
	{
		Vector3 pos = Vector3.zero;
		if( bLocal )
		{
			pos = transform.localPosition;
		}
		else
		{
			pos = transform.position;
		}
		bool bEnd = false;

		if( ( target_pos - pos ) == Vector3.zero )
		{
			transform.forward = m_pCharacter. m_OriDir;
			bEnd = true;
		}
		else
		{
			transform.forward = target_pos - pos;
			pos += ( target_pos - transform.position ).normalized * m_fMoveSpeed * Time.timeScale;
			if( ( target_pos - pos ).magnitude < m_fMoveSpeed * Time.timeScale )
			{
				pos = target_pos;
				bEnd = true;
			}
			if( bLocal )
			{
				transform.localPosition = pos;
			}
			else
			{
				transform.position = pos;
			}
		}

		// Standing characters have the vertical part of their facing removed so they stay upright
		// while moving toward targets at other heights.
		if( m_bStand )
		{
			transform.forward = new Vector3( transform.forward.x, 0, transform.forward.z );
		}
		return bEnd;
	}

	private void Update()
	{
		if( m_pCharAnim )
		{
			// The animation treats both walking out and walking home as movement; the shadow is
			// hidden while the character flies.
			m_pCharAnim.m_bMoving = ( m_eStep == EStep.eTarget ) || ( m_eStep == EStep.eBack );
			if( m_Shadow )
			{
				m_Shadow.SetActive( !m_pCharAnim.m_bFlying );
			}
		}
		switch( m_eStep )
		{
		case EStep.eWait :
			if( !m_bCallMoveEnd )
			{
				m_bCallMoveEnd = true;
				if( m_fnMoveEnd != null )
				{
					m_fnMoveEnd();
				}
			}
			break;
		case EStep.eTarget :
			if( m_pCharacter && _Move( m_TargetPos ) )
			{
				// A non-empty attack pose means this walk came from Attack, so arrival turns to
				// the attack direction and starts the pose.
				if( m_sAttackPose != string.Empty )
				{
					transform.forward = m_vAttackDir;

					if( m_pCharAnim )
					{
						if( m_bIsCutInSkill )
						{
							m_pCharAnim.PlayAnimation( m_sCutInAttackPose );
						}
						else
						{
							m_pCharAnim.PlayAnimation( m_sAttackPose );
						}
					}
					if( m_bIsCutInSkill )
					{
						m_eStep = EStep.eCutInAttack;
						m_fCutInTimeCon = 0f;
						if( m_fnOnCutInSkillStart != null )
						{
							m_fnOnCutInSkillStart( true );
						}
					}
					else
					{
						m_eStep = EStep.eAttack;
					}
				}
				else if( m_bMoveBack )
				{
					m_eStep = EStep.eBack;
				}
				else
				{
					m_eStep = EStep.eWait;
				}
			}
			break;
		case EStep.eCutInAttack :
			m_fCutInTimeCon += Time.deltaTime;
			if( m_pCharAnim )
			{
				// Once the time limit passes, the end callback fires and is cleared, so the
				// finished-animation branch below does not call it a second time.
				if( m_fCutInTimeCon > m_fMaxCutInTime && m_fnOnCutInSkillEnd != null )
				{
					m_fnOnCutInSkillEnd( true );
					m_fnOnCutInSkillEnd = null;
				}

				if( m_pCharAnim. m_curAnimation == null )
				{
					if( m_fnOnCutInSkillEnd != null )
					{
						m_fnOnCutInSkillEnd( true );
					}
					m_eStep = EStep.eBack;
				}
			}
			break;
		case EStep.eAttack :
			if( m_pCharAnim && m_pCharAnim. m_curAnimation == null )
			{
				m_eStep = EStep.eBack;
			}
			break;
		case EStep.eBack :
			// After arriving home, the exact original position and facing are set before the
			// attack-end callback reports success.
			if( m_pCharacter && _Move( m_pCharacter. m_OriPos ) )
			{
				transform.forward = m_pCharacter. m_OriDir;
				transform.position = m_pCharacter. m_OriPos;
				m_eStep = EStep.eWait;
				if( m_fnOnAttackEnd != null )
				{
					m_fnOnAttackEnd( true );
				}
			}
			break;
		}
	}
	
	public void OnDead()
	{
		if( m_pCharAnim )
		{
			m_pCharAnim.OnDead();
		}
		if( m_pCharacter )
		{
			m_pCharacter.OnDead();
		}
	}
	public void OnDamage( Damage dmg )
	{
		// HP attributes update only while alive; reaching exactly 0 HP triggers OnDead on both the
		// animation and the character.
		if( m_CharAttr && !m_CharAttr.IsDead () )
		{
			m_CharAttr.SetAttr( CCharacterAttr.AttrType.eMaxHP, dmg.m_iMaxHP );
			m_CharAttr.SetAttr( CCharacterAttr.AttrType.eHitPoint, dmg.m_iHP );
			if( dmg.m_iHP == 0 )
			{
				OnDead();
			}
		}

		// The label depends on the type: 2 is yellow at scale 2, 1 is red scaled by m_fElement, 4
		// is green at scale 2, and 3 is green at scale 1. Any other type shows no label.
		if( dmg.m_iType == 2 )
		{
			//致命傷
			AddDamageLabel( dmg.m_iValue.ToString(), 2f, Color.yellow );
		}
		else if( dmg.m_iType == 1 )
		{
			AddDamageLabel( dmg.m_iValue.ToString(), dmg.m_fElement, Color.red );
		}
        else if (dmg.m_iType == 4)
        {
            AddDamageLabel(dmg.m_iValue.ToString(), 2f, Color.green);
        }
		else if( dmg.m_iType == 3 )
		{
			AddDamageLabel( dmg.m_iValue.ToString(), 1f, Color.green );
		}
	}

	public void OnDodge()
	{
		// The label text comes from the UI content table by numeric ID.
		AddDamageLabel( CDaemon<CommonData>.Instance.UIContent(10003), 1f, Color.white );
	}
	public void OnCombat()
	{
		AddDamageLabel( CDaemon<CommonData>.Instance.UIContent(10004), 1f, Color.white );
	}
	public void OnCounter()
	{
		AddDamageLabel( CDaemon<CommonData>.Instance.UIContent(10005), 1f, Color.white );
	}

	private void AddDamageLabel( string damageString, float fScale, Color color )
	{
		if( m_pUI != null && m_mainCamera != null )
		{
			// The label is anchored at the character object's world position, converted to NGUI
			// coordinates through the main camera.
			m_pUI.AddDamageLabel( CDaemon<CommonData >.Instance.WorldToNGUIPosition( m_pCharacter.m_CharObj.transform.position, m_mainCamera ), 
			                      damageString, fScale,  color );
		}
	}
	
	public void OnAttack( AnimationEvent evt )
	{
		// Every call applies each target's stored Damage again, so a pose with several attack
		// events applies the value divided in _SkillHitCount once per event. Types 1 to 4 land as
		// hits, type 0 shows a dodge, and other types are ignored.
		if( m_TargetDamage != null )
		{
			foreach( KeyValuePair< CCharacter, Damage> pair in m_TargetDamage )
			{
				switch( pair.Value.m_iType )
				{
				case 1 :
				case 2 :
				case 3 :
				case 4 :
					_ExecuteHit( evt, pair.Key, pair.Value );
					break;
		        case 0 :
					if( pair.Key.m_CharCon != null )
					{	
						pair.Key.m_CharCon.OnDodge();
					}
					break;
				}
			}
		}
	}

	private void _ExecuteHit( AnimationEvent evt, CCharacter target, Damage dmg )
	{
		if ( target == null )
			return;
		
		// Types 1 and 2 play a hit or critical reaction plus a hurt reaction; heal types 3 and 4
		// play only the hit reaction. The target's controller receives the Damage whether or not
		// it has an animation.
		if( dmg.m_iType == 1 )
		{
			if( target.m_CharAnim != null )
			{
				target.m_CharAnim.OnHitWithEvent( evt );
				target.m_CharAnim.OnHurtWithEvent();
			}
		}
		//Critical
		else if( dmg.m_iType == 2 )
		{
			if( target.m_CharAnim != null )
			{
				target.m_CharAnim.OnCriticalWithEvent( evt );
				target.m_CharAnim.OnHurtWithEvent();
			}
		}
		else if( dmg.m_iType == 3 || dmg.m_iType == 4 )
		{
			//For heal.
			if( target.m_CharAnim != null )
			{
				target.m_CharAnim.OnHitWithEvent( evt );
			}
		}
		
		if( target.m_CharCon != null )
		{
            target.m_CharCon.OnDamage(dmg);
		}
	}
}
