/*
 * Forwards haptic requests to static methods of a Java helper class through Unity's JNI bridge,
 * passing the current Unity activity with each call; feedback enums are sent as their int values.
 */
using UnityEngine;

public static class TapticManager
{
    private static AndroidJavaObject activity = null;
    private static AndroidJavaClass haptic = new AndroidJavaClass("com.example.haptic.Haptic");

    /// <summary>
    /// The activity is fetched once from UnityPlayer and cached in the static field for later
    /// calls.
    /// </summary>
    private static AndroidJavaObject Activity()
    {
        if (activity == null)
        {
            var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
        return activity;
    }

    /// <summary>
    /// Makes the same Java call as HasVibrator.
    /// </summary>
    public static bool IsSupport()
    {
        return haptic.CallStatic<bool>("hasVibrator", Activity());
    }

    public static void Notification(TapticNotification feedback)
    {
        haptic.CallStatic("notification", Activity(), (int)feedback);
    }

    public static void Selection()
    {
        haptic.CallStatic("selection", Activity());
    }

    public static void Impact(TapticImpact feedback)
    {
        haptic.CallStatic("impact", Activity(), (int)feedback);
    }

    public static bool HasVibrator()
    {
        return haptic.CallStatic<bool>("hasVibrator", Activity());
    }

    public static void OldVibrate()
    {
        haptic.CallStatic("vibrate", Activity());
    }
}
