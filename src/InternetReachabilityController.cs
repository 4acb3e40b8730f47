/*
 * Polls Unity's reachability every frame and passes the new value to subscribers only when it
 * differs from the last one seen.
 */
using System;
using Assets.Scripts.Helper;
using UnityEngine;

// Tells subscribers when Application.internetReachability changes.
public class InternetReachabilityController : UnitySingleton<InternetReachabilityController>
{
    private Action<NetworkReachability> m_statusChanged;
    private NetworkReachability m_status;

    private void Awake()
    {
        // Seeds the last value so the starting state isn't reported as a change.
        m_status = Application.internetReachability;
    }

    private void Update()
    {
        if (m_status != Application.internetReachability)
        {
            m_status = Application.internetReachability;
            m_statusChanged.SafeInvoke(m_status);
        }
    }

    public void SubscribeToInternetStatusChange(Action<NetworkReachability> handler)
    {
        m_statusChanged += handler;
    }

    public void UnsubscribeFromInternetStatusChange(Action<NetworkReachability> handler)
    {
        m_statusChanged -= handler;
    }
}
