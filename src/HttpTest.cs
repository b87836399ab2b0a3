/*
 * Unity debug screen for trying HTTP calls by hand: the user enters a URL, picks the transport
 * implementation and optionally adds key/value fields. Submit, or Enter while the URL field has
 * focus, validates the URL and sends it through CHttp.Request, as POST when any fields exist and
 * as GET otherwise. The reply is pretty-printed when it is JSON and shown in a scrolling area.
 * Awake creates the CHttp daemon before any request can be made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WebProtocol;


public class HttpTest : MonoBehaviour
{
    private class PostField
    {
        public string key = string.Empty;
        public string val = string.Empty;
    }
    
    
    /// <summary>
    /// Set by the toggles; bAsync is passed unchanged to every request.
    /// </summary>
    System.Type httpImpType = typeof(CHttpImp_WWW);
    bool bAsync = true;
    
    private string m_sInput = string.Empty;
    private Vector2 scrollPosition;
    private string m_sOutput = string.Empty;
    /// <summary>
    /// Rows edited in place by OnGUI and collected into the request by Go.
    /// </summary>
    private List<PostField> m_postData = new List<PostField>();
    
    void Awake()
    {
        CDaemon<CHttp>.Create();
    }
    
    void OnGUI()
    {
        // The styles are rebuilt on every OnGUI call, which Unity makes several times per frame.
        GUIStyle outputarea = new GUIStyle(GUI.skin.box) { alignment=TextAnchor.UpperLeft, wordWrap=true };
        GUIStyle outputarea_text = new GUIStyle() { normal=new GUIStyleState() { textColor=UnityEngine.Color.white } };
        
        GUILayout.BeginArea(new Rect(20, 20, Screen.width - 60, Screen.height - 40));
        
        {
            GUILayout.Space(10);
            GUILayout.Label("[ HTTP TEST ]");
        }

        {
            GUILayout.Space(10);

            GUILayout.Label("URL:");
            GUILayout.BeginHorizontal();
                GUI.SetNextControlName("input");
                m_sInput = GUILayout.TextField(m_sInput);
                if (GUILayout.Button("Submit", GUILayout.Width(100))) {
                    Go(m_sInput);
                }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(GUILayout.MinWidth(300));
                // The toggles behave like radio buttons: each is drawn on only for the current
                // type, and clicking the active one off returns false, so the selection stays.
                if (GUILayout.Toggle(httpImpType == typeof(CHttpImp_WWW), " WWW")) {
                    httpImpType = typeof(CHttpImp_WWW);
                }
                if (GUILayout.Toggle(httpImpType == typeof(CHttpImp_HttpWebRequest), " HttpWebRequest")) {
                    httpImpType = typeof(CHttpImp_HttpWebRequest);
                }
                if (GUILayout.Toggle(httpImpType == typeof(CHttpImp_Browser), " Browser")) {
                    httpImpType = typeof(CHttpImp_Browser);
                }
            GUILayout.EndHorizontal();

            int i = 0;
            foreach (PostField x in m_postData)
            {
                GUILayout.BeginHorizontal();
                    x.key = GUILayout.TextField(x.key, GUILayout.Width(200));
                    x.val = GUILayout.TextField(x.val);
                    // Removing a row changes the list while foreach is enumerating it, so the loop
                    // must stop; the row's EndHorizontal is called first to keep the layout calls
                    // balanced.
                    if (GUILayout.Button("x", GUILayout.Width(20))) {
                        m_postData.RemoveAt(i);
                        GUILayout.EndHorizontal();
                        break;
                    }
                GUILayout.EndHorizontal();
                ++i;
            }

            GUILayout.Space(5);
            if (GUILayout.Button("Add a field", GUILayout.Width(120))) {
                m_postData.Add(new PostField());
            }
            
            // Enter Key
            bool bCanSubmit = (GUI.GetNameOfFocusedControl() == "input" && _EnterKey());
            if (bCanSubmit) {
                Go(m_sInput);
            }
        }
        
        {
            GUILayout.Space(10);
            GUILayout.Label("Result:");
            scrollPosition = GUILayout.BeginScrollView(scrollPosition, outputarea, GUILayout.MinHeight(100), GUILayout.MaxHeight(440));
            // The returned text is discarded, so edits made in the area do not change m_sOutput.
            GUILayout.TextArea(m_sOutput, outputarea_text);
            GUILayout.EndScrollView();

            GUILayout.Space(10);
            GUILayout.BeginHorizontal();
                if (GUILayout.Button("Clear", GUILayout.Width(120))) {
                    m_sOutput = string.Empty;
                }
                GUILayout.Space(10);
                if (GUILayout.Button("Clear cookies", GUILayout.Width(120))) {
                    CWebCommon.ClearCookies();
                }
            GUILayout.EndHorizontal();
        }

        GUILayout.EndArea();
    }
    
    private bool _EnterKey()
    {
        Event e = Event.current;
        return (e != null  &&  e.keyCode == KeyCode.Return  &&  e.type == EventType.KeyUp);
    }
    
    private void Go(string url)
    {
        try {
            // The Uri constructor is used only for validation; a malformed URL shows the exception
            // message and sends nothing.
            Uri test = new Uri(url);
        } catch (Exception e) {
            m_sOutput = e.Message;
            return;
        }

        Dictionary<string, object> post = new Dictionary<string, object>();
        foreach (PostField x in m_postData)
        {
            // With duplicate keys the first row wins; empty keys are sent as is.
            if (!post.ContainsKey(x.key)) {
                post.Add(x.key, x.val);
            }
        }
        string method = (post.Count > 0) ? "POST" : "GET";

        CHttp.Request(httpImpType, url, post, method, "isber", bAsync, delegate(CHttpImp result) {
            // FormatJson returns non-JSON replies unchanged, so plain text and HTML are shown as
            // received.
            m_sOutput = CJsonHelper.FormatJson(result.respText);
        }, null );
    }
}
