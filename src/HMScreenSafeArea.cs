/*
 * Reports the whole unit rectangle, origin 0,0 with width and height 1, as the safe area.
 */
using UnityEngine;

public class HMScreenSafeArea
{
	public static Rect GetScreenSafeRect()
	{
		return new Rect(0, 0, 1, 1);
	}
}
