using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;

using FB = Facebook.Unity.FB;

/// <summary>
/// FaceBook Analytics platform to track events for FaceBook Analytics
/// </summary>
public class FBPlatform : AnalyticsPlatform
{
    public override void Init()
    {
        base.Init();
        // base.Init must run first so PlatformEvents is filled before any SendEvent reaches the
        // filter.
        FB.Init();
    }

    protected override void SendEventInternal(AnalyticsEvents eventType)
    {
        // Events arriving before the SDK reports itself initialized are dropped, not queued.
        if (FB.IsInitialized)
        {
            FB.LogAppEvent(eventType.ToString());
        }    
    }

    protected override void SendEventInternal(AnalyticsEvents eventType, Dictionary<string, object> parameters)
    {
        if (FB.IsInitialized)
        {
            // The logged name is the enum member name, so renaming a member changes what the
            // service receives.
            string eventName = eventType.ToString();
            FB.LogAppEvent(eventName, parameters: parameters);
        }
    }
    
    /// <summary>
    /// Purchase event with failure status info.
    /// Failure status - means payment cancel
    /// </summary>
    public void SendCancelEvent(float price, string currency, string orderId)
    {
        // A null orderId becomes an empty string here only; the other purchase methods pass
        // orderId through unchanged.
        var parameters = new Dictionary<string, object>()
        {
            {"fb_currency", currency },
            {"fb_order_id", orderId ?? string.Empty }
        };
        // These purchase methods call FB directly, bypassing the PlatformEvents filter, so they
        // log even when SendEvent would not. The price is sent as the event's value to sum.
        FB.LogAppEvent("Cancel", price, parameters);
        Debug.Log($"FbEvent: Cancel [{price}, {currency}, {orderId}]");
    }
    
    // fb purchase events:
    // https://developers.facebook.com/docs/app-events/getting-started-app-events-android/#purchase
    // https://developers.facebook.com/docs/app-events/guides/subscription-events/
    
    /// <summary>
    /// When your app auto-subscribes a user (ensure a limited trial subscription period).
    /// Possible use: any limited types of subscription
    /// </summary>
    public void SendSubscribeEvent(float price, string currency, string orderId)
    {
        var parameters = new Dictionary<string, object>()
        {
            {"fb_currency", currency },
            {"fb_order_id", orderId}
        };
        FB.LogAppEvent("Subscribe", price, parameters);
        Debug.Log($"FbEvent: Subscribe [{price}, {currency}, {orderId}]");
    }
    
    /// <summary>
    /// Whenever your app starts a trial or introductory pricing period
    /// Possible use: interactive trial start with user info loading
    /// </summary>
    public void SendStartTrialEvent(float price, string currency, string orderId)
    {
        var parameters = new Dictionary<string, object>()
        {
            {"fb_currency", currency },
            {"fb_order_id", orderId}
        };
        FB.LogAppEvent("StartTrial", price, parameters);
        Debug.Log($"FbEvent: StartTrial [{price}, {currency}, {orderId}]");
    }

    /// <summary>
    /// Whenever your app processes a new recurring payment for a subscription
    /// Possible use: for server-to-server requests.
    /// </summary>
    public void SendRecurringPaymentEvent(float price, string currency, string orderId)
    {
        var parameters = new Dictionary<string, object>()
        {
            {"fb_currency", currency },
            {"fb_order_id", orderId}
        };
        FB.LogAppEvent("RecurringPayment", price, parameters);
        Debug.Log($"FbEvent: RecurringPayment [{price}, {currency}, {orderId}]");
    }
}
