/*
 * RequestReview always returns false without calling anything else.
 */
using UnityEngine;
using UnityEngine.Android;

public class HMNativeReviewRequest {
    public static bool RequestReview() {
        return false;
    }
}
