/*
 * Logs an account in or out through the game's web service and records whether that account
 * already has a player character. WebLogin picks a route by platform, and each route ends in
 * OnWebLogin, which posts a code to login/login and retries on timeouts. On success it stores
 * accountID, calls CheckPlayer to set m_ePlayerExist and raises loggedIn. On failure it opens an
 * authorization page whose returned code re-enters OnWebLogin. Logout clears local state at once,
 * then clears cookies and reloads the initial scene after the server replies.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using WebService;

// player/getplayer 的结果: 等待回应, 已有角色, 尚未建立角色
public enum CREATE_PLAYER_STATE
{
    eWaitReply,
    eExist,
    eNonePlayer,

    /// <summary>
    /// Alias with the same value as eWaitReply; Logout resets the state to it.
    /// </summary>
    eWait = eWaitReply,
}

public class CAccount : CDaemon<CAccount>
{
    public bool m_bLogin;
    /// <summary>
    /// Starts as eWaitReply, the enum's zero value, and is set only inside CheckPlayer's reply
    /// callback.
    /// </summary>
    public CREATE_PLAYER_STATE m_ePlayerExist;
    /// <summary>
    /// Set to true only when player/createplayer answers errorcode 0; nothing here sets it back.
    /// </summary>
    public bool m_bCreatePlayerFinish;

    /// <summary>
    /// Fallback for login replies without an authURL field; defaultRedirectURI is static, so it is
    /// already set when this instance initializer runs.
    /// </summary>
    string defaultAuthURL =
        "https://oauth.login-portal.example/main.html?client_id=YOUR_CLIENT_ID&response_type=code&redirect_uri="
        + defaultRedirectURI;
    static string defaultRedirectURI = "http://game.login-portal.example:45412/login/isgame";

    /// <summary>
    /// Stays 0 until a successful login and goes back to 0 in Logout.
    /// </summary>
    public static int accountID {get; private set;}

    public enum events
    {
        loggedIn,
        loggedOut,
        switch_account_succeed,
    }
    /// <summary>
    /// loggedIn carries accountID as its payload; loggedOut carries null.
    /// </summary>
    public static event Action<events, object> eventHandler;

    private Rect webViewRect;
    private WebViewObject webView;
    private CUIMessageBox messageBox;

    /// <summary>
    /// Extra login/login attempts allowed after a timeout or lost connection, so 3 permits up to
    /// four requests.
    /// </summary>
    private int webLoginRetry = 3;
    private Vector2 webViewSize = new Vector2(960, 640);

    void Awake()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iPhone, screens 1536 or more pixels tall double the base size before 40 is taken
            // off each axis, giving 1880x1240 or 920x600.
            webViewSize = Screen.height >= 1536 ? webViewSize * 2f : webViewSize;
            webViewSize -= Vector2.one * 40f; // Adaptation for Home indicator
        }
        else
        {
            // Other platforms use 95% of the screen on each axis.
            webViewSize = new Vector2(Screen.width, Screen.height) * 0.95f;
        }

        // Centers the view, e.g. a 1000x800 screen gives 950x760 at origin (25, 20).
        webViewRect = new Rect((Screen.width - webViewSize.x) / 2,
            (Screen.height - webViewSize.y) / 2,
            webViewSize.x, webViewSize.y);

        // Maintenance marks the account as logged out and shows a notice under the first
        // center-anchored UIAnchor; its confirm calls GotoInitialPage, and with no such anchor the
        // scene is loaded right away.
        CWebService.eventHandler += (e, o) =>
        {
            switch (e)
            {
                case CWebService.eEvent.Maintenance:
                    m_bLogin = false;

                    Transform parent = null;
                    foreach (var iter in FindObjectsOfType(typeof(UIAnchor)))
                    {
                        if ((iter as UIAnchor).side == UIAnchor.Side.Center)
                        {
                            parent = (iter as UIAnchor).transform;
                            break;
                        }
                    }

                    if (parent != null)
                    {
                        // A box is made only while none exists, so repeated events do not stack
                        // dialogs.
                        if (messageBox == null)
                        {
                            messageBox = CDaemon<GameApp>.Instance.UIMessage(
                                parent, CDaemon<CommonData>.Instance.UIContentLocal((int)TextForMatID.TXT_APP_MAINTENANCE),
                                gameObject,
                                "GotoInitialPage");
                        }
                    }
                    else
                    {
                        GotoInitialPage();
                    }
                    break;

                // Unlike maintenance, a required version update leaves m_bLogin unchanged, and the
                // dialog's confirm calls OnVersionCheckFailed.
                case CWebService.eEvent.VersionRequired:
                    Transform parent2 = null;
                    foreach (var iter in FindObjectsOfType(typeof(UIAnchor)))
                    {
                        if ((iter as UIAnchor).side == UIAnchor.Side.Center)
                        {
                            parent2 = (iter as UIAnchor).transform;
                            break;
                        }
                    }

                    if (messageBox == null)
                    {
                        messageBox = CDaemon<GameApp>.Instance.UIMessage(
                            parent2, CDaemon<CommonData>.Instance.UIContentLocal((int)TextForMatID.TXT_APP_APK_OBSOLETE),
                            gameObject,
                            "OnVersionCheckFailed");
                    }
                    break;
            }
        };

        // Only the first word is lowercased, so command names match in any case; returning false
        // lets the next handler in the chain, such as CWebService.CommandHandler, try the command.
        CommandLine.commandHandler += command =>
        {
            var action = command[0].ToLower();
            if (action == "logout") {
                Debug.Log("logging out...");
                Logout();
            } else if (action == "weblogin") {
                if (command.Length == 1) {
                    // A bare weblogin turns the flag on and logs out, so the next login takes the
                    // web route.
                    forceWebLogin = true;
                    Logout();
                    Debug.Log("forceWebLogin ON");
                } else if (command.Length == 2) {
                    try {
                        // Any number above 0 turns the flag on; text that is not a number throws,
                        // the error is logged and the flag stays as it was.
                        forceWebLogin = Convert.ToInt32(command[1]) > 0;
                        Debug.Log(String.Format("forceWebLogin {0}", forceWebLogin ? "ON" : "OFF"));
                    } catch (Exception e) {
                        Debug.Log(e.Message);
                    }
                } else {
                    Debug.Log("Usage: WebLogin [0 | 1]");
                }
            } else if (action == "accountid") {
                Debug.Log("your account id: " + accountID);
            } else {
                return false;
            }
            return true;
        };
        CommandLine.commandHandler += CWebService.CommandHandler;
    }

    public static bool forceWebLogin;

    public void WebLogin()
    {
        if (Application.isWebPlayer)
        {
            // In a browser, the page sends the URL fragment after '#' to OnWebLogin on the
            // '#Daemon' object as the code.
            Application.ExternalEval(
                "u.getUnity().SendMessage( '#Daemon', 'OnWebLogin', location.hash.substring(location.hash.indexOf('#')+1) )"
            );
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer ||
                 Application.platform == RuntimePlatform.Android)
        {
            // On phones, a non-empty url from login/maintenance is shown in a web view first; the
            // page answers retry, continue or quit, and without a url the login goes ahead at
            // once.
            CWebService.Request(
                "login/maintenance", "{}", (result) => {
                    string url = result.jsonValue.Get<string>("url");
                    if (!string.IsNullOrEmpty(url)) {
                        if (webView != null)
                            Destroy(webView.gameObject);
                        webView = WebViewObject.OpenWebView(webViewRect, url, (msg) => {
                            if (msg == "retry") {
                                WebLogin();
                            } else if (msg == "continue") {
                                OnWebLogin(String.Empty);
                            } else if (msg == "quit") {
                                Application.Quit();
                            }
                        });
                        // Stays hidden until the page confirms it has loaded; a failed connection
                        // goes on to login, while a timeout restarts WebLogin.
                        webView.SetVisibility(false);
                        webView.eventHandler += (e, s) => {
                            if (e == WebViewObject.webEvent.ConfirmComplete) {
                                webView.SetVisibility(true);
                            } else if (e == WebViewObject.webEvent.ConnectFailed) {
                                OnWebLogin(String.Empty);
                            } else if (e == WebViewObject.webEvent.ConnectTimeout) {
                                WebLogin();
                            }
                        };
                    } else {
                        OnWebLogin(String.Empty);
                    }
                }
            );
        }
        else
        {
            // Other platforms submit an empty code, so the server decides at once whether a
            // session already exists.
            OnWebLogin(String.Empty);
        }
    }

    public void OnWebLogin(string code)
    {
        // Each outside call starts with the full retry budget.
        _OnWebLogin(code, webLoginRetry);
    }

    private void _OnWebLogin(string code, int retry)
    {
        var url = "login/login";
        var post = new Dictionary<string, object>();
        // Type "2" sends an empty account and the authorization code as pw.
        post.Add("type", "2");
        post.Add("acct", String.Empty);
        post.Add("pw", code);

        CWebService.Request(url, post, (result) =>
        {
            // With a budget of 3 the callback retries at 3, 2 and 1; at 0 it falls through and
            // reads result from the failed reply.
            if (result.IsTimeoutOrNoConnection() && retry > 0)
            {
                _OnWebLogin(code, --retry);
                return;
            }

            bool bResult = result.jsonValue.Get<bool>("result");
            m_bLogin = bResult;
            if (bResult)
            {
                accountID = result.jsonValue.Get<int>("account_id");
                // Detail level 1 is requested, and CheckPlayer is called before loggedIn is
                // raised.
                CheckPlayer(1);
                if (eventHandler != null)
                    eventHandler(events.loggedIn, accountID);
            }
            else
            {
                // Uses the server's authURL when given, otherwise defaultAuthURL.
                string authURL = result.jsonValue.Get<string>("authURL", defaultAuthURL);
                if (Application.isWebPlayer) {
                    // Json.Serialize turns the URL into a quoted script string, and the current
                    // page URL is added as state so the browser can return to it.
                    Application.ExternalEval(String.Format("location.replace({0}+'&state='+document.URL)", Json.Serialize(authURL)));
                }
                else
                {
                    // The OS X editor is handled like the phones and gets the in-app web view;
                    // other editors open the system browser, and any remaining platform does
                    // nothing.
                    ArrayList mobilePlatform = new ArrayList();
                    mobilePlatform.Add(RuntimePlatform.IPhonePlayer);
                    mobilePlatform.Add(RuntimePlatform.Android);
                    mobilePlatform.Add(RuntimePlatform.OSXEditor);

                    if (mobilePlatform.Contains(Application.platform))
                    {
                        _MobileLogin(authURL + "&state=mobile");
                    }
                    else if (Application.isEditor)
                    {
                        Application.OpenURL(authURL + "&state=editor");
                    }
                }
            }
        }, new object[0]);
    }

    private void _MobileLogin(string authURL)
    {
        if (webView != null)
            Destroy(webView.gameObject);
        // While the device has no network, a reconnect prompt retries this method and no web view
        // is opened.
        if (!CWebCommon.IsConnectedToInternet)
        {
            CDaemon<GameApp>.Instance.UIReconnect(() =>
            {
                _MobileLogin(authURL);
            });
            return;
        }

        // The redirect callback passes the code back into OnWebLogin and closes the view.
        webView = WebViewObject.OpenWebView(webViewRect, authURL, delegate(string code)
        {
            OnWebLogin(code);
            Destroy(webView.gameObject);
        });
        webView.SetVisibility(false);
        webView.eventHandler += (e, s) =>
        {
            switch (e)
            {
                case WebViewObject.webEvent.LoadError:
                    // Load errors on that one host reload the authorization page; errors on other
                    // hosts are ignored.
                    if (new Uri(s).Host == "www.login-portal.example") {
                        webView.LoadURL(authURL);
                        return;
                    }
                    break;
                case WebViewObject.webEvent.ConfirmComplete:
                    // The view stays visible only while the loaded page's host differs from the
                    // redirect_uri host, so the redirect page itself stays hidden.
                    webView.SetVisibility(new Uri(s).Host != new Uri(
                        CWebCommon.GetUrlQueryValue(authURL, "redirect_uri")).Host);
                    break;
                case WebViewObject.webEvent.ConnectFailed:
                    CDaemon<GameApp>.Instance.UIReconnect(() =>
                    {
                        _MobileLogin(authURL);
                    });
                    break;
                case WebViewObject.webEvent.ConnectTimeout:
                    _MobileLogin(authURL);
                    break;
            }
        };
    }

    /// <summary>
    /// Direct credential login with a caller-chosen type, no retry and no authorization fallback; a
    /// failure only sets m_bLogin to false.
    /// </summary>
    public void Login(int iType, string sAccount, string sPassword)
    {
        var url = "login/login";
        var post = new Dictionary<string, object>();
        post.Add("type", iType.ToString());
        post.Add("acct", sAccount);
        post.Add("pw", sPassword);

        CWebService.RequestWithConnectUI(url, Json.Serialize(post), false, true, (result) =>
        {
            bool bResult = result.jsonValue.Get<bool>("result");
            m_bLogin = bResult;
            if (bResult)
            {
                accountID = result.jsonValue.Get<int>("account_id");
                CheckPlayer(1);
                if (eventHandler != null)
                    eventHandler(events.loggedIn, accountID);
            }
        });

    }

    private void CheckPlayer(int iDetail)
    {
        var url = "player/getplayer";
        var post = new Dictionary<string, object>();
        post.Add("detail", iDetail.ToString());

        CWebService.RequestWithConnectUI(url, Json.Serialize(post), false, (result) =>
        {
            int iErrorCode = result.jsonValue.Get<int>("errorcode");
            // Errorcode 0 means a character exists; any other code counts as none.
            if(iErrorCode == 0)
            {
                m_ePlayerExist = CREATE_PLAYER_STATE.eExist;
            }
            else
            {
                m_ePlayerExist = CREATE_PLAYER_STATE.eNonePlayer;
            }
        });
    }

    public void CreatePlayer(int iSex, int iElement, string sName, Action<int> callback)
    {
        var url = "player/createplayer";
        var post = new Dictionary<string, object>();
        post.Add("sex", iSex.ToString());
        post.Add("element", iElement.ToString());
        post.Add("name", sName);

        // The errorcode is passed to the caller, so a non-zero code can be shown to the user while
        // the finish flag stays false.
        CWebService.RequestWithConnectUI(url, Json.Serialize(post), true, (result) =>
        {
            int iErrorCode = result.jsonValue.Get<int>("errorcode");
            if(iErrorCode == 0)
            {
                m_bCreatePlayerFinish = true;
            }

            if (callback != null) {
                callback(iErrorCode);
            }
        });
    }

    public void Logout()
    {
        // Local state is cleared and loggedOut raised before the server replies.
        m_bLogin = false;
        accountID = 0;
        if (eventHandler != null)
            eventHandler(events.loggedOut, null);

        CWebService.Request("login/logout", "{}", (result) => {
            // Cookies are left alone in the web player; phones clear the web view's cookies and
            // other platforms clear the CWebCommon store.
            if (Application.isWebPlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer ||
                     Application.platform == RuntimePlatform.Android)
            {
                WebViewObject.ClearCookies();
            }
            else
            {
                CWebCommon.ClearCookies();
            }

            CDaemon<GameApp>.Instance.Reset();
            m_ePlayerExist = CREATE_PLAYER_STATE.eWait;
            // The initial page loads one second after the reply arrives.
            Invoke("GotoInitialPage", 1);
            Debug.Log("logged out");
        });
    }

  

    void GotoInitialPage()
    {
        CDaemon<CommonData>.Instance.LoadScene("InitialPage", true);
    }

    /// <summary>
    /// Calls to this method are dropped at build time unless UNITY_IPHONE is defined; nothing opens
    /// while the app is quitting.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_IPHONE")]
    void GotoAppStore()
    {
        if (!CDaemon<CommonData>.isQuitting)
            ServerInterface.OpenURL(CDaemon<CommonData>.Instance.sGameURL);
    }

    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    void GotoGooglePlay()
    {
    }

    /// <summary>
    /// Called by name from the version dialog; the GotoGooglePlay call is dropped unless
    /// UNITY_ANDROID is defined.
    /// </summary>
    void OnVersionCheckFailed()
    {
        GotoGooglePlay();
    }

}
