using UnityEngine;

public class HMNotifications : MonoBehaviour
{

	private static AndroidJavaClass deviceInfo = new AndroidJavaClass ("com.ralnolor.notifications.HMNotifications"); 
	public static bool ResetAppIconBadge()
	{
		bool result = true;
		using AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		using AndroidJavaObject activity = player.GetStatic<AndroidJavaObject> ("currentActivity");
		Debug.Log ("ResetAppIconBadge activity: " + activity);
		result = deviceInfo.CallStatic<bool> ("clearAppIconBadge", activity);

		return result;
	}
}
