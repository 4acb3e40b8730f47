using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Base class for different analytic platforms, as fb, google analytics
/// </summary>
public abstract class AnalyticsPlatform : MonoBehaviour
{
    /// <summary>
    /// Null until Init runs, so SendEvent before Init throws; derived classes may replace the whole
    /// list.
    /// </summary>
    protected List<AnalyticsEvents> PlatformEvents { get; set; }

    /// <summary>
    /// Common initialization for platform
    /// </summary>
    public virtual void Init()
    {
        // by default we track all events
        PlatformEvents = System.Enum.GetValues(typeof(AnalyticsEvents)).OfType<AnalyticsEvents>().ToList();
    }

    /// <summary>
    /// Send analytics event in platform analytics
    /// </summary>
    /// <param name="eventType"></param>
    public void SendEvent(AnalyticsEvents eventType)
    {
        // Events missing from PlatformEvents are dropped silently, so a subclass opts out of an
        // event by leaving it out of the list.
        if (!PlatformEvents.Contains(eventType))
        {
            return;
        }

        SendEventInternal(eventType);
    }

    /// <summary>
    /// Send analytics event in platform analytics
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="parameters"></param>
    public void SendEvent(AnalyticsEvents eventType, Dictionary<string, object> parameters)
    {
        // Same filter as the parameterless overload; the parameters are never inspected when the
        // event is dropped.
        if (!PlatformEvents.Contains(eventType))
        {
            return;
        }
        
        SendEventInternal(eventType, parameters);
    }

    /// <summary>
    /// Send analytics event in platform analytics
    /// </summary>
    /// <param name="eventType"></param>
    protected abstract void SendEventInternal(AnalyticsEvents eventType);
    
    protected void Log(AnalyticsEvents eventType, Dictionary<string, object> parameters)
    {
    }
    
    /// <summary>
    /// Send analytics event in platform analytics
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="parameters"></param>
    protected abstract void SendEventInternal(AnalyticsEvents eventType, Dictionary<string, object> parameters);
}
