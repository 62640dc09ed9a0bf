/*
 * Reports that no review was requested by always returning false.
 */
using UnityEngine;

public class HMNativeReviewRequest
{
	public static bool RequestReview()
	{
		return false;
	}
}
