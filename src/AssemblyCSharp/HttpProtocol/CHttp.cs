/*
 * Sends HTTP requests through one of three interchangeable back ends: .NET HttpWebRequest, Unity's
 * WWW, or a jQuery ajax call run in the hosting web page. The filled-in request object is then
 * handed to a caller's callback. CHttp.Request builds the chosen CHttpImp subclass by reflection,
 * copies in url, form data, method, user agent, async flag, user data, callback and any extra
 * headers, then calls DoRequest. DoRequest sends the request, may arm a timeout timer, and routes
 * either a response or an error string into DoRespond. DoRespond fills statusCode, respHeaders and
 * respText and ends in OnComplete. Cookies are read from and stored back into CWebCommon per URL.
 * Browser requests wait in a static GUID-keyed map until the page reports back through
 * OnRecvBrowserMsg.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

namespace WebProtocol
{
    public class CHttp : CDaemon<CHttp>
    {
        /// <summary>
        /// In the web player, loads jQuery into the page if it is absent, because CHttpImp_Browser
        /// builds its requests as $.ajax calls.
        /// </summary>
        void Awake()
        {
            if (Application.isWebPlayer)
            {
                Application.ExternalEval(@"
                if( typeof jQuery === 'undefined' ) {
                    var script = document.createElement( 'script' );
                    script.setAttribute( 'type', 'text/javascript' );
                    script.setAttribute( 'src', 'https://ajax.googleapis.com/ajax/libs/jquery/1.9.1/jquery.min.js' );
                    document.getElementsByTagName('head')[0].appendChild(script);
                }
            ");
            }
        }

        /// <summary>
        /// Copies the string-valued form data into an object-valued dictionary so it can go through
        /// the general overload.
        /// </summary>
        public static void Request<T>(
            string url, Dictionary<string, string> data, string method, string userAgent, bool async,
            Action<CHttpImp> callback, object[] userData, params object[] options) where T : CHttpImp, new()
        {
            var d = new Dictionary<string, object>();
            foreach (var pair in data)
            {
                d.Add(pair.Key, pair.Value);
            }

            Request<T>(url, d, method, userAgent, async, callback, userData, options);
        }

        /// <summary>
        /// The new() constraint guarantees the parameterless constructor that
        /// Activator.CreateInstance needs in the reflection-based overload.
        /// </summary>
        public static void Request<T>(
            string url, Dictionary<string, object> data, string method, string userAgent, bool async,
            Action<CHttpImp> callback, object[] userData, params object[] options) where T : CHttpImp, new()
        {
            Request(typeof(T), url, data, method, userAgent, async, callback, userData, options);
        }

        public static void Request(
            Type httpImpType, string url, Dictionary<string, object> data, string method, string userAgent, bool async,
            Action<CHttpImp> callback, object[] userData, params object[] options)
        {
            // If httpImpType does not derive from CHttpImp, the as-cast yields null and the
            // assignment below throws NullReferenceException.
            var ret = Activator.CreateInstance(httpImpType) as CHttpImp;
            ret.url = url;
            ret.data = data;
            ret.method = method;
            ret.userAgent = userAgent;
            ret.async = async;
            ret.userData = userData;
            ret.callback = callback;
            // Only WebHeaderCollection options are used; any other option is ignored. Their
            // entries overwrite same-named headers, including the User-Agent just set through
            // userAgent.
            if (options != null)
            {
                foreach (var o in options)
                {
                    if (o is System.Net.WebHeaderCollection)
                    {
                        var header = o as System.Net.WebHeaderCollection;
                        for (int i = 0; i < header.Count; ++i)
                        {
                            ret.headers[header.GetKey(i)] = header.Get(i);
                        }
                    }
                }
            }
            // DoRequest can complete synchronously, so the callback may already have run when
            // Request returns.
            ret.DoRequest();
        }

        /// <summary>
        /// Receives the JSON string posted by the page's ajax complete handler and passes it to the
        /// static dispatcher.
        /// </summary>
        void OnRecvBrowserMsg(string msg)
        {
            CHttpImp_Browser.OnRecvBrowserMsg(msg);
        }
    }

    /// <summary>
    /// Implemnetation for http connection.
    /// </summary>
    public abstract class CHttpImp
    {
        public string url;
        public string method;
        public object[] userData;
        public object[] options;
        public Action<CHttpImp> callback;  // this param can be null.
        public int timeout;  // in ms
        public bool async;

        /// <summary>
        /// Kept so OnComplete can dispose it; stays null when a back end never calls StartTimer.
        /// </summary>
        protected Timer timer;

        /// <summary>
        /// The two default header entries let the contentType and userAgent accessors index the
        /// dictionary without a missing-key error, as long as those entries are not removed.
        /// </summary>
        protected CHttpImp()
        {
            url = "";
            method = "GET";
            timeout = 30000;
            async = true;

            data = new Dictionary<string, object>();
            headers = new Dictionary<string, string> {
                {"Content-Type", "application/x-www-form-urlencoded"},
                {"User-Agent", ""}
            };
            statusCode = "";
            respHeaders = new Dictionary<string, string>();
            respText = "";
        }

        // form data
        public Dictionary<string, object> data;
        // http headers
        public Dictionary<string, string> headers;
        /// <summary>
        /// Both accessors read and write the headers dictionary directly, so a value set here is
        /// what gets sent.
        /// </summary>
        public string contentType
        {
            get { return headers["Content-Type"]; }
            set { headers["Content-Type"] = value; }
        }
        public string userAgent
        {
            get { return headers["User-Agent"]; }
            set { headers["User-Agent"] = value; }
        }

        // http response
        public string statusCode;
        public Dictionary<string, string> respHeaders;
        public string respText;
        /// <summary>
        /// Only the WWW back end assigns this; the others leave it null.
        /// </summary>
        public byte[] respBytes { get; protected set; }

        public abstract void DoRequest();

        /// <summary>
        /// DoRespond should implement respone to fill the response relevant fields and then call OnComplete to callback.
        /// </summary>
        /// <param name="response"></param>
        public abstract void DoRespond(params object[] response);

        // Utils
        /// <summary>
        /// StartTimer will invoke the onTimer callback because of timeout.
        /// </summary>
        /// <param name="onTimer"></param>
        protected void StartTimer(Action onTimer)
        {
            // Converts the millisecond timeout to seconds for Timer; for example, the default
            // 30000 becomes 30f.
            timer = new Timer(timeout / 1000f, float.NaN, onTimer);
        }

        // The string values of data, URL-encoded as "key=value&..."
        protected string EncodeData()
        {
            // Only string values are encoded. Byte arrays and other types are skipped, and keys
            // are not escaped. For example, {"id":"7","n":"ab"} gives "id=7&n=ab" in dictionary
            // enumeration order, and empty data gives "".
            var formData = new List<string>();

            foreach (var pair in data)
            {
                if (pair.Value is string)
                {
                    formData.Add(string.Format("{0}={1}", pair.Key, UnityEngine.WWW.EscapeURL(pair.Value as string)));
                }
            }

            return string.Join("&", formData.ToArray());
        }

        /// <summary>
        /// Runs once per request on both the success and error paths. It disposes the timer, then
        /// calls the callback, then logs the whole request.
        /// </summary>
        protected void OnComplete()
        {
            if (timer != null)
                timer.Dispose();
            if (callback != null) // callback is optional
                callback(this);
            // Debug print message
            UnityEngine.Debug.Log(ToString());
        }

        /// <summary>
        /// Case-insensitive match for the keys whose values the log masks as "***".
        /// </summary>
        private static bool IsSecretKey(string key)
        {
            return string.Equals(key, "Cookie", StringComparison.OrdinalIgnoreCase)
                || string.Equals(key, "Set-Cookie", StringComparison.OrdinalIgnoreCase)
                || string.Equals(key, "pw", StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("[URL] " + url);
            sb.AppendFormat("[Status] {0} \n", statusCode);
            sb.AppendLine("[Post]");
            foreach (var pair in data)
            {
                sb.AppendFormat("\t{0}: {1}\n", pair.Key, IsSecretKey(pair.Key) ? "***" : pair.Value.ToString());
            }

            sb.AppendLine("[Result] " + respText);
            sb.AppendLine("----------------------------------------------------------");
            sb.AppendLine("[Request Headers]");
            foreach (var pair in headers)
            {
                sb.AppendFormat("\t{0}: {1}\n", pair.Key, IsSecretKey(pair.Key) ? "***" : pair.Value);
            }
            sb.AppendLine("----------------------------------------------------------");
            sb.AppendLine("[Response Headers]");
            foreach (var pair in respHeaders)
            {
                sb.AppendFormat("\t{0}: {1}\n", pair.Key, IsSecretKey(pair.Key) ? "***" : pair.Value);
            }
            sb.AppendLine("----------------------------------------------------------");
            sb.AppendFormat("[userData] {0}\n", userData == null ? "null" : userData.ToString());
            sb.AppendFormat("[AsyncMode] {0}\n", async);
            sb.AppendLine("----------------------------------------------------------");

            return sb.ToString();
        }
    }

    public class CHttpImp_HttpWebRequest : CHttpImp
    {
        public CHttpImp_HttpWebRequest()
        {
        }

        public override void DoRequest()
        {
            // Assigns the process-wide ServicePointManager callback, so it applies to every
            // HttpWebRequest in the app domain. It accepts a certificate only when there are no
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback =
                (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

            // ToUpper lets "post" or "Post" count as POST as well.
            bool postMethod = method.ToUpper() == "POST";

            var postData = EncodeData();
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);
            // Build RequestURL
            string urlConnector = url.IndexOf("?") == -1 ? "?" : "&";
            // For non-POST requests with data, the encoded form becomes the query string. For
            // example, path /p?x=1 plus "a=b" becomes /p?x=1&a=b. The url field itself is changed,
            // so later cookie lookups and the log see the full URL.
            url += postMethod || postData == string.Empty ? "" : urlConnector + postData;
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.UserAgent = userAgent;
                request.Method = method;
                // A body is sent only for POST; other methods declare length 0.
                request.ContentLength = postMethod ? byteArray.Length : 0;
                request.ContentType = contentType;
                request.Timeout = timeout;
                // Set user defined RequestHeader
                foreach (var pair in headers)
                {
                    // Headers.Set throws ArgumentException for restricted headers such as
                    // Content-Type and User-Agent. Those are skipped here because the properties
                    // above already applied them.
                    try {
                        request.Headers.Set(pair.Key, pair.Value);
                    } catch (ArgumentException) {
                    }
                }

                // Carry Cookies
                request.CookieContainer = new CookieContainer();

                // A Cookie header is added only when CWebCommon holds cookies for this URL.
                if (CWebCommon.GetCookieHeader(url) != string.Empty) {
                    request.Headers.Add("Cookie", CWebCommon.GetCookieHeader(url));
                }

                // The headers dictionary is replaced with the headers the request actually
                // carries, so the log shows what was sent.
                headers.Clear();
                foreach (var h in request.Headers.AllKeys)
                {
                    headers[h] = request.Headers.Get(h);
                }

                // On timeout the timer aborts the request. The pending EndGetResponse then throws
                // a WebException, and DoRespond records its message in respText.
                if (@async)
                {
                    StartTimer(() => {
                            request.Abort();
                        });

                    if (postMethod)
                    {
                        // For POST, the body is written in the request-stream callback, and only
                        // then is the response requested. A failure while writing reaches
                        // DoRespond as a message string.
                        request.BeginGetRequestStream((strmResult) => {
                                try {
                                    using (Stream reqStrm = request.EndGetRequestStream(strmResult)) {
                                        reqStrm.Write(byteArray, 0, byteArray.Length);
                                    }
                                    request.BeginGetResponse(result => {
                                            DoRespond(request, result);
                                        }, null);
                                } catch (Exception e) {
                                    DoRespond(e.Message);
                                }
                            }, null);
                    }
                    else
                    {
                        request.BeginGetResponse(result => {
                                DoRespond(request, result);
                            }, null);
                    }

                }
                else
                {
                    // In synchronous mode only HttpWebRequest.Timeout limits the wait. Passing a
                    // null async result makes DoRespond call GetResponse itself.
                    if (postMethod)
                    {
                        using (Stream reqStrm = request.GetRequestStream()) {
                            reqStrm.Write(byteArray, 0, byteArray.Length);
                        }
                    }
                    DoRespond(request, null);
                }
            }
            catch (Exception e)
            {
                // Unless network unreachable exception are not expected.
                if (e is WebException || e is UriFormatException)
                {
                    // The exception message becomes respText, and the callback still fires.
                    DoRespond(e.Message);
                }
                else
                {
                    // Any other exception propagates to the caller of Request, and the callback is
                    // not called.
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes either a single error string, or the request plus an IAsyncResult (null in
        /// synchronous mode). In async mode this runs on a thread-pool callback, so OnComplete and
        /// the user callback run off Unity's main thread.
        /// </summary>
        public override void DoRespond(params object[] response)
        {
            if (response[0] is string) {
                respText = response[0] as string;
            } else {
                HttpWebRequest request = response[0] as HttpWebRequest;
                IAsyncResult asyncResult = response[1] as IAsyncResult;
                HttpWebResponse webResp = null;
                try {
                    if (asyncResult != null) {
                        webResp = request.EndGetResponse(asyncResult) as HttpWebResponse;
                    }
                    else {
                        webResp = request.GetResponse() as HttpWebResponse;
                    }
                }
                catch (WebException e) {
                    // ProtocolError means the server answered with a non-success status such as
                    // 404. Its response is then read like a normal one, so the body replaces the
                    // message. Other failures leave webResp null, respText holding the message and
                    // statusCode empty.
                    if (e.Status == WebExceptionStatus.ProtocolError) {
                        webResp = e.Response as HttpWebResponse;
                    }
                    // Application error should be handled by user.
                    respText = e.Message;
                }

                // statusCode is the HttpStatusCode enum name, for example "OK" or "NotFound", not
                // the number. Cookies come from the CookieContainer assigned in DoRequest and are
                // saved for this URL.
                if (webResp != null) {
                    // HttpStatus
                    statusCode = webResp.StatusCode.ToString();
                    // Fill response headers
                    foreach (var header in webResp.Headers.AllKeys)
                    {
                        // Fills the response header map; an existing entry with the same name is
                        // overwritten.
                        respHeaders[header] = webResp.Headers.Get(header);
                    }
                    // Fill response content
                    using (StreamReader ss = new StreamReader(webResp.GetResponseStream())) {
                        respText = ss.ReadToEnd();
                    }
                    // Save cookies
                    if (webResp.Cookies != null)
                        CWebCommon.SetCookies(url, webResp.Cookies);
                }
            }

            // Reached for both argument shapes, so the callback fires after both success and
            // failure.
            OnComplete();
        }
    }

    public class CHttpImp_WWW : CHttpImp
    {
        /// <summary>
        /// Set by the timer callback; read by the synchronous wait loop and by DoRespond.
        /// </summary>
        private bool hasTimedOut;

        public override void DoRequest()
        {
            // Set Cookies
            string cookieHeader = CWebCommon.GetCookieHeader(url);
            if (cookieHeader != string.Empty) {
                headers["Cookie"] = cookieHeader;
            }

            WWWForm form = null;
            // POST sends a WWWForm holding string fields and byte-array fields; values of other
            // types are dropped.
            if (method.ToUpper() == "POST")
            {
                form = new WWWForm();
                if (data != null)
                {
                    foreach (var pair in data)
                    {
                        if (pair.Value is string)
                        {
                            form.AddField(pair.Key, pair.Value as string); 
                        }
                        else if (pair.Value is byte[])
                        {
                            form.AddBinaryData(pair.Key, pair.Value as byte[]); 
                        }
                    }
                }
            }

            // Non-POST requests carry string data in the query string, built the same way as in
            // the HttpWebRequest back end.
            if (form == null && data != null)
            {
                string query = EncodeData();
                if (query != string.Empty)
                    url += (url.IndexOf("?") == -1 ? "?" : "&") + query;
            }

            // Headers are copied into a Hashtable. A POST sends form.data as the body; otherwise
            // the request carries no body.
            WWW www = form == null ? 
                new WWW(url, null, new Hashtable(headers)) : 
                new WWW(url, form.data, new Hashtable(headers));

            // The timer disposes the WWW and raises hasTimedOut, which ends the synchronous wait
            // and makes DoRespond report "Timeout".
            StartTimer(() => {
                    www.Dispose();
                    hasTimedOut = true;
                });

            if (@async)
            {
                // The coroutine runs on the CDaemon<CHttp> instance, so it needs that instance to
                // be active.
                CDaemon<CHttp>.Instance.StartCoroutine(_AsyncRequest(www));
            }
            else
            {
                // Busy-waits on the calling thread without yielding until the download finishes or
                // the timer fires.
                while (!hasTimedOut && !www.isDone)
                { }
                DoRespond(www);
            }
        }

        private IEnumerator _AsyncRequest(WWW www)
        {
            // Yielding the WWW resumes the coroutine once the download is done.
            yield return www;
            DoRespond(www);
        }

        public override void DoRespond(params object[] response)
        {
            WWW www = response[0] as WWW;

            // A timed-out or unfinished download takes the else branch and sets respText to
            // "Timeout".
            if (!hasTimedOut && www.isDone)
            {
                // Fill response headers
                respHeaders = www.responseHeaders;
                // Header keys are looked up in upper case. When STATUS is missing, TryGetValue
                // sets statusCode to null.
                respHeaders.TryGetValue("STATUS", out statusCode);
                // Fill response content
                try
                {
                    // On an error, respBytes is null and respText holds the error text instead of
                    // the body.
                    respBytes = www.error != null ? null : www.bytes;
                    respText = www.error != null ? www.error : www.text;
                    // Fill Cookies
                    if (respHeaders.ContainsKey("SET-COOKIE"))
                    {
                        // Parses the Set-Cookie header against the final URL before storing it. A
                        // malformed URL or cookie throws, and the message ends up in respText.
                        CookieContainer c = new CookieContainer();
                        Uri uri = new Uri(url);
                        c.SetCookies(uri, respHeaders["SET-COOKIE"]);
                        CWebCommon.SetCookies(url, c.GetCookies(uri));
                    }
                }
                catch (Exception e)
                {
                    // Application error should be handled by user.
                    respText = e.Message;
                }
            }
            else
            {
                respText = "Timeout";
            }
            
            OnComplete();
        }
    }

    public class CHttpImp_Browser : CHttpImp
    {
        public CHttpImp_Browser()
        {
        }

        /// <summary>
        /// Shared by all browser requests. An entry is removed when the page replies or the timer
        /// fires, whichever happens first.
        /// </summary>
        static Dictionary<string, CHttpImp_Browser> requestList = new Dictionary<string, CHttpImp_Browser>();
        public override void DoRequest()
        {
            // Outside the web player the request completes at once with an error text, and no
            // timer is started.
            if (!Application.isWebPlayer)
            {
                DoRespond("Request failed. CHttpImp_Browser only works in browser.");
                return;
            }

            // Ensure daemon created.
            CDaemon<CHttp>.Create();

            // The GUID travels through the page script and back, so the reply can find this
            // instance.
            var requestID = Guid.NewGuid().ToString();
            requestList.Add(requestID, this);

            var async_t = async ? "true" : "false";

            // Doubled braces are format escapes for literal JavaScript braces. url, method,
            // headers and data are JSON-serialized into JavaScript literals, while async and the
            // millisecond timeout are inserted raw. The complete handler posts the status, the raw
            // header block and the response text.
            string js = string.Format(@"
                $.ajax({{
                    url: {0}, type: {1}, headers: {2}, data: {3}, async: {4}, timeout: {5},
                    complete: function ( xhr ) {{
                        u.getUnity().SendMessage( '#Daemon', 'OnRecvBrowserMsg', JSON.stringify({{
                            requestID: '{6}',
                            status: xhr.status,
                            header: xhr.getAllResponseHeaders(),
                            text: xhr.responseText
                        }}) );
                    }}
                }});
            ",
                                      Json.Serialize(url), Json.Serialize(method), Json.Serialize(headers),
                                      Json.Serialize(data), async_t, timeout,
                                      requestID);

            // Removing the entry on timeout means a later reply fails the ContainsKey check and is
            // ignored.
            StartTimer(() => {
                DoRespond("Timeout");
                requestList.Remove(requestID);
            });
            Application.ExternalEval(js);
        }

        public static void OnRecvBrowserMsg(string msg)
        {
            // Replies with an unknown requestID, such as one that already timed out, are dropped.
            var resp = new CJsonValue(msg);
            var requestID = resp.Get<string>("requestID");

            if (requestList.ContainsKey(requestID))
            {
                // The request completes before its entry is removed from the map.
                requestList[requestID].DoRespond(resp);
                requestList.Remove(requestID);
            }
        }
        public override void DoRespond(params object[] response)
        {
            if (response[0] is CJsonValue)
            {
                CJsonValue resp = response[0] as CJsonValue;
                // Here the status is the numeric code as text, for example "200", unlike the enum
                // name used by the HttpWebRequest back end.
                statusCode = resp.Get<int>("status").ToString();
                respText = resp.Get<string>("text");

                var s = resp.Get<string>("header");
                // Splits the raw header block on CRLF and splits each line at its first colon. For
                // example, "Content-Type: text/html" gives key "Content-Type" and value
                // "text/html". A line without a colon gives i == 0 and is skipped.
                var h = s.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var hh in h)
                {
                    int i = hh.IndexOf(':') + 1;
                    if (i > 0)
                        respHeaders.Add(hh.Substring(0, i - 1).Trim(), hh.Substring(i).Trim());
                }
            }
            else if (response[0] is string)
            {
                respText = response[0] as string;
            }

            // Any other argument type leaves the response fields unchanged but still completes the
            // request.
            OnComplete();
        }
    }
}
