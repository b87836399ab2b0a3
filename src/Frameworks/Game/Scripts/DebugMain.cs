using UnityEngine;

// 除錯主控: 由 InitialPage.Awake (DEBUG) 依名稱建立, 顯示遊戲的主控台 (CommandLine)
public class DebugMain : CDaemon<DebugMain>
{
	private void OnGUI()
	{
		CommandLine.OnGUI_Default();
	}
}
