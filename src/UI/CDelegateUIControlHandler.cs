/*
 * Handler whose initialize, uninitialize and command steps are supplied as delegates, which must
 * be assigned before Start triggers initialization.
 */
using UnityEngine;

/// <summary>
/// Delegate 方式呼叫,即時取得現在的狀態
/// </summary>
public class CDelegateUIControlHandler : CUIControlHandler {
	public delegate bool DelegateEvent();
	public delegate bool ProcessCommandEvent(string commandLine, ref string[] results);

	public DelegateEvent OnInitialize;
	public DelegateEvent OnUnInitialize;
	public ProcessCommandEvent OnProcessCommandLine;

	protected override bool _OnInitializeHandler() {
		if (OnInitialize != null) {
			return OnInitialize();
		} else {
			// With no delegate assigned this logs and returns false, leaving the handler
			// uninitialized so the manager rejects it.
			Debug.LogError("undefined CDelegateUIControlHandler._OnInitializeHandler");
		}
		return false;
	}

	protected override bool _OnUnInitializeHandler() {
		if (OnUnInitialize != null) {
			return OnUnInitialize();
		} else {
			Debug.LogError("undefined CDelegateUIControlHandler._OnUnInitializeHandler");
		}
		return false;
	}

	public override bool ProcessCommandLine(string commandLine, ref string[] results) {
		// Commands are ignored unless initialization succeeded.
		if (!IsInitialize)
			return false;

		if (OnProcessCommandLine != null) {
			return OnProcessCommandLine(commandLine, ref results);
		}
		return false;
	}
}
