/*
 * Shows a monthly sign-in calendar and the reward milestones for the current month, then asks the
 * server to record today's sign-in. Start builds the calendar from the cached player state and the
 * local date, then sends the web request. The response overwrites the player's sign-in bit pattern
 * and step count and redraws the calendar and the selected reward row. It opens the present window
 * only if the player had not already signed in today. The class also serves as a tutorial
 * listener: ForceClick blocks the screen except for named controls and points an arrow at one of
 * them, and the response and close paths remove that setup.
 */
using System.Collections.Generic;
using UnityEngine;
using WebService;
using MiniJSON;
using System;

public class UISignInGift : MonoBehaviour, INewGuideListener
{
  public delegate void DelegateEvent();
  
  /// <summary>
  /// Invoked when the closing scale tween finishes, before the widget's GameObject is destroyed.
  /// </summary>
  public DelegateEvent  onClose;
  
  public UILabel Year;
  public UILabel Month;
  public UILabel SignInDays;
  public UIImageButton SignInButton;

  /// <summary>
  /// Forty-two calendar cells, six rows of seven. Each cell needs a UILabel and at least two
  /// UISprites: index 0 is the day background and index 1 is the sign-in stamp.
  /// </summary>
  public GameObject[] m_Cell;
  public GameObject   m_GiftList;
  /// <summary>
  /// m_ButtonLabel, m_CheckButton and m_iDays are parallel by milestone index 0 to 8.
  /// </summary>
  public UILabel[]    m_ButtonLabel;
  /// <summary>
  /// Seven reward slots. Each needs children "5Amount" and "1Item" and at least three UISprites,
  /// where index 1 is used as Side and index 2 as Frame.
  /// </summary>
  public GameObject[] m_Gift;
  public UICheckbox[] m_CheckButton;
  public UILabel[]    m_Date;
  public GameObject   ItemPoint;
  public UILabel      m_BigGiftLabel;
  public GameObject   m_BigGift;
	// -----------------------------------------

	CMainPlayer 	m_PC;

  /// <summary>
  /// Read once in Start and used by all calendar math, so the view keeps that date for as long as
  /// it stays open.
  /// </summary>
  System.DateTime m_ToDay;

  /// <summary>
  /// Indexed by month 1 to 12: the grid column (0 to 6) of that month's first day. Only entries up
  /// to the current month are filled by CaculateDays.
  /// </summary>
  int[] FirstDay = new int[13];

  /// <summary>
  /// Month lengths indexed 1 to 12. Index 0 is unused, and February is rewritten for the current
  /// year by CaculateDays.
  /// </summary>
  int[] Days = { 0, 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

  string[] Months = { string.Empty, "Jan.", "Feb.", "Mar.", "Apr.",
                      "May.", "Jun.", "Jul.", "Agu.", "Sep.",
                      "Oct.", "Nov.", "Dec."  };

  UIGrid m_CalenderGrid;

  /// <summary>
  /// Stamp sprite of today's cell, set by SetCalender. Update pulses its colour while today is not
  /// yet signed.
  /// </summary>
  UISprite m_ToDayStamp;

  string NODAY = "M04_p4_Invalid";
  string DAY = "M04_p4_Normal";
  string TODAY = "M04_p4_Fixed";

  string WHITE = "M05_p26";
  string GREEN = "M05_p25";
  string BLUE  = "M05_p22";
  string PURPLE = "M05_p23";
  string GOLD  = "M05_p24";

  /// <summary>
  /// Day count of each of the nine milestones, in the order they are met in the gift map.
  /// </summary>
  int[] m_iDays = new int[9];
  /// <summary>
  /// 99 matches no milestone, so the first SetGiftN call always goes through.
  /// </summary>
  int m_iSelectedNo = 99;

  /// <summary>
  /// Per-frame colour steps for the stamp pulse. They stay zero until the stamp's blue channel
  /// reaches 0 or 1.
  /// </summary>
  float tweenR = 0;
  float tweenG = 0;
  float tweenB = 0;
  /// <summary>
  /// Taken from the player before the web request. A false value later lets the response open the
  /// present window.
  /// </summary>
  bool bSignInToday = false;

  /// <summary>
  /// Milestone shown by default: the first one whose day count is above the player's sign-in days,
  /// capped at 8.
  /// </summary>
  int SignInIndex = 0;
  /// <summary>
  /// Resting position of the gift row. SetGift offsets from it so repeated calls do not drift.
  /// </summary>
  Vector3 m_iOriginListPos = new Vector3();
  Dictionary<int, CSignInGiftEntry> m_mapSignGift = new Dictionary<int, CSignInGiftEntry>();
  #region IMPLEMENTS
  // NewGuide will drive the fingure point to the asigned widget. The widget will be forced to 'Click'
  // and an event message will be sent to NewGuide when the player finished the tutorial.
  private BoxCollider m_modalForceClickCollider  = null;
  private GameObject  m_goArrowSFX = null;
  private BoxCollider m_modalCollider = null;
  #endregion
  /// <summary>
  /// Z of the full-screen blocking colliders. ForceClick puts allowed controls at one less so they
  /// sit ahead of the blocker.
  /// </summary>
  private const int ModalColliderZOrder = -10;

  #region ForceClick

  /// <summary>
  /// Unregisters from the tutorial, pairing with AddListener in OnStartTweenEnd. Any exception from
  /// that lookup is swallowed so the release call below still runs.
  /// </summary>
  void OnDestroy()
  {
    try
    {
      if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
      {
        CDaemon<GameApp>.Instance.GetNewGuide().RemoveListener(this);
      }
      
    }
    catch (Exception)
    {
      
    }
      
    MRelease.ClearAllObjectPoint(this);
  }
  #endregion
  /// <summary>
  /// Order matters: CaculateDays must fill FirstDay and Days before SetCalender reads them in
  /// Initialize, and Initialize draws from cached data before the request refreshes it.
  /// </summary>
  void Start()
  {
    // Seven weekday header labels, text ids 14005 to 14011.
    for (int i = 0; i < 7; i++)
    {
      m_Date[i].text = CDaemon<CommonData>.Instance.UIContent(14005 + i);
    }
	m_PC = CDaemon<GameApp>.Instance.GetMainPlayer();

    m_ToDay = System.DateTime.Today;

    CaculateDays();

    SetYearMonth();

    Initialize();

    SignInRequest();
  }

  /// <summary>
  /// Frame-based pulse, not time-based. Once blue reaches 1, each frame raises red by 0.005 and
  /// green by 0.0077 and lowers blue by 0.01, so blue takes about 100 frames to reach 0. The steps
  /// then reverse.
  /// </summary>
  void Update()
  {
    if (m_ToDayStamp != null)
    {
      if (m_ToDayStamp.color.b >= 1.0f)
      {
        tweenR = 0.005f;
        tweenG = 0.0077f;
        tweenB = -0.01f;
      }
      else if (m_ToDayStamp.color.b <= 0.0f)
      {
        tweenR = -0.005f;
        tweenG = -0.0077f;
        tweenB = 0.01f;
      }

      // The direction is still updated after sign-in, but the colour is frozen once bSignInToday
      // is true.
      if (!bSignInToday)
      {
        m_ToDayStamp.color = new Color(m_ToDayStamp.color.r + tweenR,
                                       m_ToDayStamp.color.g + tweenG,
                                       m_ToDayStamp.color.b + tweenB,
                                       1.0f);
      }
    }
  }
  
  /// <summary>
  /// First draw from the player's cached count and bit pattern. _SignInRespone redraws with server
  /// values.
  /// </summary>
  void Initialize()
  {
    SetSignInDays(m_PC.SigninDays);

    SetCalender(BitsToArray(m_PC.SigninDatePattern));
    bSignInToday = m_PC.IsPlayerSignInToday();
    InitialGiftList();
  }

  void SetYearMonth()
  {
    Year.text = m_ToDay.Year.ToString();
    Month.text = Months[m_ToDay.Month];
  }
  
  void SetSignInDays(int iDays)
  {
    if (SignInDays == null)
    {
      return;
    }

    SignInDays.text = CDaemon<CommonData>.Instance.UIContent(14001).Replace("%DAYS", iDays.ToString());
  }
  
  /// <summary>
  /// SignInDate is indexed by day of month, 1 to 31, as produced by BitsToArray.
  /// </summary>
  void SetCalender(bool[] SignInDate)
  {
    if (m_Cell == null)
    {
      return;
    }

    int iNo = 1;

    for (int i = 0; i < 42; i++)
    {
      UILabel Label = m_Cell[i].GetComponentInChildren<UILabel>();
      UISprite Sprite = m_Cell[i].GetComponentsInChildren<UISprite>()[0];
      UISprite Sprite1 = m_Cell[i].GetComponentsInChildren<UISprite>()[1];

      // A cell holds a day when its index lies in [first column, first column + month length). For
      // example, a first column of 3 and 30 days put days 1 to 30 in cells 3 to 32.
      if (i >= FirstDay[m_ToDay.Month] && i < Days[m_ToDay.Month] + FirstDay[m_ToDay.Month])
      {
        Label.text = iNo.ToString();
        if (iNo == m_ToDay.Day)
        {
          Sprite.spriteName = TODAY;
          Label.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
          // Kept for Update's pulse. The stamp's visibility is still set by the sign-in bit below.
          m_ToDayStamp = Sprite1;
        }
        else
        {
          Sprite.spriteName = DAY;
          Label.color = new Color(0.584f, 0.898f, 1.0f, 1.0f);
        }
        // iNo runs 1 to at most 31, matching the 32-entry array from BitsToArray.
        if (SignInDate[iNo])
        {
          Sprite1.enabled = true;
          Sprite1.color = new Color(0.5f, 0.770f, 1.0f, 1.0f);
        }
        else
        {
          Sprite1.enabled = false;
        }
        iNo++;
      }
      else // No Day
      {
        // Empty cells hide the label and stamp and use the invalid-day background.
        Label.enabled = false;
        Sprite1.enabled = false;
        Sprite.spriteName = NODAY;
      }
    }
  }

  /// <summary>
  /// Fills the nine milestone buttons from the current month's gift map and then picks the default
  /// milestone.
  /// </summary>
  void InitialGiftList()
  {
    m_iOriginListPos = m_GiftList.transform.localPosition;

    m_mapSignGift = CDaemon<CommonData>.Instance.m_pSignInGiftTable.GetSignGiftInfo(System.DateTime.Today.Month, 0); ;
    if (m_mapSignGift != null)
    {
      int iDay = 0;
      int iIndex = 0;
      // A new milestone starts whenever an entry's day differs from the previous entry's.
      // Consecutive entries with the same day are grouped as several rewards of one milestone.
      foreach (KeyValuePair<int, CSignInGiftEntry> item in m_mapSignGift)
      {
        if (iDay != item.Value.m_iDay)
        {
          iDay = item.Value.m_iDay;
          m_iDays[iIndex] = iDay;
          m_ButtonLabel[iIndex].text = CDaemon<CommonData>.Instance.UIContent(14004).Replace("%DAYS", iDay.ToString());

          // The ninth milestone also fills the separate big-gift card, shown with a character icon
          // and a quality frame.
          if (iIndex == 8)
          {
            m_BigGiftLabel.text = CDaemon<CommonData>.Instance.UIContent(14012).Replace("%DAYS", iDay.ToString());
            m_BigGift.name = item.Value.m_iID.ToString() + ":Card";

            GameObject amount = m_BigGift.transform.FindChild("5Amount").gameObject;
            UILabel Amount = amount.GetComponentInChildren<UILabel>();
            UISprite Side  = m_BigGift.GetComponentsInChildren<UISprite>()[1];
            UISprite Frame = m_BigGift.GetComponentsInChildren<UISprite>()[2];
            GameObject Item = m_BigGift.transform.Find("1Item").gameObject;



            if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(item.Value.m_iID))
            {
              UIIconTextureLoader tempLoader = Item.gameObject.AddComponent<UIIconTextureLoader>();
              tempLoader.OnIconLoaded = (UIIconTextureLoader loader) =>
              {
                Item.gameObject.transform.localScale = new Vector3(50f, 50f, 1f);
              };
              tempLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[item.Value.m_iID].HeadIcon;
              switch (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[item.Value.m_iID].m_iQuality)
              {
                case 1:
                  Frame.spriteName = WHITE;
                  break;
                case 2:
                  Frame.spriteName = GREEN;
                  break;
                case 3:
                  Frame.spriteName = BLUE;
                  break;
                case 4:
                  Frame.spriteName = PURPLE;
                  break;
                case 5:
                  Frame.spriteName = GOLD;
                  break;
              }
            }
            Frame.enabled = true;
            Side.enabled = false;

            // The amount badge is hidden by scaling it almost to zero rather than by disabling it.
            if (item.Value.m_iAmount > 1)
            {
              amount.transform.localScale = Vector3.one;
              Amount.text = item.Value.m_iAmount.ToString();
            }
            else
            {
              amount.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            }
          }

          
          iIndex++;
        }
      }
    }

    // Example: with milestones 1, 3, 5 and a sign-in count of 4, the loop passes indices 0 and 1
    // and stops at 2. The array is read before the cap check, so m_iDays needs all nine entries.
    while (m_PC.SigninDays >= m_iDays[SignInIndex] && SignInIndex < 8)
    {
      SignInIndex++;
    }

    SetGift(SignInIndex);
    m_CheckButton[SignInIndex].isChecked = true;
  }
  
  /// <summary>
  /// Fills reward slots, in map order, with every gift whose day equals milestone iNo. It then
  /// hides unused slots and slides the row.
  /// </summary>
  void SetGift(int iNo)
  {
    if (m_Gift == null)
    {
      return;
    }
    
    m_iSelectedNo = iNo;
    int iIndex = 0;

    if (m_mapSignGift != null)
    {
      foreach (KeyValuePair<int, CSignInGiftEntry> item in m_mapSignGift)
      {
        if (m_iDays[iNo] == item.Value.m_iDay)
        {
          m_Gift[iIndex].name = item.Value.m_iID.ToString();
          // The slot stays near-invisible until its icon loader calls back and restores scale 1. A
          // type with no loader, such as 0, therefore stays hidden.
          m_Gift[iIndex].transform.localScale = new Vector3(0.0001f, 0.0001f, 1f);

          GameObject amount = m_Gift[iIndex].transform.FindChild("5Amount").gameObject;
          UILabel    Amount = amount.GetComponentInChildren<UILabel>();
          UISprite   Side   = m_Gift[iIndex].GetComponentsInChildren<UISprite>()[1];
          UISprite   Frame  = m_Gift[iIndex].GetComponentsInChildren<UISprite>()[2];
          GameObject Item = m_Gift[iIndex].transform.Find("1Item").gameObject;
          // Side marks a milestone the player has already reached.
          if (m_iDays[iNo] <= m_PC.SigninDays)
          {
            Side.enabled = true;
          }
          else
          {
            Side.enabled = false;
          }

          UIIconTextureLoader tempLoader = null;
          int tempIndex = 0;
          switch (item.Value.m_iType)
          {
            case 0: // none
              break;
            case 1: // Card
              m_Gift[iIndex].name += ":Card";

              if (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry.ContainsKey(item.Value.m_iID))
              {
                tempLoader = Item.gameObject.AddComponent<UIIconTextureLoader>();
                // tempIndex and Item are declared inside the loop body, so each loader callback
                // resizes its own slot even though iIndex keeps advancing.
                tempIndex = iIndex;
                tempLoader.OnIconLoaded = (UIIconTextureLoader loader) =>
                {
                  Item.gameObject.transform.localScale = new Vector3(50f, 50f, 1f);
                  m_Gift[tempIndex].transform.localScale = new Vector3(1f, 1f, 1f);
                };
                tempLoader.UIIconID = CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[item.Value.m_iID].HeadIcon;
                switch (CDaemon<CommonData>.Instance.m_pCharacterDataTable.m_mapEntry[item.Value.m_iID].m_iQuality)
                {
                  case 1:
                    Frame.spriteName = WHITE;
                    break;
                  case 2:
                    Frame.spriteName = GREEN;
                    break;
                  case 3:
                    Frame.spriteName = BLUE;
                    break;
                  case 4:
                    Frame.spriteName = PURPLE;
                    break;
                  case 5:
                    Frame.spriteName = GOLD;
                    break;
                }
              }
              Side.enabled = true;
              break;
            case 2: // Gold
              tempLoader = Item.gameObject.AddComponent<UIIconTextureLoader>();
              tempIndex = iIndex;
              tempLoader.OnIconLoaded = (UIIconTextureLoader loader) =>
              {
                Item.gameObject.transform.localScale = new Vector3(50f, 50f, 1f);
                m_Gift[tempIndex].transform.localScale = new Vector3(1f, 1f, 1f);
              };
              // Currency rewards use a fixed icon id and show no quality frame.
              tempLoader.UIIconID = "K2_H0025";
              Frame.enabled = false;
              break;
            case 3: // Coin
              tempLoader = Item.gameObject.AddComponent<UIIconTextureLoader>();
              tempIndex = iIndex;
              tempLoader.OnIconLoaded = (UIIconTextureLoader loader) =>
              {
                Item.gameObject.transform.localScale = new Vector3(50f, 50f, 1f);
                m_Gift[tempIndex].transform.localScale = new Vector3(1f, 1f, 1f);
              };
              tempLoader.UIIconID = "k2_a0008";
              Frame.enabled = false;
              break;
            case 4: // Star
              tempLoader = Item.gameObject.AddComponent<UIIconTextureLoader>();
              tempIndex = iIndex;
              tempLoader.OnIconLoaded = (UIIconTextureLoader loader) =>
              {
                Item.gameObject.transform.localScale = new Vector3(50f, 50f, 1f);
                m_Gift[tempIndex].transform.localScale = new Vector3(1f, 1f, 1f);
              };
              tempLoader.UIIconID = "k2_a0001";
              Frame.enabled = false;
              break;
            case 5: // Diamond
              tempLoader = Item.gameObject.AddComponent<UIIconTextureLoader>();
              tempIndex = iIndex;
              tempLoader.OnIconLoaded = (UIIconTextureLoader loader) =>
              {
                Item.gameObject.transform.localScale = new Vector3(50f, 50f, 1f);
                m_Gift[tempIndex].transform.localScale = new Vector3(1f, 1f, 1f);
              };
              tempLoader.UIIconID = "K2_H0026";
              Frame.enabled = false;
              break;
            case 6: // Item
              m_Gift[iIndex].name += ":Item";
              if (CDaemon<CommonData>.Instance.ItemTable.Entries.ContainsKey(item.Value.m_iID))
              {
                tempLoader = Item.gameObject.AddComponent<UIIconTextureLoader>();
                tempIndex = iIndex;
                tempLoader.OnIconLoaded = (UIIconTextureLoader loader) =>
                {
                  Item.gameObject.transform.localScale = new Vector3(50f, 50f, 1f);
                  m_Gift[tempIndex].transform.localScale = new Vector3(1f, 1f, 1f);
                };
                tempLoader.UIIconID = CDaemon<CommonData>.Instance.ItemTable.Entries[item.Value.m_iID].Icon;
                switch (CDaemon<CommonData>.Instance.ItemTable.Entries[item.Value.m_iID].Quality)
                {
                  case EItemQuality.WHITE:
                    Frame.spriteName = WHITE;
                    break;
                  case EItemQuality.GREEN:
                    Frame.spriteName = GREEN;
                    break;
                  case EItemQuality.BLUE:
                    Frame.spriteName = BLUE;
                    break;
                  case EItemQuality.PURPLE:
                    Frame.spriteName = PURPLE;
                    break;
                  case EItemQuality.ORANGE:
                    Frame.spriteName = GOLD;
                    break;
                  default:
                    Frame.enabled = false;
                    break;
                }
              }
              Frame.enabled = true;
              break;
          }

          if (item.Value.m_iAmount > 1)
          {
            amount.transform.localScale = Vector3.one;
            Amount.text = item.Value.m_iAmount.ToString();
          }
          else
          {
            amount.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
          }

          iIndex++;
        }
      }
    }

    // Slots past the last filled one are shrunk. The row holds at most seven slots.
    for (int i = iIndex; i < 7; i++)
    {
      m_Gift[i].transform.localScale = new Vector3(0.0001f, 0.0001f, 1f);
    }

    // The row moves 55 units left for each gift beyond the first. For example, three gifts give
    // origin x minus 110.
    m_GiftList.transform.localPosition = new Vector3(m_iOriginListPos.x - 55 * (iIndex - 1), m_iOriginListPos.y, m_iOriginListPos.z);
  }

  /// <summary>
  /// SetGift1 to SetGift9 select milestones 0 to 8 and ignore the one already shown.
  /// </summary>
  void SetGift1()
  {
    if (m_iSelectedNo == 0)
    {
      return;
    }

    SetGift(0);
  }

  void SetGift2()
  {
    if (m_iSelectedNo == 1)
    {
      return;
    }

    SetGift(1);
  }
  
  void SetGift3()
  {
    if (m_iSelectedNo == 2)
    {
      return;
    }

    SetGift(2);
  }

  void SetGift4()
  {
    if (m_iSelectedNo == 3)
    {
      return;
    }

    SetGift(3);
  }

  void SetGift5()
  {
    if (m_iSelectedNo == 4)
    {
      return;
    }

    SetGift(4);
  }
  
  void SetGift6()
  {
    if (m_iSelectedNo == 5)
    {
      return;
    }

    SetGift(5);
  }

  void SetGift7()
  {
    if (m_iSelectedNo == 6)
    {
      return;
    }

    SetGift(6);
  }

  void SetGift8()
  {
    if (m_iSelectedNo == 7)
    {
      return;
    }

    SetGift(7);
  }

  void SetGift9()
  {
    if (m_iSelectedNo == 8)
    {
      return;
    }

    SetGift(8);
  }

  /// <summary>
  /// Runs after a sign-in response. It collects each gift whose day equals the new sign-in count,
  /// so it only fires on a day that completes a milestone.
  /// </summary>
  void CheckGotItem()
  {
    if (ItemPoint == null)
    {
      return;
    }

    bool bSign = false;
    List<CSignInGiftEntry> tempGiftEntry = new List<CSignInGiftEntry>();
    foreach (KeyValuePair<int, CSignInGiftEntry> item in m_mapSignGift)
    {
      if (m_PC.SigninDays == item.Value.m_iDay)
      {
        tempGiftEntry.Add(item.Value);
        bSign = true;
      }
    }

    if (bSign)
    {
      // The present window is parented to ItemPoint. If it fails to open, the HUD refresh is
      // skipped as well.
      GameObject window = CDaemon<CUITool>.Instance.OpenWindow("ScenePageData/UIPresent/UIPresent", ItemPoint.gameObject, CUITool.WindowType.WT_MESSAGEBOX, Vector2.zero, Vector3.one);
      if (window == null)
      {
        return;
      }

      UIPresent PresentUI = window.GetComponent<UIPresent>();
      if (PresentUI == null)
      {
        return;
      }

      PresentUI.SetPresent(tempGiftEntry);
      CUIMainPlayerHUD.Instance.UpdateMainPlayerHUD();
    }
  }

  
  /// <summary>
  /// Posts {"notify": true} to "player/onlinegift". The reply arrives in _SignInRespone.
  /// </summary>
  void SignInRequest()
  {
    Dictionary<string, object> dict = new Dictionary<string, object>
    {
      {"notify", true}
    };
    WebService.CWebService.RequestWithConnectUI("player/onlinegift", Json.Serialize(dict), false, _SignInRespone);
  }

  /// <summary>
  /// First clears any tutorial arrow and blocker and tells the tutorial the sign-in succeeded. It
  /// then stores the server's "pattern" bit mask and "step" count on the player and redraws.
  /// </summary>
  void _SignInRespone(WebService.CWebServiceResult result)
  {
    // new guid.
    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
    {
      if (m_goArrowSFX != null)
      {
        BoxCollider col = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
        // Puts the arrow's parent collider back at z -0.75, away from the -11 that ForceClick gave
        // it.
        col.center = new Vector3(col.center.x, col.center.y, -0.75f);
        Destroy(m_goArrowSFX);
        m_goArrowSFX = null;
        DestroyForceClickModalCollider();
      }
      CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_SIGNINGIFT_SUCC, SendMessageOptions.DontRequireReceiver);
    }

    m_PC.SigninDatePattern = result.jsonValue.Get<int>("pattern");
    m_PC.SigninDays = result.jsonValue.Get<int>("step");
    SetSignInDays(m_PC.SigninDays);
    SetCalender(BitsToArray(m_PC.SigninDatePattern));
    // Uses the SignInIndex found in InitialGiftList. It is not recalculated from the new step
    // count.
    SetGift(SignInIndex);
    // Relies on the value read before the request. A player who had already signed in today gets
    // no present window.
    if (bSignInToday == false)
    {
      CheckGotItem();
    }
  }

  /// <summary>
  /// Bit i becomes day i + 1 and index 0 stays false. For example, pattern 5 (binary 101) marks
  /// days 1 and 3.
  /// </summary>
  bool[] BitsToArray(int pattern)
  {
    bool[] output = new bool[32];
    for (int i = 0; i < 31; i++)
    {
      output[i + 1] = ((pattern & (1 << i)) != 0) ? true : false;
    }
    return output;
  }

  /// <summary>
  /// Finds the grid column of January 1 of the current year, then walks month lengths up to the
  /// current month. It also sets February's length.
  /// </summary>
  void CaculateDays()
  {
    // Column 2 is the start value for 2013. Each full year adds its length mod 7, which is 1 for
    // 365 days and 2 for 366. For example, for 2015 the loop counts 2013 and 2014 and gives k = 4.
    int k = 2;
    for (int i = 0; i < m_ToDay.Year - 2013; i++)
    {
      if ((i + 2013) % 400 == 0)
      {
        k = (k + 366) % 7;
      }
      else if ((i + 2013) % 4 == 0 && (i + 2013) % 100 != 0)
      {
        k = (k + 366) % 7;
      }
      else
      {
        k = (k + 365) % 7;
      }
    }

    FirstDay[1] = k;

    // Gregorian rule: a year divisible by 400 is a leap year, a year divisible by 100 is not, and
    // otherwise a year divisible by 4 is.
    if (m_ToDay.Year % 400 == 0)
    {
      Days[2] = 29;
    }
    else if (m_ToDay.Year % 4 == 0)
    {
      if (m_ToDay.Year % 100 == 0)
      {
        Days[2] = 28;
      }
      else
      {
        Days[2] = 29;
      }
    }
    else
    {
      Days[2] = 28;
    }

    // Must run after February is set. For example, January starting in column 4 with 31 days puts
    // February at (4 + 31) % 7 = 0.
    for (int i = 1; i < m_ToDay.Month; i++)
    {
      FirstDay[i + 1] = (FirstDay[i] + Days[i]) % 7;
    }
  }

  #region Events
  //創建出可被控制的跑馬燈
  void OnStartTweenEnd()
  {
    // Runs when the opening tween ends. It adds the scrolling text at a fixed local position.
    CDaemon<GameApp>.Instance.CreateScrollText(this.gameObject, new Vector3(127f, 270f, 0f), 7000);
    
    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
    {
      // Registration happens here rather than in Start, so tutorial calls such as ForceClick only
      // arrive after the open animation.
      CDaemon<GameApp>.Instance.GetNewGuide().AddListener(this);
    }
  }
  #endregion
  #region Tween Callback
  /// <summary>
  /// Removes any tutorial arrow and blocker, then shrinks the widget over 0.3 seconds before
  /// finishing.
  /// </summary>
  void OnClose()
  {
    // new guid.
    if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
    {
      if (m_goArrowSFX != null)
      {
        BoxCollider col = m_goArrowSFX.gameObject.transform.parent.GetComponent<BoxCollider>();
        col.center = new Vector3(col.center.x, col.center.y, -0.75f);
        Destroy(m_goArrowSFX);
        m_goArrowSFX = null;
        DestroyForceClickModalCollider();
      }
    }
    //標記此UI被關閉
    TweenScale ts = TweenScale.Begin(this.gameObject, 0.3f, new Vector3(0.001f, 0.001f, 0.001f));
    // After the shrink: notify the owner, tell the tutorial to return to the main menu, then
    // destroy the widget.
    ts.onFinished = delegate 
    {
        if (onClose != null)
        {
            onClose();
        }
        if (CDaemon<GameApp>.Instance.GetNewGuide() != null)
        {
            CDaemon<GameApp>.Instance.GetNewGuide().SendMessage("OnEvent", NewGuideMessage.NGM_TO_MAIN_MENU, SendMessageOptions.DontRequireReceiver);
        }
        GameObject.Destroy(this.gameObject);
    };
  }
  #endregion
  
  #region IMPLEMENTS
  public string GetInterfaceName()
  {
    return "UISignInGift";
  }

  public GameObject GetGameObject()
  {
    return this.gameObject;
  }

  public void BeforePlayAVG()
  {
    
  }
  public void AfterPlayAVG()
  {
    
  }
  public void EnableUI(int iUIID)
  {
  }
  /// <summary>
  /// Blocks the screen except for the named child controls, points an arrow at the first of them
  /// and routes their OnClick through the tutorial's handlers. An empty list does nothing.
  /// </summary>
  public void ForceClick(List<string> lstUIComponentName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize, TriggerClickHandler triggerHandler, HookClickHandler hookHandler)
  {
    if (lstUIComponentName.Count == 0)
    {
      return;
    }
    
    GameObject temObj = null;
    
    GameObject backgroundObj = this.gameObject.transform.Find("Background").gameObject;
    // Adds one blocker on "Background". A second call reuses the existing one.
    CreateForceClickModalCollider(backgroundObj);
    // set all control's forceclickmodalcollider
    for (int i = 0; i < lstUIComponentName.Count; ++i)
    {
      Transform t = this.gameObject.transform.Find(lstUIComponentName[i]);
      if (t != null)
      {
        temObj = t.gameObject;
        BoxCollider collider = temObj.GetComponent<BoxCollider>();
        // Each named control must have a BoxCollider. Moving it to z -11 places it ahead of the
        // blocker at -10.
        collider.center = new Vector3(collider.center.x, collider.center.y, ModalColliderZOrder - 1);
      }
    }
    
    Transform firstTransform = this.gameObject.transform.Find(lstUIComponentName[0]);
    temObj = firstTransform != null ? firstTransform.gameObject : null;
    if (temObj == null)
    {
      return;
    }
    
    // add arrow sfx.
    {
      // The arrow is attached only when the first name resolves. A later name missing does not
      // stop the arrow.
      GameObject goArrowSFXTemplate = Assets.Load<GameObject>("SFX/arrow_UI");
      if (goArrowSFXTemplate)
      {
        m_goArrowSFX = Instantiate(goArrowSFXTemplate) as GameObject;
        if (m_goArrowSFX != null)
        {
          m_goArrowSFX.transform.parent = temObj.transform;
          m_goArrowSFX.transform.localPosition = arrowPosition;
          m_goArrowSFX.transform.localRotation = Quaternion.Euler(arrowRotation);
          m_goArrowSFX.transform.localScale = arrowSize;
        }
      }
    }
    
    
    // add handler.
    for (int i = 0; i < lstUIComponentName.Count; ++i)
    {
      Transform t = this.gameObject.transform.Find(lstUIComponentName[i]);
      if (t != null)
      {
        temObj = t.gameObject;
        UIButtonMessage[] uiBMs = temObj.GetComponents<UIButtonMessage>();
        // Only the first OnClick UIButtonMessage on each control gets the handlers.
        for (int j = 0; j < uiBMs.Length; ++j)
        {
          if (uiBMs[j].trigger == global::UIButtonMessage.Trigger.OnClick)
          {
            uiBMs[j].triggerClickHandler = triggerHandler;
            uiBMs[j].hookClickHandler = hookHandler;
            break;
          }
        }
      }
    }
  }
  public void AddPrefab(List<string> lstUIComponentName, string prefabName, Vector3 arrowPosition, Vector3 arrowRotation, Vector3 arrowSize)
  {
    
  }
  
  
  /// <summary>
  /// Creates the blocker only once. Its 1366 by 768 box at z -10 covers the screen and stays until
  /// DestroyForceClickModalCollider.
  /// </summary>
  private void CreateForceClickModalCollider(GameObject parent)
  {
    if (m_modalForceClickCollider == null)
    {
      m_modalForceClickCollider = parent.AddComponent<BoxCollider>();
      m_modalForceClickCollider.size = new Vector3(1366, 768, 0);
      m_modalForceClickCollider.center = new Vector3(0f, 0f, ModalColliderZOrder);
    }
  }
  private void DestroyForceClickModalCollider()
  {
    if (m_modalForceClickCollider != null)
    {
      // DestroyImmediate removes the collider at once, so it no longer blocks clicks in the same
      // frame.
      DestroyImmediate(m_modalForceClickCollider);
      m_modalForceClickCollider = null;
    }
  }
  /// <summary>
  /// Same kind of blocker as the force-click one, but tracked in a separate field, so each pair
  /// creates and removes only its own.
  /// </summary>
  private void CreateModalCollider(GameObject parent)
  {
    if (m_modalCollider == null)
    {
      m_modalCollider = parent.AddComponent<BoxCollider>();
      m_modalCollider.size = new Vector3(1366, 768, 0);
      m_modalCollider.center = new Vector3(0f, 0f, ModalColliderZOrder);
    }
  }
  private void DestroyModalCollider()
  {
    if (m_modalCollider != null)
    {
      DestroyImmediate(m_modalCollider);
      m_modalCollider = null;
    }
  }
  #endregion
}
