/*
 * Reports the safe area as the rectangle from 0,0 with width and height 1.
 */
using UnityEngine;

public class HMScreenSafeArea
{
    public static Rect GetScreenSafeRect()
    {
        return new Rect(0f, 0f, 1f, 1f);
    }
}
