/*
 * Shows the logo scene for three seconds, then loads InitialPage.
 */
using UnityEngine;

public class UILogo : MonoBehaviour {
	private float m_fTimer = 0.0f;

	private void Awake() {
	}

	private void Start() {
        CDaemon<CommonData>.Instance.m_bLoadSceneFinished = true;
	}

	private void Update() {
		m_fTimer += Time.deltaTime;
		// Once three seconds have passed, this requests the load on every frame.
		if(m_fTimer >= 3f) {
            CDaemon<CommonData>.Instance.LoadScene("InitialPage");
		}
	}

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
