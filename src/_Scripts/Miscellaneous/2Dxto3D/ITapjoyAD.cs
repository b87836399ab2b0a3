/*
 * Wraps the Tapjoy plugin in one lazily created, persistent component that connects to Tapjoy,
 * shows banner, full-screen and offer-wall ads, and turns earned points into in-game gold. Static
 * entry points such as DisplayAD and ShowOffers go through Instance, which creates the plugin
 * object and this component on first use, then act only once the connect-success callback has set
 * the connected flag. Plugin callbacks, subscribed in Awake, drive the rest: a fetched banner is
 * positioned and shown only if one was asked for and no full-screen view is open, and a closed
 * view or finished video asks the game server for pending points. Pending points are shown in a
 * present window behind a temporary blocking collider, added to the main player's gold, and
 * announced through OnTapjoyADFinish.
 */
using UnityEngine;
using System.Collections.Generic;
using WebService;

public class ITapjoyAD : MonoBehaviour {

    /// <summary>
    /// Signature for OnTapjoyADFinish; the sender is the component that granted the gold.
    /// </summary>
    public delegate void DelegateEvent(ITapjoyAD sender);

    // ModalCollider used to prevent the click of beneath game objects.
    private const int ModalColliderZOrder = -10;
    /// <summary>
    /// Set true only by the connect-success callback and never cleared here, so every static entry
    /// point stays a logged no-op until that callback has arrived.
    /// </summary>
    private bool mIsTapJoyConnected = false;
    /// <summary>
    /// Holds the single blocking collider while the present window is open; null means no window is
    /// blocking input.
    /// </summary>
    private BoxCollider m_modalCollider;
    // External Event Dispatcher.
    public static ITapjoyAD.DelegateEvent OnTapjoyADFinish;

    public bool IsTapJoyConnected
    {
        get
        {
            return mIsTapJoyConnected;
        }
    }    
    
    /// <summary>
    /// Banner placement used by _AdjustBannerAd: CENTER_TOP moves the ad to (0, 0), and LEFT_BOTTM
    /// places it near the bottom by screen width and platform.
    /// </summary>
    public enum EAlign
    {
		CENTER_TOP,        
		LEFT_BOTTM,        
    }

    /// <summary>
    /// The live component, set once by the Instance getter; the static wrappers call through it
    /// after Instance has guaranteed it exists.
    /// </summary>
    private static ITapjoyAD INSTANCE;
    private static GameObject m_ObjAttached = null;

    /// <summary>
    /// Lazy accessor that creates both the plugin object and the host object on first use and keeps
    /// them across scene loads. AddComponent runs Awake at once, so the event subscriptions exist
    /// before the getter returns, while Start, and with it the connect request, comes later; a call
    /// made right after first creation therefore still sees IsTapJoyConnected as false.
    /// </summary>
    public static ITapjoyAD Instance
    {
        get
        {
            if (INSTANCE == null)
            {
               
                // A new plugin object is made whenever INSTANCE is null, whereas the host object
                // below is reused if it already exists.
                GameObject go1 = new GameObject("TapjoyPluginPrefab");
                go1.AddComponent<TapjoyPlugin>();
                DontDestroyOnLoad(go1);

                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("TapjoyAD");
                    DontDestroyOnLoad(m_ObjAttached);
                }

                Debug.Log("***** Create TapjoyAD GameObject *****");
                INSTANCE = m_ObjAttached.AddComponent<ITapjoyAD>();                                

                
            }

            return INSTANCE;
        }
    }

    // 獲得使用者資訊
    // 獲得ID
    /// ////////////////////////////////////////////////////
    private static int m_iUserID = 0;
        
    /// ////////////////////////////////////////////////////
    private bool mOpeningFullScreenAd; 
    /// <summary>
    /// Set by _DisplayAD and cleared by _HideAD; the display-ad callback checks it so a banner that
    /// arrives after HideAD is not shown.
    /// </summary>
    private bool mShowBannerAd; 
    private EAlign mBannerAlign;

    /// <summary>
    /// Subscribes this instance to every plugin event it handles. The subscriptions are never
    /// removed here, so they last as long as the plugin's static events do.
    /// </summary>
    void Awake()
    {        

        print("Awaking and adding Tapjoy Events");
        // Setup event listening for all Tapjoy callbacks
        TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
        TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;

        TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;

        TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
        TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;

        TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
        TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;
        
        TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;

        TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;
        TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;

        TapjoyPlugin.getDailyRewardAdSucceeded += HandleGetDailyRewardAdSucceeded;
        TapjoyPlugin.getDailyRewardAdFailed += HandleGetDailyRewardAdFailed;

        TapjoyPlugin.getDisplayAdSucceeded += HandleGetDisplayAdSucceeded;
        TapjoyPlugin.getDisplayAdFailed += HandleGetDisplayAdFailed;

        TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
        TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
        TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;

        TapjoyPlugin.viewOpened += HandleViewOpened;
        TapjoyPlugin.viewClosed += HandleViewClosed;
   
        TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;      

        // Clears any listeners attached before the first Instance access, because Awake runs
        // inside that first access; callers must subscribe after touching Instance.
        OnTapjoyADFinish = null;
    }

    // Use this for initialization
    void Start()
    {
        // Android加入
        if (Application.platform == RuntimePlatform.Android)
        {
            // Attaches the current thread to the Java VM before any Android plugin call below.
            AndroidJNI.AttachCurrentThread();
        }

        TapjoyPlugin.EnableLogging(true);

        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.LogWarning("Android Tapjoy start connect");
            TapjoyPlugin.RequestTapjoyConnect("YOUR_ANDROID_APP_ID", "YOUR_ANDROID_SECRET_KEY");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Dictionary<string, string> flags = new Dictionary<string, string>();
            flags.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");
            TapjoyPlugin.RequestTapjoyConnect("YOUR_IOS_APP_ID", "YOUR_IOS_SECRET_KEY", flags);
        }
        // 設定使用者ID

        if (m_iUserID > 0)
        {
            // Applies an ID stored by SetUserID before this component started; later changes are
            // sent by SetUserID itself once connected.
            TapjoyPlugin.SetUserID(m_iUserID.ToString());
        }      


        // You can find out how many TapPoints have already been accumulated
        TapjoyPlugin.GetTapPoints();

        // In addition to the default selector, we can set others for display ads
		// Default ad is 320x50
		

        if(Screen.width < 960) 
		{
			// Widths below 960 and exactly 960 or 1136 get the 320x50 banner; every other width,
			// for example 1024, 2048 or 1280, gets 768x90.
			TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_320X50);
		}
		else if(Screen.width == 960 || Screen.width == 1136) 
		{
			TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_320X50);
		}
		else if(Screen.width == 1024) 
		{
			TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_768X90);
		}
		else if(Screen.width == 2048) 
		{
			TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_768X90);
		}
		else
		{
			TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_768X90);
		}

        // Keeps the banner hidden until DisplayAD asks for one.
        TapjoyPlugin.HideDisplayAd();
    }

    #region Tapjoy Event Handlers

    public void HandleTapjoyConnectSuccess()
    {
        print("HandleTapjoyConnectSuccess");
		Debug.LogWarning("HandleTapjoyConnectSuccess");
        // Enables every static entry point; nothing else here sets this flag.
        mIsTapJoyConnected = true;
    }

    // Listens for when the Tapjoy connect have failed from Tapjoy's servers
    public void HandleTapjoyConnectFailed()
    {
        print("HandleTapjoyConnectFailed");
		Debug.LogWarning("HandleTapjoyConnectFailed");
    }

    /// <summary>
    /// Only logs the balance returned for the GetTapPoints call made in Start.
    /// </summary>
    private void HandleGetTapPointsSucceeded(int points)
    {
        print("HandleGetTapPointsSucceeded: " + points);

        int tapPointBalance = points;
        if (tapPointBalance > 0)
        {
        }
    }

    // Listens for when the Tapjoy server failed to return the tap points balance that is stored
    public void HandleGetTapPointsFailed()
    {
        print("HandleGetTapPointsFailed");
    }

    // Listens for when the Tapjoy server successfully decrements a virtual currency balance
    public void HandleSpendTapPointsSucceeded(int points)
    {
        print("HandleSpendTapPointsSucceeded: " + points);
    }

    // Listens for when the Tapjoy server failed to decrement a virtual currency balance
    public void HandleSpendTapPointsFailed()
    {
        print("HandleSpendTapPointsFailed");
    }

    // Listens for when the Tapjoy server successfully awards a virtual currency
    public void HandleAwardTapPointsSucceeded()
    {
        // Reads the balance through QueryTapPoints because this callback receives no amount.
        int tapPointBalance = TapjoyPlugin.QueryTapPoints();
		Debug.Log("HandleAwardTapPointsSucceeded: Gems = " + tapPointBalance);
        if (tapPointBalance > 0)
        {
        }
    }

    // Listens for when the Tapjoy server failed to award virtual currency to an account
    public void HandleAwardTapPointsFailed()
    {
        print("HandleAwardTapPointsFailed");
    }

    // Listens for when virtual currency is earned, where points is the amount of virtual currency earned
    public void HandleTapPointsEarned(int points)
    {
        print("CurrencyEarned: " + points);
        // Lets the plugin show its own notice for earned currency; gold is granted separately
        // through _CheckReward.
        TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
    }

    // Listens for when the full screen ad was successfully retrieved from Tapjoy's servers
    public void HandleGetFullScreenAdSucceeded()
    {
        print("HandleGetFullScreenAdSucceeded");
        // Full-screen ads are shown as soon as they are fetched, so _DisplayFullScreenAD needs no
        // separate show step.
        TapjoyPlugin.ShowFullScreenAd();
    }

    // Listens for when the full screen ad failed to retrieve from Tapjoy's servers
    public void HandleGetFullScreenAdFailed()
    {
        print("HandleGetFullScreenAdFailed");
    }

    // Listens for when the daily reward ad was successfully retrieved from Tapjoy's servers
    public void HandleGetDailyRewardAdSucceeded()
    {
        print("HandleGetDailyRewardAdSucceeded");
        // Shows the daily reward ad as soon as it is fetched.
        TapjoyPlugin.ShowDailyRewardAd();
    }

    // Listens for when the daily reward ad failed to retrieve from Tapjoy's servers
    public void HandleGetDailyRewardAdFailed()
    {
        print("HandleGetDailyRewardAdFailed");
    }

    // Listens for when the display ad was successfully retrieved from Tapjoy's servers
    public void HandleGetDisplayAdSucceeded()
    {
        print("ITapjoyAD. HandleGetDisplayAdSucceeded");
        // A banner is shown only if one is still wanted and no Tapjoy view is open; otherwise the
        // fetched ad is left hidden.
        if (!mOpeningFullScreenAd && mShowBannerAd)
        {
            _AdjustBannerAd();
            TapjoyPlugin.ShowDisplayAd();
            print("ITapjoyAD. Start AD");
        }
    }

    // Listens for when the display ad failed to retrieve from Tapjoy's servers
    public void HandleGetDisplayAdFailed()
    {
        print("ITapjoyAD. HandleGetDisplayAdFailed");
    }

    // Listens for when the video ad started to play
    public void HandleVideoAdStarted()
    {
        print("HandleVideoAdStarted");
    }

    // Listens for when the video ad failed to play
    public void HandleVideoAdFailed()
    {
        print("HandleVideoAdFailed");
    }

    // Listens for when the video ad has finished successfully
    public void HandleVideoAdCompleted()
    {
        print("HandleVideoAdCompleted");
        // One of two paths into the server reward check; the other is HandleViewClosed.
        _CheckReward();
        print("GetTapPoints");
    }

    // Listens for when Tapjoy views are opened
    public void HandleViewOpened(TapjoyViewType viewType)
    {
        // Any opened view type counts, and it blocks banners until HandleViewClosed clears the
        // flag.
        mOpeningFullScreenAd = true;
    }

    // Listens for when Tapjoy views are closed
    public void HandleViewClosed(TapjoyViewType viewType)
    {
        print("HandleViewClosed of view type " + viewType.ToString());
        mOpeningFullScreenAd = false;
        // Checks for points after every closed view, whatever its type.
        _CheckReward();
    }

    // Listens for when the offerwall failed to load or closed automatically due to a connection issue
    public void HandleShowOffersFailed()
    {
        print("HandleShowOffersFailed");
    }

    #endregion

    public void ResetTapPointsLabel()
    {
    }    

    // check version of operator
    protected bool _CheckOperatorVersion()
    {
        // Always returns true, so the guards in the private ad methods never return early.
        return true;
    }

    /// <summary>
    /// Reports a positive tap-point amount to the game server and, only when the reply's b flag is
    /// true, spends the same amount through the plugin so the points are not counted twice. Zero or
    /// negative amounts and a missing main player send nothing.
    /// </summary>
    protected void _AddADReward(int iTapPoint)
    {
        if (iTapPoint > 0)
        {
            CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
            if (pMainPlayer)
            {
                print("Add Reward to Main Player");

                Dictionary<string, object> args = new Dictionary<string, object>();                
                args.Add("TapPoint", iTapPoint);                

                // get Gold Server
                CWebService.Request(
                    "player/Tapjoy",
                    args,
                    (result) =>
                    {
                        if (result.jsonObject.b)
                        {
                            TapjoyPlugin.SpendTapPoints(iTapPoint);
                            print("get Tappoint:" + iTapPoint);
                        }
                    }
                );
            }
            else
            {
                print("Add Money Next Time");
                return;
            }
        }
    }

    /// <summary>
    /// Asks the server how many points are waiting and, if the result is positive, shows them as a
    /// single gold present and adds them to the player's gold. Zero or a missing player does
    /// nothing beyond logging.
    /// </summary>
    protected void _CheckReward()
    {
        print("tapjoy get reward");

        CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (pMainPlayer)
        {
            CWebService.Request("player/gettapjoypoint", "{}",
                (result) =>
                {
                    int point = result.jsonValue.Get<int>("result");
                    if (point > 0)
                    {
                        // Put in place before the window opens so clicks cannot reach objects
                        // beneath it during the transition.
                        CreateModalCollider();
                        
                        GameObject objPresent = CDaemon<CUITool>.Instance.OpenWindow(
                            "ScenePageData/UIPresent/UIPresent",
                            null,
                            CUITool.WindowType.WT_MESSAGEBOX,
                            Vector2.zero,
                            Vector3.one
                        );
                        if (objPresent == null)
                        {
                            // Without a window there is no onClose to remove the collider, so it
                            // is removed here and no gold is added.
                            DestroyModalCollider();
                            return;
                        }

                        List<Present> presents = new List<Present>();
                        UIPresent pPresentScreen = objPresent.GetComponent<UIPresent>();

                        Present pPresent = new Present();
                        pPresent.m_iID = 0;
                        pPresent.m_iAmount = (int)point;
                        pPresent.m_eType = EPresentType.eGold;
                        presents.Add(pPresent);
                        pPresentScreen.SetPresent(presents);       
                        // Closing the present window removes the blocking collider.
                        pPresentScreen.onClose = new UIPresent.DelegateEvent(DestroyModalCollider);

                        CMainPlayer pPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
                        if (pPlayer)
                        {
                            // Gold is added when the window opens, not when it closes; for example
                            // a result of 5 adds 5 gold, and the event fires only if a main player
                            // is found again.
                            pPlayer.Gold += (int)point;
                            // Fire Tapjoy event
                            if (OnTapjoyADFinish != null)
                            {
                                OnTapjoyADFinish(this);
                            }
                        }
                    }
                }
            );
        }
        else
        {
            print("Add Money Next Time");
            return;
        }
    }

    /// <summary>
    /// Adds at most one collider: a second call while one exists does nothing. It is 1366 by 768
    /// with zero depth, centred 10 units toward the camera on this object.
    /// </summary>
    private void CreateModalCollider()
    {
        if (m_modalCollider == null)
        {
            m_modalCollider = gameObject.AddComponent<BoxCollider>();
            m_modalCollider.size = new Vector3(1366, 768, 0);
            m_modalCollider.center = new Vector3(0, 0, ModalColliderZOrder);
        }
    }

    private void DestroyModalCollider()
    {
        if (m_modalCollider != null)
        {
            // DestroyImmediate removes the collider at once rather than at the end of the frame,
            // and clearing the field lets CreateModalCollider add a new one later.
            DestroyImmediate(m_modalCollider);
            m_modalCollider = null;
        }
    }
    
    /// <summary>
    /// Records the wish for a banner and its alignment, then only requests one; positioning and
    /// showing happen in HandleGetDisplayAdSucceeded.
    /// </summary>
    private void _DisplayAD(EAlign align)
    {
        if (!_CheckOperatorVersion())
        {
            return;
        }
        
        mShowBannerAd = true;
        mBannerAlign = align;
        TapjoyPlugin.GetDisplayAd();
    }

    /// <summary>
    /// Positions the banner from the stored alignment. For LEFT_BOTTM the y offset comes from
    /// screen height and platform; for example on a 1136x640 non-Android screen y is 640 / 2 - 50 =
    /// 270, and on a 2048x1536 one it is 1536 / 2 - 90 = 678.
    /// </summary>
    private void _AdjustBannerAd()
    {
        print("_AdjustBannerAd" + mBannerAlign);

        switch (mBannerAlign)
        {
            case EAlign.CENTER_TOP:
                TapjoyPlugin.MoveDisplayAd(0, 0);
                break;
            case EAlign.LEFT_BOTTM:
				
				if(Screen.width < 960) 
				{
					if(Application.platform == RuntimePlatform.Android)
					{
						// Android on narrow screens subtracts 50, the 320x50 banner height set in
						// Start; other platforms subtract 90.
						TapjoyPlugin.MoveDisplayAd(0, Screen.height - 50);
					}
					else
					{
						TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
					}
				}
				else if(Screen.width == 960 || Screen.width == 1136) 
				{				
					if(Application.platform == RuntimePlatform.Android)
					{
						TapjoyPlugin.MoveDisplayAd(0, Screen.height - 50);
					}
					else
					{
						
						TapjoyPlugin.MoveDisplayAd(0, Screen.height / 2 - 50);
					}
						
				}
				else if(Screen.width == 1024) 
				{
					// Width 1024 uses the 768x90 banner on every platform, so 90 is subtracted.
					TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
				}
				else if(Screen.width == 2048) 
				{
					if(Application.platform == RuntimePlatform.Android)
					{
						TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
					}
					else
					{
						TapjoyPlugin.MoveDisplayAd(0, Screen.height / 2 - 90);
					}
				}
				else
				{
					// Any other width also uses 768x90 and subtracts 90.
					TapjoyPlugin.MoveDisplayAd(0, Screen.height - 90);
				}
				break;
        }
    }

    private void _HideAD()
    {
        if (!_CheckOperatorVersion())
        {
            return;
        }
        print("Tapjoy HideAD");

        // Cleared before hiding so a display ad still in flight is not shown when it arrives.
        mShowBannerAd = false;

        TapjoyPlugin.HideDisplayAd();
    }

    private void _DisplayFullScreenAD()
    {
        if (!_CheckOperatorVersion())
        {
            return;
        }
        TapjoyPlugin.GetFullScreenAd();
    }

    private void _ShowOffers()
    {
        if (!_CheckOperatorVersion())
        {
            return;
        }
        // No callback here handles a successful offer wall, only HandleShowOffersFailed; points
        // earned there come back through HandleViewClosed.
        TapjoyPlugin.ShowOffers();
    }

    /// <summary>
    /// Does nothing but warn until connected, and the first call also creates the Tapjoy objects
    /// through Instance.
    /// </summary>
    public static void DisplayAD(EAlign align)
    {
        if (Instance.IsTapJoyConnected)
        {
            INSTANCE._DisplayAD(align);
        }
        else
        {
            Debug.LogWarning("DisplayAD -- TapJoy is not connected!");
        }
    }

    /// <summary>
    /// Same connected check as DisplayAD; while unconnected the banner wish is left unchanged.
    /// </summary>
    public static void HideAD()
    {
        if (Instance.IsTapJoyConnected)
        {
            INSTANCE._HideAD();
        }
        else
        {
            Debug.LogWarning("HideAD -- TapJoy is not connected!");
        }
    }

    /// <summary>
    /// Only requests the ad; HandleGetFullScreenAdSucceeded shows it.
    /// </summary>
    public static void DisplayFullScreenAD()
    {       
        if (Instance.IsTapJoyConnected)
        {
            INSTANCE._DisplayFullScreenAD();
        }
        else
        {
            Debug.LogWarning("TapJoy is not connected!");
        }
    }

    public static void ShowOffers()
    {
        // Fills in the account ID on first use; SetUserID ignores the value unless it is positive.
        if (m_iUserID == 0)
        {
            SetUserID(CAccount.accountID);
        }

        if (Instance.IsTapJoyConnected)
        {
            INSTANCE._ShowOffers();
        }
        else
        {
            Debug.LogWarning("TapJoy is not connected!");
        }
    }

    /// <summary>
    /// Accepts only positive IDs that differ from the stored one, so repeated or zero IDs are
    /// ignored. While unconnected the ID is only stored, and Start sends it if it is set before
    /// Start runs.
    /// </summary>
    public static void SetUserID(int iAccountID)
    {
        if (iAccountID > 0 && iAccountID != m_iUserID)
        {
            Debug.LogWarning("TapJoy User Changed! " + m_iUserID + " -> " + iAccountID);
            m_iUserID = iAccountID;

            if (Instance.IsTapJoyConnected)
            {
                TapjoyPlugin.SetUserID(m_iUserID.ToString());
            }
        }        
    }

    /// <summary>
    /// Adds exactly one gold to the main player and, if GameApp carries a UIInGamePurchaseProperty,
    /// shows the new total in its CrystalText; without a main player nothing changes.
    /// </summary>
    public static void UIAddoneGold()
    {
        CMainPlayer pMainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        if (pMainPlayer)
        {
            pMainPlayer.Gold += 1;
            UIInGamePurchaseProperty uiinGamePurchaseProperty = CDaemon<GameApp>.Instance.GetComponent<UIInGamePurchaseProperty>();
            if (uiinGamePurchaseProperty)
            {
                uiinGamePurchaseProperty.CrystalText = pMainPlayer.Gold.ToString();
            }
        }
    }
}
