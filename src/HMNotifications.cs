/*
 * Clears the app icon badge on Android. It fetches the current activity from the Unity player
 * class, logs it and passes it to a static Java method, returning that method's result.
 */
using UnityEngine;

public class HMNotifications : MonoBehaviour
{
    static AndroidJavaClass notifications = new AndroidJavaClass("com.ralnolor.notifications.HMNotifications");

    public static bool ResetAppIconBadge()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        Debug.Log("ResetAppIconBadge activity: " + activity);

        return notifications.CallStatic<bool>("clearAppIconBadge", activity);
    }
}
