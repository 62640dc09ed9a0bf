/*
 * Clears the app icon badge on Android by getting the current activity from UnityPlayer and
 * passing it to a static Java method, then returns that method's boolean result.
 */
using UnityEngine;

public class HMNotifications : MonoBehaviour
{

	private static AndroidJavaClass notifications = new AndroidJavaClass ("com.ralnolor.notifications.HMNotifications"); 
	public static bool ResetAppIconBadge()
	{
		using AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		using AndroidJavaObject activity = player.GetStatic<AndroidJavaObject> ("currentActivity");
		Debug.Log ("ResetAppIconBadge activity: " + activity);
		return notifications.CallStatic<bool> ("clearAppIconBadge", activity);
	}
}
