// Stand-in for the Tapjoy ads plug-in: TapjoyPlugin, TapjoyDisplayAdSize, TapjoyViewType.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum TapjoyDisplayAdSize { SIZE_320X50, SIZE_768X90 }

// The kind of ad view opened or closed; no view is ever opened here.
public enum TapjoyViewType { }

// There is no ad network here: nothing is shown, every request that can fail reports its
// failure at once, and no currency is ever earned.
public class TapjoyPlugin : MonoBehaviour
{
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

    public static void EnableLogging(bool enable) { }

    public static void RequestTapjoyConnect(string appID, string secretKey)
    {
        RequestTapjoyConnect(appID, secretKey, null);
    }

    public static void RequestTapjoyConnect(string appID, string secretKey, Dictionary<string, string> flags)
    {
        connectCallFailed?.Invoke();
    }

    public static void SetUserID(string userID) { }

    public static void GetTapPoints() { getTapPointsFailed?.Invoke(); }

    public static int QueryTapPoints() { return 0; }

    public static void SpendTapPoints(int points) { spendTapPointsFailed?.Invoke(); }

    public static void ShowDefaultEarnedCurrencyAlert() { }

    public static void ShowOffers() { showOffersFailed?.Invoke(); }

    public static void GetFullScreenAd() { getFullScreenAdFailed?.Invoke(); }

    public static void ShowFullScreenAd() { }

    public static void ShowDailyRewardAd() { }

    public static void SetDisplayAdSize(TapjoyDisplayAdSize size) { }

    public static void GetDisplayAd() { getDisplayAdFailed?.Invoke(); }

    public static void ShowDisplayAd() { }

    public static void HideDisplayAd() { }

    public static void MoveDisplayAd(int x, int y) { }
}
