/*
 * Drives deep links and push notifications end to end. MainManager starts the game, then native
 * callbacks are posted to the NotificationsAndDeepLinksReceiver object as SendMessage calls. The
 * tests then check unlocked bonuses, cloud settings, windows, store state, analytics events and
 * the calls made to Android Java objects. Native runs each message on the engine loop and then
 * advances twenty frames, so a link's windows and saves are in place before the checks.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Xunit;
using ZendeskSDK;

public class DeepLinksTests : GameTest
{
    public DeepLinksTests()
    {
        // Set in the constructor, so every test starts with Icon as the launch source; the push
        // test expects a push to replace it.
        StartSessionEventParam.LoadByParam = StartSessionEventParam.LoadBy.Icon;
    }

    private static void StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        // Thirty frames let the start build the canvas, the menu and the receiver before any link
        // arrives.
        EngineLoop.RunFrames(30);
    }

    private static void Native(string method, string arg)
    {
        // Posted onto the loop rather than sent at once, so the receiver gets the message inside a
        // frame, as it would from native code.
        EngineLoop.Post(() => GameObject.Find("NotificationsAndDeepLinksReceiver").SendMessage(method, arg));
        EngineLoop.RunFrames(20);
    }

    private static string Date(int days)
    {
        // Today offset by days, in yyyyMMdd, the form exp_date takes. For example, -1 gives
        // yesterday.
        return DateTime.Today.AddDays(days).ToString("yyyyMMdd");
    }

    private string CloudSettings()
    {
        // Returns an empty string when no cloud copy exists, so a Contains check fails instead of
        // throwing.
        string path = Path.Combine(DataPath, "SavedGamesCloud", "settings.sav");
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    [Fact]
    public void J13_BonusLinkUnlocksOnceBeforeItsDate_SavesToCloud_WindowLeadsToBonusTab()
    {
        // Set before the start, ahead of the cloud settings check below.
        AppData.GPServiceEnable = true;
        StartGame();
        // Counted after the start, so the final check only catches errors raised by the links.
        int errors = Debug.Errors.Count;

        // An exp_date of yesterday means the link has expired: nothing is unlocked and no window
        // opens.
        Native("OnOpenWithUrl", "colorbox://bonus?pack=bonus_pack_winter&exp_date=" + Date(-1));
        Assert.DoesNotContain("bonus_pack_winter", AppData.OpenedBonuses);
        Assert.Null(GameObject.Find("Canvas/UnlockBonusWindow"));

        // An exp_date of today is still valid. The repeat link without a date finds the pack
        // already open, so only one window exists.
        Native("OnOpenWithUrl", "colorbox://bonus?pack=bonus_pack_winter&exp_date=" + Date(0));
        Native("OnOpenWithUrl", "colorbox://bonus?pack=bonus_pack_winter");
        Assert.Contains("bonus_pack_winter", AppData.OpenedBonuses);
        Assert.Contains("bonus_pack_winter", CloudSettings());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UnlockBonusWindow>());
        Assert.Equal("Bonus pack Winter is unlocked!", GameObject.Find("Canvas/UnlockBonusWindow/Text").GetComponent<UnityEngine.UI.Text>().text);

        // This button closes the window and switches the main menu to its Bonus page.
        PointerInput.Tap(GameObject.Find("Canvas/UnlockBonusWindow/GoToLibraryButton"));
        EngineLoop.RunFrames(30);

        Assert.Null(GameObject.Find("Canvas/UnlockBonusWindow"));
        Assert.Equal(MainMenuPage.Bonus, UnityEngine.Object.FindObjectOfType<MainMenu>().MenuPage);
        Assert.True(UnityEngine.Object.FindObjectOfType<BonusView>().isActiveAndEnabled);
        Assert.Equal(errors, Debug.Errors.Count);
    }

    // Over the colouring screen the window's OK leaves it as its Back does, the work kept, for the menu's Bonus tab.
    [Fact]
    public void BonusLinkOverColouringScreen_OkLeavesItWithItsWork_ForTheBonusTab()
    {
        StartGame();
        Transform tiles = GameObject.Find("Canvas/MainMenu/Pages/LibraryPage/Scroll/Viewport/Content/Views/NewView/Scroll/Viewport/Content").transform;
        // The second tile of the New list opens a picture. The tutorial is closed and the picture
        // tapped, so there is a work to keep.
        PointerInput.Tap(tiles.GetChild(1).Find("Image").gameObject);
        EngineLoop.RunFrames(20);
        PointerInput.Tap(GameObject.Find("Canvas/TutorialWindow/CloseButton"));
        EngineLoop.RunFrames(20);
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        // The link arrives while the workbook is still open.
        Native("OnOpenWithUrl", "colorbox://bonus?pack=bonus_pack_winter");
        PointerInput.Tap(GameObject.Find("Canvas/UnlockBonusWindow/GoToLibraryButton"));
        EngineLoop.RunFrames(30);

        Assert.Null(GameObject.Find("Canvas/Workbook"));
        Assert.Null(GameObject.Find("Canvas/UnlockBonusWindow"));
        // Exactly one saved work: leaving through the window saved the work the tap made.
        Assert.Single(MainManager.Instance.SavedWorksList.GetSavedWorkInfos());
        Assert.True(UnityEngine.Object.FindObjectOfType<BonusView>().isActiveAndEnabled);
    }

    // A picture link unlocks only its picture (the pack is kept as "pack#"); the window speaks of the picture.
    [Fact]
    public void PictureLinkUnlocksThePictureOnce_LinkWithoutIdUnlocksNothing()
    {
        StartGame();
        // With no id parameter, the link unlocks nothing, not even the pack.
        Native("OnOpenWithUrl", "colorbox://bonus_image?pack=bonus_pack_sea");
        Assert.Empty(AppData.OpenedBonuses);

        Native("OnOpenWithUrl", "colorbox://bonus_image?pack=bonus_pack_sea&id=20250701_shell");
        // Sent twice, yet the lists below hold each entry once and only one window exists.
        Native("OnOpenWithUrl", "colorbox://bonus_image?pack=bonus_pack_sea&id=20250701_shell");

        Assert.Equal(new[] { "20250701_shell" }, AppData.OpenedBonusPictures);
        Assert.Equal(new[] { "bonus_pack_sea#" }, AppData.OpenedBonuses);
        Assert.Equal("A bonus picture is unlocked!", Assert.Single(UnityEngine.Object.FindObjectsOfType<UnlockBonusWindow>())
            .transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
    }

    // The store answers unpaid unless the test pays while its sheet is up; a push opens its ticket and is the
    // launch source that the session start reports.
    [Fact]
    public void InAppLinkReachesStoreUnpaid_PushOpensTicketAndIsTheLaunchSource()
    {
        StartGame();
        Native("OnOpenPushNotification", "ticket7");
        // The ticket id is the second argument of the last OpenTicket call made through Android
        // Java.
        Assert.Equal("ticket7", AndroidJavaObject.CallArguments[AndroidJavaObject.Calls.LastIndexOf("com.my.ZendeskWrapper.OpenTicket")][1]);
        // Store links for remove_ads with an ad id, and for a monthly subscription. With nothing
        // paid, both stay unbought and no purchase_from_ad event is logged.
        Native("OnOpenWithUrl", "colorbox://main?inapp=remove_ads&adid=ad7");
        Native("OnOpenWithUrl", "colorbox://pixelartsubmonth");
        Assert.False(IAPWrapper.Instance.NoAds);
        Assert.False(IAPWrapper.Instance.Subscribed);
        Assert.DoesNotContain(FB.LoggedEvents, e => e.Name == "purchase_from_ad");

        // The link is posted first and the ownership after it, so the purchase this link starts
        // gets paid. Five seconds let the store answer.
        EngineLoop.Post(() => GameObject.Find("NotificationsAndDeepLinksReceiver").SendMessage("OnOpenWithUrl", "colorbox://main?inapp=remove_ads&adid=ad7"));
        EngineLoop.Post(() => StandInStore.MarkOwned("remove_ads"));
        EngineLoop.RunSeconds(5f);

        // The ad id from the link is reported as ad_id on the purchase event.
        Assert.Equal("ad7", FB.LoggedEvents.Single(e => e.Name == "purchase_from_ad").Parameters["ad_id"]);
        Assert.True(IAPWrapper.Instance.NoAds);
        // Single: the session start is logged once, with Push as its source.
        Assert.Equal("Push", FB.LoggedEvents.Single(e => e.Name == "session_start_device").Parameters["load_by"]);
    }

    // With no A/B group given the paywall link opens its window and the banner space has its height; the easy group gets no paywall.
    [Fact]
    public void PaywallLinkOpensWithNoGroup_BannerSpaceSized_EasyGroupGetsNone()
    {
        StartGame();
        // No A/B group is assigned yet, so the paywall window opens.
        Native("OnOpenWithUrl", "colorbox://pixelartsubscreen");
        Assert.True(((RectTransform)GameObject.Find("Canvas/MainMenu/BannerSpace").transform).sizeDelta.y > 0f);
        PointerInput.Tap(GameObject.Find("Canvas/TrialInappsWindow/CloseButton"));
        EngineLoop.RunFrames(30);
        Assert.Null(GameObject.Find("Canvas/TrialInappsWindow"));

        // The group is assigned under EbGetAbTestGroup before the same link is sent again.
        CalroRex.CalroRexNative.AssignGroup("EbGetAbTestGroup", "rewarded_no_content_easy");
        Native("OnOpenWithUrl", "colorbox://pixelartsubscreen");
        Assert.Null(GameObject.Find("Canvas/TrialInappsWindow"));
    }
}
