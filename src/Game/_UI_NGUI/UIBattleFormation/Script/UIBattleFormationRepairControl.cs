/*
 * Runs the optional repair pop-up of the battle formation screen. On awake it checks the required
 * widgets on its property component and wires the exit, cancel and confirm buttons. On start it
 * stretches the overlay to the screen and scales the window up from almost nothing. A click raises
 * onCancel or onConfirm and then plays the scale tween in reverse, destroying the whole GameObject
 * when the tween finishes.
 */
using UnityEngine;

/// <summary>
/// UIBattleFormationRepairControl
/// 战棋系统的非强制整备系统的窗口处理
/// </summary>
public class UIBattleFormationRepairControl : NGUIControlExBase
{
	#region - event #

	/// <summary>
	/// Handlers receive this control and a parameter that is always null in the shown calls.
	/// </summary>
	public delegate void DelegateEvent( UIBattleFormationRepairControl sender , object parameter );

	/// <summary>
	/// Raised by both the exit button and the cancel button.
	/// </summary>
	public DelegateEvent onCancel;
	public DelegateEvent onConfirm;

	#endregion

	#region - Serialize properties and variables #

    [SerializeField] private UIBattleFormationRepairProperty m_UIProperty;

	#endregion

	#region - Cached property and variables #

	/// <summary>
	/// The one tween drives both opening and closing, and its from/to values are swapped in _Close.
	/// </summary>
	private TweenScale m_CachedTweenScale;

	#endregion

	#region - frame event #

	protected void Start()
	{
		_OnControlStart();
	}

	#endregion

	#region - factory functions #

	protected override bool _OnControlAwake()
	{
		base._OnControlAwake();

		// The || short-circuits, so buttons are wired only after all property checks pass, and a
		// failed check destroys this component.
		if( !_UIPropertyInitialize() || !_EventInitialize() )
		{
			Destroy(this);
			return false;
		}

		return true;
	}

	protected override bool _OnControlStart()
	{
		base._OnControlStart();

		Vector3 scale = Vector3.one;
		// Gives the overlay the screen size in pixels, for example 1920x1080 gives a local scale
		// of (1920, 1080, 1).
		scale.x = Screen.width; scale.y = Screen.height;
		m_UIProperty.OverLay.transform.localScale = scale;

		m_CachedTweenScale.Play(true);
		// The callback is set after Play and cleared by _TweenShow, so the opening tween triggers
		// nothing else.
		m_CachedTweenScale.onFinished = _TweenShow;
		return true;
	}

	protected override bool _OnControlDespose()
	{
		base._OnControlDespose();

		m_UIProperty = null;

		return true;
	}

	protected bool _UIPropertyInitialize()
	{
		if(m_UIProperty == null)
		{
			m_UIProperty = gameObject.GetComponent<UIBattleFormationRepairProperty>();
		}
		
		if(m_UIProperty == null)
		{
			Debug.LogError("unassign UIProperty, self destroy");
			return false;
		}
		
		if(UIProperty.OverLay == null)
		{
			Debug.LogError("unassign UIProperty.OverLay, self destroy");
			return false;
		}
		
		if(UIProperty.ExitButton == null)
		{
			Debug.LogError("unassign UIProperty.ExitButton, self destroy");
			return false;
		}

		if(UIProperty.CancelButton == null)
		{
			Debug.LogError("unassign UIProperty.CancelButton, self destroy");
			return false;
		}			

		if(UIProperty.ConfirmButton == null)
		{
			Debug.LogError("unassign UIProperty.ConfirmButton, self destroy");
			return false;
		}

		// 1e-20 is used instead of zero so the window starts out effectively invisible.
		Vector3 scale = Vector3.one * 1e-20f;
		m_UIProperty.transform.localScale = scale;
		// Reuses a TweenScale already on the window, or adds one if there is none.
		m_CachedTweenScale = m_UIProperty.UIWindow.GetComponent<TweenScale>();
		if(m_CachedTweenScale == null)
		{
			m_CachedTweenScale = m_UIProperty.UIWindow.AddComponent<TweenScale>();
		}
		m_CachedTweenScale.from = scale;
		m_CachedTweenScale.to = Vector3.one;
		m_CachedTweenScale.method = UITweener.Method.EaseInOut;
		m_CachedTweenScale.duration = 0.3f;
		// Reset applies the new from/to values before the first Play.
		m_CachedTweenScale.Reset();
		
		return true;
	}
	
	protected bool _EventInitialize()
	{
		NGUIEventUnit unit;
		
		unit = NGUIEventUnit.AccquireComponent(UIProperty.ExitButton);
		unit.onClick = _OnExitButtonClickEvent;

		// Cancel shares the exit handler, so both buttons close the window the same way.
		unit = NGUIEventUnit.AccquireComponent(UIProperty.CancelButton);
		unit.onClick = _OnExitButtonClickEvent;
		
		unit = NGUIEventUnit.AccquireComponent(UIProperty.ConfirmButton);
		unit.onClick = _OnConfirmButtonClickEvent;
		
		return true;
	}

	void _OnExitButtonClickEvent( NGUIEventUnit sender , object parameter )
	{
		if(onCancel != null)
		{
			onCancel(this, null);
		}
		
		_Close();
	}

	void _OnConfirmButtonClickEvent( NGUIEventUnit sender , object parameter )
	{
		if(onConfirm != null)
		{
			onConfirm(this, null);
		}
		
		_Close();
	}
	
	void _TweenShow( UITweener tweener )
	{
		m_CachedTweenScale.onFinished = null;
	}
	
	/// <summary>
	/// Reverses the tween from full size back to 1e-20 and hooks _TweenClose to run when it ends.
	/// </summary>
	void _Close()
	{
		m_CachedTweenScale.from = Vector3.one;
		m_CachedTweenScale.to = Vector3.one * 1e-20f;
		m_CachedTweenScale.Reset();
		m_CachedTweenScale.Play(true);
		m_CachedTweenScale.onFinished = _TweenClose;
	}

	void _TweenClose( UITweener tweener )
	{
		m_CachedTweenScale.onFinished = null;

		// Destroys the whole GameObject, window included, not just this component.
		Destroy(gameObject);
	}

	#endregion

	#region - property#

	public UIBattleFormationRepairProperty UIProperty
	{
		get{ return m_UIProperty; }
	}

	#endregion
}
