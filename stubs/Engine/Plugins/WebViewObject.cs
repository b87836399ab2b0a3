// Stand-in for the WebViewObject plug-in (web login and the recharge page).
using System;
using UnityEngine;

// No page is loaded or shown, so nobody signs in or pays here and no event is raised: the
// object only keeps the callback it was given and the last address asked for.
public class WebViewObject : MonoBehaviour
{
    public enum webEvent { LoadError, ConfirmComplete, ConnectFailed, ConnectTimeout }

    public Action<webEvent, string> eventHandler;
    public string Url { get; private set; }
    public Action<string> Callback { get; private set; }

    public static WebViewObject OpenWebView(Rect rect, string url, Action<string> callback)
    {
        var view = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        view.Callback = callback;
        view.LoadURL(url);
        return view;
    }

    public static void ClearCookies()
    {
    }

    public void LoadURL(string url)
    {
        Url = url;
        // Only stores the address; the plug-in would load the page.
        Debug.Log("WebViewObject: not loading " + url);
    }

    public void SetVisibility(bool visibility)
    {
    }
}
