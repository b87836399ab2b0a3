// Stand-in for the Tapjoy ads plug-in: TapjoyPlugin, TapjoyDisplayAdSize, TapjoyViewType.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TapjoyDisplayAdSize { SIZE_320X50, SIZE_768X90 }

// The kind of ad view opened or closed: here only the offer wall opens.
public enum TapjoyViewType { OFFERWALL }

// There is no ad network here: the plug-in's object connects once it runs, the offer wall opens
// empty and is closed on the next frame as a user with nothing to take would, every other request
// that can fail reports its failure at once, and no currency is ever earned.
public class TapjoyPlugin : MonoBehaviour
{
    static bool s_bOfferWallOpen;

    public static Action connectCallSucceeded;
    public static Action connectCallFailed;
    public static Action<int> getTapPointsSucceeded;
    public static Action getTapPointsFailed;
    public static Action<int> spendTapPointsSucceeded;
    public static Action spendTapPointsFailed;
    public static Action awardTapPointsSucceeded;
    public static Action awardTapPointsFailed;
    public static Action<int> tapPointsEarned;
    public static Action getFullScreenAdSucceeded;
    public static Action getFullScreenAdFailed;
    public static Action getDailyRewardAdSucceeded;
    public static Action getDailyRewardAdFailed;
    public static Action getDisplayAdSucceeded;
    public static Action getDisplayAdFailed;
    public static Action videoAdStarted;
    public static Action videoAdFailed;
    public static Action videoAdCompleted;
    public static Action<TapjoyViewType> viewOpened;
    public static Action<TapjoyViewType> viewClosed;
    public static Action showOffersFailed;

    void Start() { connectCallSucceeded?.Invoke(); }

    void Update()
    {
        if (!s_bOfferWallOpen) return;
        s_bOfferWallOpen = false;
        viewClosed?.Invoke(TapjoyViewType.OFFERWALL);
    }

    public static void EnableLogging(bool enable) { }

    public static void RequestTapjoyConnect(string appID, string secretKey)
    {
        RequestTapjoyConnect(appID, secretKey, null);
    }

    public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, string> flags)
    {
        connectCallSucceeded?.Invoke();
    }

    public static void SetUserID(string userID) { }

    /// <summary>
    /// Always reports failure in this stub; the plug-in asks the Tapjoy servers for the user's
    /// balance.
    /// </summary>
    public static void GetTapPoints() { getTapPointsFailed?.Invoke(); }

    public static int QueryTapPoints() { return 0; }

    public static void SpendTapPoints(int points) { spendTapPointsFailed?.Invoke(); }

    public static void ShowDefaultEarnedCurrencyAlert() { }

    public static void ShowOffers()
    {
        s_bOfferWallOpen = true;
        viewOpened?.Invoke(TapjoyViewType.OFFERWALL);
    }

    public static void GetFullScreenAd() { getFullScreenAdFailed?.Invoke(); }

    public static void ShowFullScreenAd() { }

    public static void ShowDailyRewardAd() { }

    public static void SetDisplayAdSize(TapjoyDisplayAdSize size) { }

    public static void GetDisplayAd() { getDisplayAdFailed?.Invoke(); }

    public static void ShowDisplayAd() { }

    public static void HideDisplayAd() { }

    public static void MoveDisplayAd(int x, int y) { }
}
