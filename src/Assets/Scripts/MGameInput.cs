/*
 * Tracks the first touch and turns its movement into a per-frame drag offset and velocity in
 * top-left screen coordinates. Every static accessor goes through Instance, which on first use
 * creates a GameObject holding this component, so Unity then runs Update and LateUpdate on it.
 * Update measures unscaled frame time and starts or ends a drag from the touch phase. LateUpdate
 * runs after it and computes the movement since the stored position, then stores the new one. The
 * drag fields are static and shared by all callers.
 */
using UnityEngine;

public class MGameInput : MonoBehaviour {

	private static bool m_bTouched = false;
	private static Vector2 m_vDragOffset = Vector2.zero; 
	private static Vector2 m_vDragVelocity = Vector2.zero; 
	/// <summary>
	/// Last seen touch position. _Position keeps returning it after every touch is lifted.
	/// </summary>
	private static Vector2 m_vTouchPos = Vector2.zero; 
	
	private Vector2 m_TouchedPos = Vector2.zero; 

	public static Vector2 vDragOffset {
		get { return m_vDragOffset; }
	}
	
	public static Vector2 vDragVelocity {
		get { return m_vDragVelocity; }
	}

	public static bool IsTouched {
		get { return m_bTouched; }
	}

	// --------------------------------------
	float m_fLastRealTime;
	float m_fDeltaTime;
	// --------------------------------------

	static MGameInput m_Instance = null;
	static GameObject m_ObjAttached = null;

	public static MGameInput Instance {
		get {
			if(m_Instance == null) {
				if(m_ObjAttached == null) {
					m_ObjAttached = new GameObject("MGameInputObj");
				}
				
				m_Instance = (MGameInput)m_ObjAttached.AddComponent( typeof(MGameInput) );
			}
			return m_Instance;
			
		}
	}

	// Use this for initialization
	void Start () {
		m_fLastRealTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
		// Uses realtimeSinceStartup so the velocity ignores Time.timeScale.
		m_fDeltaTime = Time.realtimeSinceStartup - m_fLastRealTime;
		m_fLastRealTime = Time.realtimeSinceStartup;

		if (IsTouchBegan ()) {
			m_bTouched = true;
			
			float DeltaPositionX = 0.0f;
			float DeltaPositionY = 0.0f;
			
			DeltaPositionX = DeltaPosition.x;
			// Negated because the stored y is measured from the top, while Unity's touch y grows
			// upward.
			DeltaPositionY = -DeltaPosition.y;
			
			// Steps back by this frame's delta to get the previous position. At position
			// (100,300), delta (5,10) and height 800 it stores (95,510), and LateUpdate then
			// yields an offset of (5,-10).
			m_TouchedPos.x = Position.x - DeltaPositionX;
			m_TouchedPos.y = Screen.height - Position.y - DeltaPositionY;


		} 
		else if (IsTouchEnd ()) {
			m_bTouched = false;
			// Only the offset is cleared; the velocity keeps its last value.
			m_vDragOffset = Vector2.zero;
		}
		
	}

	void LateUpdate() {
		if (m_bTouched) {
			m_vDragOffset.x = Position.x - m_TouchedPos.x;
			m_vDragOffset.y = Screen.height - Position.y - m_TouchedPos.y;

			float dTime = m_fDeltaTime;
			// Pixels per second of real time, based on this frame's movement only.
			m_vDragVelocity = m_vDragOffset/dTime;

			m_TouchedPos.x = Position.x;
			m_TouchedPos.y = Screen.height - Position.y;
		}
	}

	bool _IsTouchBegan() {
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				return true;
			}
		}
		return false;
	}

	bool _IsTouch() {
		if (Input.touchCount > 0) {
			// Stationary touches don't count here.
			if (Input.GetTouch(0).phase == TouchPhase.Began 
			     || Input.GetTouch(0).phase == TouchPhase.Moved) {
				return true;
			}
		}
		return false;	
	}

	bool _IsTouchEnd() {
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Ended) {
				return true;
			}
		}
		return false;
	}

	Vector2 _Position {
		get {
			if (Input.touchCount > 0) {
				m_vTouchPos = Input.GetTouch(0).position;
			}
			return m_vTouchPos;
		}
	}

	Vector2 _PositionFromLeftTop {
		get {
			Vector2 position;
			position.x = Position.x;
			position.y = Screen.height - Position.y;
			return position;
		}
	}

	Vector2 _DeltaPosition {
		get {
			if (Input.touchCount > 0) {
				return Input.GetTouch(0).deltaPosition;
			}
			return Vector2.zero;
		}
	}

	Vector2 _DragOffset {
		get {
			return m_vDragOffset;
		}
	}

	public static bool IsTouchBegan() {
		return Instance._IsTouchBegan ();
	}

	public static bool IsTouch() {
		return Instance._IsTouch ();
	}

	public static bool IsTouchEnd() {
		return Instance._IsTouchEnd ();
	}

	public static Vector2 Position {
		get { return Instance._Position; }
	}

	public static Vector2 PositionFromLeftTop {
		get { return Instance._PositionFromLeftTop; }
	}

	public static Vector2 DeltaPosition {
		get {	return Instance._DeltaPosition; }
	}

	public static Vector2 DragOffset {
		get {	return Instance._DragOffset; }
	}

}
