using UnityEngine;

public class IGameCenter : MonoBehaviour
{
	#region Variable
	protected static bool m_bLoginGameCenter = false;
	protected static string m_sPlayerID;
	protected static string m_sPlayerName;
	#endregion //Variable

	#region Singlethone
	private static IGameCenter m_Instance;
	public static IGameCenter Instance
	{
		get
		{
			if (!m_Instance)
			{
				m_ObjAttached = new GameObject("GameCenter");
				GameObject.DontDestroyOnLoad(m_ObjAttached);
				#if UNITY_ANDROID && !UNITY_EDITOR
				m_Instance = m_ObjAttached.AddComponent<IGameCenterAndroid>();
				#elif UNITY_IOS && !UNITY_EDITOR
				m_Instance =  m_ObjAttached.AddComponent<IGameCenteriOS>();
				#else
				// if testing in PC Editor.
				m_Instance = m_ObjAttached.AddComponent<IGameCenterAndroid>();
				#endif
			}
			return m_Instance;
		}
	}
	#endregion

	#region Interface
	private static GameObject m_ObjAttached;

	#region Static
	public static bool IsLoggedInGameCenter
	{
		get { return m_bLoginGameCenter; }
	}
	public static string sPlayerID
	{
		get { return (m_sPlayerID != null)?m_sPlayerID:string.Empty; }
	}
	public static string sPlayerName
	{
		get { return (m_sPlayerName != null)?m_sPlayerName:string.Empty; }
	}

	public static void DoInit()
	{
		if (Instance)
			Instance.Init();
	}
	public static void DoExecuteCheckVersion()
	{
		if (Instance)
			Instance.ExecuteCheckVersion();
	}
	public static void DoInviteFriends()
	{
		if (Instance)
			Instance.InviteFriends();
	}
	public static void DoAuthenticateLocalPlayerWithFriends()
	{
		if (Instance)
			Instance.AuthenticateLocalPlayerWithFriends();
	}
	#endregion //Static

	public virtual void Init()							{}
	public virtual void ExecuteCheckVersion()			{}
	public virtual void InviteFriends()					{}
	public virtual void AuthenticateLocalPlayerWithFriends()	{}
	#endregion //Interface
}
