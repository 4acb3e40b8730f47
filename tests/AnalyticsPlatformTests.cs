/*
 * Checks the analytics platform components against FB's recorded app events. Make builds each
 * platform on a new GameObject and initialises it. Events sent before Facebook finishes
 * initialising, a frame later, are dropped, and so are events missing from PlatformEvents.
 * Purchase events skip that filter. FilteredFbPlatform only adds a way to take an event type out
 * of PlatformEvents.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class AnalyticsPlatformTests : GameTest
{
    private class FilteredFbPlatform : FBPlatform
    {
        public void Untrack(AnalyticsEvents eventType) => PlatformEvents.Remove(eventType);
    }

    private static T Make<T>() where T : AnalyticsPlatform
    {
        var platform = new GameObject("analytics").AddComponent<T>();
        platform.Init();
        return platform;
    }

    [Fact]
    public void FBPlatform_DropsEventsUntilFbInitialised_ThenLogsWithParameters()
    {
        FBPlatform platform = Make<FBPlatform>();
        // Sent in the same frame as Init, before Facebook's initialisation has completed, so
        // nothing is logged.
        platform.SendEvent(AnalyticsEvents.MainScr_opened);
        Assert.Empty(FB.LoggedEvents);

        EngineLoop.RunFrame();
        platform.SendEvent(AnalyticsEvents.Image_opened);
        platform.SendEvent(AnalyticsEvents.Image_done, new Dictionary<string, object> { { "id", "pic1" } });

        Assert.Equal(new[] { "Image_opened", "Image_done" }, FB.LoggedEvents.ConvertAll(e => e.Name));
        Assert.Null(FB.LoggedEvents[0].Parameters);
        Assert.Equal("pic1", FB.LoggedEvents[1].Parameters["id"]);
    }

    [Fact]
    public void AnalyticsPlatform_EventNotInPlatformEvents_IsDropped()
    {
        FilteredFbPlatform platform = Make<FilteredFbPlatform>();
        EngineLoop.RunFrame();
        platform.Untrack(AnalyticsEvents.Zoom_done);

        platform.SendEvent(AnalyticsEvents.Zoom_done);
        // Both the plain overload and the overload with parameters are filtered out.
        platform.SendEvent(AnalyticsEvents.Zoom_done, new Dictionary<string, object>());
        platform.SendEvent(AnalyticsEvents.Save_success);

        Assert.Equal("Save_success", Assert.Single(FB.LoggedEvents).Name);
    }

    [Fact]
    public void FBPlatform_PurchaseEvents_BypassFilterWithPriceAsValue()
    {
        FilteredFbPlatform platform = Make<FilteredFbPlatform>();
        EngineLoop.RunFrame();
        foreach (AnalyticsEvents e in System.Enum.GetValues(typeof(AnalyticsEvents)))
        {
            platform.Untrack(e);
        }

        // Every event type is untracked, yet the cancel is logged: 4.99 becomes the value to sum
        // and the null third argument comes back as an empty fb_order_id.
        platform.SendCancelEvent(4.99f, "USD", null);

        LoggedAppEvent logged = Assert.Single(FB.LoggedEvents);
        Assert.Equal("Cancel", logged.Name);
        Assert.Equal(4.99f, logged.ValueToSum);
        Assert.Equal("", logged.Parameters["fb_order_id"]);
    }
}
