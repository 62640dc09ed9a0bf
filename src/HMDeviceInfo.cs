using UnityEngine;

public class HMDeviceInfo : MonoBehaviour
{
	private static AndroidJavaClass deviceInfo = new AndroidJavaClass ("com.ralnolor.deviceinfo.HMDeviceInfo"); 
    public static float screenScaleFactor
	{
		get
		{
			float scaleFactor = 1.0f;
			scaleFactor = deviceInfo.CallStatic<float>("screenScaleFactor");
			return scaleFactor;
		}
	}
	public static void OpenAppSettings()
	{
	}
}
