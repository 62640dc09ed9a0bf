// The names of the logged events.
public class LogKeys {
	/// <summary>
	/// Each value is the event name as logged, so changing a value renames the event while code
	/// using the constant stays the same.
	/// </summary>
	public const string ContinueComplete = "continue_complete";
	public const string GameOver = "game_over";
	public const string NotificationsOffPressed = "notifications_off_pressed";
	public const string NotificationsOnPressed = "notifications_on_pressed";
	public const string SharingComplete = "sharing_complete";
	public const string WatchedVideo = "watched_video";
}
