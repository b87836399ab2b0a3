/*
 * Shows the main player's portrait, name, level, experience and stamina bars, three currency
 * counters and a stamina recovery countdown. Awake caches the child widgets by fixed paths and
 * records each bar's starting x scale as its full width. Start registers this HUD with the main
 * player and pushes the current data through OnPlayerUpdate. It then calls UpdateData(null) on the
 * player and only after that publishes itself as Instance. Each write-only property formats one
 * value into its widget. MaxExp and MaxStamina must be set before Exp and Stamina, because the bar
 * length divides by the stored maximum. About once a second, Update works out how much stamina has
 * come back since the player's last stamina update and shows it.
 */
using System;
using UnityEngine;

public class CUIMainPlayerHUD : MonoBehaviour
{
    private UISprite m_sptHead;
    private UILabel  m_lblName;
    private UILabel m_lblLv;

    private UISprite m_sptExp;
    private UILabel  m_lblExp;

    private UISprite m_sptStamina;
    private UILabel m_lblStamina;

    private UILabel m_lblSilverCoin;
    private UILabel m_lblGoldCoin;
    private UILabel m_lblFriendPoint;

    private UILabel m_lbStaminaTime;
    private UILabel m_lbStaminaLabel;

    /// <summary>
    /// The stored maximums are the divisors for the bar lengths; a maximum of 0 or less hides the
    /// bar instead of dividing.
    /// </summary>
    private long m_lMaxExp;
    /// <summary>
    /// The x scale each bar has when it loads counts as 100 percent; the bars are resized by
    /// scaling x, not by changing sprite width.
    /// </summary>
    private float m_fMaxExpWidth;
    private int m_iMaxStamina;
    private float m_fMaxStaminaWidth;


    /// <summary>
    /// m_fTimer gathers frame time until it reaches this one-second interval, and is then reset to
    /// 0.
    /// </summary>
    private const float m_fRefreshStaminaTime = 1.0f;
    private float m_fTimer = 0;

    /// <summary>
    /// The Unix epoch in UTC; the current time is turned into whole seconds from here to compare
    /// with the player's StaminaUpdateTime.
    /// </summary>
    private DateTime epochStart;

    /// <summary>
    /// Instance stays null until Start has finished, so callers in the same frame's Awake or Start
    /// may see null.
    /// </summary>
    private static CUIMainPlayerHUD m_Inst = null;

    public static CUIMainPlayerHUD Instance
    {
        get
        {
            return m_Inst;
        }
    }

    private void Awake()
    {
        m_sptHead = gameObject.transform.Find("2Head/1Icon").GetComponent<UISprite>();
        m_lblName = gameObject.transform.Find("3Name").GetComponent<UILabel>();
        m_lblLv = gameObject.transform.Find("4Lv").GetComponent<UILabel>();

        m_sptExp = gameObject.transform.Find("5Exp/0Bar").GetComponent<UISprite>();
        m_lblExp = gameObject.transform.Find("5Exp/1Text").GetComponent<UILabel>();

        m_sptStamina = gameObject.transform.Find("7Stamina/1Bar").GetComponent<UISprite>();
        m_lblStamina = gameObject.transform.Find("7Stamina/2Text").GetComponent<UILabel>();

        m_lblSilverCoin = gameObject.transform.Find("8SilverCoin/1Text").GetComponent<UILabel>();
        m_lblGoldCoin = gameObject.transform.Find("9GoldCoin/1Text").GetComponent<UILabel>();
        m_lblFriendPoint = gameObject.transform.Find("10FriendPoint/1Text").GetComponent<UILabel>();

        m_lbStaminaTime = gameObject.transform.Find("11StaminaTime").GetComponent<UILabel>();
        m_lbStaminaLabel = gameObject.transform.Find("12StaminaLabel").GetComponent<UILabel>();

        // Read before any value is shown, so these are the full-length widths set in the prefab.
        m_fMaxExpWidth = m_sptExp.transform.localScale.x;
        m_fMaxStaminaWidth = m_sptStamina.transform.localScale.x;   

        epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
    private void Start()
    {
        // Registers with the player first, so player updates can reach this HUD. It then fills
        // every widget once from the current data.
        CDaemon<GameApp>.Instance.GetMainPlayer().UIMainPlayerHUD = this;
        OnPlayerUpdate(CDaemon<GameApp>.Instance.GetMainPlayer());
        UpdateMainPlayerHUD();

        m_Inst = this;
    }

    public SexType Sex
    {
        set
        {
            // Any value other than ST_MALE shows the second portrait.
            if (value == SexType.ST_MALE)
            {
                m_sptHead.spriteName = "mw_01a";
            }
            else
            {
                m_sptHead.spriteName = "mw_02a"; 
            }
        }
    }
    public string Name
    {
        set
        {
            // A null name leaves the label unchanged. Names longer than 8 characters are cut, so
            // "ABCDEFGHIJ" shows as "ABCDEFGH".
            if (value != null && value.Length <= 8)
            {
                m_lblName.text = value;
            }
            else if (value != null)
            {
                m_lblName.text = value.Substring(0, 8);
            }
        }
    }
    public int Lv
    {
        set
        {
            System.Text.StringBuilder codeBuilder = new System.Text.StringBuilder();
            // A level of 12 shows as "LV:12".
            codeBuilder.AppendFormat("LV:{0}", value);

            m_lblLv.text = codeBuilder.ToString();
            codeBuilder = null;
        }
    }
    public long MaxExp
    {
        set
        {
            m_lMaxExp = value;
        }
    }
    public long Exp
    {
        set
        {
            // The bar width is value * fullWidth / max. For example, a full width of 200 with 30
            // of 120 experience gives an x scale of 50.
            if (m_lMaxExp > 0)
            {
                m_sptExp.enabled = true;
                m_sptExp.transform.localScale = new Vector3((float)value * m_fMaxExpWidth / m_lMaxExp, m_sptExp.transform.localScale.y, m_sptExp.transform.localScale.z);
            }
            else
            {
                // With no maximum the bar is hidden, but the text still shows as "value/0".
                m_sptExp.enabled = false;
            }
            
            System.Text.StringBuilder codeBuilder = new System.Text.StringBuilder();
            codeBuilder.AppendFormat("{0}/{1}", value, m_lMaxExp);

            m_lblExp.text = codeBuilder.ToString();
            codeBuilder = null;
        }
    }
    public int MaxStamina
    {
        set
        {
            m_iMaxStamina = value;
        }
    }
    public int Stamina
    {
        set
        {
            // Works the same way as the experience bar, using the stamina maximum and the stamina
            // bar's full width.
            if (m_iMaxStamina > 0)
            {
                m_sptStamina.enabled = true;
                m_sptStamina.transform.localScale = new Vector3((float)value * m_fMaxStaminaWidth / m_iMaxStamina, m_sptStamina.transform.localScale.y, m_sptStamina.transform.localScale.z);
            }
            else
            {
                m_sptStamina.enabled = false;
            }
            
            System.Text.StringBuilder codeBuilder = new System.Text.StringBuilder();
            codeBuilder.AppendFormat("{0}/{1}", value, m_iMaxStamina);

            m_lblStamina.text = codeBuilder.ToString();
            codeBuilder = null;
        }
    }
    public int StaminaTime
    {
        set
        {
            System.Text.StringBuilder codeBuilder = new System.Text.StringBuilder();
            // A value of 0 means stamina is full: the countdown is blanked and label text 1016 is
            // shown. Any other value shows minutes and two-digit seconds with label text 1015, so
            // 125 shows as "2:05".
            if (value == 0)
            {
                m_lbStaminaTime.text = string.Empty;
                m_lbStaminaLabel.text = CDaemon<CommonData>.Instance.UIContent(1016);
            }
            else
            {
                int minute = value / 60;

                if (minute >= 10)
                {
                    minute = 0;
                }

                int second = value % 60;

                codeBuilder.AppendFormat("{0}:{1:00}", minute, second);
                m_lbStaminaTime.text = codeBuilder.ToString();
                m_lbStaminaLabel.text = CDaemon<CommonData>.Instance.UIContent(1015);
            }
            codeBuilder = null;
        }
    }
    public int SilverCoin
    {
        set
        {
            // The label's x scale shrinks as the number's text grows, and the count includes a
            // minus sign. A length of 9 gives 14, 10 or 11 gives 12, and 12 or 13 gives 10. Any
            // other length leaves the scale as it is.
            m_lblSilverCoin.text = Convert.ToString(value);

            if (m_lblSilverCoin.text.Length == 9)
            {
                m_lblSilverCoin.gameObject.transform.localScale = new Vector3(14, m_lblSilverCoin.gameObject.transform.localScale.y, m_lblSilverCoin.gameObject.transform.localScale.z);
            }
            else if (m_lblSilverCoin.text.Length == 10 || m_lblSilverCoin.text.Length == 11)
            {
                m_lblSilverCoin.gameObject.transform.localScale = new Vector3(12, m_lblSilverCoin.gameObject.transform.localScale.y, m_lblSilverCoin.gameObject.transform.localScale.z);
            }
            else if (m_lblSilverCoin.text.Length == 12 || m_lblSilverCoin.text.Length == 13)
            {
                m_lblSilverCoin.gameObject.transform.localScale = new Vector3(10, m_lblSilverCoin.gameObject.transform.localScale.y, m_lblSilverCoin.gameObject.transform.localScale.z);
            }
        }
    }
    public int GoldCoin
    {
        set
        {
            // Uses the same length-to-scale steps as SilverCoin.
            m_lblGoldCoin.text = Convert.ToString(value);

            if (m_lblGoldCoin.text.Length == 9)
            {
                m_lblGoldCoin.gameObject.transform.localScale = new Vector3(14, m_lblGoldCoin.gameObject.transform.localScale.y, m_lblGoldCoin.gameObject.transform.localScale.z);
            }
            else if (m_lblGoldCoin.text.Length == 10 || m_lblGoldCoin.text.Length == 11)
            {
                m_lblGoldCoin.gameObject.transform.localScale = new Vector3(12, m_lblGoldCoin.gameObject.transform.localScale.y, m_lblGoldCoin.gameObject.transform.localScale.z);
            }
            else if (m_lblGoldCoin.text.Length == 12 || m_lblGoldCoin.text.Length == 13)
            {
                m_lblGoldCoin.gameObject.transform.localScale = new Vector3(10, m_lblGoldCoin.gameObject.transform.localScale.y, m_lblGoldCoin.gameObject.transform.localScale.z);
            }
        }
    }
    public int FriendPoint
    {
        set
        {
            // Uses the same length-to-scale steps as SilverCoin.
            m_lblFriendPoint.text = Convert.ToString(value);

            if (m_lblFriendPoint.text.Length == 9)
            {
                m_lblFriendPoint.gameObject.transform.localScale = new Vector3(14, m_lblFriendPoint.gameObject.transform.localScale.y, m_lblFriendPoint.gameObject.transform.localScale.z);
            }
            else if (m_lblFriendPoint.text.Length == 10 || m_lblFriendPoint.text.Length == 11)
            {
                m_lblFriendPoint.gameObject.transform.localScale = new Vector3(12, m_lblFriendPoint.gameObject.transform.localScale.y, m_lblFriendPoint.gameObject.transform.localScale.z);
            }
            else if (m_lblFriendPoint.text.Length == 12 || m_lblFriendPoint.text.Length == 13)
            {
                m_lblFriendPoint.gameObject.transform.localScale = new Vector3(10, m_lblFriendPoint.gameObject.transform.localScale.y, m_lblFriendPoint.gameObject.transform.localScale.z);
            }
        }
    }

    public void UpdateMainPlayerHUD()
    {
        // Hands off to the main player's UpdateData with a null argument; the HUD itself is not
        // written here.
        CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
        mainPlayer.UpdateData(null);
    }

    public void OnPlayerUpdate(CPlayer player)
    {
        // The cast throws InvalidCastException for any player that is not a CMainPlayer. The
        // maximums are assigned before the current values so the bars divide by fresh limits.
        CMainPlayer mainPlayer = (CMainPlayer)player;
        Sex = mainPlayer.Sex;
        Name = mainPlayer.Name;
        Lv = mainPlayer.LV;
        MaxExp = mainPlayer.MaxExp;
        Exp = mainPlayer.Exp;
        MaxStamina = mainPlayer.MaxStamina;
        Stamina = mainPlayer.Stamina;
        SilverCoin = mainPlayer.Silver;
        GoldCoin = mainPlayer.Gold;
        FriendPoint = mainPlayer.FriendPoint;
    }

    /// <summary>
    /// 计算叠加恢复的体力
    /// </summary>
    public void RefreshStamina(CMainPlayer mainPlayer)
    {
        // The implicit bool check skips a missing player, which can happen while the game is
        // starting up or shutting down.
        if (mainPlayer)
        {
            // The current UTC time in whole seconds since the epoch.
            long currentTime = Convert.ToInt64((DateTime.UtcNow - epochStart).TotalSeconds);
            // Elapsed seconds since the player's last stamina update, capped at int.MaxValue so
            // the conversion to int cannot overflow.
            int spanTime = Convert.ToInt32(Mathf.Min(currentTime - mainPlayer.StaminaUpdateTime, int.MaxValue));
            // Only whole recovery intervals count, using integer division, and a recovery time of
            // 0 gives no recovery. For example, 130 seconds with a 60-second interval and 1 point
            // per interval gives 2 points.
            int recovery = (mainPlayer.StaminaRecoveryTime == 0) ? 0 : Convert.ToInt32(spanTime / mainPlayer.StaminaRecoveryTime) * mainPlayer.StaminaRecovery;
            // Only the display changes; the player's own stamina fields are read here and never
            // written.
            if (mainPlayer.Stamina + recovery >= mainPlayer.MaxStamina)
            {
                Stamina = mainPlayer.MaxStamina;
                // Reaching or passing the maximum shows a full bar, and the 0 countdown switches
                // the label to its full-stamina text.
                StaminaTime = 0;
            }
            else
            {
                Stamina = mainPlayer.Stamina + recovery;
                // Shows the seconds left until the next point: 60 - 130 % 60 = 50, shown as
                // "0:50".
                StaminaTime = mainPlayer.StaminaRecoveryTime - spanTime % mainPlayer.StaminaRecoveryTime;
            }
        }
    }

    private void Update()
    {
        // Frame time builds up until one second has passed. Resetting to 0 drops any overshoot, so
        // refreshes come at least one second apart.
        m_fTimer += Time.deltaTime;
        if (m_fTimer >= m_fRefreshStaminaTime)
        {
            CMainPlayer mainPlayer = CDaemon<GameApp>.Instance.GetMainPlayer();
            RefreshStamina(mainPlayer);
            m_fTimer = 0.0f;
        }
    }

    private void OnDestroy()
    {
        // Drops the cached widget references and hands the component to
        // MRelease.ClearAllObjectPoint.
        m_sptHead = null;
        m_lblName = null;
        m_lblLv = null;

        m_sptExp = null;
        m_lblExp = null;

        m_sptStamina = null;
        m_lblStamina = null;

        m_lblSilverCoin = null;
        m_lblGoldCoin = null;
        m_lblFriendPoint = null;

        m_lbStaminaTime = null;
        m_lbStaminaLabel = null;

        MRelease.ClearAllObjectPoint(this);
        // Unregisters from the main player. Any exception raised while reaching the player is
        // swallowed, so teardown still finishes.
        try
        {
            CDaemon<GameApp>.Instance.GetMainPlayer().UIMainPlayerHUD = null;
        }
        catch
        {	
            // ignored
        }
    }
}
