/*
 * Base MonoBehaviour for extended controls: Unity's Awake and OnDestroy forward to overridable
 * hooks that subclasses chain through base calls. A serialized parent link and a language string
 * back the interface properties. OnLocalization tells subclasses whether a language change still
 * needs applying.
 */
using UnityEngine;

public class NGUIControlExBase : MonoBehaviour, NGUIExInterface.INGUIControlExBase {
	public delegate void DelegateEvent(NGUIControlExBase sender, System.Object parameter);

	[SerializeField]
	protected NGUIControlExBase m_ParentControl = null;

	protected string m_sControlLanguage = null;

	public virtual bool ToProcessCommand(string[] commands, ref string[] results) {
		return false;
	}

	public virtual bool OnLocalization(NGUIExInterface.INGUIControlLocalizationEx localization) {
		if (localization == null)
			return false;

		// Returns false when the localization's current language already equals this control's, so
		// an override can skip reapplying text.
		if (localization.CurrentLanguage == ControlLanguage)
			return false;

		return true;
	}

	private void Awake() {
		_OnControlAwake();
	}

	private void OnDestroy() {
		_OnControlDespose();
		
		// 假使这个物件是结构中的最上层.. 那把下面的全部后代都清掉..
		MRelease.ClearAllObjectPoint(this);
	}
	
	protected virtual bool _OnControlAwake() { return true; }
	protected virtual bool _OnControlStart() { return true; }
	protected virtual bool _OnControlUpdate() { return true; }
	protected virtual bool _OnControlDespose() { return true; }

#region Interface Implement
	// INGUIControlExBase
	public virtual NGUIExInterface.INGUIControlExBase ParentControl 
	{
		get { return m_ParentControl; }
		// The 'as' cast stores null for any parent that is not a NGUIControlExBase.
		set { m_ParentControl = value as NGUIControlExBase; }
	}

	public virtual bool ControlEnabled 
	{
		// Maps onto Unity's enabled flag, so disabling the control also stops its Unity update
		// callbacks.
		get { return enabled; }
		set { enabled = value; }
	}

	public virtual string ControlLanguage 
	{
		get { return m_sControlLanguage; }
		set { m_sControlLanguage = value; }
	}

#endregion
}
