// Stand-in for the UniAndroidPermission plugin: Android runtime permissions, granted or denied by GrantRequests; a grant is kept as a file in the data folder, as the device keeps it across restarts.
using System;
using System.IO;
using PublicEnums;
using UnityEngine;

namespace PublicEnums
{
    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE
    }
}

public static class UniAndroidPermission
{
    // The user's answer to the next requests (stand-in only).
    public static bool GrantRequests { get; set; } = true;

    public static bool IsPermitted(AndroidPermission permission)
    {
        return File.Exists(GrantFile(permission));
    }

    // The answer comes back on the next frame, as from the device's dialog.
    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        bool granted = GrantRequests;
        EngineLoop.Post(() =>
        {
            if (granted)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(GrantFile(permission)));
                File.WriteAllText(GrantFile(permission), string.Empty);
                onAllow?.Invoke();
            }
            else
            {
                onDeny?.Invoke();
            }
        });
    }

    private static string GrantFile(AndroidPermission permission)
    {
        return Path.Combine(Application.persistentDataPath, "UniAndroidPermission", permission.ToString());
    }
}
