/*
 * Drives the settings page through taps on scene paths and checks what each tap leaves behind:
 * analytics event counts, saved flags, the help badge, the cloud backup file and the share and
 * mail calls. Each test boots the game by adding a MainManager, and most then switch to the
 * settings tab and assert that the page changed. Every tap is followed by half a second of frames.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using ShareTool;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using ZendeskSDK;

public class SettingsPageTests : GameTest
{
    private const string Page = "Canvas/MainMenu/Pages/SettingsPage/";

    /// <summary>
    /// Adding the MainManager starts the game; the 30 frames let the menu build before anything is
    /// tapped.
    /// </summary>
    private static void StartGame()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
    }

    private static void OpenSettings()
    {
        StartGame();
        Tap("Canvas/MainMenu/TabBar/SettingsTab");
        Assert.Equal(MainMenuPage.Settings, Object.FindObjectOfType<MainMenu>().MenuPage);
    }

    private static void Tap(string path)
    {
        // A path that finds nothing gives null, and the tap then fails inside the pointer input
        // rather than tapping nothing.
        Tap(GameObject.Find(path));
    }

    private static void Tap(GameObject target)
    {
        PointerInput.Tap(target);
        // The frames after each tap let its effects show before the next step or assert.
        EngineLoop.RunSeconds(0.5f);
    }

    /// <summary>
    /// Counts the logged events whose name equals the enum member's name.
    /// </summary>
    private static int Events(AnalyticsEvents name) => FB.LoggedEvents.Count(e => e.Name == name.ToString());

    [Fact]
    public void J1_EachStartCountsASession()
    {
        StartGame();
        EngineLoop.SendApplicationQuit();
        // The data folder is deleted only in Dispose, so the second start finds what the first
        // saved, as a relaunch would.
        EngineLoop.Reset();
        StartGame();
        EngineLoop.RunSeconds(5f);

        // The last session event carries id 2 for the second start, while the log file still holds
        // the first start's line.
        Assert.Equal(2, FB.LoggedEvents.Last(e => e.Name == "session_start_device").Parameters["session_id"]);
        Assert.Contains("SessionId = 1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "log10.txt")));
    }

    [Fact]
    public void J24_Support_ReplyWhileAwayShowsOnTheBadgeOnReturn()
    {
        OpenSettings();
        ZenDeskWrapper.ContactUs();
        string id = ZendeskService.CreateRequest("The picture does not open");
        EngineLoop.RunSeconds(2f);

        Tap(Page + "SupportButton");
        // The reply lands while the app is paused; the badge must stay hidden until the resume and
        // a few frames.
        EngineLoop.SendApplicationPause(true);
        ZendeskService.AddAgentReply(id, "Fixed in the next version");
        Assert.False(GameObject.Find("Canvas/MainMenu/HelpButton/Badge"));
        EngineLoop.SendApplicationPause(false);
        EngineLoop.RunFrames(3);

        Assert.Equal(1, Events(AnalyticsEvents.moreTab_support));
        Assert.Equal("HelpCenter", ZendeskService.ShownScreens.Last());
        Assert.Equal("1", GameObject.Find("Canvas/MainMenu/HelpButton/Badge").GetComponent<Text>().text);
    }

    [Fact]
    public void J6_SettingsSwitches_HideColouredAnd3D_SendTheirEvents_ShowTheirStateAfterAReturn()
    {
        OpenSettings();
        Assert.Equal("Hide 3D pictures", GameObject.Find(Page + "Hide3D/Text").GetComponent<Text>().text);

        Tap(Page + "Hide3D");
        Tap(Page + "HideColored");
        Assert.True(AppData.Hide3D);
        // The HideColored switch sets AppData.HideCompleted.
        Assert.True(AppData.HideCompleted);
        Tap(Page + "Hide3D");

        Assert.False(AppData.Hide3D);
        Assert.Equal(1, Events(AnalyticsEvents.moreTab_hide3D_on));
        Assert.Equal(1, Events(AnalyticsEvents.moreTab_hide3D_off));
        Assert.Equal(1, Events(AnalyticsEvents.moreTab_hideColored_on));

        // Back from the colouring screen the menu is built again: the page shows the saved state.
        Tap("Canvas/MainMenu/TabBar/LibraryTab");
        // Opens the spiral picture through its first element with a non-negative Index; going back
        // builds the menu again.
        Tap(Object.FindObjectsOfType<NewViewElement>().First(e => e.Index >= 0 && e.ViewableInfo.Id == "20250324_spiral").transform.Find("Image").gameObject);
        Tap("Canvas/Workbook/TopPanel/BackButton");
        Tap("Canvas/MainMenu/TabBar/SettingsTab");
        // The knob sits at x 40 when on and -40 when off: HideColored kept on, Hide3D off.
        Assert.Equal(new[] { 40f, -40f }, new[] { "HideColored", "Hide3D" }
            .Select(name => ((RectTransform)GameObject.Find(Page + name + "/Switcher/Knob").transform).anchoredPosition.x));
    }

    [Fact]
    public void J22_SettingsBackup_StaysOffWhenSignInFails_OnSyncsWithTheCloud()
    {
        OpenSettings();
        PlayGamesPlatform.SignInRefused = true;
        Tap(Page + "Backup");
        // A refused sign-in leaves backup off and logs no enabled event, so three attempts give a
        // count of 2.
        Assert.False(AppData.GPServiceEnable);

        PlayGamesPlatform.SignInRefused = false;
        Tap(Page + "Backup");
        EngineLoop.RunSeconds(1f);
        Assert.True(AppData.GPServiceEnable);
        Assert.True(File.Exists(Path.Combine(DataPath, "SavedGamesCloud", "settings.sav")));

        Tap(Page + "Backup");
        Assert.False(AppData.GPServiceEnable);
        // Still signed in, the sign-in gives no answer: on again at once.
        Tap(Page + "Backup");
        Assert.True(AppData.GPServiceEnable);
        Assert.Equal(2, Events(AnalyticsEvents.moreTab_backupEnabled));
        Assert.Equal(1, Events(AnalyticsEvents.moreTab_backupDisabled));
    }

    [Fact]
    public void J21_J25_SettingsButtons_ShareTheAppAndMailTheLog()
    {
        OpenSettings();
        Tap(Page + "ShareAppButton");
        Tap(Page + "SendLogButton");

        Assert.Equal(LocalizationManager.Instance.GetString("share_app_text"), ShareToolNative.Shared.Single());
        Assert.Equal(1, Events(AnalyticsEvents.moreTab_share_app));
        // Takes the last recorded Java call of the mail sender; argument 3 is the body text and
        // argument 4 the attached log path.
        int send = AndroidJavaObject.Calls.LastIndexOf("com.briralix.androidemail.sendemail.SendEmail.Send");
        Assert.Contains("Save Files Count", (string)AndroidJavaObject.CallArguments[send][3]);
        Assert.Equal(Path.Combine(Application.persistentDataPath, "log10.txt"), AndroidJavaObject.CallArguments[send][4]);
    }
}
