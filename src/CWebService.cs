/*
 * Static client that posts JSON actions to a selectable base URL and reports each reply through a
 * callback and a static event. Request first checks connectivity, then sends the client version
 * and the current token as headers, and replaces the body with an XOR-encoded, MD5-stamped hex
 * form. When the reply arrives, the server time and token are updated first; the callback then
 * runs, and then events fire for the AuthFail, Maintenance and VersionRequired flags.
 * RequestWithConnectUI adds a connecting overlay and a reconnect prompt on top of Request. The
 * base URL, token, required version and time sync are shared static state that every request reads
 * or updates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;

namespace WebService
{
    public class CWebService
    {
        public enum eEvent
        {
            AuthFail,
            VersionRequired,
            Maintenance
        }
        public delegate void EventHandler(eEvent e, object o);
        public static event EventHandler eventHandler;
        
        
        /// <summary>
        /// Named targets for the SwitchWeb console command; the key is matched case-sensitively and
        /// the value is put in front of each action name.
        /// </summary>
        private static Dictionary<string, string> urls = new Dictionary<string, string>()
        {
            { "Local",    "http://localhost:8080/" },
            { "Dev",      "http://192.168.200.54:45410/" },
            { "QA_Web",   "http://192.168.200.54:45416/" },
            { "QA_IOS",   "http://203.0.113.10:37410/mw_qa/" },
            { "QA_Android", "http://203.0.113.10:37410/mw_android/" },
            { "Release",  "http://203.0.113.10:37410/mw_release/" },
            { "Publish",  "http://203.0.113.20:46410/" },
        };
        
        /// <summary>
        /// Passed to CHttp.Request to pick the transport implementation for every request.
        /// </summary>
        public static System.Type httpImpType = typeof(WebProtocol.CHttpImp_WWW);
        
        public static string m_sBaseURL = urls["Publish"];
        private static System.Version m_versionClient = new System.Version( ServerInterface.Version() );
        private static System.Version m_versionRequired = new System.Version("0.0.1");
        /// <summary>
        /// Sent as the game_token header and replaced whenever a reply carries a TOKEN header, so
        /// each request uses the token from the latest reply.
        /// </summary>
        private static string m_sToken = "A";
        
        
        /// <summary>
        /// Replaceable hooks that CheckVersion calls; by default they only log.
        /// </summary>
        public static Action m_fnAlertInternetRequired = () => {
            UnityEngine.Debug.Log("Internet required");
        };

        public static Action m_fnAlertVersionRequired = () => {
            UnityEngine.Debug.Log("Version " + versionRequired + " requiered");
        };


        // server time
        private static long m_tLastSyncedServerTime = 0L;
        /// <summary>
        /// Records the server's Unix time and the local stopwatch seconds at the same moment, so
        /// the server clock can be extrapolated later without another request.
        /// </summary>
        private static long m_tLastSyncedTimeCount = 0L;
        private static readonly Stopwatch m_stopwatch = Stopwatch.StartNew();

        // post data encryption
        private static byte[] m_httpEncryptHeader = new byte[] { 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// The header key is applied from its first byte over the 18-byte header. The body key is
        /// applied starting at a random position, which is stored in the header so the body can be
        /// decoded.
        /// </summary>
        private static byte[] m_httpEncryptBody   = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


        public static string versionRequired
        {
            get {
                return m_versionRequired.ToString();
            }
        }

        /// <summary>
        /// The required version starts at 0.0.1 and is replaced from replies, so this becomes true
        /// only after a reply names a newer version than the client's.
        /// </summary>
        public static bool isNewVersionRequired
        {
            get {
                return (m_versionClient < m_versionRequired);
            }
        }

        /// <summary>
        /// Becomes true once a reply's Date header has been parsed into a positive Unix time.
        /// </summary>
        public static bool isTimeSynced
        {
            get {
                return (m_tLastSyncedServerTime > 0);
            }
        }

        public static DateTime serverTime
        {
            get {
                return GLib.GUtTime.UnixTimeToDateTime(tServerTime);
            }
        }
        
        /// <summary>
        /// Adds the local seconds elapsed since the last sync to the synced server time: synced at
        /// server time 1000 when the stopwatch read 50, a stopwatch reading of 80 gives 80 - 50 +
        /// 1000 = 1030. Before any sync it returns only the seconds since the stopwatch started.
        /// </summary>
        public static Int64 tServerTime
        {
            get {
                return timeCount - m_tLastSyncedTimeCount + m_tLastSyncedServerTime;
            }
        }

        /// <summary>
        /// Whole seconds, truncated, so sub-second drift is dropped from tServerTime.
        /// </summary>
        private static Int64 timeCount
        {
            get {
                return (Int64) m_stopwatch.Elapsed.TotalSeconds;
            }
        }

        public static void Request(string sAction, Dictionary<string, string> post, Action<CWebServiceResult> fnCallback = null, params object[] userData)
        {
            Request(sAction, MiniJSON.Json.Serialize(post), fnCallback, userData);
        }

        public static void Request(string sAction, Dictionary<string, object> post, Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            Request(sAction, MiniJSON.Json.Serialize(post), fnCallback, userData);
        }


        public static void Request(
            string sAction, string postJson,                        // action info
            Action<CWebServiceResult> fnCallback, params object[] userData)    // chain info
        {
            // When offline, the callback gets a synthetic ConnectionFailed result and nothing is
            // sent.
            if (!_Pretest(fnCallback, userData)) {
                return;
            }

            // http request headers
            System.Net.WebHeaderCollection httpHeaders = new System.Net.WebHeaderCollection();
            // Both headers go with every request; the token is whatever the previous reply left in
            // m_sToken.
            httpHeaders.Set("game_version", m_versionClient.ToString());
            httpHeaders.Set("game_token", m_sToken);

            // http request data
            byte[] byteData = System.Text.Encoding.UTF8.GetBytes(postJson);
            // After this call byteData holds ASCII hex text, so decoding it as UTF-8 yields the
            // same hex string, which is sent in the byte_data field.
            EncryptPostData(ref byteData);

            Dictionary<string, object> post = new Dictionary<string, object>() {
                { "byte_data", System.Text.Encoding.UTF8.GetString(byteData) }
            };

            // http request
            WebProtocol.CHttp.Request(httpImpType, m_sBaseURL + sAction, post, "POST", "isbr", true, delegate(WebProtocol.CHttpImp resp) {
                // Syncing comes before _OnResponse so the callback and the event handlers already
                // see the new server time and token.
                _SyncServerInfo(resp);
                _OnResponse( new CWebServiceResult(resp.respText, userData), fnCallback );
            }, null, httpHeaders);
        }





        public static void RequestWithConnectUI(
            string sAction, string postJson, bool bConnect,     // action info
            Action<CWebServiceResult> fnCallback = null, params object[] userData)    // chain info
        {
            // Calls without bReconnect get the reconnect prompt by default.
            RequestWithConnectUI(sAction, postJson, bConnect, true, fnCallback, userData);
        }

        public static void RequestWithConnectUI(
            string sAction, string postJson, bool bConnect, bool bReconnect,     // action info
            Action<CWebServiceResult> fnCallback, params object[] userData)     // chain info
        {
            // show "connecting..." UI
            UnityEngine.GameObject uiConnectObj = null;
            if (bConnect) {
                // The overlay is kept in a local so the response delegate can destroy it whatever
                // the outcome.
                uiConnectObj = CDaemon<GameApp>.Instance.UIConnect();
            }

            // send request
            Request(sAction, postJson, delegate(CWebServiceResult result) {

                // hide "connecting..." UI
                if (uiConnectObj != null) {
                    UnityEngine.Object.Destroy(uiConnectObj);
                }

                // "Timeout" || "NoConnection"
                if (result.IsTimeoutOrNoConnection())
                {
                    // On timeout or no connection, fnCallback is not called; the prompt's action
                    // starts the same request again through the short overload, which shows the
                    // overlay again if bConnect is set and keeps the reconnect prompt on.
                    if (bReconnect) {
                        CUIMessageBox uiMessageBox = CDaemon<GameApp>.Instance.UIReconnect(
                            delegate() {
                                RequestWithConnectUI(sAction, postJson, bConnect, fnCallback, userData);
                                return;
                            }
                        );
                    }
                    return;
                }
                
                // process other response
                if (fnCallback != null) {
                    fnCallback( result );
                }

            }, userData);
        }

        /// <summary>
        /// Returns false only after the synthetic failure has been delivered through _OnResponse,
        /// so callers just return.
        /// </summary>
        private static bool _Pretest(Action<CWebServiceResult> fnCallback, params object[] userData)
        {
            if (!CWebCommon.IsConnectedToInternet) {
                _OnResponse( new CWebServiceResult("{\"ConnectionFailed\":true}", userData) , fnCallback);
            } else {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The callback runs before any event, so a handler reacting to AuthFail or Maintenance
        /// runs after the caller has already seen the result. A missing flag reads as false.
        /// </summary>
        private static void _OnResponse(CWebServiceResult result, Action<CWebServiceResult> fnCallback)
        {
            if (fnCallback != null) {
                fnCallback(result);
            }

            // AuthFail
            if (result.jsonValue.Get<bool>("AuthFail")  &&  eventHandler != null) {
                eventHandler.Invoke(eEvent.AuthFail, "AuthFail");
            }

            // Maintenance
            if (result.jsonValue.Get<bool>("Maintenance")  &&  eventHandler != null) {
                eventHandler.Invoke(eEvent.Maintenance, "Maintenance");
            }

            // VersionRequired
            try
            {
                // A non-string value is stringified by Get. A version text that System.Version
                // rejects is logged and leaves m_versionRequired unchanged; a valid one replaces
                // it even if it is lower, and the event fires only when the client is behind it.
                string sRequiredVersion = result.jsonValue.Get<string>("VersionRequired");
                if (!String.IsNullOrEmpty(sRequiredVersion)) {
                    m_versionRequired = new System.Version(sRequiredVersion);
                    if ( isNewVersionRequired  &&  eventHandler != null ) {
                        eventHandler.Invoke(eEvent.VersionRequired, versionRequired);
                    }
                }
            }
            catch (Exception e)
            {
                if (e is System.ArgumentException ||
                    e is ArgumentNullException ||
                    e is ArgumentOutOfRangeException ||
                    e is FormatException ||
                    e is OverflowException)
                {
                    UnityEngine.Debug.Log( e.Message );
                } else {
                    throw;
                }
            }
        }

        public static bool CheckVersion()
        {
            return CheckVersion(true);
        }

        /// <summary>
        /// When alerting, the offline alert wins and the version alert shows only when online; the
        /// result is true only when online and not behind the required version.
        /// </summary>
        public static bool CheckVersion(bool bAlert)
        {
            if (bAlert) {
                if (!CWebCommon.IsConnectedToInternet) {
                    m_fnAlertInternetRequired();

                } else if (isNewVersionRequired) {
                    m_fnAlertVersionRequired();
                }
            }

            return (!isNewVersionRequired && CWebCommon.IsConnectedToInternet);
        }



        private static void _SyncServerInfo(WebProtocol.CHttpImp resp)
        {
            // date (for timeout protection)
            string sDate = string.Empty;
            // TryGetValue sets sDate to null on a miss, so the second casing is tried; if both
            // miss, the time sync is skipped.
            if (!resp.respHeaders.TryGetValue("Date", out sDate)) {
                resp.respHeaders.TryGetValue("DATE", out sDate);
            }
            
            if (!string.IsNullOrEmpty(sDate)) {
                m_tLastSyncedServerTime = GLib.GUtTime.DataTimeToUnixTime( System.DateTime.Parse(sDate) );
                m_tLastSyncedTimeCount = timeCount;
            }

            // token
                if (resp.respHeaders.ContainsKey("TOKEN")) {
                    // The token lookup uses only the exact key TOKEN, and the token is replaced
                    // only when a reply carries it.
                    m_sToken = resp.respHeaders["TOKEN"];
                }
        }

        /// <summary>
        /// XORs bData[istart..iend) with the key, wrapping the key index to 0 at its end. With a
        /// 16-byte key and iidx 14, successive bytes use key bytes 14, 15, 0, 1 and so on. Applying
        /// it again with the same start index restores the data.
        /// </summary>
        private static void _Encrypt(byte[] bData, int istart, int iend, byte[] encrypt, int iidx)
        {
            while (istart < iend)
            {
                bData[istart] ^= encrypt[iidx];

                ++iidx;
                ++istart;
                if (iidx >= encrypt.Length) {
                    iidx = 0;
                }
            }
        }

        /// <summary>
        /// Two uppercase hex digits per byte, so byte 10 becomes "0A" and the output is twice the
        /// input length; null input gives an empty string.
        /// </summary>
        private static string _HexString(byte[] bdata)
        {
            string result = string.Empty;
            if (bdata != null) {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < bdata.Length; ++i) {
                    sb.Append(bdata[i].ToString("X2"));
                }
                result = sb.ToString();
            }
            return result;
        }
        
        /// <summary>
        /// The layout is an 18-byte header, then the body. Bytes 0-1 hold the body key start index,
        /// low byte first; bytes 2-17 hold the MD5 of the already-encoded body; the whole header is
        /// then XORed with the header key. A 5-byte body gives 23 bytes, which become 46 hex
        /// characters.
        /// </summary>
        public static void EncryptPostData(ref byte[] postData)
        {
            int header_size = 18;
            int body_size   = postData.Length;

            byte[] new_data = new byte[body_size + header_size];
            Array.Copy(postData, 0, new_data, header_size, body_size);      // move down

            // The start index is below the body key length, so byte 1 stays zero while that key is
            // shorter than 256 bytes.
            int iidx = new System.Random().Next(m_httpEncryptBody.Length);
            new_data[0] = (byte)(iidx & 0xFF);
            new_data[1] = (byte)(iidx >> 8);
            _Encrypt(new_data, header_size, new_data.Length, m_httpEncryptBody, iidx);      // encrypt body

            MD5 md5 = MD5.Create();
            byte[] md5_hash = md5.ComputeHash(new_data, header_size, new_data.Length - header_size);    // calc md5
            Array.Copy(md5_hash, 0, new_data, 2, 16);

            _Encrypt(new_data, 0, header_size, m_httpEncryptHeader, 0);     // encrypt header

            Array.Resize(ref postData, new_data.Length);
            Array.Copy(new_data, postData, new_data.Length);

            // The caller's array is finally replaced by the ASCII hex text of the encoded bytes,
            // not by the raw bytes.
            string strdata = _HexString(postData);
            postData = System.Text.Encoding.ASCII.GetBytes(strdata);
        }
        
        
        /// <summary>
        /// Returns true when the command word is recognized, even if only usage was printed, and
        /// false so another handler can try. Only the command word is lowercased; SwitchWeb keys
        /// must match their case.
        /// </summary>
        public static bool CommandHandler(string[] command)
        {
            string action = command[0].ToLower();
            
            if (action == "webinfo")
            {
                UnityEngine.Debug.Log( string.Format("Web Service URL: {0}", m_sBaseURL) );
                UnityEngine.Debug.Log( string.Format("Server Time: {0}", isTimeSynced ? serverTime.ToString() : "N/A") );

            } else if (action == "switchweb") {
                
                if (command.Length == 2  &&  urls.ContainsKey(command[1])) {
                    m_sBaseURL = urls[ command[1] ];
                    UnityEngine.Debug.Log( string.Format("Web Service URL: {0}", m_sBaseURL) );
                } else {
                    UnityEngine.Debug.Log( string.Format("Usage: SwitchWeb [{0}]", string.Join(" | ", System.Linq.Enumerable.ToArray(urls.Keys))) );
                }

            } else if (action == "setweburl"  ||  action == "setweb") {

                if (command.Length == 2) {
                    m_sBaseURL = command[1];
                    UnityEngine.Debug.Log( string.Format("Web Service URL: {0}", m_sBaseURL) );
                } else {
                    UnityEngine.Debug.Log( "Usage: SetWebURL [URL]" );
                }

            } else {
                return false;
            }
            
            return true;
        }

    }
}
