/*
 * Tracks only the events whose enum value is at or above PURCHASE_START and forwards each one
 * through a static call on an Android Java class, passing the event name and its parameters as a
 * JSON string. Init must run first, because it creates both the event filter and the Java class
 * handle.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Firebase Analytics platform to track events for Google Analytics
/// </summary>
public class FirebasePlatform : AnalyticsPlatform
{
    /// <summary>
    /// Created in Init; while it is null, sends are silently skipped.
    /// </summary>
    private AndroidJavaClass m_androidFirebaseWrapper;

    public override void Init()
    {
        // process only events required for monetisation tests (>= PURCHASE_START)
        m_androidFirebaseWrapper = new AndroidJavaClass("com.my.FirebaseWrapper");
        var allEvents = System.Enum.GetValues(typeof(AnalyticsEvents));
        PlatformEvents = new List<AnalyticsEvents>();
        foreach (AnalyticsEvents eventType in allEvents)
        {
            // Compares underlying enum values, not declaration order.
            if (eventType >= AnalyticsEvents.PURCHASE_START)
            {
                PlatformEvents.Add(eventType);
            }
        }
    }

    protected override void SendEventInternal(AnalyticsEvents eventType)
    {
        // An empty dictionary still yields a JSON object ("{}"), so the Java method always
        // receives an object.
        var parameters = new Dictionary<string, object>();
        var jsonString = MiniJSON.Json.Serialize(parameters);
        if (m_androidFirebaseWrapper != null)
        {
            m_androidFirebaseWrapper.CallStatic("SendEventToFirebase", eventType.ToString(), jsonString);
        }
    }

    protected override void SendEventInternal(AnalyticsEvents eventType, Dictionary<string, object> parameters)
    {
        var jsonString = MiniJSON.Json.Serialize(parameters);
        if (m_androidFirebaseWrapper != null)
        {
            m_androidFirebaseWrapper.CallStatic("SendEventToFirebase", eventType.ToString(), jsonString);
        }
    }
}
