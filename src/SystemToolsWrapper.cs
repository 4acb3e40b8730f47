/*
 * Wraps static calls into an Android plugin class for locale, instance id, modification checks,
 * other apps, write permission, app size and status bar style. Each call builds a fresh
 * AndroidJavaClass and disposes it, so no Java handle is kept between calls. The API level is read
 * directly from Android's Build.VERSION.
 */
using System.Globalization;
using UnityEngine;

// The device's system tools plugin, reached through its Java class.
public static class SystemToolsWrapper
{
    private const string PluginClass = "com.my.SystemToolsWrapper";

    public enum StatusBarStyle
    {
        Default,
        LightContent,
        DarkContent
    }

    public enum StatusBarStyleProxy
    {
        DEFAULT,
        LIGHT_CONTENT
    }

    public static int GetAndroidApiLevel()
    {
        using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
        {
            // Android's SDK_INT, the platform's API level.
            return version.GetStatic<int>("SDK_INT");
        }
    }

    // "en-US" style; the system culture when the device gives none.
    public static string GetLocale()
    {
        return CallPlugin<string>("getLocale") ?? CultureInfo.CurrentCulture.Name;
    }

    public static string GetInstanceId()
    {
        // Falls back to Unity's device identifier when the plugin returns null.
        return CallPlugin<string>("getInstanceId") ?? SystemInfo.deviceUniqueIdentifier;
    }

    public static bool CheckModificationPlayerPrefs()
    {
        return CallPlugin<bool>("checkModificationPlayerPrefs");
    }

    public static bool CheckModificationManifest()
    {
        return CallPlugin<bool>("checkModificationManifest");
    }

    public static bool IsOtherAppInstalled(string appId)
    {
        return CallPlugin<bool>("isOtherAppInstalled", appId);
    }

    public static void OpenOtherApp(string appId)
    {
        CallPlugin("openOtherApp", appId);
    }

    public static bool CheckWritePermission()
    {
        return CallPlugin<bool>("checkWritePermission");
    }

    public static void RequestWritePermission()
    {
        CallPlugin("requestWritePermission");
    }

    public static long GetAppSize(bool withData)
    {
        return CallPlugin<long>("getAppSize", withData);
    }

    public static void SetStatusBarStyle(StatusBarStyle style)
    {
        // Sent as the enum's number: Default 0, LightContent 1, DarkContent 2.
        CallPlugin("setStatusBarStyle", (int)style);
    }

    public static void SetStatusBarStyle(StatusBarStyleProxy style)
    {
        // DEFAULT maps to Default and any other value to LightContent.
        SetStatusBarStyle(style == StatusBarStyleProxy.DEFAULT ? StatusBarStyle.Default : StatusBarStyle.LightContent);
    }

    private static T CallPlugin<T>(string method, params object[] args)
    {
        using (var plugin = new AndroidJavaClass(PluginClass))
        {
            // Disposing the class after one call releases its Java reference.
            return plugin.CallStatic<T>(method, args);
        }
    }

    private static void CallPlugin(string method, params object[] args)
    {
        using (var plugin = new AndroidJavaClass(PluginClass))
        {
            plugin.CallStatic(method, args);
        }
    }
}
