/*
 * Drives the gacha reveal on screen. A static Play call loads or builds the drawn results and
 * skins the box by rank. It then runs a timed sequence: camera motion, gate opening, conveyor
 * travel, a tap on the box, and the cards or character appearing and leaving, before the caller's
 * callback runs. Awake registers the scene instance in a static field and records the gate and box
 * transforms that Rewind later restores. _Prepare fills shiningSFX and typeSFX, which _Play then
 * shows and destroys, so _Play must follow _Prepare. A tutorial guide, when present, is registered
 * as a listener; it can place an arrow and a click hook that _Play fires after the tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

#region UnityEngine Namespace
using UnityEngine;
#endregion

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class GachaAnimation : MonoBehaviour, INewGuideListener {
	public float duration = 1.0f;
	public float gateOpenDuration = 1.4f;
	public float boxMoveDuration = 1.5f;
	public float boxMoveDistance = 1.3f;
	/// <summary>
	/// Turns box speed into texture-offset speed per second in _Play: with the defaults, 1.3 / 1.5
	/// * 2.0835 gives about 1.806 offset units per second.
	/// </summary>
	public float conveyorUVSpeedRatio = 2.0835f;
	public AnimationCurve animationCurve;

	public Transform actor;
	public Transform source;
	public Transform [] targets;
	public Material[] boxMaterials;
	public Object cardPrefab;
	public GameObject openBoxHint;
	public GameObject gate;
	public GameObject box;
	public GameObject conveyor;

	/// <summary>
	/// LeanTween options table built in Awake, so the gate and card tweens that receive it ease
	/// with animationCurve.
	/// </summary>
	private Hashtable optional;
	/// <summary>
	/// Set in Awake and used by the static Play and Rewind entry points; a second instance only
	/// logs an error and then replaces it.
	/// </summary>
	static private GachaAnimation Instance;
	static private string cameraAnimationName = "camera_motion";
	/// <summary>
	/// Captured in Awake so _Rewind can put the box and gate back after the tweens in _Play have
	/// moved them.
	/// </summary>
	private Vector3 boxPosistion;
	private Vector3 gatePosition;
	private Vector3 gateScale;
	private GameObject shiningSFX;
	private GameObject typeSFX;
	private GameObject m_goArrowSFX;

	/// <summary>
	/// Set by ForceClick from the guide and invoked in _Play right after the box is tapped, only
	/// while a guide exists.
	/// </summary>
	public HookClickHandler m_hookClickHandler = null;

	void Awake() {
		try {
			// _Assert only logs through Debug.LogException and does not throw, so these checks
			// report missing references while Awake carries on.
			if (Instance != null)
				_Assert(false, "There is already a GachaAnimation instance in [" + Instance.gameObject.name + "]");
			_Assert(cardPrefab != null, "The card prefab required");
			_Assert(actor != null, "Actor transform required");
			_Assert(source != null, "Source transform required");
			_Assert(targets != null && targets.Length > 0, "Targets transform required");
			_Assert(boxMaterials != null && boxMaterials.Length > 0, "Box materials required");
			_Assert(openBoxHint != null, "The UITexture of openting box hint is missing");
			_Assert(gate != null, "The gate model required");
			_Assert(box != null, "The box model required");
			_Assert(conveyor != null, "The conveyor model required");
		}
		catch {
			throw;
		}

		Instance = this;
		optional = new Hashtable() { {"ease", animationCurve} };
		// The card template and target slots stay hidden; cards are instantiated at source and
		// tweened to the target positions, so only their transforms are used.
		source.parent.gameObject.SetActive(true);
		source.gameObject.SetActive(false);
		for (int i = 0; i < targets.Length; ++i)
			targets[i].gameObject.SetActive(false);
		openBoxHint.gameObject.SetActive(false);
		gateScale = gate.transform.localScale;
		gatePosition = gate.transform.position;

		boxPosistion = box.transform.position;
		// The collider lets the raycast in _Play hit the box when the player taps it.
		var boxCollider = box.AddComponent<BoxCollider>();
		boxCollider.center = Vector3.up * 0.2f;
		boxCollider.size = new Vector3(0.3f, 0.4f, 0.3f);

		// The conveyor's scroll is advanced by hand in _Play through mainTextureOffset.
		conveyor.renderer.material.SetFloat("_MovingSpeed_Y", 0f);
	}

	/// <summary>
	/// Entry point that starts _Prepare on the scene instance; the callback runs once the whole
	/// reveal has finished.
	/// </summary>
	public static void Play(int rank, List<GachaEntry> gachaList, Action callback) {
		_Assert(Instance != null, "GachaAnimation instance not found");
		Instance.StartCoroutine(Instance._Prepare(rank, gachaList, callback));
	}

	private IEnumerator _Prepare(int rank, List<GachaEntry> gachaList, Action callback) {
		List<GameObject> gameObjects = new List<GameObject>();
		// A single result is shown as a 3D character, so its assets are loaded first; several
		// results become cards.
		if (gachaList.Count == 1) {
			var gacha = gachaList[0];
			// 载入资源
			bool isLoading = true;
			List<string> assetList = new List<string>();
			CDaemon<CommonData>.Instance.GetCharacterAssetList(gacha.infoID, ref assetList);
			Assets.Listener listener = new Assets.Listener();
			listener.onFinish = () => {isLoading = false;};
			listener.onError = (string err) => {_Assert(false, err);};
			Assets.InceptTasks(assetList, listener);
			// Polls once per frame until the listener's onFinish clears the flag.
			while (isLoading)
				yield return null;


			// characterType 1 fills the robot id and 2 fills the human id; the other id stays 0.
			int robotID = gacha.characterType == 1 ? gacha.infoID : 0;
			int humanID = gacha.characterType == 2 ? gacha.infoID : 0;
			CCharacter character = CDaemon<GameApp>.Instance.CreateCharacter(robotID, humanID, gacha.characterType, EPoseType.eCreateCharacter);
			_Assert(character != null, "Character not found");
			GameObject obj = character.m_CharObj;
			obj.transform.parent = Instance.actor;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			gameObjects.Add(obj);
		}
		else {
			foreach (var gacha in gachaList) {
				GameObject obj = Instantiate(cardPrefab) as GameObject;
				try {
					obj.GetComponent<CUIMechLevelUpBigCard>().SetCard(gacha.infoID, gacha.level, gacha.skillLv, 0);
				} catch (Exception e) {
					_Except(e);
				}
				// Each card starts at the hidden source slot's local position and scale under the
				// same parent; _Play later tweens it out to a target and back.
				obj.transform.parent = source.transform.parent;
				obj.transform.localPosition = source.localPosition;
				obj.transform.localScale = source.localScale;
				gameObjects.Add(obj);
			}
		}

		// Clamps rank to 0..3 to index boxMaterials and typeSFXNames: rank 5 gives 3 and rank -1
		// gives 0, so boxMaterials needs an entry for each index used.
		int index = Math.Max(0, Math.Min(3, rank));
		box.SetActive(true);

		var boxRenderers = box.GetComponentsInChildren<Renderer>();
		foreach (var render in boxRenderers)
			render.material = boxMaterials[index];

		// Index 2 gets the silver shine effect and index 3 the gold one; the effect is parented to
		// the box and kept hidden until the gate opens.
		if (index >= 2) {
			shiningSFX = Instantiate(Assets.Load(index > 2 ? "SFX/gacha_goldbox" : "SFX/gacha_silverbox")) as GameObject;
			shiningSFX.transform.parent = box.transform;
			shiningSFX.transform.GetChild(0).localPosition = shiningSFX.transform.localPosition = Vector3.zero;
			shiningSFX.SetActive(false);
		}

		string[] typeSFXNames = new string[] {
			string.Empty,
			"type_n",
			"type_h",
			"type_s",
		};
		// Index 0 has no type effect, and the effect is only used for a single character result.
		if (typeSFXNames[index] != string.Empty && gachaList.Count == 1) {
			typeSFX = Instantiate(Assets.Load("SFX/" + typeSFXNames[index])) as GameObject;
			typeSFX.transform.parent = actor.transform;
			typeSFX.transform.localPosition = new Vector3(0, 0.09f, 0.3f);
			typeSFX.SetActive(false);
		}

		// Everything stays hidden until _Play reveals it after the box opens.
		gameObjects.ForEach(obj => obj.SetActive(false));

		// _Play runs as its own coroutine, so the guide listener is registered right away while
		// the sequence plays.
		StartCoroutine(_Play(gameObjects, callback));
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
		}
	}

	private IEnumerator _Play(List<GameObject> gameObjects, Action callback) {
		// Each card takes the next target in order, so targets needs at least as many entries as
		// there are cards; a failed check only logs.
		_Assert(gameObjects.Count <= targets.Length, "Too many gameObjects");

		CDaemon<GameSoundManager>.Instance.PlaySound("Sound_Gacha1");
		// Waits for the camera clip to finish before the gate opens.
		Camera.main.animation.Play(cameraAnimationName);
		while (Camera.main.animation.isPlaying)
			yield return null;

		LeanTween.moveLocalY(gate, gate.transform.localPosition.y + 0.668f, gateOpenDuration, optional);
		LeanTween.scaleZ(gate, gate.transform.localScale.z * 0.608f, gateOpenDuration);

		if (shiningSFX != null)
			shiningSFX.SetActive(true);
		// The box starts moving after 1 s, while the default 1.4 s gate tween is still running.
		yield return new WaitForSeconds(1.0f);

		float conveyorUVSpeed = boxMoveDistance / boxMoveDuration * conveyorUVSpeedRatio;
		LeanTween.move(box, box.transform.position + Vector3.back * boxMoveDistance, boxMoveDuration);
		// While the box tween runs, the conveyor texture offset advances each frame by deltaTime
		// times conveyorUVSpeed, so the belt scrolls with the box and stops when the box arrives.
		while (LeanTween.isTweening(box)) {
			conveyor.renderer.material.mainTextureOffset += Vector2.up * Time.deltaTime * conveyorUVSpeed;
			yield return null;
		}

		if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_GACHA_BOX, SendMessageOptions.DontRequireReceiver);
		}

		openBoxHint.SetActive(true);
		TweenAlpha.Begin(openBoxHint, 0.3f, 1f).from = 0f;
		while (true) {
			// Waits for a tap, taking the first touch if there is one and otherwise a left mouse
			// press; the loop ends only when the ray hits the box's own object, whose collider was
			// added in Awake.
			if (Input.GetMouseButtonDown(0) || Input.touchCount > 0) {
				var inputPosition = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
				var ray = Camera.main.ScreenPointToRay(inputPosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit)) {
					if (hit.transform.gameObject == box)
						break;
				}
			}
			yield return null;
		}
		TweenAlpha.Begin(openBoxHint, 0.3f, 0f);

		// The hook and arrow from ForceClick are handled only while a guide exists, and the arrow
		// is removed once the box is tapped.
		if(CDaemon<GameApp>.Instance.GetNewGuide() != null)
		{
			if(m_hookClickHandler != null)
			{
				m_hookClickHandler();
			}

			if (m_goArrowSFX != null)
			{
				Destroy(m_goArrowSFX);
				m_goArrowSFX = null;
			}
		}
		CDaemon<GameSoundManager>.Instance.PlaySound("Sound_Gacha2");
		// Speed 1 undoes the -1 set by _Rewind, so the open clip plays forward.
		box.animation[box.animation.clip.name].speed = 1f;
		box.animation.Play();
		var sfx = Instantiate(Assets.Load("SFX/r_box_open")) as GameObject;
		sfx.transform.position = box.transform.position + Vector3.up * 0.15f;
		Destroy(sfx, 5f);
		if (shiningSFX != null)
			Destroy(shiningSFX, 5f);

		// The box is hidden 1.5 s later, after the 1 s wait below has let the reveal start.
		DelayCall(1.5f, () => {
			box.SetActive(false);
		});

		yield return new WaitForSeconds(1f);

		int index = 0;
		float seconds = 1f;
		// A single character stays on screen for 3 s; several cards tween one after another to
		// their targets, each waiting for its own tween, and then stay for 1 s.
		if (gameObjects.Count == 1) {
			seconds = 3f;
			gameObjects[0].SetActive(true);

			if (typeSFX != null) {
				DelayCall(1.2f, () => {
					typeSFX.SetActive(true);
				});
				Destroy(typeSFX, 5f);
			}
		}
		else {
			foreach (var obj in gameObjects) {
				var target = targets[index++];
				obj.SetActive(true);
				LeanTween.move(obj, target.position, duration, optional);
				LeanTween.scale(obj, target.localScale, duration, optional);
				while (LeanTween.isTweening(obj))
					yield return null;
			}
		}

		yield return new WaitForSeconds(seconds);
		seconds = 0.3f;

		// The exit step uses 0.3 s: the character's DestroyCharacter is given 0.6, while cards
		// tween back to source, fade out, and are destroyed at 0.3 s.
		if (gameObjects.Count == 1) {
			gameObjects[0].GetComponent<CharController>().m_pCharacter.DestroyCharacter(seconds * 2f);
		}
		else {
			foreach (var obj in gameObjects) {
				LeanTween.move(obj, source.position, seconds, optional);
				LeanTween.scale(obj, source.localScale, seconds, optional);
				TweenAlpha.Begin(obj, seconds, 0f);
				Destroy(obj, seconds);
			}
		}

		yield return new WaitForSeconds(seconds);

		// Runs 0.3 s after the exit starts, when the cards' destroys are due.
		if (callback != null)
			callback();
	}

	/// <summary>
	/// Resets the scene for another Play by reversing the box animation and restoring the gate, box
	/// and conveyor state saved in Awake.
	/// </summary>
	public static void Rewind() {
		_Assert(Instance != null, "GachaAnimation instance not found");
		Instance._Rewind();
	}

	private void _Rewind() {
		// Replays the camera's default clip; box speed -1 runs the open clip backwards.
		Camera.main.animation.Play(Camera.main.animation.clip.name);
		box.animation[box.animation.clip.name].speed = -1f;
		box.animation.Play();
		gate.transform.localScale = gateScale;
		gate.transform.position = gatePosition;
		// Cancelling first stops a running box tween from moving the box again after its position
		// is restored.
		LeanTween.cancel(box);
		box.transform.position = boxPosistion;
		conveyor.renderer.material.mainTextureOffset = Vector2.zero;
	}

	private void DelayCall(float seconds, Action callback) {
		StartCoroutine(_DelayCall(seconds, callback));
	}

	/// <summary>
	/// Runs on this component, so StopAllCoroutines in OnDestroy also drops pending delayed calls.
	/// </summary>
	private IEnumerator _DelayCall(float seconds, Action callback) {
		yield return new WaitForSeconds(seconds);
		if (callback != null)
			callback();
	}

	static void _Assert(bool condition, string message) {
		if (!condition) {
			var stackTrace = new StackTrace(true);
			string name = Path.GetFileName(stackTrace.GetFrame(1).GetFileName());
			string output = string.Format("{0}@{1}", stackTrace.GetFrame(1).GetMethod().Name, name == null ? string.Empty : name);
			_Except(new Exception(output + ", " + message));
		}
	}

	static void _Except(Exception exception) {
		UnityEngine.Debug.LogException(exception);
	}

	void OnDestroy() {
		this.StopAllCoroutines();
		// Clearing the arrays drops the references to scene objects and materials.
		if (targets != null) {
			for (var i = 0; i < targets.Length; ++i)
				targets[i] = null;
			targets = null;
		}
		if (boxMaterials != null) {
			for (var i = 0; i < boxMaterials.Length; ++i)
				boxMaterials[i] = null;
			boxMaterials = null;
		}

		// Removing the listener is skipped while the app quits, and any exception here is
		// swallowed so that cleanup still reaches MRelease.
		try {
			if (!CDaemon<GameApp>.isQuitting && CDaemon<GameApp>.Instance.GetNewGuide() != null)
			{
				CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
			}
		}
		catch {	}
		MRelease.ClearAllObjectPoint(this);
	}

	#region INewGuideListener
	public string GetInterfaceName() {
		return "GachaAnimation";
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
	/// Attaches the arrow prefab to the child found by the first name, with the given local
	/// position, Euler rotation and scale, and returns early if the list is empty or that child is
	/// missing. The hook handler is stored if any listed child exists, to be called from _Play
	/// after the tap.
	/// </summary>
	public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler) {
		if(lstUIComponentName.Count == 0)
		{
			return ;
		}

		GameObject goUI = null;
		Transform trFirst = this.gameObject.transform.Find(lstUIComponentName[0]);
		if (trFirst != null)
			goUI = trFirst.gameObject;
		if(goUI == null)
		{
			return ;
		}

		GameObject goArrowPrefab = Assets.Load<GameObject>("SFX/arrow_UI");
		if(goArrowPrefab)
		{
			m_goArrowSFX = Instantiate(goArrowPrefab) as GameObject;
			if (m_goArrowSFX != null)
			{
				m_goArrowSFX.transform.parent = goUI.transform;
				m_goArrowSFX.transform.localPosition = arrowPosition;
				m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
				m_goArrowSFX.transform.localScale = arrowSize;
			}
		}

		for (int i = 0; i < lstUIComponentName.Count; i++)
		{
			Transform tr = this.gameObject.transform.Find(lstUIComponentName[i]);
			if(tr != null)
			{
				goUI = tr.gameObject;
				m_hookClickHandler = hookHandler;
			}
		}
	}

	public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize) {
	}
	#endregion
}
