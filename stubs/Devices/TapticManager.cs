// Stand-in for the iOS/Android Taptic (haptics) plug-in: each call is printed and kept in Calls.
using System.Collections.Generic;
using UnityEngine;

public enum TapticImpact { Light, Medium, Heavy }

public enum TapticNotification { Success, Warning, Failure }

public static class TapticManager {
    public static readonly List<string> Calls = new List<string>();
    public static bool Supported = true;

    public static void Impact(TapticImpact type) { Record("Impact " + type); }

    public static void Notification(TapticNotification type) { Record("Notification " + type); }

    public static bool IsSupport() { return Supported; }

    static void Record(string call) {
        Calls.Add(call);
        EngineHost.Log("[taptic] " + call);
    }
}
