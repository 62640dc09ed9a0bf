/*
 * GetSaves always returns null, and ResetSaves does nothing.
 */
using UnityEngine;

public class HMSavesCatcher
{
	public static string GetSaves ()
	{
		return null;
	}

	public static void ResetSaves ()
	{
	}
}
