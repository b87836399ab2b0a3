/*
 * Gates and opens prefab windows loaded from Resources, keeping a list of asset paths currently
 * open. Start fills four groups of paths, and an open request is refused when its path is already
 * listed or when it shares a group with any listed path. The GameObject overload then finds the UI
 * root and picks a parent. It instantiates the window, places it on a z depth chosen by its type,
 * and hands it a callback to OnRelease, which drops the path from the list when the window is
 * destroyed. The bool overload only reserves the path, so OnRelease is the only thing here that
 * clears it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CUITool : CDaemon<CUITool>
{
	/// <summary>
	/// Paths of windows treated as open; a path enters only after the checks in OpenWindow pass,
	/// and leaves through OnRelease.
	/// </summary>
	List<string> m_assetList = new List<string>();
	
	public enum WindowType
	{
		WT_WINODW,
		WT_MESSAGEBOX,
		WT_INGAMEPURCHASE,
		WT_AVG
	}

	/// <summary>
	/// Local z given to a new window for each WindowType; for example, WT_INGAMEPURCHASE puts it at
	/// -300.
	/// </summary>
	private const float WINDOW_ZORDER		= -11f;
	private const float MESSAGEBOX_ZORDER 	= -30;
	private const float INGAMEPURCHASE_ZORDER	= -300f;
	private const float AVG_ZORDER = -400f;
		
	/// <summary>
	/// Conflict groups: two paths clash when both are keys of the same map. The purchase window
	/// path is a key in three of them, so it clashes with MainMenu, RobotRoom and Gacha entries.
	/// </summary>
	private Dictionary<string, string> m_MainMenuMap  = new Dictionary<string, string>();
	private Dictionary<string, string> m_RobotRoomMap = new Dictionary<string, string>();
	private Dictionary<string, string> m_WorldMap     = new Dictionary<string, string>();
	private Dictionary<string, string> m_GachaMap	  = new Dictionary<string, string>();
	
	// Use this for initialization
	void Start () 
	{
		m_MainMenuMap.Add("ScenePageData/UIInGamePurchase/UIInGamePurchase", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UISignInGift/UISignInGift", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UIAnnouncement/UIAnnouncement", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UIMission/MissionMainUI", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UIBackpack/UIBackpack", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UIFriend/UIFriend", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UIMail/UIMailList", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UIOptionSetting/UIOptionSetting", "MainMenu");
		m_MainMenuMap.Add("ScenePageData/UIChat/UIChatIOS", "MainMenu");

		m_RobotRoomMap.Add("ScenePageData/UIInGamePurchase/UIInGamePurchase", "RobotRoom");
		m_RobotRoomMap.Add("ScenePageData/UIMechLevelUp/UIMechLevelUpController", "RobotRoom");
		m_RobotRoomMap.Add("ScenePageData/UITeamArrange/UITeamArrange", "RobotRoom");
		m_RobotRoomMap.Add("ScenePageData/UIMechMerge/UIMechMergeController", "RobotRoom");
		
		m_WorldMap.Add("Anchor/UIInGamePurchase", "WorldMap");
		m_WorldMap.Add("Anchor/UIActivityPanel", "WorldMap");
		m_WorldMap.Add("Anchor/UIStagePanel", "WorldMap");
		
		// 禁止重叠开启扭蛋画面里面的, 金币扭蛋和点数扭蛋, 活动扭蛋
		m_GachaMap.Add("ScenePageData/UIInGamePurchase/UIInGamePurchase", "Gacha");
		m_GachaMap.Add("UIGachaPanel/UIGacha/Menu/GoldButton", "Gacha");
		m_GachaMap.Add("UIGachaPanel/UIGacha/Menu/FriendButton", "Gacha");
		m_GachaMap.Add("UIGachaPanel/UIGacha/Menu/ActivityButton", "Gacha");
	}

	/// <summary>
	/// Reserves assetName without loading anything; for example, with UIMailList listed, asking for
	/// UIFriend returns false because both are MainMenu keys.
	/// </summary>
	public bool OpenWindow(string assetName)
	{
		if(m_assetList.Contains(assetName))
			return false;
		
		for( int i = 0; i < m_assetList.Count; ++i )
		{
			// 屏蔽同场景的任务弹窗
			if(m_MainMenuMap.ContainsKey(m_assetList[i]) && m_MainMenuMap.ContainsKey(assetName))
			{
				// 当前场景是MainMenu场景，不可以重复开启弹窗
				return false;
			}
			
			if(m_RobotRoomMap.ContainsKey(m_assetList[i]) && m_RobotRoomMap.ContainsKey(assetName))
			{
				// 当前场景是RobotRoom场景，不可以重复开启弹窗
				return false;
			}	
			
			if(m_WorldMap.ContainsKey(m_assetList[i]) && m_WorldMap.ContainsKey(assetName))
			{
				// 当前场景是WorldMap场景，不可以重复开启弹窗
				return false;
			}
			
			if(m_GachaMap.ContainsKey(m_assetList[i]) && m_GachaMap.ContainsKey(assetName))
			{
					return false;
			}
		}
				
		m_assetList.Add(assetName);
						
		return true;
	}
	
	public GameObject OpenWindow(string assetName, GameObject parent, WindowType type = WindowType.WT_WINODW)
	{
		return OpenWindow(assetName, parent, type, Vector2.zero, Vector3.one);
	}
	
	/// <summary>
	/// Returns null when the request is refused, when no UI root is found, or when the asset fails
	/// to load; the path is recorded only after a successful instantiate.
	/// </summary>
	public GameObject OpenWindow(string assetName, GameObject parent, WindowType type, Vector2 v2Position, Vector3 v3Scale)
	{
		if(m_assetList.Contains(assetName))
			return null;

		for( int i = 0; i < m_assetList.Count; ++i )
		{
			// 屏蔽同场景的任务弹窗
			if(m_MainMenuMap.ContainsKey(m_assetList[i]) && m_MainMenuMap.ContainsKey(assetName))
			{
				// 当前场景是MainMenu场景，不可以重复开启弹窗
				return null;
			}
			
			if(m_RobotRoomMap.ContainsKey(m_assetList[i]) && m_RobotRoomMap.ContainsKey(assetName))
			{
				// 当前场景是RobotRoom场景，不可以重复开启弹窗
				return null;
			}	
			
			if(m_WorldMap.ContainsKey(m_assetList[i]) && m_WorldMap.ContainsKey(assetName))
			{
				// 当前场景是WorldMap场景，不可以重复开启弹窗
				return null;
			}
			
			if(m_GachaMap.ContainsKey(m_assetList[i]) && m_GachaMap.ContainsKey(assetName))
			{
					return null;
			}
		}
		
		// 找不到 UI_Root(2D) 不要继续执行
		GameObject goUIRoot = GameObject.Find("UI Root (2D)");
		
		if(goUIRoot == null)
		{
			goUIRoot = GameObject.Find("UI_Root(2D)");
			if(goUIRoot == null)
			{
				Debug.LogError("UI Root not found");
				return null;
			}
		}
		
		// find center 
		if(parent == null)
		{
			UIAnchor[] anchors = goUIRoot.GetComponentsInChildren<UIAnchor>();
			foreach(UIAnchor anchor in anchors)
			{
				if(anchor.side == UIAnchor.Side.Center)
				{
					parent = anchor.gameObject;
					break;
				}
			}
		}
		
		GameObject asset = GetUIAsset(assetName);
		if(asset)
		{
			GameObject instance = (GameObject)GameObject.Instantiate(asset);
	
			Transform instanceTrans = instance.transform;

			instanceTrans.parent = parent.transform;
			
			// Stays 0 if type matches no case below.
			float zPos = 0f;
			switch(type)
			{
			case WindowType.WT_WINODW:
				zPos = WINDOW_ZORDER;
				break;
			case WindowType.WT_MESSAGEBOX:
				zPos = MESSAGEBOX_ZORDER;
				break;
			case WindowType.WT_INGAMEPURCHASE:
				zPos = INGAMEPURCHASE_ZORDER;
				break;
			case WindowType.WT_AVG:
				zPos = AVG_ZORDER;
				break;
			}
			
			instanceTrans.localPosition = new Vector3(v2Position.x,v2Position.y,zPos);
			instanceTrans.localScale = v3Scale;
			
			CUIWindow window = instanceTrans.GetComponent<CUIWindow>();
			window.AssetName = assetName;
			// Ties the window's destruction back to this list, so the same path can be opened
			// again afterwards.
			window.OnReleaseHandler = OnRelease;
			
			m_assetList.Add(assetName);
						
			return instanceTrans.gameObject;
		}
		
		StringBuilder builder = new StringBuilder();
		builder.AppendFormat("{0} not found", assetName);
		Debug.LogError(builder.ToString());
		builder = null;
		
		return null;
	}
	
	public GameObject GetUIAsset(string assetName)
	{
		return Resources.Load(assetName) as GameObject;
	}
	
	/// <summary>
	/// Returns a new clone only when asked to and the load succeeded; otherwise it returns the
	/// loaded prefab itself, or null.
	/// </summary>
	public GameObject GetUIAsset(string assetName, bool bInstantiate)
	{
		GameObject asset = GetUIAsset(assetName);
		return (bInstantiate && asset) ? (GameObject)GameObject.Instantiate(asset) : asset;
	}
	
	/// <summary>
	/// List.Remove drops the first matching entry and does nothing if the path is absent.
	/// </summary>
	public void OnRelease(string assetName)
	{
		m_assetList.Remove(assetName);
	}
}
