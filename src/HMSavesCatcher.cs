/*
 * GetSaves always returns null, so callers get no saved data.
 */
using UnityEngine;
using UnityEngine.Android;

public class HMSavesCatcher
{
    public static string GetSaves()
    {
        return null;
    }

    public static void ResetSaves()
    {
    }
}
