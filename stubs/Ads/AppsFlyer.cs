// Stand-in for the AppsFlyer SDK (tracking service, not rebuilt): events are printed and kept in AppsFlyer.Tracked.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer {
    // trackEvent keeps Value, trackRichEvent keeps Values (e.g. "af_revenue").
    public record Event(string Name, string Value, Dictionary<string, string> Values);

    public static readonly List<Event> Tracked = new List<Event>();
    public static string DevKey, AppId;
    public static bool IsDebug;

    public static void setAppsFlyerKey(string key) {
        DevKey = key;
    }

    public static void setAppID(string appId) {
        AppId = appId;
    }

    public static void setIsDebug(bool shouldEnable) {
        IsDebug = shouldEnable;
    }

    public static void init(string key) {
        EngineHost.Log("[AppsFlyer] init " + key + " app " + AppId + (IsDebug ? " (debug)" : ""));
    }

    public static void trackEvent(string eventName, string eventValue) {
        Tracked.Add(new Event(eventName, eventValue, null));
        EngineHost.Log("[AppsFlyer] trackEvent " + eventName + " " + eventValue);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) {
        Tracked.Add(new Event(eventName, null, eventValues));
        var values = new List<string>();
        foreach (var pair in eventValues) values.Add(pair.Key + "=" + pair.Value);
        EngineHost.Log("[AppsFlyer] trackRichEvent " + eventName + " " + string.Join(", ", values));
    }

    internal static void Reset() {
        Tracked.Clear();
        DevKey = AppId = null;
        IsDebug = false;
    }
}
