using UnityEngine;

public static class MySystemInfo
{
    // A tablet's shorter screen side is at least 600 density-independent pixels, as Android counts it.
    public static bool IsTablet
    {
        get { return Mathf.Min(Screen.width, Screen.height) / ScreenToolWrapper.Density >= 600f; }
    }
}
