/*
 * Turns the other MonoBehaviour components on this GameObject into tabs drawn as a row of buttons,
 * where only the selected one stays enabled. Awake gathers the tabs and picks the first as active
 * and as the type that "+" adds; OnGUI then, each pass, handles selection, closing and adding.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GUITab : MonoBehaviour
{
    private List<MonoBehaviour> tabs;
    private MonoBehaviour activeTab;
    private System.Type defaultType = typeof(MonoBehaviour);

    void Awake()
    {
        tabs = new List<MonoBehaviour>(gameObject.GetComponents<MonoBehaviour>());
        tabs.Remove(this);
        activeTab = tabs.Count > 0 ? tabs[0] : null;
        if (activeTab != null)
        {
            defaultType = activeTab.GetType();
        }
    }

    void OnGUI()
    {
        GUIStyle style1 = new GUIStyle(GUI.skin.button);
        style1.normal.textColor = Color.white;

        GUIStyle style2 = new GUIStyle(GUI.skin.button);
        style2.normal.textColor = Color.gray;

        GUILayout.BeginHorizontal();
        int i = 0;
        foreach (var c in tabs)
        {
            ++i;
            if (GUILayout.Button(c.GetType().Name, c.enabled ? style1 : style2))
            {
                activeTab = c;
            }
            if (GUILayout.Button("x", style2))
            {
                if (activeTab == c)
                {
                    // i was already incremented, so this is the tab after c; closing B in A,B,C
                    // activates C, while closing C gives null for the fallback below.
                    activeTab = (i < tabs.Count) ? tabs[i] : null;
                }
                tabs.Remove(c);
                Destroy(c);
                break;
            }
            GUILayout.Space(15);
            // Every tab is disabled here, and only the active one is re-enabled after the loop.
            c.enabled = false;
        }

        if (activeTab == null)
        {
            activeTab = (tabs.Count > 0) ? tabs[tabs.Count - 1] : null;
        }
        else
        {
            activeTab.enabled = true;
        }

        if (GUILayout.Button("+", GUILayout.Width(30)))
        {
            MonoBehaviour newTab = gameObject.AddComponent(defaultType) as MonoBehaviour;
            if (newTab != null)
            {
                tabs.Add(newTab);
                activeTab = newTab;
            }
        }

        GUILayout.EndHorizontal();
    }
}
