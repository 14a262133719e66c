// Stand-in for the publisher's ad, analytics and purchase SDK (VoodooSauce). Ads complete at once, and a
// premium player gets no interstitial; purchases answer unpaid and stay pending: only a test's own call
// (CompletePurchase) completes one.
using System;
using System.Collections.Generic;

public static class VoodooSauce
{
    public static string playerCohort;
    public static bool bannerShown;
    public static int interstitialsShown;
    static bool premium;
    static Action<bool> pendingPurchase;

    public static string GetPlayerCohort() => playerCohort;

    public static void ShowBanner(Action<float> onBannerDisplayed)
    {
        bannerShown = true;
        onBannerDisplayed(150);
    }

    public static void HideBanner() => bannerShown = false;
    public static bool IsInterstitialAvailable() => !premium;

    public static void ShowInterstitial(Action onInterstitialClosed)
    {
        interstitialsShown++;
        onInterstitialClosed();
    }

    public static void ShowRewardedVideo(Action<bool> onComplete) => onComplete(true);
    public static bool IsPremium() => premium;
    public static void EnablePremium() => premium = true;

    public static void Purchase(string productId, Action<bool> onComplete)
    {
        pendingPurchase = onComplete;
        onComplete(false);
    }

    public static void RestorePurchases(Action<bool> onComplete) => onComplete(false);
    public static void CompletePurchase() => pendingPurchase?.Invoke(true);

    public static void Reset()
    {
        premium = bannerShown = false;
        interstitialsShown = 0;
        playerCohort = null;
        pendingPurchase = null;
    }

    public static void ShowCrossPromo()
    {
    }

    public static void OnGameStarted()
    {
    }

    public static void OnGameFinished(float score)
    {
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> eventProperties)
    {
    }
}
