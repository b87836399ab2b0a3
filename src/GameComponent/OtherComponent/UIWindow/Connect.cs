/*
 * Shows a localized connecting label and spins a transform in fixed angle steps, one step every
 * m_fSpeed seconds.
 */
using UnityEngine;

public class CUIConnect : MonoBehaviour 
{
    public float m_fSpeed = 0.5f;
    public float m_fRotationDegree = 45;

	private float m_fTimer;

	public UILabel m_Label; 
	public Transform m_tConnect;

	// Use this for initialization
	void Start () 
	{
		if(m_Label != null)
		{
			m_Label.text = CDaemon<CommonData>.Instance.UIContentLocal(100003);
		}
	}

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	// Update is called once per frame
	void Update () 
	{
		m_fTimer += Time.deltaTime;
        // The loop catches up after a long frame: with speed 0.5 and a 1.2 s frame it rotates
        // twice by 45 degrees and keeps 0.2.
        while (m_fTimer >= m_fSpeed)
		{
            m_fTimer -= m_fSpeed;

            if (m_tConnect != null)
            {
	            m_tConnect.localEulerAngles += new Vector3(0, 0, m_fRotationDegree);
            }
		}
	}
}
