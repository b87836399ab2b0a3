/*
 * Pauses the game by setting Time.timeScale to 0 and disabling each enabled Animation in the
 * scene, remembering which ones it disabled. Unpausing restores the time scale and re-enables only
 * those. Input pausing is a separate flag that is only stored here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseController : MonoBehaviour
{
	/// <summary>
	/// 是否暫停遊戲
	/// </summary>
	private bool bPauseGame = false;
	/// <summary>
	/// 是否暫停輸入
	/// </summary>
	private bool bPauseInput = false;

	public bool IsPauseGame
	{
		get
		{
			return bPauseGame;
		}
	}

	public bool IsPauseInput
	{
		get
		{
			return bPauseInput;
		}
	}

	private List<Animation> vPauseAnimetionComponents = new List<Animation>();

	void Start()
	{
		if( bPauseGame && Time.timeScale != 0 )
		{
			StartCoroutine(PauseProcess(true));
		}
	}

	public void PauseInput( bool pause )
	{
		bPauseInput = pause;
	}

	public void PauseGame( bool pause )
	{
		StartCoroutine( PauseProcess( pause ) );
	}

	IEnumerator PauseProcess( bool pause )
	{
		// Time scale and flag change immediately, including on resume, before the one-frame delay.
		Time.timeScale = pause ? 0 : 1; 
		bPauseGame = pause;
		if( pause )
		{
			UnityEngine.Object[] objects = UnityEngine.Object.FindObjectsOfType(typeof(Animation));
			foreach (UnityEngine.Object obj in objects)
			{
				Animation anim = (Animation)obj;
				// Only enabled animations are recorded, so resuming never turns on ones that were
				// already off; a second pause finds none enabled and adds no duplicates.
				if (anim != null && anim.enabled)
				{
					vPauseAnimetionComponents.Add(anim);
					anim.enabled = false;
				}
			}
		}
		else
		{
			//特效需要在一個Frame後繼續播放, 不然會跳動
			yield return 0;
			foreach( Animation anim in vPauseAnimetionComponents)
			{
				// Skips animations destroyed while paused.
				if (anim)
				{
					anim.enabled = true;
				}
			}
			vPauseAnimetionComponents.Clear();
		}
	}
}	
