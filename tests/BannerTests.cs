/*
 * Checks the top banner strip of the main menu: its order of banners, one dot per banner, the
 * automatic page switch, closing and opening the strip by dragging, and the events that change its
 * list. StartGame lets MainManager build the menu over 60 frames and keeps the strip and its
 * carousel. Ids reads the banners in strip order, and LitDot gives the index of the fully opaque
 * dot, or -1 when there is none. Tap first scrolls the carousel to the banner, so the tap lands on
 * a shown page.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Xunit;

public class BannerTests : GameTest
{
    private TopBannersController m_strip;
    private PositScrollRectInfinity m_carousel;

    private void StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(60);
        m_strip = UnityEngine.Object.FindObjectOfType<TopBannersController>();
        m_carousel = m_strip.GetComponentInChildren<PositScrollRectInfinity>();
    }

    private string[] Ids => m_strip.ActiveBanners.Select(b => b.BannerId).ToArray();

    private int LitDot => m_strip.Points.FindIndex(p => p.color.a == 1f);

    private void Tap(string id)
    {
        TopBanner banner = m_strip.ActiveBanners.First(b => b.BannerId == id);
        // SetIndex takes the banner's place in ActiveBanners, and the two frames let that page
        // move in before the tap.
        m_carousel.SetIndex(m_strip.ActiveBanners.IndexOf(banner));
        EngineLoop.RunFrames(2);
        PointerInput.Tap(banner.gameObject);
        EngineLoop.RunSeconds(0.5f);
    }

    [Fact]
    public void J12_StripSwitchesItselfFollowsTheListAndRunsBannerClicks()
    {
        StartGame();
        // Errors logged during start-up are counted here, so only later errors fail the test.
        int errors = Debug.Errors.Count;
        Assert.Equal(new[] { "daily", "sub", "fb_bonus", "other_app", "news" }, Ids);
        Assert.Equal(5, m_strip.Points.Count);
        Assert.Equal(0, LitDot);
        // 3.5 seconds is past one automatic switch, so the second banner and its dot become
        // current.
        EngineLoop.RunSeconds(3.5f);
        Assert.Equal("sub", m_carousel.CurrentBanner.BannerId);
        Assert.Equal(1, LitDot);

        GameObject list = UnityEngine.Object.FindObjectOfType<TopBannerScrolling>().gameObject;
        // Dragging the list up by 150 closes the strip, and a drag of 60 down opens it again.
        PointerInput.Drag(list, new Vector2(0f, 150f), 10);
        EngineLoop.RunSeconds(1f);
        Assert.True(m_strip.IsClosed);
        PointerInput.Drag(list, new Vector2(0f, -60f), 10);
        EngineLoop.RunSeconds(1f);
        Assert.True(m_strip.IsOpened);

        Tap("news");
        Tap("other_app");
        // The other app's analytics ping is a real request to this machine: its answer comes in real time.
        Assert.True(EngineLoop.RunUntil(() => Application.OpenedUrls.Count == 2));
        Assert.Equal(new[] { "http://localhost/news", "market://details?id=com.example.otherapp" }, Application.OpenedUrls);
        Tap("daily");
        Assert.Equal(DateTime.Today.ToString("yyyyMMdd") + "_daily", MainMenu.CurrentImageInfo.Id);
        Assert.Equal(errors, Debug.Errors.Count);
    }

    // Two banners are cloned into four pages round the carousel, with a dot each; the dots follow the pages.
    [Fact]
    public void ExactlyTwoBannersAreClonedAndLightTheirOwnDots()
    {
        StartGame();
        // The callback gets the loaded banners, and every banner but daily and news is made
        // inactive through its private field, so Reinit builds the strip from two banners.
        DataManager.Instance.GetBanners((updated, banners) =>
        {
            foreach (TopBanner banner in banners.Where(b => b.BannerId != "daily" && b.BannerId != "news"))
            {
                banner.Set("m_isActive", false);
            }
        });
        m_strip.Reinit();
        EngineLoop.RunFrames(5);
        // With two banners the carousel holds each one twice, but there are only two dots, and
        // they alternate 0, 1, 0, 1 across three switches.
        Assert.Equal(new[] { "daily", "news", "daily", "news" }, Ids);
        Assert.Equal(2, m_strip.Points.Count);
        var lit = new System.Collections.Generic.List<int> { LitDot };
        for (int i = 0; i < 3; i++)
        {
            EngineLoop.RunSeconds(3.5f);
            lit.Add(LitDot);
        }
        Assert.Equal(new[] { 0, 1, 0, 1 }, lit);
    }

    // No switch while a finger holds the carousel or the paywall is open; a subscription bought there takes the
    // subscription banner out of the strip.
    [Fact]
    public void AutoSwitchWaitsWhileDraggedAndWhileThePaywallIsOpen()
    {
        StartGame();
        GameObject daily = m_carousel.CurrentBanner.gameObject;
        Vector2 from = PointerInput.ScreenPoint(daily);
        PointerInput.Down(daily, from);
        PointerInput.Move(from + new Vector2(-10f, 0f));
        // The second move drags a full page to the left, so sub is shown while the finger still
        // holds, and the dot only follows after the release.
        PointerInput.Move(from + new Vector2(-710f, 0f));
        EngineLoop.RunSeconds(4f);
        Assert.Equal("sub", m_carousel.CurrentBanner.BannerId);
        Assert.Equal(0, LitDot);
        PointerInput.Up();
        EngineLoop.RunSeconds(1f);
        Assert.Equal(1, LitDot);

        Tap("sub");
        Assert.True(WindowManager.Instance.IsAnyInappWindow());
        // Seven seconds with the paywall open span two switch periods, and no switch happens.
        EngineLoop.RunSeconds(7f);
        Assert.Equal("sub", m_carousel.CurrentBanner.BannerId);
        PointerInput.Tap(UnityEngine.Object.FindObjectOfType<TrialInappsWindow>().transform.Find("SubscribeButton").gameObject);
        // Marking the subscription owned after the tap closes the window and removes the sub
        // banner, which leaves four banners and four dots.
        StandInStore.MarkOwned("one_week_subscription");
        EngineLoop.RunSeconds(1f);
        Assert.False(WindowManager.Instance.IsAnyInappWindow());
        Assert.Equal(new[] { "daily", "fb_bonus", "other_app", "news" }, Ids);
        Assert.Equal(4, m_strip.Points.Count);
    }

    // Opening the banner's bonus pack takes it out; a reload of the banner data builds the same strip again.
    [Fact]
    public void BonusUnlockAndBannerReloadRebuildTheStrip()
    {
        StartGame();
        // Posted to run on the loop's next frame. The link opens the sea pack, and fb_bonus leaves
        // the strip.
        EngineLoop.Post(() => GameObject.Find("NotificationsAndDeepLinksReceiver").SendMessage("OnOpenWithUrl", "pixelart://bonus?pack=bonus_pack_sea"));
        EngineLoop.RunFrames(5);
        Assert.Equal(new[] { "daily", "sub", "other_app", "news" }, Ids);
        // The reload, with true as its second argument, gives the same four banners, and the
        // container holds only four pages rather than the old ones as well.
        DataManager.Instance.GetBanners((updated, banners) => { }, true);
        EngineLoop.RunFrames(5);
        Assert.Equal(new[] { "daily", "sub", "other_app", "news" }, Ids);
        Assert.Equal(4, m_strip.Points.Count);
        Assert.Equal(4, m_strip.TopBannerContainer.childCount);
    }
}
