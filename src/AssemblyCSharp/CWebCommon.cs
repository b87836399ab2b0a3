/*
 * Keeps one process-wide cookie store keyed by URL host, with helpers for query strings and
 * network reachability. SetCookies adds to the store, GetCookieHeader reads a host's cookies back
 * as a header string, and DelCookies or ClearCookies remove them. Every lookup reduces the URL to
 * its host, so different paths and ports share one entry.
 */
using System;
using System.Net;
using System.Collections.Generic;
using MiniJSON;

public class CWebCommon
{
    private static Dictionary<string, CookieCollection> m_mapCookies = new Dictionary<string, CookieCollection>();

    public static void ClearCookies()
    {
        m_mapCookies.Clear();
    }

    public static CookieCollection GetCookies(string url)
    {
        // A relative or malformed URL makes the Uri constructor throw.
        string host = new Uri(url).Host;
        if (m_mapCookies.ContainsKey(host)) {
            return m_mapCookies[host];
        }
        return null;
    }

    public static string GetCookieHeader(string url)
    {
        CookieCollection c = GetCookies(url);

        if (c != null)
        {
            List<string> cookienv = new List<string>();
            foreach (Cookie cookie in c)
            {
                cookienv.Add(string.Format("{0}={1}", cookie.Name, cookie.Value));
            }
            // Cookies a=1 and b=2 give "a=1; b=2"; with nothing stored the result is an empty
            // string.
            return string.Join("; ", cookienv.ToArray());
        }
        return String.Empty;
    }

    /// <summary>
    /// If the specified url already had cookies, this new one will be appended.
    /// </summary>
    /// <param name="url"></param>
    /// <param name="cookie"></param>
    public static void SetCookies(string url, CookieCollection cookie)
    {
        if (cookie != null) {
            string host = new Uri(url).Host;
            if (m_mapCookies.ContainsKey(host)) {
                // The new collection merges into the existing one for that host.
                m_mapCookies[host].Add(cookie);
            } else {
                m_mapCookies[host] = cookie;
            }
        }
    }

    public static void DelCookies(string url)
    {
        string host = new Uri(url).Host;
        m_mapCookies.Remove(host);
    }

    public static string CookesToJson(CookieCollection cookies)
    {
        var json = new Dictionary<string, string>();
        foreach (Cookie cookie in cookies)
        {
            // Values are URL-unescaped, and when two cookies share a name the later one wins.
            json[cookie.Name] = UnityEngine.WWW.UnEscapeURL(cookie.Value);
        }
        return Json.Serialize(json);
    }

    public static bool IsConnectedToInternet {
        get {
            return UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
        }
    }

    public static Dictionary<string, string> ParseUrlQueryString(string url)
    {
        var ret = new Dictionary<string, string>();
        try {
            var uri = new Uri(url);
            // Only pieces with exactly one '=' are kept, so "?a=1&b&c=x=y" gives just a=1; values
            // are not decoded, and a bad URL is logged and returns an empty map.
            var query = uri.Query.TrimStart(new char[] {'?'});
            var parameters = query.Split(new char[]{'&'});
            foreach (var param in parameters) {
                var kv = param.Split(new char[]{'='});
                if (kv.Length == 2) {
                    ret[kv[0]] = kv[1];
                }
            }
        } catch (Exception e) {
            UnityEngine.Debug.Log(e.Message);
        }
        return ret;
    }

    public static string GetUrlQueryValue(string url, string key)
    {
        var queryString = ParseUrlQueryString(url);
        // A missing key returns an empty string.
        return queryString.ContainsKey(key) ? queryString[key] : String.Empty;
    }

}
