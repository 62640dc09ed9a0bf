// Stand-in for VoxelBusters NativePlugins (device services, not rebuilt): iCloud store, Game Center, local notifications and the share sheet keep what they are given and call back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace VoxelBusters.NativePlugins {
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE }

    public enum eShareResult { CLOSED }

    public enum eLeaderboardTimeScope { ALL_TIME }

    public static class NPBinding {
        public static CloudServices CloudServices { get; private set; } = new CloudServices();
        public static GameServices GameServices { get; private set; } = new GameServices();
        public static NotificationService NotificationService { get; private set; } = new NotificationService();
        public static Sharing Sharing { get; private set; } = new Sharing();
        public static UI UI { get; private set; } = new UI();

        // A fresh device: nothing granted, scheduled, reported, shared or stored.
        internal static void Reset() {
            CloudServices = new CloudServices();
            GameServices = new GameServices();
            NotificationService = new NotificationService();
            Sharing = new Sharing();
            UI = new UI();
            CloudServices.ForgetListeners();
        }
    }

    public class CloudServices {
        public static event Action<bool> KeyValueStoreDidInitialiseEvent, KeyValueStoreDidSynchroniseEvent;
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        // The store answers on the next frame, as iCloud answers after the call returns.
        public void Initialise() {
            EngineHost.Log("[iCloud] Initialise");
            SdkStandIns.NextFrame("iCloud", () => KeyValueStoreDidInitialiseEvent?.Invoke(true));
        }

        internal static void ForgetListeners() {
            KeyValueStoreDidInitialiseEvent = KeyValueStoreDidSynchroniseEvent = null;
        }

        public void RemoveKey(string key) {
            Values.Remove(key);
            EngineHost.Log("[iCloud] RemoveKey " + key);
        }
    }

    public class LocalUser {
        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion) {
            // Sign-in succeeds at once with no prompt, unlike a device, where Game Center may show
            // its login and can report failure.
            IsAuthenticated = true;
            EngineHost.Log("[GameCenter] signed in");
            onCompletion?.Invoke(true, null);
        }
    }

    public class GameServices {
        public record Score(string LeaderboardId, long Value);

        public readonly List<Score> ReportedScores = new List<Score>();
        public LocalUser LocalUser { get; } = new LocalUser();

        public bool IsAvailable() {
            // Fixed true here, while on a device the call reports whether Game Center can be used
            // there.
            return true;
        }

        public void ReportScoreWithGlobalID(string globalId, long score, Action<bool, string> onCompletion) {
            ReportedScores.Add(new Score(globalId, score));
            EngineHost.Log("[GameCenter] score " + score + " to " + globalId);
            onCompletion?.Invoke(true, null);
        }

        public void ShowLeaderboardUIWithGlobalID(string globalId, eLeaderboardTimeScope timeScope, Action<string> onCompletion) {
            // No leaderboard view appears and the callback runs at once, while on a device it
            // fires only when the user closes the view.
            EngineHost.Log("[GameCenter] leaderboard " + globalId + " (" + timeScope + ") shown and closed");
            onCompletion?.Invoke(null);
        }
    }

    public class CrossPlatformNotification {
        public class iOSSpecificProperties {
            public bool HasAction;
        }

        public class AndroidSpecificProperties {
            public string ContentTitle, TickerText, LargeIcon;
        }

        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public IDictionary UserInfo;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;
    }

    public class NotificationService {
        // The phone keeps what the user granted across runs: here in a file beside the prefs.
        public NotificationType GrantedTypes {
            get { return File.Exists(GrantedFile) ? Enum.Parse<NotificationType>(File.ReadAllText(GrantedFile)) : NotificationType.None; }
            set { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(GrantedFile, value.ToString()); }
        }
        static string GrantedFile => Path.Combine(Application.persistentDataPath, "notifications.txt");
        public readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();
        int lastId;

        public NotificationType EnabledNotificationTypes() {
            return GrantedTypes;
        }

        // The user grants what is asked.
        public void RegisterNotificationTypes(NotificationType types) {
            GrantedTypes = types;
            EngineHost.Log("[Notifications] granted " + types);
        }

        public string ScheduleLocalNotification(CrossPlatformNotification notification) {
            Scheduled.Add(notification);
            EngineHost.Log("[Notifications] scheduled " + notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss") + ": " + notification.AlertBody);
            return (++lastId).ToString();
        }

        public void CancelAllLocalNotification() {
            if (Scheduled.Count > 0) {
                EngineHost.Log("[Notifications] cancelled " + Scheduled.Count);
            }
            Scheduled.Clear();
        }

        public void ClearNotifications() {
            Scheduled.Clear();
        }
    }

    public class ShareSheet {
        public string Text, URL;
        public Texture2D Image { get; private set; }
        public bool HasScreenShot { get; private set; }

        public void AttachImage(Texture2D texture) {
            Image = texture;
        }

        public void AttachScreenShot() {
            HasScreenShot = true;
        }
    }

    // The sheet is closed by the user on the next frame, after the caller has gone on.
    public class Sharing {
        public readonly List<ShareSheet> Shown = new List<ShareSheet>();

        public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion) {
            Shown.Add(sheet);
            EngineHost.Log("[Sharing] " + sheet.Text + " " + sheet.URL + (sheet.Image != null ? " +image" : "") + (sheet.HasScreenShot ? " +screenshot" : ""));
            SdkStandIns.NextFrame("Sharing", () => onCompletion?.Invoke(eShareResult.CLOSED));
        }
    }

    public class UI {
        // Places the iPad share popover; nothing to place on the host.
        public void SetPopoverPointAtLastTouchPosition() {
        }
    }
}
