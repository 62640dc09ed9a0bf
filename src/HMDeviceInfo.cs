/*
 * Reads the screen scale factor from an Android Java class through a static call; OpenAppSettings
 * is empty.
 */
using UnityEngine;

public class HMDeviceInfo : MonoBehaviour
{
	private static AndroidJavaClass deviceInfo = new AndroidJavaClass ("com.ralnolor.deviceinfo.HMDeviceInfo"); 
    public static float screenScaleFactor
	{
		get
		{
			return deviceInfo.CallStatic<float>("screenScaleFactor");
		}
	}
	public static void OpenAppSettings()
	{
	}
}
