using UnityEngine;

public class HMDeviceInfo : MonoBehaviour
{
    /// <summary>
    /// Reads the native helper on every access; on a platform without that Java class the call
    /// fails.
    /// </summary>
    public static float screenScaleFactor
    {
        get
        {
            float scale = 1;
            scale = deviceInfo.CallStatic<float>("screenScaleFactor");
            return scale;
        }
    }


    public static void OpenAppSettings()
    {

    }


    /// <summary>
    /// Created in the static initializer, so it is first touched with the class.
    /// </summary>
    static AndroidJavaClass deviceInfo = new AndroidJavaClass("com.ralnolor.deviceinfo.HMDeviceInfo");
}
