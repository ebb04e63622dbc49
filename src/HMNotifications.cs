using UnityEngine;

public class HMNotifications : MonoBehaviour
{
    static AndroidJavaClass deviceInfo = new AndroidJavaClass("com.ralnolor.notifications.HMNotifications");

    /// <summary>
    /// Passes the current Unity activity to the native clearAppIconBadge and returns its result.
    /// </summary>
    public static bool ResetAppIconBadge()
    {
        bool success = true;
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        Debug.Log("ResetAppIconBadge activity: " + activity);

        success = deviceInfo.CallStatic<bool>("clearAppIconBadge", activity) ;
        return success;
    }
}
