/*
 * Runs the in-game premium currency flow against the web service: querying the balance, spending
 * it on shop products, opening a recharge page, and collecting credited recharges. Every outcome
 * is raised on the static eventHandler. _EventHandler, subscribed in Awake, logs it and starts
 * _EventHandlerWithUI to refresh player data and show a message. Recharge opens the server's URL
 * in a page dialog, the editor's browser or a mobile web view. When the recharge page reports
 * "transferred", OnRecharge calls _Flush(true), which turns the server's credited entries into a
 * recharge_ok event. Scene loads and account switches call the same flush without reporting
 * failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GLib;
using WebService;

public class ISPayment : CDaemon<ISPayment> {
	/// <summary>
	/// Payloads by event: billing_ok carries the gold int returned by the server, recharge_ok
	/// carries a List&lt;KeyValuePair&lt;DateTime, int&gt;&gt; of time and gold entries, and the
	/// others carry null.
	/// </summary>
	public enum events {
		billing_ok,
		billing_fail,
		not_enough_isCoin,
		recharge_ok,
		recharge_fail
	}
    /// <summary>
    /// Raised directly by the static request callbacks, so it depends on Awake having subscribed
    /// _EventHandler first.
    /// </summary>
    public static event Action<events, object> eventHandler; 
    Rect webViewRect;
    /// <summary>
    /// Starts at full screen size and is shrunk in Awake on iPhone only.
    /// </summary>
    Vector2 webViewSize = new Vector2( Screen.width, Screen.height );
    WebViewObject webView;

    void Awake () {
        if( Application.platform == RuntimePlatform.IPhonePlayer ) {
            // Takes 40 off each axis, so the rect built next is inset 20 on every side; for
            // example, 1136x640 becomes 1096x600 at (20, 20).
            webViewSize -= Vector2.one * 40;
        }
        webViewRect = new Rect( (Screen.width - webViewSize.x)/2, (Screen.height - webViewSize.y)/2,
                                 webViewSize.x, webViewSize.y );

        if( Application.isWebPlayer ) {
            // Adds a hidden modal dialog holding an iframe to the hosting page. The page's
            // OnRecharge forwards its message to this object's OnRecharge through SendMessage and
            // closes the dialog, and closing makes the player visible again and blanks the iframe.
            // The dialog is 960x640 unless the page defines dialogWidth/dialogHeight, with its
            // content 40 narrower and 60 shorter. The UI library's stylesheet and script are
            // loaded only when the page lacks them, and InitDialog runs once the script is ready.
            Application.ExternalEval (@"
                $('<div>', {id:'rechargeDialog', title:'Recharge'}).appendTo( 'body' );
                $('<iframe>', {id:'rechargeIframe', frameborder:0, style:'height:100%;width:100%'}).appendTo( '#rechargeDialog' );

                function OnRecharge( msg ) {
                    u.getUnity().SendMessage('#Daemon', 'OnRecharge', msg);
                    $('#rechargeDialog').dialog('close');
                }
                function OnDialogClosed() {
                    $('#unityPlayer').css('visibility', 'visible');
                    $('#rechargeIframe').attr('src', '');
                }
                function InitDialog() {
                    $('#rechargeDialog').dialog({ modal:true, autoOpen:false, close:OnDialogClosed, open:function() {
                        var w = (typeof dialogWidth === 'undefined') ? 960 : dialogWidth;
                        var h = (typeof dialogHeight === 'undefined') ? 640 : dialogHeight;
                        $(this).css({overflow:'hidden',width:w-40, height:h-60}).parent().css({width:w, height:h});
                        $(this).dialog('widget').position( {my:'center', at:'center', of:window} )
                        $('.ui-dialog :button').blur();
                    }});
                }
                var jqueryUiUrl = '//ajax.googleapis.com/ajax/libs/jqueryui/1.10.3/jquery-ui.min.js',
                    cssUrl = '//ajax.googleapis.com/ajax/libs/jqueryui/1.10.3/themes/ui-darkness/jquery-ui.min.css',
                    css = document.styleSheets, hasJqueryUiCss = false, jqueryUiCss = ['jquery-ui.css', 'jquery-ui.min.css'];
                for( var i=0; i<document.styleSheets.length && !hasJqueryUiCss; ++i )
                    hasJqueryUiCss = css[i].href && $.inArray( css[i].href.split('/').pop(), jqueryUiCss) > -1;
                if( !hasJqueryUiCss )
                    if( document.createStyleSheet ) document.createStyleSheet( cssUrl );
                    else $('<link>', {rel:'stylesheet', type:'text/javascript', href:cssUrl}).appendTo( 'head' );
                if( typeof jQuery.ui === 'undefined' ) $.getScript( jqueryUiUrl, InitDialog );
                else $( InitDialog );
            " );
        }

        // Each Awake adds these handlers again, so the daemon is expected to run Awake once.
        eventHandler += _EventHandler;
        CommandLine.commandHandler += _CommandHandler;

        // An account switch asks the server to refresh, and Refresh then flushes pending recharges
        // for the new account.
        CAccount.eventHandler += ( CAccount.events e, object o ) => {
            if( e == CAccount.events.switch_account_succeed ) {
                Refresh();
            }
        };
    }

    /// <summary>
    /// Collects recharges credited while away after every scene load, and only for a logged-in
    /// account.
    /// </summary>
    void OnLevelWasLoaded() {
        if( CDaemon<CAccount>.Instance.m_bLogin ) {
            Flush();
        }
    }

    /// <summary>
    /// Logs the event name, followed by one line per entry for recharge_ok, and then hands the same
    /// event and payload to the UI coroutine.
    /// </summary>
    void _EventHandler( events e, object o ) {
        var s = new System.Text.StringBuilder( e.ToString() );
        if( e == events.recharge_ok ) {
            foreach( var p in o as List<KeyValuePair<DateTime, int>> ) {
                s.AppendLine( string.Format( "\tdatetime:{0:yyyy-MM-dd HH:mm:ss}\tgold:{1}", p.Key, p.Value ) );
            }
        }
        Debug.Log( s.ToString() );

        StartCoroutine( _EventHandlerWithUI( e, o ) );
    }
    /// <summary>
    /// Successful spends and recharges first refresh the main player's data. recharge_ok then shows
    /// one message per credited entry, filling %DATETIME and %GOLD into UI text 18025. Every other
    /// event shows a single message: text 18020 for billing_ok, and 18021 for all failures,
    /// including not_enough_isCoin.
    /// </summary>
    IEnumerator _EventHandlerWithUI( events e, object o ) {
        if( e == ISPayment.events.billing_ok || e == ISPayment.events.recharge_ok ) {
            // update self data(isCoin, gold)
            CDaemon<GameApp>.Instance.GetMainPlayer().UpdateData();
        }

        if( e == ISPayment.events.recharge_ok ) {
            foreach( var p in o as List<KeyValuePair<DateTime, int>> ) {
                var datetime = p.Key.ToString( "yyy-MM-dd HH:mm:ss" );
                var gold = p.Value.ToString();
                var msg = CDaemon<CommonData>.Instance.UIContent( 18025 ).Replace( "%DATETIME", datetime ).Replace( "%GOLD", gold );
                var msgBox = CDaemon<GameApp>.Instance.UIMessage( CDaemon<GameApp>.Instance._GetDialogParent(), msg );
                // Yields a frame at a time until the message box reference compares equal to null,
                // so entries are shown one after another rather than stacked.
                while( msgBox != null ) {
                    yield return null;
                }
            }
        }
        else {
            int id;
            switch( e ) {
            case events.billing_ok:   id = 18020; break;
            default:                  id = 18021; break;
            }
            string msg = CDaemon<CommonData>.Instance.UIContent( id );
            CDaemon<GameApp>.Instance.UIMessage( CDaemon<GameApp>.Instance._GetDialogParent(), msg );
        }
    }
    /// <summary>
    /// Debug console hook that returns true when it handles a command and false to pass it on. The
    /// first word is matched case-insensitively. "spend" and "spendiscoin" need exactly one
    /// argument, a product id that Convert.ToInt32 must parse, and spend an amount of 1.
    /// </summary>
    bool _CommandHandler( string[] command ) {
        switch( command[0].ToLower() ) {
        case "iscoin":
            Debug.Log( "Querying isCoin amount..." );
            QueryISCoin( isCoin => {
                Debug.Log( string.Format( "Your isCoin amount: {0}\n", isCoin ) );
            });
            break;
        case "spendiscoin":
        case "spend":
            if( command.Length == 2 ) {
                Debug.Log( "Spending isCoin" );
                SpendISCoin( Convert.ToInt32( command[1] ) );
            }
            else {
                Debug.Log( "Usage: SpendISCoin product_id" );
            }
            break;
        case "recharge":
            Debug.Log( "Start recharging..." );
            Recharge();
            break;
        case "refresh":
            Debug.Log( "Start refreshing..." );
            Refresh();
            break;
        case "flush":
            Debug.Log( "Start flushing..." );
            Flush();
            break;
        default:
            return false;
        }
        return true;
    }

    // Common Functions
    public static void QueryISCoin( Action<int> callback ) {
		// Posts an empty JSON body and passes the response's "isCoin" value to the callback when
		// one is given.
		CWebService.Request("shop/query_isCoin", "{}", (result) => {
            if( callback != null ) {
                callback.Invoke( result.jsonValue.Get<int>( "isCoin" ) );
            }
        } );
    }
    public static void SpendISCoin( int productID ) {
        SpendISCoin( productID, 1 );
    }
    /// <summary>
    /// Returns after only a log line when productID is not in the shop table, so no event is raised
    /// in that case. Otherwise it sends the id, amount and item name. A true "result" raises
    /// billing_ok with the returned gold. A false one raises not_enough_isCoin when "msg" is
    /// exactly "not enough money", and billing_fail for any other message.
    /// </summary>
    public static void SpendISCoin( int productID, int amount ) {
        if( CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry.ContainsKey( productID ) == false ) {
            Debug.Log( string.Format( "SpendISCoin: ProductID #{0} not found", productID ) );
            return;
        }
        var t = CDaemon<CommonData>.Instance.m_pShopTable.m_mapEntry[ productID ];
        var itemName = CDaemon<CommonData>.Instance.ItemName( t.m_iItemID );
        var param = new Dictionary<string, object> { {"product_id", productID}, {"amount", amount}, {"name", itemName} };
        CWebService.Request("shop/spend_isCoin", param, (result) => {
            if( result.jsonValue.Get<bool>( "result" ) == true ) {
                eventHandler( events.billing_ok, result.jsonValue.Get<int>( "gold" ) );
            }
            else {
                if( result.jsonValue.Get<string>( "msg" ) == "not enough money" ) {
                    eventHandler( events.not_enough_isCoin, null );
                }
                else {
                    eventHandler( events.billing_fail, null );
                }
            }
        } );
    }
    /// <summary>
    /// Does nothing unless the server returns result true and a non-empty rechargeURL, and it also
    /// does nothing on platforms other than web player, editor, iPhone and Android.
    /// </summary>
    public static void Recharge() {
		CWebService.Request("shop/recharge", "{}", (result) => {
            var ok = result.jsonValue.Get<bool>( "result" );
            var url = result.jsonValue.Get<string>( "rechargeURL" );
            if( ok && url != string.Empty ) {
                if( Application.isWebPlayer ) { // for web player only
                    // Backslashes are escaped before quotes so the URL fits in a single-quoted
                    // script string; for example, a'b becomes a\'b. Doing the quotes first would
                    // have the backslash pass double the escape it just added.
                    Application.ExternalEval( string.Format( @"
                        $('#unityPlayer').css('visibility', 'hidden');
                        $('#rechargeDialog').dialog('open');
                        $('#rechargeIframe').attr('src', '{0}');", url.Replace( @"\", @"\\" ).Replace( "'", @"\'" ) ) );
                }
                else if( Application.isEditor ) {
                    // Appends with "&", which expects the server URL to already carry a query
                    // string.
                    Application.OpenURL( url + @"&state=editor" );
                }
                else if( Application.platform == RuntimePlatform.IPhonePlayer ||
                         Application.platform == RuntimePlatform.Android ) {
                    CDaemon<ISPayment>.Instance.RechargeForMobile( url + @"&state=mobile" );
                }
            }
        } );
    }
    /// <summary>
    /// Destroys any earlier web view first so that only one is open. The view's message callback
    /// both reports the message and closes that view.
    /// </summary>
    void RechargeForMobile( string url ) {
        if( webView != null ) {
            Destroy( webView.gameObject );
        }
        webView = WebViewObject.OpenWebView( webViewRect, url, msg => {
            OnRecharge( msg );
            Destroy( webView.gameObject );
        } );
    }
    /// <summary>
    /// Reached from the mobile web view or from the page script's SendMessage. Only "transferred"
    /// triggers a flush, and it passes sync true so a failed flush is reported as recharge_fail.
    /// </summary>
    void OnRecharge( string msg ) {
        if( msg == @"transferred" ) {
            _Flush( true );
        }
        Debug.Log( "OnRecharge:" + msg );
    }
    /// <summary>
    /// Asks the server to refresh and then flushes once it answers, whatever the response holds.
    /// </summary>
    public static void Refresh() {
        CWebService.Request("shop/refresh", "{}", (result) => {
            Flush();
        } );
    }
    public static void Flush() {
        CDaemon<ISPayment>.Instance._Flush( false );
    }
    /// <summary>
    /// sync decides whether a false "result" raises recharge_fail. Background flushes (level load,
    /// refresh) pass false and stay silent on failure. Each "details" entry must be a map whose
    /// "time" is boxed as a long for the cast, holding Unix time converted by GUtTime, and whose
    /// "gold" Convert.ToInt32 can read.
    /// </summary>
    void _Flush( bool sync ) {
        CWebService.Request("shop/flush", "{}", (result) => {
            if( result.jsonValue.Get<bool>( "result" ) == true ) {
                var list = new List<KeyValuePair<DateTime, int>>();
                foreach( var i in result.jsonValue.Get<List<object>>( "details" ) ) {
                    var d = i as Dictionary<string, object>;
                    var datetime = GUtTime.UnixTimeToDateTime( (long)d["time"] );
                    var gold = Convert.ToInt32( d["gold"] );
                    list.Add( new KeyValuePair<DateTime, int>( datetime, gold ) );
                }
                eventHandler( events.recharge_ok, list );
            }
            else {
                if( sync ) {
                    eventHandler( events.recharge_fail, null );
                }
            }
        } );
    }
}
