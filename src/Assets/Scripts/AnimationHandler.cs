/*
 * Animation events on an object that requires an Animation component are turned into effect and
 * sound playback here. Effects are loaded from the "SFX/" resource path and instantiated. They can
 * be moved onto the "CutIn" layer and given a destroy timer, and are then placed at this object's
 * position and facing and optionally parented. "Soul" effects are tracked in a list that InitSoul
 * must create first; until then PlaySoulSFX, UpdateSoul and ReleaseSoulSFX do nothing. Each
 * UpdateSoul call steers these effects toward GetCurrentPos. Sound channels come from InitSound,
 * which must run before PlayMySound.
 */
using System.Collections;
using UnityEngine;
using System;

[RequireComponent ( typeof (Animation) )]
public class AnimationHandler : MonoBehaviour
{
	private GameSound[]	_pSounds;
	private ArrayList	soulList;

	protected virtual void OnEventSFX(AnimationEvent evt)
	{
		BscFrameData param = new BscFrameData();
		param.Deserialize( evt.stringParameter );
		if( param == null )
		{
			return;
		}
		string sParameter = param.SP1;
		// The effect lives 5 seconds, is not bound to the AP control, goes on the CutIn layer, and
		// is parented to this object only when IP1 is non-zero.
		PlayMySFX( sParameter, 5, false, ( param.IP1 != 0 ), true );
	}

	protected void OnEventHitSFX( AnimationEvent evt )
	{
		BscFrameData param = new BscFrameData();
		param.Deserialize( evt.stringParameter );
		if( param == null )
		{
			return;
		}
		string sParameter = param.SP1;
		// Through the three-argument overload this becomes a 1.5 second effect, parented to this
		// transform and put on the CutIn layer.
		PlayMySFX( sParameter, 1.5f, false );
	}
	
	/// <summary>
	/// 创建特效实例
	/// </summary>
	/// <param name="name">SFX的名称</param>
	protected GameObject CreateMySFX(string name)
	{
		// Returns null when the resource is missing, so callers test the result before using it.
		UnityEngine.Object obj = Assets.Load("SFX/" + name);
		if(obj)
		{
			return GameObject.Instantiate(obj) as GameObject;
		}
		return null;
	}
	
	/// <summary>
	/// 创建并播放一个特效实例
	/// </summary>
	/// <param name="name">SFX名称</param>
	/// <param name="time">持续时间,0表示由特效自身时间决定,-1表示永久</param>
	public GameObject PlayMySFX(string name, float time)
	{
		return PlayMySFX( name, time, false );
	}
	
	/// <summary>
	/// 创建并播放一个特效实例
	/// </summary>
	/// <param name="name">SFX名称</param>
	/// <param name="time">持续时间,0表示由特效自身时间决定,-1表示永久</param>
	/// <param name="bAP">是否绑定在Info骨骼节点上</param>
	public GameObject PlayMySFX(string name, float time, bool bAP)
	{
		return PlayMySFX( name, time, bAP, true, true );
	}

	/// <summary>
	/// 创建并播放一个特效实例
	/// </summary>
	/// <param name="name">SFX名称</param>
	/// <param name="time">持续时间,0表示由特效自身时间决定,-1表示永久</param>
	/// <param name="bAP">是否绑定在Info骨骼节点上</param>
	/// <param name="bParent">是否link到guid Object上</param>
	/// <param name="bLayer">是否强制引用CutIn层</param>
	public GameObject PlayMySFX(string name, float time, bool bAP, bool bParent, bool bLayer)
	{
		GameObject sfx = CreateMySFX(name);
		if(sfx)
		{
			PlayMySFX(sfx, time, bAP, bParent, bLayer);
			return sfx;
		}
		return null;
	}
    		
	/// <summary>
	/// Walks the whole child hierarchy recursively so every renderer under the effect ends up on
	/// the same layer.
	/// </summary>
	private void _SetLayerToObject( GameObject obj, int layer )
	{
		if( obj == null )
		{
			return;
		}
		obj. layer = layer;
		foreach( Transform ch in obj. transform )
		{
			if( ch == null )
			{
				continue;
			}
			_SetLayerToObject( ch. gameObject, layer );
		}
	}
	/// <summary>
	/// 创建并播放一个特效实例
	/// </summary>
	/// <param name="sfx">特效GameObject</param>
	/// <param name="time">持续时间,0表示由特效自身时间决定,-1表示永久</param>
	/// <param name="bAP">是否绑定在Info骨骼节点上</param>
	/// <param name="bParent">是否link到guid Object上</param>
	/// <param name="bLayer">是否强制引用CutIn层</param>
	public bool PlayMySFX( GameObject sfx, float time, bool bAP, bool bParent, bool bLayer )
	{
		if( sfx == null )
		{
			return false;
		}

		if( bLayer )
		{
			_SetLayerToObject( sfx, LayerMask.NameToLayer("CutIn") );
		}

		if( time > 0 )
		{
			Destroy(sfx, time);
		}
		
		// For time 0, _SetSFXPosition schedules destruction after 5 seconds; for a negative time
		// such as -1 no timer is set, so the effect lives until something else destroys it.
		_SetSFXPosition( sfx, time, bParent );
		
		// The root is placed at this object's position and facing in every case, after
		// _SetSFXPosition has run.
		sfx.transform.position = this.transform.position;
		sfx.transform.forward = this.transform.forward;

		if (bParent)
		{
			Transform parent = this.gameObject.transform;
			if (bAP)
			{
				// In this class GetAPControl returns this transform, so bAP only changes the
				// parent when a subclass overrides it.
				parent = GetAPControl();
			}
			sfx.transform.parent = parent;
		}

		return true;
	}

	public void DestroyMySFX( Transform mainTransform )
	{
		
		Transform[] transforms;
		
		// GetComponentsInChildren includes mainTransform itself, so any object in the hierarchy
		// that has a particle system or legacy particle emitter is destroyed.
		transforms = mainTransform.GetComponentsInChildren<Transform>();
		foreach (Transform child in transforms)
		{	
			if (  child.particleSystem !=null || child.particleEmitter!=null )
			{
				Destroy( child.gameObject );	
			}
		}
	
		if( mainTransform.particleSystem !=null || mainTransform.particleEmitter!=null )
		{
			Destroy( mainTransform.gameObject );	
		}
	}
	
	/// <summary>
	/// 定位特效位置
	/// </summary>
	/// <param name="destroy_time">特效最大的持续时间</param>
	private void _SetSFXPosition(GameObject sfx, float destroy_time, bool is_parent)
	{
		if (sfx == null)
			return;

		if (destroy_time == 0)
			Destroy(sfx, 5);
		else if (destroy_time > 0)
			Destroy(sfx, destroy_time);
		
		// Effects that carry AttachBonePosition components get this object as their Target; others
		// are placed and optionally parented directly.
		AttachBonePosition[] att_list = sfx.GetComponentsInChildren<AttachBonePosition>();
		if (att_list != null && att_list.Length > 0)
		{
			for (int i = 0; i < att_list.Length; i++)
				att_list[i].Target = this.gameObject;
		}
		else
		{
			sfx.transform.position = this.transform.position;
			sfx.transform.forward = this.transform.forward;
			if(is_parent)
			{
				sfx.transform.parent = this.transform;
			}
		}
	}

	protected virtual Vector3 GetCurrentPos()
	{
		return transform.position;
	}

	/// <summary>
	/// Gets the A P control.
	/// </summary>
	/// <returns>
	/// The A P control.
	/// </returns>
	protected virtual Transform GetAPControl()
	{
		return this.transform;
	}

	protected void InitSoul()
	{
		soulList = new ArrayList();
	}
	public void PlaySoulSFX(Vector3 pos)
	{
		if (soulList == null)
			return;

		GameObject obj = CreateMySFX("soul");
		if (obj)
		{
			GameObject.Destroy(obj, 5);
			obj.transform.position = pos;
			
			// Slots cleared by UpdateSoul or ReleaseSoulSFX are reused before the list grows.
			bool sign = false; //Try to find null before creating new object.
			for (int i = 0; i < soulList.Count; i++)
			{
				if (soulList[i] == null)
				{
					soulList[i] = obj;
					sign = true;
					break;
				}
			}
			if (!sign)
			{
				soulList.Add(obj);
			}
		}
	}
	protected void UpdateSoul()
	{
		if (soulList == null)
			return;

		Vector3 pos = GetCurrentPos();
		
		for (int i = 0; i < soulList.Count; i++)
		{
			GameObject obj = soulList[i] as GameObject;
			if (obj)
			{
				// Distance is measured on the horizontal plane only; a squared value under 0.01
				// means closer than 0.1 units, at which point the soul is removed.
				Vector3 diff_pos = obj.transform.position - pos;
				diff_pos.y = 0f;
				if (diff_pos.sqrMagnitude < 0.01f)
				{
					GameObject.Destroy(obj, 0.1f);
					soulList[i] = null;
				}
				else
				{
					Vector3 temp_dir = pos - obj.transform.position;
					temp_dir.y = 0f;
					obj.transform.forward = temp_dir;
					// The speed is 2 units per second, so at 60 frames per second each call moves
					// the soul about 0.033 units.
					float soul_step = 2f * UnityEngine.Time.deltaTime;
					obj.transform.position = obj.transform.position + obj.transform.forward * soul_step;
				}
			}
		}
	}

	public void ReleaseSoulSFX()
	{
		if (soulList == null)
		{
			return;
		}

		// Slots are nulled rather than removed, so the list keeps its length and PlaySoulSFX
		// reuses the slots.
		for (int i = 0; i < soulList.Count; i++)
		{
			GameObject obj = (GameObject)soulList[i];
			if (obj)
			{
				GameObject.Destroy(obj);
				soulList[i] = null;
			}
		}
	}

	protected void InitSound(int channel_nums)
	{
		// Creates one child "se" object per channel, placed at the AP control's origin and
		// registered with the sound manager; a count of 0 gives no channels.
		_pSounds = new GameSound[ channel_nums ];
		for(int i = 0; i != channel_nums; ++i )
		{
			GameObject gobj = new GameObject( "se" );
			_pSounds[ i ] = gobj.AddComponent<GameSound>();
			gobj.transform.parent = GetAPControl();
			gobj.transform.localPosition = Vector3.zero;
			CDaemon<GameSoundManager>.Instance.Register( gobj );
		}
	}
	protected void OnEventSound(AnimationEvent evt)
	{
		BscFrameData param = new BscFrameData();
		param.Deserialize( evt.stringParameter );
		PlayMySound( param.SP1 );
	}
	protected void PlayMySound(string name)
	{
		PlayMySound( name, 0 );
	}
	protected void PlayMySound(string name, int index)
	{
		if( string.IsNullOrEmpty ( name ) )
		{
			return;
		}
		// The first idle channel plays the sound. If all channels are busy, the channel at index
		// is restarted; if index is past the end, nothing plays.
		foreach( GameSound gs in _pSounds )
		{
			if( !gs.IsPlaying() )
			{
				CDaemon<GameSoundManager>.Instance.Play( gs, name, false, true );
				return ;
			}
		}
		
		if( index < _pSounds.Length )
		{
			CDaemon<GameSoundManager>.Instance.Play( _pSounds[ index ], name, false, true );
		}
		return ;
	}

	protected void SetAnimationState( string pose, int layer, WrapMode mode, bool enable )
	{
		if( string.IsNullOrEmpty( pose ) )
		{
			return;
		}
		// Looks the state up by clip name on the legacy Animation component; a name with no state
		// leaves everything unchanged.
		AnimationState aniState = animation[ pose ];
		if( aniState != null )
		{
			aniState.layer = layer;
			aniState.wrapMode = mode;
			aniState.enabled = enable;
		}
	}

}
