/*
 * Drives a character's Unity Animation component. Pose names are looked up from a pose table by
 * pose ID and weapon type. PlayAnimation plays one-shot clips, and while m_curAnimation is null,
 * UpdateAnimation crossfades to a looping clip each frame: extend, dead-wait, fly, move or wait.
 * Animation events carry serialized frame data that trigger sounds, effects, camera shakes,
 * attacks and homing projectile effects. Projectiles wait in m_FlySFX and are stepped in fixed
 * 0.03 s ticks; on arrival they apply their stored damage or a dodge to the target. On death,
 * shader swaps fade the alpha, and SetShaderMap records the original shaders that are restored
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharAnimation : AnimationHandler
{
	/// <summary>
	/// Projectiles in flight, stepped by UpdateFlySFX and cleared only once none is active.
	/// </summary>
	List<FlySFX> m_FlySFX = new List<FlySFX>();
	CCharacter m_pCharacter;
	CharController m_CharCon;
	CCharacterAttr m_CharAttr;
	/// <summary>
	/// When non-empty (set by PlayAnimationLoop), this overrides every other looping choice in
	/// UpdateAnimation.
	/// </summary>
	string m_sAnimExtend		= string.Empty;
	string m_sAnimWait			= string.Empty;
	string m_sAnimDeadWait		= string.Empty;
	string m_sAnimMove			= string.Empty;
	string m_sAnimHit			= string.Empty;
	string m_sAnimDead			= string.Empty;
	string m_sAnimChange		= string.Empty;
	string m_sAnimFlyStart		= string.Empty;
	string m_sAnimFly			= string.Empty;
	string m_sAnimFlyEnd		= string.Empty;
	string m_sAnimFlyWait		= string.Empty;
	string m_sAnimFlyHit		= string.Empty;
	string m_sAnimFlyAttack		= string.Empty;
	/// <summary>
	/// Set by PlayAnimation to the queued one-shot state; UpdateAnimation chooses a looping clip
	/// only while this is null.
	/// </summary>
	public AnimationState 	m_curAnimation;
	GameObject				m_MainCamera;
	/// <summary>
	/// Carries leftover frame time so projectile steps run in 0.03 s ticks regardless of frame
	/// rate.
	/// </summary>
	float					m_fFlySFXTimer	= 0;
	public GameObject		m_BoostSFX;
	public bool 			m_bMoving 		= false;
    public bool 			m_bFlying 		= false;
	/// <summary>
	/// Seconds since death began, reset in OnDead. Alpha is (2 - timer) / 2, so after 0.5 s it is
	/// 0.75 and past 2 s it goes negative.
	/// </summary>
	float					m_fFadeOutTimer	= 0f;
	float					m_fFadeOutTime	= 2f;
	/// <summary>
	/// Maps a material name to its original shader name; FadeOut uses it to restore shaders when
	/// alpha is 1 or more.
	/// </summary>
	Dictionary<string, string> m_mapShader = new Dictionary<string, string>();
	
	public float animationDummyAttribute = 0;
	
	public bool IsDead()
	{
		// Uses Unity object truthiness, so a missing attribute component counts as not dead.
		if (m_CharAttr)
		{

			return m_CharAttr.IsDead();
		}
		return false;
	}

	public void Init(CCharacter pCharacter)
	{
		m_pCharacter = pCharacter;

		if (m_pCharacter != null && m_pCharacter.m_eFightingType == EFightingType.eFly)
		{
			m_BoostSFX = PlayMySFX(CDaemon<CommonData>.Instance.m_pSFXData.SFXName(m_pCharacter.m_iPoseID), -1f, false, true, false);
		}
	}

	/// <summary>
	/// Ground and flying characters use different pose IDs for wait, dead wait, move, hit and dead;
	/// the change and fly poses are shared. Loop is only the default wrap mode, since PlayAnimation
	/// sets each clip it plays to Once.
	/// </summary>
	public void ResetAnimation(int iWeaponType, EFightingType eType)
	{
		if (eType == EFightingType.eFly)
		{
			m_sAnimWait			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(3, iWeaponType);
			m_sAnimDeadWait		= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(4, iWeaponType);
			m_sAnimMove			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(102, iWeaponType);
			m_sAnimHit			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(203, iWeaponType);
			m_sAnimDead			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(204, iWeaponType);
		}
		else
		{
			m_sAnimWait			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(1, iWeaponType);
			m_sAnimDeadWait		= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(2, iWeaponType);
			m_sAnimMove			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(101, iWeaponType);
			m_sAnimHit			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(201, iWeaponType);
			m_sAnimDead			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(202, iWeaponType);
		}

		m_sAnimChange		= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(800, iWeaponType);
        m_sAnimFlyStart		= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(1001, iWeaponType);
        m_sAnimFly			= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(1002, iWeaponType);
        m_sAnimFlyEnd		= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(1003, iWeaponType);
        m_sAnimFlyWait		= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(1004, iWeaponType);
		m_sAnimFlyHit		= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(1005, iWeaponType);
		m_sAnimFlyAttack	= CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(1006, iWeaponType);
		GetComponent<Animation>().wrapMode = WrapMode.Loop;
	}

	public void Fly()
	{
		m_bFlying = true;
		PlayAnimation(m_sAnimFlyStart);
	}

	public void FlyEnd()
	{
		m_bFlying = false;
		PlayAnimation(m_sAnimFlyEnd);
	}

	public void SetShaderMap()
	{
		// Cleared first so that repeated calls reflect the current materials.
		m_mapShader.Clear();


		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			if (r.GetComponent<SkinnedMeshRenderer>() != null)
			{
				foreach (Material m in r.materials)
				{
					// Keeps the first shader seen per material name and skips Diffuse, because
					// FadeOut falls back to Diffuse anyway.
					if (!m_mapShader.ContainsKey(m.name) && m.shader.name != "Diffuse")
					{
						m_mapShader.Add(m.name, m.shader.name);
					}
				}
			}
		}
	}

	/// <summary>
	/// An alpha below 1 switches materials to Transparent/Diffuse; an alpha of 1 or more restores
	/// the mapped shader, or Diffuse. Alpha is written to every skinned material's color either
	/// way; for example, FadeOut(0.4) gives transparent materials with alpha 0.4.
	/// </summary>
	public void FadeOut(float fAlpha)
	{
		bool bFadeOut		= fAlpha < 1;
		string sShaderName	= "Diffuse";
		if (bFadeOut)
		{
			sShaderName		= "Transparent/Diffuse";
		}
		Shader pShader		= Shader.Find(sShaderName);
		// If the shader is not found, nothing changes, not even alpha.
		if (pShader != null)
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				if (r.GetComponent<SkinnedMeshRenderer>() != null)
				{
					foreach (Material m in r.materials)
					{
						if (!bFadeOut && m_mapShader.ContainsKey(m.name))
						{
							m.shader = Shader.Find(m_mapShader[m.name]);
						}
						else if (m.shader.name != sShaderName)
						{
							m.shader = pShader;
						}
						Color col = m.color;
						m.color = new Color(col.r, col.g, col.b, fAlpha);
					}
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
		m_CharCon = GetComponent<CharController>();
		m_CharAttr = GetComponent<CCharacterAttr>();
		m_MainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		InitSound(2);
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateAnimation();

		m_fFlySFXTimer += Time.deltaTime;
		// A 0.07 s frame runs two steps and carries 0.01 s to the next frame.
		while (m_fFlySFXTimer >= 0.03f)
		{
			m_fFlySFXTimer -= 0.03f;
			UpdateFlySFX();
		}
	}

	void UpdateAnimation()
	{
		if (m_sAnimExtend != string.Empty)
		{
			// A missing extend clip falls back to the wait clip.
			if (GetComponent<Animation>()[m_sAnimExtend] != null)
			{
				GetComponent<Animation>().CrossFade(m_sAnimExtend);
			}
			else
			{
				GetComponent<Animation>().CrossFade(m_sAnimWait);
			}
		}
		else if (m_curAnimation == null)
		{
			if (IsDead())
			{
				// A system death hides the model at once; any other death fades the model and UI
				// over m_fFadeOutTime. This branch repeats every frame while dead and no one-shot
				// is current.
				if (m_pCharacter.m_bSystemDead)
				{
					FadeOut(0f);
				}
				else
				{
					m_fFadeOutTimer += Time.deltaTime;
					float fAlpha = (m_fFadeOutTime-m_fFadeOutTimer)/m_fFadeOutTime;
					m_CharCon.FadeOutUI(fAlpha);
					FadeOut(fAlpha);
				}

				if (m_CharCon.m_pCharacter.m_Shadow != null)
				{
					m_CharCon.m_pCharacter.m_Shadow.SetActive(false);
				}

				if (m_pCharacter != null)
				{
					m_pCharacter.ShowDropObject();
				}

				GetComponent<Animation>().CrossFade(m_sAnimDeadWait);
			}
			else if (m_bFlying == true)
			{
                if (m_bMoving)
                {
                    GetComponent<Animation>().CrossFade(m_sAnimFly);
                }
                else
                {
                    GetComponent<Animation>().CrossFade(m_sAnimFlyWait);
                }
			}
			else if (m_bMoving)
			{
				GetComponent<Animation>().CrossFade(m_sAnimMove);
			}
			else
			{
				GetComponent<Animation>().CrossFade(m_sAnimWait);
			}
		}
	}

	public bool IsFlySFXEnd()
	{
		foreach (FlySFX s in m_FlySFX)
		{
			if (s.m_bActive)
			{
				return false;
			}
		}
		return true;
	}

	void UpdateFlySFX()
	{
		foreach (FlySFX s in m_FlySFX)
		{
			if (s.m_bActive)
			{
				// If the effect object is missing, the start point is the target itself, so it
				// arrives on this step.
				Vector3 newPos = s.m_SFX != null ? s.m_SFX.transform.position : s.m_Char.m_CharObj.transform.position;
				// Moves m_fSpeed units times timeScale toward the target's current position,
				// homing on a moving target. With speed 0.5 and distance 3, the remaining distance
				// first drops below 0.5 on the sixth step, about 0.18 s.
				newPos += (s.m_Char.m_CharObj.transform.position - newPos).normalized * s.m_fSpeed * Time.timeScale;
				if (s.m_SFX == null || (s.m_Char.m_CharObj.transform.position - newPos).magnitude < s.m_fSpeed * Time.timeScale)
				{
					newPos = s.m_Char.m_CharObj.transform.position;
					s.m_bActive = false;
					s.m_Char.m_CharAnim.PlayMySFX(s.m_sHitSFX, 1.5f);
					s.m_Char.m_CharAnim.PlayMySound(s.m_sHitSound);
					// A damage type of 0 counts as a dodge: no damage and no hurt animation.
					if (s.m_Damage.m_iType == 0)
					{
						s.m_Char.m_CharCon.OnDodge();
					}
					else
					{
						s.m_Char.m_CharCon.OnDamage(s.m_Damage);		
						s.m_Char.m_CharAnim.OnHurtWithEvent();
					}
					if (s.m_SFX != null) MonoBehaviour.Destroy(s.m_SFX);
					s.m_SFX = null;
				}
				else
				{
					s.m_SFX.transform.position = newPos;
				}
			}
		}

		// The list is emptied only after every projectile has landed, so finished entries remain
		// until then.
		if (IsFlySFXEnd())
		{
			m_FlySFX.Clear();
		}
	}

	public void OnChange()
	{
		PlayAnimation(m_sAnimChange);
	}

	public void OnDead()
	{
		DestroyMySFX(transform);
		m_fFadeOutTimer = 0f;
		// A flying character is deactivated rather than playing the dead clip, which also stops
		// its Update.
		if (m_bFlying)
		{
			gameObject.SetActive(false);
		}
		else
		{
			PlayAnimation(m_sAnimDead);
		}
	}

	void OnEventAttack(AnimationEvent evt)
	{
		if (m_CharCon)
		{
			m_CharCon.OnAttack(evt);
		}
	}

	void OnEventCameraShake(AnimationEvent evt)
	{
		BscFrameData s = new BscFrameData();
		s.Deserialize(evt.stringParameter);
		if (s == null)
		{
			return;
		}
		// Frame data maps IP1 to mode, and FP1 to FP5 to fade-in, duration, fade-out, amplitude
		// and frequency.
		CameraShake (s.IP1,s.FP1,s.FP2,s.FP3,s.FP4,s.FP5);
	}

	protected override void OnEventSFX (AnimationEvent evt)
	{
		BscFrameData s = new BscFrameData();
		s.Deserialize(evt.stringParameter);
		if (s == null)
		{
			return;
		}
		string sSFX = s.SP1;
		// IP2 of 0 plays the effect on this character; any other value plays it on every target in
		// m_TargetDamage. A nonzero IP1 sets the fourth flag.
		if (s.IP2 == 0)
		{
			PlayMySFX(sSFX, 5.0f, false, s.IP1!=0, true);
		}
		else
		{
			if (m_CharCon!=null)
			{
				foreach (CCharacter Char in m_CharCon.m_TargetDamage.Keys)
				{
					Char.m_CharAnim.PlayMySFX(sSFX, 5.0f, false, s.IP1!=0, true);
				}
			}
		}
	}

	protected void OnEventFlySFX(AnimationEvent evt)
	{
		BscFrameData s = new BscFrameData();
		s.Deserialize(evt.stringParameter);
		if (s == null)
		{
			return;
		}
		string sSFX = s.SP1;
		// One projectile per damaged target, carrying that target's Damage, with speed FP1, hit
		// effect SP2 and hit sound SP3. It starts at this character, facing along the vector from
		// the target to here.
		if (m_CharCon!=null)
		{
			foreach (KeyValuePair<CCharacter, Damage> kv in m_CharCon.m_TargetDamage)
			{
				GameObject SFXObj = CreateMySFX(sSFX);
				FlySFX SFX = new FlySFX();
				SFX.m_bActive = true;
				SFX.m_SFX = SFXObj;
				SFX.m_fSpeed = s.FP1;
				SFX.m_Char = kv.Key;
				SFX.m_Damage = kv.Value;
				SFX.m_sHitSFX = s.SP2;
				SFX.m_sHitSound = s.SP3;
				m_FlySFX.Add(SFX);
				if (SFXObj!=null)
				{
					SFXObj.transform.position = transform.position;
					SFXObj.transform.forward = transform.position-(SFX.m_Char.m_CharCon.transform.position);
				}
			}
		}
	}

	public void OnHitWithEvent(AnimationEvent evt)
	{
		if (IsDead())
		{
			return;
		}
		BscFrameData s = new BscFrameData();
		s.Deserialize(evt.stringParameter);
		if (s == null)
		{
			return;
		}
		// Hit events use SP1 and SP3; critical events read SP2 and SP4 from the same frame data.
		PlayMySFX(s.SP1, 1.5f);
		PlayMySound(s.SP3);
	}

	
	public void OnCriticalWithEvent(AnimationEvent evt)
	{
		if (IsDead())
		{
			return;
		}
		BscFrameData s = new BscFrameData();
		s.Deserialize(evt.stringParameter);
		if (s == null)
		{
			return;
		}
		PlayMySFX(s.SP2, 1.5f);
		PlayMySound(s.SP4);
	}

	public void OnHurtWithEvent()
	{
		if (IsDead())
		{
			return;
		}
		// The flying hit clip replaces the ground hit clip while flying.
		string sPose = m_sAnimHit;
		if (m_bFlying)
		{
			sPose = m_sAnimFlyHit;
		}
		PlayAnimation(sPose);
	}

	public void PlayAnimation(string sPose)
	{
		PlayAnimation(sPose, true);
	}

	public void PlayAnimation(string sPose, bool bEvent)
	{
		string sAnim = sPose;
		// A pose found in the full data list is replaced by its take name; other names are used
		// as-is. If the clip is absent, nothing plays and m_curAnimation keeps its value.
		if (CDaemon<CommonData>.Instance.m_pBscData.m_FullDataList.ContainsKey(sPose))
		{
			sAnim = CDaemon<CommonData>.Instance.m_pBscData.m_FullDataList[sPose].TakeName;
		}
		if (sAnim!=string.Empty)
		{
			if (GetComponent<Animation>()[sAnim] != null)
			{
				// Stops every clip so the one-shot starts immediately rather than blending behind
				// a loop.
				GetComponent<Animation>().Stop();
				GetComponent<Animation>()[sAnim].wrapMode = WrapMode.Once;
				m_curAnimation = GetComponent<Animation>().CrossFadeQueued(sAnim, 0.0f, QueueMode.PlayNow);

				if (bEvent)
				{
					// A companion clip named pose + "_event" plays alongside when present; this is
					// where the animation events are placed.
					string sEvent = sPose + "_event";
					if (GetComponent<Animation>()[sEvent] != null)
					{
						GetComponent<Animation>()[sEvent].wrapMode = WrapMode.Once;
						GetComponent<Animation>().Play(sEvent);
					}
				}
			}
		}
	}

	public void StopAnimation()
	{
		GetComponent<Animation>().Stop();
	}

	public void PlayAnimationLoop(string sPose)
	{
		// Only stores the name, and UpdateAnimation crossfades it every frame. Passing
		// string.Empty returns to the normal looping choice.
		m_sAnimExtend = sPose;
	}

	public void CameraShake(int iMode,float fFadeIn,float fDuration,float fFadeOut,float fAmp,float fFreq)
	{
		// With no camera tagged MainCamera, or no CameraController on it, this does nothing.
		if (m_MainCamera)
		{
			CameraController cc = m_MainCamera.GetComponent<CameraController>();
			if (cc)
			{
				cc.DoShake(iMode,fFadeIn,fDuration,fFadeOut,fAmp,fFreq);
			}
		}
	}

}
