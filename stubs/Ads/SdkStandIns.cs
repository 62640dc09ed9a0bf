// Stand-in for the ad, tracking and device SDKs' shared state (services, not rebuilt): Reset forgets it between runs; NextFrame runs an SDK's later answer.
using System;
using UnityEngine;

public static class SdkStandIns {
    public static void Reset() {
        GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
        AudienceNetwork.AdSettings.TestDevices.Clear();
        Facebook.Unity.FB.Reset();
        AdColony.Ads.Reset();
        AppLovin.Reset();
        AppsFlyer.Reset();
        UnityEngine.Advertisements.Advertisement.Reset();
        UnityEngine.Analytics.Analytics.Reset();
        VoxelBusters.NativePlugins.NPBinding.Reset();
    }

    // For answers a device gives after the call has returned (an SDK's own callback thread).
    internal static void NextFrame(string name, Action run) {
        var go = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.AddComponent<Later>().Run = run;
    }

    class Later : MonoBehaviour {
        public Action Run;

        void Update() {
            Destroy(gameObject);
            Run();
        }
    }
}
