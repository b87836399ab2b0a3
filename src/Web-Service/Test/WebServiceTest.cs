/*
 * Provides an immediate-mode GUI harness for calling web service APIs by hand. Awake logs in once
 * per process, because the login state is static. A failed login retries every 3 seconds until it
 * succeeds or is cancelled, and a success creates a player. Until then OnGUI shows only a waiting
 * screen. Afterwards it lets the user pick the HTTP implementation, enter an API path and a body
 * (raw JSON or key/value fields), and read the pretty-printed response.
 */
using UnityEngine;
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;

using GLib;
using WebProtocol;
using WebService;

public class WebServiceTest : MonoBehaviour {
    public bool m_bFastLogin;
    /// <summary>
    /// These statics survive scene reloads and are shared by all instances, so a second test object
    /// neither logs in again nor loses the session.
    /// </summary>
    static int type = 0;
    static string acct = null;
    static int accountID;
    static bool isLoggedIn = false;
    static bool isLoginCanceled = false;
    string output = string.Empty;
    public string account = "test";
    public string webAPI = "login/test";
    
    [Serializable]
    public class PostField {
        public string key = string.Empty;
        public string value = string.Empty;
    }
    public List<PostField> postData = new List<PostField>();
    public string postJSON = string.Empty;
    /// <summary>
    /// Starts in JSON mode when the inspector already holds JSON text.
    /// </summary>
    bool postJsonFlag;

    /// <summary>
    /// Proxies CWebService's static setting, so a change here applies to every request the program
    /// makes.
    /// </summary>
    Type httpImpType {
        get { return CWebService.httpImpType; }
        set { CWebService.httpImpType = value; }
    }

    void Awake() {
        postJsonFlag = !string.IsNullOrEmpty( postJSON );

        // acct is null only before the first login attempt. An empty account leaves acct as "", so
        // no login is ever tried and the waiting screen stays until Cancel.
        if( acct == null ) {
            if( !string.IsNullOrEmpty( acct = account ) ) {
                _Login();
            }
        }
    }

    /// <summary>
    /// Fast login swaps the name for the device identifier with type 1. Otherwise type stays 0 and
    /// the inspector account is sent with an empty password.
    /// </summary>
    void _Login() {
        if( m_bFastLogin ) {
            acct = SystemInfo.deviceUniqueIdentifier;
            type = 1; // 1: Device Unique Identifier
        }

        var loginAPI = "login/login";
        var param = new Dictionary<string, object>();
        param.Add( "type", type.ToString() );
        param.Add( "acct", acct );
        param.Add( "pw", string.Empty );
        CWebService.Request( loginAPI, param, result => {
            // An account_id above 0 counts as success. The createplayer response is ignored, and
            // isLoggedIn becomes true once it answers. Zero or a missing id retries after 3
            // seconds unless cancelled.
            if( (accountID = result.jsonValue.Get<int>( "account_id" )) > 0 ) {
                var createPlayerAPI = "player/createplayer";
                var p = new Dictionary<string, object>();
                p.Add( "name", acct );
                p.Add( "sex", "1" );
                p.Add( "element", "1" );
                CWebService.Request( createPlayerAPI, p, r => {
                    isLoggedIn = true;
                } );
            }
            else if( !isLoginCanceled ) {
                StartCoroutine( _WaitAndLogin( 3 ) );
            }
        } );
    }
    IEnumerator _WaitAndLogin( int secs ) {
        yield return new WaitForSeconds( secs );
        _Login();
    }

    void OnGUI() {
        GUILayout.BeginArea( new Rect(20, 20, Screen.width-60, Screen.height-40) );

        if( !isLoggedIn && !isLoginCanceled ) {
            GUILayout.Space( 15 );
            // Cycles 0 to 3 dots, one step per second of real time.
            var dots = string.Empty.PadLeft( (int)Time.realtimeSinceStartup % 4, '.' );
            GUILayout.Label( string.Format( "Trying to login as \"{0}\"{1}", acct, dots ) );
            GUILayout.Label( "Please make sure your server and account are ready." );
            GUILayout.Space( 10 );
            if( GUILayout.Button( "Cancel", GUILayout.Width(120) ) ) {
                isLoginCanceled = true;
            }
            // Closes the area before the early return so Begin/End calls stay balanced.
            GUILayout.EndArea();
            return;
        }

        var s = new GUIStyle( GUI.skin.box ) { alignment = TextAnchor.UpperLeft, wordWrap = true };
        var s2 = new GUIStyle();
        s2.normal.textColor = Color.white;
        var s3 = new GUIStyle(GUI.skin.label);
        s3.normal.textColor = Color.gray;

        GUILayout.Space( 10 );

        GUILayout.BeginHorizontal();
        GUILayout.Label( "[ WEB SERVICE TEST ]" );
        GUILayout.FlexibleSpace();
        if( isLoggedIn ) {
            GUILayout.Label( string.Format( "Account: [ {0}, \"{1}\" ]", accountID, acct ) );
        }
        GUILayout.EndHorizontal();

        GUILayout.Space( 10 );
        GUILayout.Label( "Server Time: " + (CWebService.isTimeSynced ? CWebService.serverTime.ToString() : "N/A") );

        GUILayout.BeginHorizontal( GUILayout.MinWidth(300) );
        // The toggles act as radio buttons: the one matching the current type is checked, and
        // clicking another switches the type for the next frame.
        if( GUILayout.Toggle( httpImpType == typeof(CHttpImp_WWW), " WWW" ) )
            httpImpType = typeof(CHttpImp_WWW);
        if( GUILayout.Toggle( httpImpType == typeof(CHttpImp_HttpWebRequest), " HttpWebRequest" ) )
            httpImpType = typeof(CHttpImp_HttpWebRequest);
        if( GUILayout.Toggle( httpImpType == typeof(CHttpImp_Browser), " Browser" ) )
            httpImpType = typeof(CHttpImp_Browser);
        GUILayout.EndHorizontal();

        GUILayout.Space( 5 );

        // Web API Field
        GUILayout.BeginHorizontal();
        var txt = new GUIContent(CWebService.m_sBaseURL);
        // Sizes the base URL label to its own text so the API field follows it directly.
        GUILayout.Label( txt, GUILayout.Width( GUI.skin.GetStyle("Label").CalcSize( txt ).x ) );
        GUI.SetNextControlName( "input" );
        webAPI = GUILayout.TextField( webAPI );
        if( GUILayout.Button( "Submit", GUILayout.Width(100) ) ) {
            Go();
        }
        GUILayout.EndHorizontal();

        // Submit by pressing enter key
        if( GUI.GetNameOfFocusedControl() == "input" && _EnterKey() ) {
            Go();
        }

        GUILayout.Space( 5 );

        // Post fields or post json string
        if( postJsonFlag = GUILayout.Toggle( postJsonFlag, " Post In JSON" ) ) {
            GUI.SetNextControlName( "postJson" );
            postJSON = GUILayout.TextArea( postJSON );
            if( GUI.GetNameOfFocusedControl() != "postJson" && postJSON == string.Empty ) {
                // Draws placeholder text over the empty area only while it lacks focus.
                GUI.Label( GUILayoutUtility.GetLastRect(), @" Type JSON here...", s3 );
            }
        }
        else {
            var i = 0;
            foreach( var field in postData ) {
                GUILayout.BeginHorizontal();
                field.key = GUILayout.TextField( field.key, GUILayout.Width(200) );
                field.value = GUILayout.TextField( field.value );
                // Removing changes postData mid-foreach, so the row is closed and the loop left at
                // once; i holds the index of the current field.
                if( GUILayout.Button( "x", GUILayout.Width(20) ) ) {
                    postData.RemoveAt( i );
                    GUILayout.EndHorizontal();
                    break;
                }
                GUILayout.EndHorizontal();
                
                ++ i;
            }
            
            GUILayout.Space( 5 );
            if( GUILayout.Button( "Add a field", GUILayout.Width(120) ) ) {
                postData.Add( new PostField() );
            }
        }

        GUILayout.Space( 10 );
        GUILayout.Label( "Result:" );

        scrollPosition = GUILayout.BeginScrollView( scrollPosition, s, GUILayout.MinHeight(100), GUILayout.MaxHeight(440) );
        GUILayout.TextArea( output, s2 );
        GUILayout.EndScrollView();

        GUILayout.Space( 10 );
        
        if( GUILayout.Button( "Clear", GUILayout.Width(120) ) ) {
            output = string.Empty;
        }

        GUILayout.EndArea();
    }

    bool _EnterKey() {
        Event e = Event.current;
        return e != null && e.keyCode == KeyCode.Return && e.type == EventType.KeyUp;
    }

    /// <summary>
    /// JSON mode sends the text unchanged. Field mode builds a dictionary in which a later field
    /// with the same key overwrites an earlier one. Each response replaces the output.
    /// </summary>
    void Go() {
        if( postJsonFlag ) {
            CWebService.Request( webAPI, postJSON, result => {
                output = result.jsonValue.PrettyPrint();
            } );
        }
        else {
            var post = new Dictionary<string, object>();
            postData.ForEach( field => post[ field.key ] = field.value );
            CWebService.Request( webAPI, post, result => {
                output = result.jsonValue.PrettyPrint();
            } );
        }
    }

    /// <summary>
    /// Kept as a field so the result view keeps its scroll between frames.
    /// </summary>
    Vector2 scrollPosition;
}
