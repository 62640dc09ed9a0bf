using UnityEngine;

public class HMNativeReviewRequest
{
	public static bool RequestReview()
	{
		bool putSuccess = false;
		return putSuccess;
	}
}
