/*
 * Tests the store and ad wrappers: IAPWrapper purchases, restores and failures, and
 * CalroRexPluginWrapper's A/B group mapping and banner calls, read back from the Android calls
 * that AndroidJavaObject records. Native callbacks are replayed as SendMessage calls posted to the
 * engine loop, and a purchase completes once StandInStore.MarkOwned marks its product owned. The
 * second class starts the whole game and checks ads across screens. These cover the badge on the
 * colouring screen, a promo reward, the banner room on a tablet, a window that hides the banner,
 * and a subscription that clears locks, banners and banner room.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using CalroRex;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PurchasesAdsTests : GameTest
{
    /// <summary>
    /// Every purchase reported through OnPurchase, in order; restores add to it too.
    /// </summary>
    private readonly List<SubscriptionType> m_purchases = new List<SubscriptionType>();

    private IAPWrapper StartStore()
    {
        var iap = new GameObject("IAPWrapper").AddComponent<IAPWrapper>();
        iap.OnPurchase += (ok, type) => m_purchases.Add(type);
        iap.Init();
        // RunUntil waits on the static Ready flag, so callers get a store that can sell.
        EngineLoop.RunUntil(() => IAPWrapper.Ready);
        return iap;
    }

    [Fact]
    public void J14_PurchaseUnpaidFailsPaidUnlocksAndRestores()
    {
        IAPWrapper iap = StartStore();
        var results = new List<string>();
        // With no product marked owned, the buy reports UserCancelled, and neither NoAds nor
        // OnPurchase changes.
        iap.BuyProduct(SubscriptionType.remove_ads, "test", (ok, type, reason) => results.Add(ok + " " + type + " " + reason));
        EngineLoop.RunFrames(2);

        Assert.Equal(new[] { "False remove_ads UserCancelled" }, results);
        Assert.False(iap.NoAds);
        Assert.Empty(m_purchases);

        iap.BuyProduct(SubscriptionType.one_month_subscription, "test", (ok, type, reason) => results.Add(ok + " " + type));
        // Marking the subscription owned after the buy call completes it, and the subscription
        // turns NoAds on too.
        StandInStore.MarkOwned("one_month_subscription");
        EngineLoop.RunFrames(2);

        Assert.Equal("True one_month_subscription", results[1]);
        Assert.True(iap.Subscribed);
        Assert.True(iap.NoAds);
        Assert.Equal(new[] { SubscriptionType.one_month_subscription }, m_purchases);

        bool restored = false;
        // Restore reports success and raises OnPurchase again for the owned subscription, which
        // makes two entries.
        iap.RestorePurchases(ok => restored = ok);
        EngineLoop.RunFrames(2);

        Assert.True(restored);
        Assert.Equal(2, m_purchases.Count);
    }

    [Fact]
    public void NoAdsSettingAloneUnlocksNothing()
    {
        // The saved setting alone must not turn NoAds on; only an owned product does.
        AppData.NoAds = true;
        IAPWrapper iap = StartStore();

        Assert.False(iap.NoAds);
        Assert.False(iap.Subscribed);
    }

    [Fact]
    public void StoreLinkForUnknownProductFailsAndBuyBeforeReadyFails()
    {
        var iap = new GameObject("IAPWrapper").AddComponent<IAPWrapper>();
        PurchaseFailureReason early = PurchaseFailureReason.Unknown;
        // Before Init, BuyProduct answers at once with PurchasingUnavailable, without running any
        // frames.
        iap.BuyProduct(SubscriptionType.remove_ads, "start", (ok, type, reason) => early = reason);
        Assert.Equal(PurchaseFailureReason.PurchasingUnavailable, early);

        iap.Init();
        EngineLoop.RunUntil(() => IAPWrapper.Ready);
        PurchaseFailureReason unknown = PurchaseFailureReason.Unknown;
        // A store id the store does not know fails with ProductUnavailable.
        iap.BuyProductStoreSpecific("no_such_product", "start", (ok, type, reason) => unknown = reason);
        Assert.Equal(PurchaseFailureReason.ProductUnavailable, unknown);
    }

    private static string LastAdsCall()
    {
        // The last recorded Android call on the ads plugin class.
        return AndroidJavaObject.Calls.Last(c => c.StartsWith(CalroRexNative.ClassName));
    }

    // The plugin's UnitySendMessage: the device posts it to the main thread, to the object it names.
    private static void Native(string method)
    {
        EngineLoop.Post(() => GameObject.Find("CalroRexPluginWrapper").SendMessage(method, ""));
        EngineLoop.RunFrame();
    }

    private CalroRexPluginWrapper StartAds()
    {
        StartStore();
        CalroRexPluginWrapper.Instance.Init();
        new GameObject("AdsWrapper").AddComponent<AdsWrapper>();
        EngineLoop.RunFrame();
        return CalroRexPluginWrapper.Instance;
    }

    [Fact]
    public void J15_AbStringsMapToGroups()
    {
        CalroRexPluginWrapper ads = StartAds();
        // Undefined before any group is assigned, and again for a string that names no group. The
        // hard string is expected to give Rewarded_yes_content_medium_no1screen.
        Assert.Equal(ABTestGroup.Undefined, ads.GetAbTestGroup());

        CalroRexNative.AssignGroup("EbGetAbTestGroup", "rewarded_no_content_easy");
        Assert.Equal(ABTestGroup.RewardedNo_ContentEasy, ads.GetAbTestGroup());
        CalroRexNative.AssignGroup("EbGetAbTestGroup", "rewarded_no_content_hard");
        Assert.Equal(ABTestGroup.Rewarded_yes_content_medium_no1screen, ads.GetAbTestGroup());
        CalroRexNative.AssignGroup("EbGetAbTestGroup", "not_a_group");
        Assert.Equal(ABTestGroup.Undefined, ads.GetAbTestGroup());
    }

    [Fact]
    public void J15_RewardedVideoCallbacksArriveAsNativeMessages()
    {
        CalroRexPluginWrapper ads = StartAds();
        // After start the banner shows; the rewarded video hides it while on screen and shows it
        // again as it goes.
        Assert.Equal(CalroRexNative.ClassName + ".ShowBanner", LastAdsCall());
        var results = new List<bool>();
        ads.ShowRewardedVideo("icon", ok => results.Add(ok));

        Native("OnRewardedDidAppear");
        Assert.Equal(CalroRexNative.ClassName + ".HideBanner", LastAdsCall());
        // OnGetReward before the disappear makes the callback report true, and only once.
        Native("OnGetReward");
        Native("OnRewardedWillDisappear");

        Assert.Equal(new[] { true }, results);
        Assert.Equal(CalroRexNative.ClassName + ".ShowBanner", LastAdsCall());
    }

    [Fact]
    public void InterstitialHidesBannerUntilItCloses()
    {
        StartAds();
        // Both pairs of interstitial callbacks hide the banner on show and show it on hide, with
        // no error logged.
        Native("OnInterShow");
        Assert.Equal(CalroRexNative.ClassName + ".HideBanner", LastAdsCall());
        Native("OnInterHide");

        Assert.Equal(CalroRexNative.ClassName + ".ShowBanner", LastAdsCall());
        Native("OnInterDidAppear");
        Assert.Equal(CalroRexNative.ClassName + ".HideBanner", LastAdsCall());
        Native("OnInterDidDisappear");
        Assert.Equal(CalroRexNative.ClassName + ".ShowBanner", LastAdsCall());
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void NoAdsPurchaseRemovesBanner()
    {
        StartAds();
        // Owning remove_ads while running hides the banner and also calls EnableInterCache.
        StandInStore.MarkOwned("remove_ads");
        EngineLoop.RunFrame();

        Assert.Equal(CalroRexNative.ClassName + ".HideBanner", LastAdsCall());
        Assert.Contains(CalroRexNative.ClassName + ".EnableInterCache", AndroidJavaObject.Calls);
    }
}

public class PurchasesAdsGameTests : GameTest
{
    private static void StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
    }

    /// <summary>
    /// Plays a plugin callback with its argument, like Native in the class above.
    /// </summary>
    private static void Ads(string method, string arg = "")
    {
        EngineLoop.Post(() => GameObject.Find("CalroRexPluginWrapper").SendMessage(method, arg));
        EngineLoop.RunFrame();
    }

    private static GameObject Tile(string id)
    {
        // Library tiles sit in NewView's inner scroll content; the tile's Image is passed through
        // InView.
        return InView(GameObject.Find("Canvas/MainMenu/Pages/LibraryPage/Scroll/Viewport/Content/Views/NewView/Scroll/Viewport/Content")
            .GetComponentsInChildren<NewViewElement>().First(e => e.ViewableInfo.Id == id).transform.Find("Image").gameObject);
    }

    [Fact]
    public void J15_BadgeClickPlaysRewardedVideo_PromoWindowCreditsLassos()
    {
        StartGame();
        PointerInput.Tap(Tile("20250324_spiral"));
        EngineLoop.RunFrames(10);
        // The lasso button shows once the tile has opened the colouring screen.
        Assert.NotNull(GameObject.Find("lasso_button"));

        // A badge click with a reward of 3 plays a rewarded video; after the reward, the promo
        // window lets the player pick lassos and collect.
        Ads("EABadgeClick", "{\"reward\":3}");
        Assert.Contains(CalroRexNative.ClassName + ".ShowVideo", AndroidJavaObject.Calls);
        Ads("OnRewardedDidAppear");
        Ads("OnGetReward");
        Ads("OnRewardedWillDisappear");
        PointerInput.Tap(GameObject.Find("Canvas/PromoBoostWindow/Content/LassoButton"));
        PointerInput.Tap(GameObject.Find("Canvas/PromoBoostWindow/Content/CollectButton"));
        EngineLoop.RunFrames(60);

        // All three go to lassos, none to bombs, and the window closes.
        Assert.Equal(3, WorkbookModel.Instance.SpecBoostersModel.Lassos);
        Assert.Equal(0, WorkbookModel.Instance.SpecBoostersModel.Bombs);
        Assert.Null(GameObject.Find("Canvas/PromoBoostWindow"));
    }

    // The colouring screen is the workbook scene (2D) or the game scene (3D): the badge shows on it, not under a popup, and ends as the menu comes back.
    [Fact]
    public void ColouringScreenStartsTheBadge_LeavingEndsIt_MenuAfterAWinShowsTheBanner()
    {
        StartGame();
        // Each image opens and leaves the colouring screen once, and the last onGame call must go
        // from start to end.
        foreach (string id in new[] { "20251201_fox", "20251103_sun" })
        {
            PointerInput.Tap(Tile(id));
            EngineLoop.RunFrames(10);
            if (id == "20251201_fox")
            {
                // The first colouring screen opens the tutorial over it: the badge starts once it closes.
                Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains(".onGameStart"));
                PointerInput.Tap(PointerInput.ScreenPoint(GameObject.Find("Canvas/TutorialWindow/CloseButton")));
                EngineLoop.RunFrames(10);
            }
            // The last of the onGameStart and onGameEnd calls tells whether the badge is on.
            Assert.Equal(CalroRexNative.ClassName + ".onGameStart", AndroidJavaObject.Calls.Last(c => c.Contains(".onGame")));
            PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/BackButton"));
            EngineLoop.RunFrames(10);
            Assert.Equal(CalroRexNative.ClassName + ".onGameEnd", AndroidJavaObject.Calls.Last(c => c.Contains(".onGame")));
        }

        // The share window after the win hides the badge, and its Close leaves without showing it again; back in the
        // menu the ad banner that the win hid shows again.
        PointerInput.Tap(Tile("20251201_fox"));
        // Winning opens the share window, which ends the badge; shown counts the starts up to that
        // point.
        EngineLoop.RunFrames(10);
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/ShareWindow") != null);
        int shown = AndroidJavaObject.Calls.Count(c => c.Contains(".onGameStart"));
        Assert.Equal(CalroRexNative.ClassName + ".onGameEnd", AndroidJavaObject.Calls.Last(c => c.Contains(".onGame")));
        PointerInput.Tap(GameObject.Find("Canvas/ShareWindow/CloseButton"));
        EngineLoop.RunFrames(10);
        // Closing the share window adds no onGameStart, and the last banner call is ShowBanner.
        Assert.Equal(shown, AndroidJavaObject.Calls.Count(c => c.Contains(".onGameStart")));
        Assert.Equal(CalroRexNative.ClassName + ".ShowBanner", AndroidJavaObject.Calls.Last(c => c.EndsWith("Banner")));
    }

    // On a tablet the ad banner's room is 90 density pixels high (the device's 440 dpi), and the menu's layout is told of it.
    [Fact]
    public void BannerSpaceOnATabletTakesTheTabletHeightInTheLayout()
    {
        // A tablet screen size; the finally puts back 1080×1920 for the tests after.
        Screen.SetResolution(2048, 2732, true);
        try
        {
            StartGame();
            var space = (RectTransform)GameObject.Find("Canvas/MainMenu/BannerSpace").transform;
            float canvas = ((RectTransform)GameObject.Find("Canvas").transform).rect.height;
            // 90 × 440 / 160 = 247.5 screen pixels, scaled by canvas height over screen height; a
            // canvas 1366 high on the 2732-pixel screen would give 123.75. Compared to two
            // decimals.
            Assert.Equal(90f * 440f / 160f * canvas / Screen.height, space.sizeDelta.y, 2);
            // The layout element's preferred height must match, so the menu layout leaves that
            // room.
            Assert.Equal(space.sizeDelta.y, space.GetComponent<LayoutElement>().preferredHeight);
        }
        finally
        {
            Screen.SetResolution(1080, 1920, true);
        }
    }

    // The bonus link's window turns the ad banner off while it is open; closing it shows the banner again.
    [Fact]
    public void WindowWithoutBannerHidesItUntilClosed()
    {
        StartGame();
        string Banner() => AndroidJavaObject.Calls.Last(c => c.EndsWith("Banner"));
        Assert.Equal(CalroRexNative.ClassName + ".ShowBanner", Banner());
        // The bonus link reaches the receiver as the app's open-with-URL message, and the unlock
        // window it opens hides the banner.
        EngineLoop.Post(() => GameObject.Find("NotificationsAndDeepLinksReceiver").SendMessage("OnOpenWithUrl", "colorbox://bonus?pack=bonus_pack_winter"));
        EngineLoop.RunFrames(10);
        Assert.Equal(CalroRexNative.ClassName + ".HideBanner", Banner());

        PointerInput.Tap(GameObject.Find("Canvas/UnlockBonusWindow/CloseButton"));
        EngineLoop.RunFrames(10);
        Assert.Equal(CalroRexNative.ClassName + ".ShowBanner", Banner());
    }

    [Fact]
    public void J14_BannerPaywallStaysUnpaid_OwnedSubscriptionRefreshesLocksBannersAndSpace()
    {
        // The hard group is assigned before the start, so the menu starts with banner room and a
        // locked harbor tile.
        CalroRexNative.AssignGroup("EbGetAbTestGroup", "rewarded_no_content_hard");
        StartGame();
        GameObject locked = Tile("20250113_harbor").transform.parent.Find("Locked").gameObject;
        var space = (RectTransform)GameObject.Find("Canvas/MainMenu/BannerSpace").transform;
        Assert.True(space.sizeDelta.y > 0f);
        var strip = Object.FindObjectOfType<TopBannersController>();
        // The strip is scrolled to index 1, and the tap on that banner opens the TrialInappsWindow
        // used below.
        strip.GetComponentInChildren<PositScrollRectInfinity>().SetIndex(1);
        EngineLoop.RunFrames(2);
        PointerInput.Tap(strip.ActiveBanners[1].gameObject);
        EngineLoop.RunFrames(20);

        // A subscribe with no owned product leaves the window open and the tile locked.
        PointerInput.Tap(GameObject.Find("Canvas/TrialInappsWindow/SubscribeButton"));
        EngineLoop.RunFrames(20);
        Assert.NotNull(GameObject.Find("Canvas/TrialInappsWindow"));
        Assert.True(locked.activeSelf);

        PointerInput.Tap(GameObject.Find("Canvas/TrialInappsWindow/SubscribeButton"));
        // Marked owned after the second subscribe, the weekly subscription closes the window,
        // unlocks the tile, takes the subscription banner out of the strip and sets the banner
        // room to zero.
        StandInStore.MarkOwned("one_week_subscription");
        EngineLoop.RunFrames(20);

        Assert.Null(GameObject.Find("Canvas/TrialInappsWindow"));
        Assert.False(locked.activeSelf);
        Assert.DoesNotContain(strip.ActiveBanners, b => b is TopBannerSubscription);
        Assert.Equal(0f, space.sizeDelta.y);
    }
}
