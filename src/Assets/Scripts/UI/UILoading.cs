/*
 * Runs a loading screen. Start saves the bar's full width and empties the bar, picks a random tip,
 * shows an ad and lays out the background, bar and tip from the screen height. Callers report
 * progress through LoadingProgress, and SetLoadingBar scales the bar and slides Bling along it
 * while Update spins Bling in fixed steps. Close fills the bar, marks the scene load finished,
 * hides the ad and tip, and destroys the object a second later.
 */
using UnityEngine;

public class UILoading : MonoBehaviour 
{
    public bool AutoClose = true;

    public UILabel Tip;
    public UISprite LoadingBar;
    public UISprite Bling;
    public UISprite Background;
    public GameObject m_goLoadingBar;

    private float Progress;
    private float BarSize;
    private bool LoadingFinish;

    private float m_fTimer;

    private float m_fRotationSpeed = 0.03f;

    private float m_fRotationAngle = -5f;
  
    void OnDisable()
    {
        // Disabling the screen destroys it, so it cannot be hidden and shown again.
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	// Use this for initialization
	void Start() 
    {
        // SetLoadingBar multiplies this full width by progress, so it must be read before the
        // scale is set to zero.
        BarSize = LoadingBar.transform.localScale.x;
        LoadingBar.transform.localScale = new Vector3(0,
                                                      LoadingBar.transform.localScale.y, 
                                                      LoadingBar.transform.localScale.z);

        SetTip();

        
        ITapjoyAD.DisplayAD( ITapjoyAD.EAlign.CENTER_TOP );


        if (Background != null)
        {
            // Keeps a 1365:768 width-to-height ratio; for example, a height of 1080 gives a width
            // of about 1919.5.
            Background.transform.localScale = new Vector3((float)CDaemon<CommonData>.Instance.ScreenHeight / (float)768 * (float)1365,
                                                          (float)CDaemon<CommonData>.Instance.ScreenHeight,
                                                          1);
        }
        
        if (m_goLoadingBar != null)
        {
            // With a height of 768 this gives y = 63 - 384 = -321, which is 63 units above minus
            // half the screen height.
            m_goLoadingBar.transform.localPosition = new Vector3(0,
                                                                 (float)63 - CDaemon<CommonData>.Instance.ScreenHeight * 0.5f,
                                                                 0);
        }

        if (Tip != null)
        {
            // The tip sits at 126 units, twice the bar's offset, and at z -10.
            Tip.transform.localPosition = new Vector3(0,
                                                      (float)126 - CDaemon<CommonData>.Instance.ScreenHeight*0.5f,
                                                      -10);
        }

        if (Bling != null)
        {
            Bling.transform.localPosition = new Vector3(Bling.transform.localPosition.x,
                                                        (float)0,
                                                        Bling.transform.localPosition.z);
        }
	}

    // Update is called once per frame
    void Update()
    {
        m_fTimer += Time.deltaTime;
        if (Bling != null)
        {
            // Catches up on every whole 0.03 s step, so a long frame turns Bling several times; a
            // 0.1 s frame turns it three times by -5 degrees and carries 0.01 s over.
            while (m_fTimer > m_fRotationSpeed)
            {
                m_fTimer -= m_fRotationSpeed;
                Bling.transform.localEulerAngles = Bling.transform.localEulerAngles + new Vector3(0,
                                                                                0,
                                                                                m_fRotationAngle);
            }
        }
    }

    //隨機顯示一條Tip
    private void SetTip()
    {
        try
        {
            // The integer Random.Range excludes its upper bound; any exception from this lookup
            // blanks the tip instead of stopping Start.
            int nIndex = Random.Range(0, (int)CDaemon<CommonData>.Instance.m_pLoadingTipTable.m_mapEntry.Count);
            Tip.text = (string)CDaemon<CommonData>.Instance.m_pLoadingTipTable.m_mapEntry[nIndex].m_sTip;
        }
        catch
        {
            Tip.text = string.Empty;
        }
    }

    //关闭
    public void Close()
    {
        // LoadingFinish makes every later LoadingProgress call return at once.
        SetLoadingBar(Progress = 1);
        LoadingFinish = true;
        if (!CDaemon<CommonData>.isQuitting)
        {
            CDaemon<CommonData>.Instance.m_bLoadSceneFinished = true;
        }

        ITapjoyAD.HideAD();

        Tip.gameObject.SetActive(false);
        // The one-second delay keeps the full bar visible before DoClose destroys the object and
        // unloads unused assets.
        Invoke("DoClose", 1);
    }

    private void DoClose()
    {
        Destroy(this.gameObject);
        Assets.UnloadUnusedAssets();
    }

    //关闭进度条
    public void CloseProgress()
    {
        Reset();

        GameObject goLoadingBar = transform.Find("LoadingBar").gameObject;
        if (goLoadingBar != null)
        {
            goLoadingBar.SetActive(false);
        }
    }

    //重置
    public void Reset()
    {
        SetLoadingBar(Progress = 0);
    }

    //设置进度条进度 fProgress(0~1)
    public void LoadingProgress(float fProgress)
    {
        if (LoadingFinish) return;

        // Values at or below the current progress are ignored, so this path never moves the bar
        // backwards.
        if (Progress < fProgress)
        {
            Progress = fProgress;

            // With AutoClose, reaching 1 calls Close, and the SetLoadingBar call below then
            // redraws the full bar again.
            if (AutoClose && fProgress >= 1)
            {
                this.Close();
            }

            SetLoadingBar(Progress);
        }
    }

    private void SetLoadingBar(float fProgress)
    {
        // NaN and negative infinity become 0, positive infinity becomes 1, and any other value is
        // clamped to the range 0 to 1.
        if (float.IsNaN(fProgress) || float.IsNegativeInfinity(fProgress))
        {
            fProgress = 0;
        }
        else if (float.IsPositiveInfinity(fProgress) || 
                 float.IsInfinity(fProgress))
        {
            fProgress = 1;
        }
        else
        {
            fProgress = Mathf.Min(Mathf.Max(fProgress, 0), 1);
        }

        LoadingBar.transform.localScale = new Vector3(BarSize * fProgress,
                                                      LoadingBar.transform.localScale.y,
                                                      LoadingBar.transform.localScale.z);

        if (Bling != null)
        {
            // Moves Bling from -BarSize/2 at 0 to +BarSize/2 at 1; for example, BarSize 400 at
            // 0.25 gives 100 - 200 = -100.
            Bling.transform.localPosition = new Vector3(BarSize * fProgress - BarSize * 0.5f,
                                                        Bling.transform.localPosition.y,
                                                        Bling.transform.localPosition.z);
        }
    }
}
