using UnityEngine;

public class HMSavesCatcher
{
	public static string GetSaves ()
	{
		string result = null;
		return result;
	}

	public static void ResetSaves ()
	{
	}
}
