// Stand-in for the AppLovin SDK (ad service, not rebuilt): loads fill at once unless AdFill.Available is false; every event goes as a string to the listener object's onAppLovinEventReceived.
using UnityEngine;

public static class AppLovin {
    static string sdkKey, listener;
    static bool interstitialReady, rewardedReady, bannerShown;

    public static void SetSdkKey(string key) {
        sdkKey = key;
    }

    public static void InitializeSdk() {
        EngineHost.Log("[AppLovin] InitializeSdk " + sdkKey);
    }

    public static void SetUnityAdListener(string gameObjectName) {
        listener = gameObjectName;
    }

    static void Send(string ev) {
        EngineHost.Log("[AppLovin] " + ev);
        var target = listener == null ? null : GameObject.Find(listener);
        if (target != null) target.SendMessage("onAppLovinEventReceived", ev);
    }

    public static void PreloadInterstitial() {
        interstitialReady = AdFill.Available;
        Send(interstitialReady ? "LOADEDINTER" : "LOADINTERFAILED");
    }

    public static bool HasPreloadedInterstitial() {
        return interstitialReady;
    }

    public static void ShowInterstitial() {
        if (!interstitialReady) return;
        interstitialReady = false;
        Send("DISPLAYEDINTER");
        Send("HIDDENINTER");
    }

    public static void LoadRewardedInterstitial() {
        rewardedReady = AdFill.Available;
        Send(rewardedReady ? "LOADEDREWARDED" : "LOADREWARDEDFAILED");
    }

    public static bool IsIncentInterstitialReady() {
        return rewardedReady;
    }

    public static void ShowRewardedInterstitial() {
        if (!rewardedReady) return;
        rewardedReady = false;
        Send("DISPLAYEDREWARDED");
        Send("REWARDAPPROVEDINFO");
        Send("HIDDENREWARDED");
    }

    // x, y: position codes as the network passes them (y -40000 for its top banner, -50000 for the bottom one).
    public static void ShowAd(float x, float y) {
        if (!AdFill.Available) {
            Send("LOADBANNERFAILED");
            return;
        }
        EngineHost.Log("[AppLovin] banner at " + x + ", " + y);
        Send("LOADEDBANNER");
        bannerShown = true;
        Send("DISPLAYEDBANNER");
    }

    public static void HideAd() {
        if (!bannerShown) return;
        bannerShown = false;
        Send("HIDDENBANNER");
    }

    internal static void Reset() {
        sdkKey = listener = null;
        interstitialReady = rewardedReady = bannerShown = false;
    }
}
