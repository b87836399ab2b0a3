/*
 * Builds and drives one game character. Init checks the robot and human IDs against the character
 * data table. _SwitchModel then destroys any current model, and _CreateModel instantiates the
 * chosen prefab, attaches the controller, animation and attribute components, merges in the weapon
 * mesh and registers animation clips with their events. Position, facing and the UI controller
 * carry over across a rebuild. Switching to robot form and flying are staged: a state field is
 * set, and Update advances it each time the current animation ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Timers;


public class CCharacter : MonoBehaviour
{
	public MainController m_MainController;
	public GameObject m_Shadow;

	/// <summary>
	/// Drop type and value go to MainController both when the drop is shown and when the reward is
	/// added on death.
	/// </summary>
	public int m_iDropType = 0;
	public int m_iDropValue = 0;
	public int m_iDropLevel = 0;
	public bool m_bShowDropObject = false;
	public bool m_bBoss = false;
	public EFightingType m_eFightingType;

	private EPoseType m_ePoseType;

	public int m_iFightingIndex = -1;
	public bool m_bSystemDead = false;

	private bool m_bWeapon = true;
	public int m_iMode = (int)CHARACTERTYPE.CT_HUMAN;
	public int m_iRobotID = 0;
	public int m_iHumanID = 0;
	public int m_iPoseID = 0;
	public string m_sCardKey = string.Empty;
	/// <summary>
	/// Progress of a switch to robot form; Update moves it from eChange through eWaitChange to
	/// eComplete.
	/// </summary>
	public EChangeState m_eChangeState;
	public EFlyState m_eFlyState;

	/// <summary>
	/// Position and forward recorded by SetTransform after its offset is applied.
	/// </summary>
	public Vector3 m_OriPos = Vector3.zero;
	public Vector3 m_OriDir = Vector3.zero;
	public Vector3 m_CenterPos = Vector3.zero;

	public float m_fBossScale = 1.0f;
	public Vector3 m_OriScale = Vector3.one;

	public GameObject m_CharObj;
	public CharController m_CharCon;
	public CharAnimation m_CharAnim;
	public CCharacterAttr m_CharAttr;

	/// <summary>
	/// Returns the first transform named name under the model, the root included; this overload of
	/// GetComponentsInChildren skips inactive objects, and null means no match.
	/// </summary>
	private GameObject FindShadow(Transform transform,string name)
	{
		Transform[] transforms = transform.GetComponentsInChildren<Transform>();
		foreach (Transform child in transforms)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// The flag lets the drop appear at most once, and it is set even when no MainController is
	/// assigned.
	/// </summary>
	public void ShowDropObject()
	{
		if (!m_bShowDropObject)
		{
			m_bShowDropObject = true;

			if (m_MainController != null)
			{
				m_MainController.ShowDropObject(m_iDropType, m_iDropValue, m_CharObj.transform.position, m_CharObj.transform.eulerAngles);
			}
		}
	}
	
	public void DestroyCharacter()
	{
		DestroyCharacter(0.0f);
	}

	/// <summary>
	/// The model is instantiated as its own object, so it is scheduled for destruction separately
	/// from this component's object, both after delaySeconds. Any exception thrown while scheduling
	/// is caught and ignored.
	/// </summary>
	public void DestroyCharacter(float delaySeconds)
	{
		try 
		{

		if (m_CharObj != null)
		{
			Destroy(m_CharObj, delaySeconds);
		}
		if (gameObject != null)
		{
			Destroy(gameObject, delaySeconds);
		}
		}
		catch 
		{ 

		}
	}

	/// <summary>
	/// Sets attribute slots 1 and 2 (HP and MaxHP) to 1 so IsDead turns false; with bShow it also
	/// fades out and stops the current animation, re-enables the boost effect and shows the shadow
	/// again.
	/// </summary>
	public void FullHP(bool bShow)
	{
		if (m_CharAttr != null)
		{
			m_CharAttr.SetAttr(1, 1);
			m_CharAttr.SetAttr(2, 1);
		}   

		if (bShow)
		{
			if (m_CharAnim != null)
			{
				m_CharAnim.FadeOut(1f);
				m_CharAnim.StopAnimation();
				if (m_CharAnim.m_BoostSFX != null)
				{
					m_CharAnim.m_BoostSFX.SetActive(true);
				}
			}
			if (( m_Shadow != null )&&
				(m_eFightingType != EFightingType.eFly)) // 戰門中的飛機就不用顯示影子了
				m_Shadow.SetActive(true);
		}

		m_bSystemDead = false;
	}


	/// <summary>
	/// HP 0 with MaxHP 1 makes IsDead report true; m_bSystemDead is left unchanged.
	/// </summary>
	public void Dead()
	{
		if(m_CharAttr)
		{
			m_CharAttr.SetAttr(1, 0);
			m_CharAttr.SetAttr(2, 1);			
		}

		if(m_CharAnim && m_CharAnim.m_BoostSFX)
		{
			m_CharAnim.m_BoostSFX.SetActive(false);
		}
	}
	
	/// <summary>
	/// Without an attribute component the character never counts as dead.
	/// </summary>
	public bool IsDead()
	{
		if (m_CharAttr != null)
		{
			return m_CharAttr.GetAttr(1) <= 0;
		}
		return false;
	}
	
	/// <summary>
	/// No guard here, unlike ShowDropObject, so each call adds the reward again.
	/// </summary>
	public void OnDead()
	{
		if (m_MainController != null)
		{
			m_MainController.AddReward(m_iDropType,m_iDropValue);
		}
	}
	
	/// <summary>
	/// Only requests flight; Update calls CharAnimation.Fly once the current animation has ended.
	/// </summary>
	public void Fly()
	{
		m_eFlyState = EFlyState.eFly;
	}

	public Vector3 GetForwardPosition()
	{
		return m_CharObj.transform.position + m_CharObj.transform.forward*0.5f;
	}
	
	/// <summary>
	/// A human switch rebuilds the model at once. A robot switch first plays the change animation
	/// and leaves the rebuild to Update, and it does nothing without a CharAnimation. A request for
	/// the current mode or any other mode value is ignored.
	/// </summary>
	public void SwitchModel(int iMode)
	{
		if (m_iMode == iMode)
		{
			return;
		}
		
		if (iMode == (int)CHARACTERTYPE.CT_HUMAN)
		{
			_SwitchModel(iMode);
			m_eChangeState = EChangeState.eComplete;
		}
		else if (iMode == (int)CHARACTERTYPE.CT_ROBOT)
		{
			if (m_CharAnim)
			{
				m_CharAnim.OnChange();
				m_eChangeState = EChangeState.eChange;
			}
		}
	}
	/// <summary>
	/// Returns false with every field unchanged when both IDs are 0, when neither ID is in the
	/// character data table, or when the ID the requested mode needs is 0. Otherwise it stores the
	/// settings and returns whether the model was built.
	/// </summary>
	public bool Init(int iRobotID, int iHumanID, int iMode, EPoseType eType, EFightingType eFightingType, bool bWeapon)
	{
		if (iRobotID == 0 && iHumanID == 0)
		{
			return false;
		}

		if (!CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iRobotID) && 
			!CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iHumanID))
		{
			return false;
		}

		if(iMode == (int)CHARACTERTYPE.CT_ROBOT && iRobotID == 0)
		{
			return false;
		}

		if(iMode == (int)CHARACTERTYPE.CT_HUMAN && iHumanID == 0)
		{
			return false;
		}

		m_bWeapon = bWeapon;
		m_iRobotID = iRobotID;
		m_iHumanID = iHumanID;
		m_ePoseType = eType;
		m_eFightingType = eFightingType;

		// This tests the mode stored before the rebuild (CT_HUMAN on a fresh component), not
		// iMode.
		if (m_iMode == (int)CHARACTERTYPE.CT_ROBOT)
		{
			m_eChangeState = EChangeState.eComplete;
		}

		return _SwitchModel(iMode);
	}


	/// <summary>
	/// The UI controller is read from the old CharController first because _CreateModel attaches a
	/// fresh one. On first creation, the saved position and forward stay zero.
	/// </summary>
	protected bool _SwitchModel(int iMode)
	{
		// 記錄舊的資訊
		
		Vector3 oldPos		= Vector3.zero;
		Vector3 oldForward	= Vector3.zero;
		FightingUIController ctrl = null;
	
		if(m_CharCon)
		{
			ctrl = m_CharCon.m_pUI;
		}
		if (m_CharObj)
		{
			oldPos = m_CharObj.transform.position;
			oldForward = m_CharObj.transform.forward;
			// Destroy takes effect only at the end of the frame, so the field is cleared here and
			// every later use refers to the new model.
			Destroy(m_CharObj);
			m_CharObj = null;
		}

		
		bool result = false;
		// The mode is stored even if no model gets created; for a mode that is neither robot nor
		// human, result stays false.
		m_iMode = iMode;


		if (m_iMode == (int)CHARACTERTYPE.CT_ROBOT)
		{
			result = _CreateModel(m_iRobotID);
		}
		else if (m_iMode == (int)CHARACTERTYPE.CT_HUMAN)
		{
			result = _CreateModel(m_iHumanID);
		}

		if(m_CharObj)
		{
			m_CharObj.transform.position = oldPos;
			m_CharObj.transform.forward = oldForward;

			if ((m_ePoseType == EPoseType.eNormal) ||
				(m_ePoseType == EPoseType.eFly))
			{
				// The shadow is the child named "blob"; it is hidden for flying fighters and
				// otherwise left as the prefab has it.
				m_Shadow = FindShadow(m_CharObj.transform, "blob");
				if (m_Shadow != null)
				{
					if(m_eFightingType == EFightingType.eFly)
						m_Shadow.SetActive(false);	// 戰門中的飛機就不用顯示影子了
				}
			}
		}
		if(m_CharCon != null)
		{
			m_CharCon.m_pUI = ctrl;
		}

		return result;
	}


	/// <summary>
	/// Instantiates a part prefab only to harvest it. Each submesh of its first SkinnedMeshRenderer
	/// becomes a CombineInstance, and each bone is matched by name against the target transforms,
	/// with every matching transform added. Its materials are appended and the temporary instance
	/// is destroyed. A missing prefab adds nothing.
	/// </summary>
	protected void _CreateModel(string sModel, ref List<CombineInstance> combineInstances, 
	                            ref List<Material> materials, ref List<Transform> bones, 
	                            ref Transform[] transforms)
	{
		UnityEngine.Object Obj = Assets.Load("Model/" + sModel);	
		if(Obj == null)
		{
			return;
		}
		
		GameObject gameObject = Instantiate(Obj) as GameObject;
		if(gameObject == null)
		{
			Debug.Log("part Error" + Obj.name);
			return;
		}
		SkinnedMeshRenderer renderer = gameObject.transform.GetComponentInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < renderer.sharedMesh.subMeshCount; ++i)
		{
			CombineInstance combineInstance = new CombineInstance();
			combineInstance.mesh = renderer.sharedMesh;
			combineInstance.subMeshIndex = i;

			combineInstances.Add(combineInstance);
		}
		foreach (Transform bone in renderer.bones)
		{
			foreach (Transform transform in transforms)
			{
				if (bone.name == transform.name)
				{
					bones.Add(transform);
				}
			}
		}

		materials.AddRange(renderer.materials);
		Destroy(gameObject);
	}


	/// <summary>
	/// Merges the named parts into the SkinnedMeshRenderer that _CreateModel(int) adds, using the
	/// model's whole hierarchy as the skeleton; empty names are skipped.
	/// </summary>
	protected void _CombineModel(string[] sModels)
	{
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		List<Material> materials = new List<Material>();
		List<Transform> bones = new List<Transform>();

		Transform[] transforms = m_CharObj.GetComponentsInChildren<Transform>();

		for (int i = 0; i < sModels.Length; ++i)
		{
			if (sModels[i] != string.Empty)
			{
				_CreateModel(sModels[i], ref combineInstances, ref materials, ref bones, ref transforms);
			}
		}

		SkinnedMeshRenderer meshRenderer = m_CharObj.GetComponent<SkinnedMeshRenderer>();
		if(meshRenderer.sharedMesh == null)
		{
			meshRenderer.sharedMesh = new Mesh();
		}
		// Submeshes stay separate so each lines up with one material in the same order, and
		// vertices are taken without applying transforms.
		meshRenderer.sharedMesh.CombineMeshes(combineInstances.ToArray(), false, false);
		meshRenderer.bones = bones.ToArray();
		meshRenderer.materials = materials.ToArray();
	}

	public void SetTransform(Vector3 pos,Vector3 dir,Vector3 scale)
	{
		SetTransform(pos,dir,Vector2.zero,scale);
	}
	public void SetTransform(Vector3 pos,Vector3 dir,Vector2 diff)
	{
		SetTransform(pos,dir,diff,Vector3.zero);
	}
	
	/// <summary>
	/// The rotation is applied first so diff is measured from the new facing: diff.y moves along
	/// forward and diff.x along (forward.z, 0, -forward.x). For dir (0,0,0), forward is (0,0,1) and
	/// the perpendicular (1,0,0), so diff (2,3) places the model at pos + (2,0,3). A zero scale
	/// keeps the current scale.
	/// </summary>
	public void SetTransform(Vector3 pos,Vector3 dir, Vector2 diff, Vector3 scale)
	{
		m_CharObj.transform.eulerAngles = dir;
		Vector3 forward = m_CharObj.transform.forward;
		Vector3 left = new Vector3(forward.z,0.0f,-forward.x);
		m_CharObj.transform.position = pos + left*diff.x + forward*diff.y;
		if(scale != Vector3.zero)
		{
			m_CharObj.transform.localScale = scale;
		}
		m_OriPos = m_CharObj.transform.position;
		m_OriDir = m_CharObj.transform.forward;
	}

	/// <summary>
	/// Local placement with no offset; m_OriPos and m_OriDir are not updated.
	/// </summary>
	public void SetLocalTrasform(Vector3 pos,Vector3 dir,Vector3 scale)
	{
		m_CharObj.transform.localEulerAngles = dir;
		m_CharObj.transform.localPosition = pos;
		if(scale != Vector3.zero)
		{
			m_CharObj.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Does nothing without a model; when a model exists, parent must not be null.
	/// </summary>
	public void SetParent(GameObject parent)
	{
		if (m_CharObj != null)
		{
			m_CharObj.transform.parent = parent.transform;
		}
	}

	/// <summary>
	/// Without a CharController the move is skipped and callback is never called.
	/// </summary>
	public void Goto(Vector3 target_pos,float speed,Action callback)
	{
		if(m_CharCon)
		{
			m_CharCon.Goto(target_pos,speed,false,true,callback);
		}
	}
	
	/// <summary>
	/// Attaches the SkinnedMeshRenderer, CharController, CharAnimation and CCharacterAttr in that
	/// order. The renderer must exist before _CombineModel merges the weapon into it. The new
	/// character starts with HP and MaxHP at 1.
	/// </summary>
	private bool _CreateModel(int iID)
	{
		if (!CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(iID))
		{
			return false;
		}

		m_iPoseID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iID].m_iPoseID;
		string m_sModel = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iID].m_sModel;

		UnityEngine.Object Obj = Assets.Load("Model/" + m_sModel);	
		if(Obj == null)
		{
			return false;
		}
		
		m_CharObj = (GameObject)Instantiate(Obj);
		if(m_CharObj == null)
		{
			return false;
		}

		m_OriScale = m_CharObj.transform.localScale;
		m_CharObj.AddComponent<SkinnedMeshRenderer>();
		
		m_CharCon = m_CharObj.AddComponent<CharController>();
		if(m_CharCon)
		{
			m_CharCon.Init(this);
		}

		
		m_CharAnim = m_CharObj.AddComponent<CharAnimation>();
		if(m_CharAnim)
		{
			m_CharAnim.Init(this);
			m_CharAnim.ResetAnimation(m_iPoseID,m_eFightingType);
			m_CharAnim.SetShaderMap();
		}

		m_CharAttr = m_CharObj.AddComponent<CCharacterAttr>();
		m_CharAttr.SetAttr(1, 1);
		m_CharAttr.SetAttr(2, 1);

		if (m_bWeapon)
		{
			_CombineModel(new string[]{ CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[iID].m_sWeaponModel });
		}
		_AddAnimation(m_iPoseID, m_ePoseType);

		return true;
	}
	public void PlayAnimationLoop(int pose_id)
	{
		PlayAnimationLoop(CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseName(pose_id, m_iPoseID));
	}

	public void PlayAnimationLoop(string pose)
	{
	    if (m_CharAnim != null)
	    {
	        m_CharAnim.PlayAnimationLoop(pose);
	    }
	}
	/// <summary>
	/// A pose with Bsc data adds its take and, only if that worked, its events. An unknown pose is
	/// loaded with its own name as both action and take, and a non-empty unknown name is logged.
	/// </summary>
	public void AddAnimationClip(string pose)
	{
		if (CDaemon<CommonData>.Instance.m_pBscData.m_FullDataList.ContainsKey(pose))
		{
			BscFullData fullData = CDaemon<CommonData>.Instance.m_pBscData.m_FullDataList[pose];
			if (_AddAnimationClip(fullData))
			{
				_AddAnimationEvent(fullData);
			}
		}
		else
		{
			_AddAnimationClip(pose, pose);
			if (pose != string.Empty)
			{
				Debug.LogError("Bsc Error:" + pose);
			}
		}
	}

	/// <summary>
	/// A null pose list adds nothing.
	/// </summary>
	private void _AddAnimation(int iID, EPoseType eType)
	{
		List<string> list = CDaemon<CommonData>.Instance.m_pPoseTable.GetPoseList(iID, eType);

		if (list != null)
		{
			foreach (string item in list)
			{
				AddAnimationClip(item);
			}
		}
	}

	/// <summary>
	/// The first Bsc entry must be the take; otherwise nothing is added and the caller skips the
	/// events.
	/// </summary>
	private bool _AddAnimationClip(BscFullData fullData)
	{
		if (fullData.m_DataList[0].m_DataType != BscDataType.Take)
		{
			Debug.LogError(string.Format("STake({0}). first attribute must be [take].", fullData.TakeName));
			return false;
		}
		return _AddAnimationClip(fullData.m_ActionName, fullData.TakeName);
	}
	/// <summary>
	/// Returns false if the take clip is not found. Besides the take, it adds an empty companion
	/// clip named action plus "_event" on layer 1 in blend mode.
	/// </summary>
	private bool _AddAnimationClip(string sActionName, string sTakeName)
	{
		AnimationClip clip = Assets.Load<AnimationClip>("Model/animation/" + sTakeName);
		if (clip == null)
		{
			return false;
		}

		// the 'take' part.
		m_CharObj.animation.AddClip(clip, sTakeName);


		// the 'event' part.
		string actionA = sActionName + "_event";
		{
			m_CharObj.animation.AddClip(new AnimationClip(), actionA);

			m_CharObj.animation[actionA].layer = 1;
			m_CharObj.animation[actionA].weight = 1;
			m_CharObj.animation[actionA].blendMode = AnimationBlendMode.Blend;

			m_CharObj.animation.clip = clip;
			// The constant curve on a dummy CharAnimation attribute stretches the empty clip to
			// the take's length, so events placed along the take fall inside it.
			m_CharObj.animation[actionA].clip.SetCurve(string.Empty, typeof(CharAnimation), "animationDummyAttribute",
			                                           AnimationCurve.Linear(0.0f, 1.0f, clip.length, 1.0f));
		}

		return true;
	}

	/// <summary>
	/// Turns each non-take Bsc frame into an event on the "_event" companion clip, which must
	/// already exist. The frame value becomes the event time in seconds, the data type goes in
	/// intParameter and the serialized frame in stringParameter. Types other than the five handled
	/// are skipped.
	/// </summary>
	private void _AddAnimationEvent(BscFullData fullData)
	{
		foreach (BscData data in fullData.m_DataList)
		{
			if (data.m_DataType == BscDataType.Take) continue;

			foreach (BscFrameData frame in data.m_FrameDataList)
			{
				AnimationEvent evt = new AnimationEvent();
				evt.time = frame.Frame;
				evt.intParameter = (int)data.m_DataType;
				evt.stringParameter = frame.Serialize();

				if (data.m_DataType == BscDataType.Hit)
				{
					evt.functionName = "OnEventAttack";
				}
				else if (data.m_DataType == BscDataType.SFX)
				{
					evt.functionName = "OnEventSFX";
				}
				else if (data.m_DataType == BscDataType.FlySFX)
				{
					evt.functionName = "OnEventFlySFX";
				}
				else if (data.m_DataType == BscDataType.Sound)
				{
					evt.functionName = "OnEventSound";
				}
				else if (data.m_DataType == BscDataType.CameraShake)
				{
					evt.functionName = "OnEventCameraShake";
				}
				else
				{
					continue;
				}

				m_CharObj.animation[fullData.m_ActionName + "_event"].clip.AddEvent(evt);
			}
		}
	}

	void OnDestroy()
	{
		m_CharObj = null;
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Two independent state machines are polled each frame; each advances only when the current
	/// animation is null, which is taken as finished.
	/// </summary>
	void Update()
	{
		switch(m_eChangeState)
		{
		case EChangeState.eChange:
			if(m_CharAnim && (m_CharAnim.m_curAnimation == null))
			{
				// _SwitchModel replaces m_CharAnim, so OnChange plays on the newly built robot
				// model.
				_SwitchModel( (int)CHARACTERTYPE.CT_ROBOT );
				m_CharAnim.OnChange();
				m_eChangeState = EChangeState.eWaitChange;
			}
			break;
		case EChangeState.eWaitChange:
			if(m_CharAnim && (m_CharAnim.m_curAnimation == null))
			{
				m_eChangeState = EChangeState.eComplete;
			}
			break;
		default:
			break;
		}
		switch(m_eFlyState)
		{
		case EFlyState.eFly:
			if(m_CharAnim && (m_CharAnim.m_curAnimation == null))
			{
				m_CharAnim.Fly();
				m_eFlyState = EFlyState.eWaitFly;
			}
			break;
		case EFlyState.eWaitFly:
			if(m_CharAnim && (m_CharAnim.m_curAnimation == null))
			{
				m_eFlyState = EFlyState.eComplete;
			}
			break;
		default:
			break;
		}

	}
}
