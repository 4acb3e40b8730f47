using UnityEngine;

// The screen's density as the device reports it: pixels per density-independent pixel (160 dpi is 1).
public static class ScreenToolWrapper
{
    public static float Density
    {
        get { return Screen.dpi / 160f; }
    }
}
