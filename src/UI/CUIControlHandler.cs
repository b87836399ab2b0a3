/*
 * Abstract UI handler that initializes itself in Start and then registers with the shared manager,
 * and unregisters on destroy. Subclasses supply the initialize and uninitialize steps and the
 * command handling.
 */
using UnityEngine;

/// <summary> [抽象类] 控制器对象基类 </summary>
public abstract class CUIControlHandler : MonoBehaviour {
	public int HandlerID = 0;

	[SerializeField]
	protected bool Debug_ToTop = false;

	private int m_iUIOrderIndex = 0;
	private bool m_bInitialize = false;
	private UIRoot m_AttachedRoot = null;

	public bool IsInitialize { get { return m_bInitialize; } }

	protected abstract bool _OnInitializeHandler();
	protected abstract bool _OnUnInitializeHandler();

	private void Start() {
		// Initialization must run before Add, because the manager rejects handlers whose
		// IsInitialize is false.
		m_bInitialize = _OnInitializeHandler();
		m_AttachedRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		CUIControlHandlerManager.Instance.Add(this);
	}

	private void OnDestroy() {
		CUIControlHandlerManager.Instance.Remove(this);
		// If uninitialization reports failure, IsInitialize stays true.
		m_bInitialize = !_OnUnInitializeHandler();
	}

	public bool ProcessCommandLine(string commandLine) {
		string[] results = null;
		return ProcessCommandLine(commandLine, ref results);
	}

	public virtual bool ProcessCommandLine(string commandLine, ref string[] results) {
		return false;
	}

	private void LateUpdate() {
		// Inspector toggle: ticking it asks the manager once to bring this handler to the top,
		// then clears itself.
		if (Debug_ToTop) {
			Debug_ToTop = false;
			CUIControlHandlerManager.Instance.BringToTop(HandlerID);
		}
	}

	public Vector3 ReScale {
		get {
			// Without a UIRoot among the parents, the scale is taken as 1.
			if (m_AttachedRoot == null)
				return Vector3.one;

			return m_AttachedRoot.transform.localScale;
		}
	}
}
