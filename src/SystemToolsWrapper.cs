using UnityEngine;

// The device's system tools plugin, reached through its Java class.
public static class SystemToolsWrapper
{
    public static int GetAndroidApiLevel()
    {
        using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            return version.GetStatic<int>("SDK_INT");
        }
    }
}
