/*
 * Reads the screen scale factor from a static method of an Android Java class opened once in a
 * static field.
 */
using UnityEngine;

public class HMDeviceInfo : MonoBehaviour
{
    public static float screenScaleFactor
    {
        get
        {
            return deviceInfo.CallStatic<float>("screenScaleFactor");
        }
    }


    public static void OpenAppSettings()
    {

    }


    static AndroidJavaClass deviceInfo = new AndroidJavaClass("com.ralnolor.deviceinfo.HMDeviceInfo");
}
