// Stand-in for UnityEngine.WWW and WWWForm: real HTTP requests (and file:// reads) that finish
// in the background while frames run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Builds only url-encoded form data: AddBinaryData adds its bytes as a UTF-8 text field here,
    /// whereas Unity's WWWForm switches the whole body to multipart/form-data.
    /// </summary>
    public class WWWForm
    {
        readonly List<string> m_Fields = new List<string>();
        public void AddField(string fieldName, string value) { m_Fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value ?? "")); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Encoding.UTF8.GetString(contents ?? new byte[0])); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields)); } }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static readonly List<WWW> s_InFlight = new List<WWW>();
        readonly Task m_Task;
        readonly System.Threading.CancellationTokenSource m_Cancel = new System.Threading.CancellationTokenSource();
        readonly DateTime m_Started = DateTime.UtcNow;
        byte[] m_Bytes = new byte[0];
        Texture2D m_Texture;
        volatile bool m_bDone;

        readonly string url;
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            this.url = url;
            m_Task = Task.Run(() => Fetch(postData, headers));
            lock (s_InFlight) s_InFlight.Add(this);
        }
        // For the player: lets each request in flight finish before the next frame, waiting for one
        // at most the given time in all; a request that hangs longer is left to the game's time-out.
        public static void WaitForRequests(int milliseconds)
        {
            WWW[] requests;
            lock (s_InFlight) { s_InFlight.RemoveAll(w => w.m_bDone); requests = s_InFlight.ToArray(); }
            foreach (WWW w in requests)
            {
                double left = milliseconds - (DateTime.UtcNow - w.m_Started).TotalMilliseconds;
                if (left > 0) w.m_Task.Wait((int)left);
            }
        }
        /// <summary>
        /// Ignores the version and any cache and always downloads afresh, unlike Unity, which keeps
        /// a versioned cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        // Awaits the reply rather than blocking a pool thread: the server stand-in runs in the same
        // process and needs pool threads to take the requests.
        async Task Fetch(byte[] postData, Hashtable headers)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string key = h.Key.ToString(), value = h.Value?.ToString() ?? "";
                        if (request.Content != null && key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            request.Content.Headers.TryAddWithoutValidation(key, value);
                        else request.Headers.TryAddWithoutValidation(key, value);
                    }
                if (postData != null && request.Content.Headers.ContentType == null)
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
                {
                    var heads = new Dictionary<string, string> { { "STATUS", "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase } };
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) heads[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    responseHeaders = heads;
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { if (error == null) error = (e.InnerException ?? e).Message; }
            finally { m_bDone = true; }
        }

        public bool isDone { get { return m_bDone; } }
        /// <summary>
        /// Only 0 until done and 1 after, unlike Unity, which reports fractional download progress.
        /// </summary>
        public float progress { get { return m_bDone ? 1f : 0f; } }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        /// <summary>
        /// Always a blank 2x2 texture that never takes the downloaded bytes, unlike Unity, which
        /// decodes the image.
        /// </summary>
        public Texture2D texture { get { return m_Texture ?? (m_Texture = new Texture2D(2, 2)); } }
        /// <summary>
        /// Always null here, whereas Unity builds an asset bundle from the download.
        /// </summary>
        public AssetBundle assetBundle { get { return null; } }
        // Aborts the request: it is done, with an error.
        public void Dispose() { if (!m_bDone) { m_Cancel.Cancel(); error = "aborted"; m_bDone = true; } }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
    }
}
