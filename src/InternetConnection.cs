/*
 * True unless Unity reports no reachability at all; a carrier or local network counts.
 */
using UnityEngine;

public static class InternetConnection
{
    public static bool IsAvailable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
