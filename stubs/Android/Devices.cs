// Stand-in for the phone's Java side that the game reaches by class name: the "edu.Ka" ad SDK,
// HMDeviceInfo, HMNotifications and UnityPlayer.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidDevices {
    // What edu.Ka was asked, one entry a call: "showKds video 15", "showKds video 12 Chest,Watch,chest", "toast ...".
    public static readonly List<string> KaCalls = new List<string>();
    // The display density that HMDeviceInfo reports (a 1080x1920 phone is xxhdpi).
    public static float ScreenScaleFactor = 3f;
    public static int BadgeClears;

    internal static object Call(string className, string method, object[] args) {
        switch (className + "." + method) {
            case "edu.Ka.showKds": return ShowKds(args);
            case "edu.Ka.toast":
                KaCalls.Add("toast " + args[0]);
                EngineHost.Log("[toast] " + args[0]);
                return null;
            case "com.ralnolor.deviceinfo.HMDeviceInfo.screenScaleFactor": return ScreenScaleFactor;
            case "com.ralnolor.notifications.HMNotifications.clearAppIconBadge":
                BadgeClears++;
                EngineHost.Log("[HMNotifications] app icon badge cleared");
                return true;
        }
        throw new Exception("AndroidJavaException: java.lang.NoSuchMethodError: no method " + method + " in " + className);
    }

    internal static object Get(string className, string field) {
        if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity") return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        throw new Exception("AndroidJavaException: java.lang.NoSuchFieldError: no field " + field + " in " + className);
    }

    // showKds(type, id[, "object,method,arg"]): shows the ad; a reward callback gets method(arg) when a video
    // was there to watch, else method("noad").
    static object ShowKds(object[] args) {
        string call = "showKds " + string.Join(" ", args);
        KaCalls.Add(call);
        EngineHost.Log("[edu.Ka] " + call);
        if (args.Length < 3) return null;
        string[] parts = ((string)args[2]).Split(',');
        bool shown = (string)args[0] == "video" && AdFill.Available;
        GameObject target = GameObject.Find(parts[0]);
        if (target != null) target.SendMessage(parts[1], shown ? parts[2] : "noad");
        return null;
    }
}
