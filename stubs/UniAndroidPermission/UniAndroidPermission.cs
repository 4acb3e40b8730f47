// Stand-in for the UniAndroidPermission plugin (UniAndroidPermission, PublicEnums.AndroidPermission): the device's
// permission dialog is answered "allow" on the next frame and the grant is kept until EngineLoop.Reset.
using System;
using System.Collections.Generic;
using PublicEnums;
using UnityEngine;

namespace PublicEnums
{
    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE,
        READ_EXTERNAL_STORAGE,
        CAMERA
    }
}

public static class UniAndroidPermission
{
    private static readonly HashSet<AndroidPermission> s_granted = new HashSet<AndroidPermission>();

    static UniAndroidPermission()
    {
        EngineLoop.Resetting += s_granted.Clear;
    }

    public static bool IsPermitted(AndroidPermission permission)
    {
        return s_granted.Contains(permission);
    }

    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        EngineLoop.Post(() =>
        {
            s_granted.Add(permission);
            onAllow?.Invoke();
        });
    }
}
