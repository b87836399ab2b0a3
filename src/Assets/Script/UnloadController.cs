/*
 * Runs in a transition scene. It starts unloading unused assets and runs a GC, and once the unload
 * is done it changes to the scene named in CommonData.m_sNextScene. When auto-load is off it waits
 * for F11 first, and F12 retargets the switch to "Test".
 */
using UnityEngine;
using System;

public class UnloadController : MonoBehaviour
{
    AsyncOperation m_pRelease = null;

    public bool m_bAutoLoadScene = true;

    /* Next Scene Name */
    string m_sNextScene = string.Empty;



    void Start()
    {
        m_sNextScene = CDaemon<CommonData>.Instance.m_sNextScene;

        m_pRelease = Resources.UnloadUnusedAssets();
        GC.Collect(0);
    }



    void Update()
    {
        // After the unload completes, the GC runs again and the null handle marks that the scene
        // switch below may proceed.
        if (m_pRelease != null && m_pRelease.isDone)
        {
            m_pRelease = null;
            System.GC.Collect(0);
        }

        /* 按下 F12 跳回 Test View */
        if ( Input.GetKeyUp(KeyCode.F12) )
        {
            m_sNextScene = "Test";
        }

        if (m_pRelease == null)
        {
            if (m_bAutoLoadScene)
            {
                CDaemon<CommonData>.Instance.ChangeScene(m_sNextScene, true);
            }
            else
            {
                /* 按下 F11 繼續動作 */
                if (Input.GetKeyUp(KeyCode.F11))
                {
                    CDaemon<CommonData>.Instance.ChangeScene(m_sNextScene, true);
                }
            }
        }
    }
}
