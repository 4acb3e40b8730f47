/*
 * Drives the game's analytics and support code and checks what reaches each outlet: Facebook app
 * events, Firebase and plugin calls recorded by AndroidJavaObject, Zendesk screens and requests,
 * and the log file. Each test starts with the session launch set to a new load by icon, and it
 * records every count ZenDeskWrapper publishes. Dispose takes that listener off the static event.
 * Time only moves through EngineLoop, so delayed work such as the session start or the unread
 * count runs only after a test runs enough seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using ZendeskSDK;

public class AnalyticsTests : GameTest
{
    private const string Firebase = "com.my.FirebaseWrapper.SendEventToFirebase";
    private readonly List<long> m_counts = new List<long>();
    private readonly Action<long> m_countListener;

    public AnalyticsTests()
    {
        StartSessionEventParam.LoadTypeParam = StartSessionEventParam.LoadType.New;
        StartSessionEventParam.LoadByParam = StartSessionEventParam.LoadBy.Icon;
        m_countListener = m_counts.Add;
        ZenDeskWrapper.OnCountChanged += m_countListener;
    }

    public override void Dispose()
    {
        ZenDeskWrapper.OnCountChanged -= m_countListener;
        base.Dispose();
    }

    /// <summary>
    /// Calls and CallArguments are parallel lists, so a Firebase call's index picks its arguments;
    /// other calls map to null and are dropped.
    /// </summary>
    private static List<object[]> FirebaseCalls() =>
        AndroidJavaObject.Calls.Select((c, i) => c == Firebase ? AndroidJavaObject.CallArguments[i] : null).Where(a => a != null).ToList();

    /// <summary>
    /// Gives the last event of that name, or null when there is none.
    /// </summary>
    private static LoggedAppEvent Logged(string name) => FB.LoggedEvents.LastOrDefault(e => e.Name == name);

    [Fact]
    public void J23_Analytics_EventsReachPlatformsThroughTheirFilters_SessionStartAfter5s()
    {
        AnalyticsManager.Instance.Init();
        // Changed before the first frame, so the session start sent later carries Push, while load
        // type stays New from the constructor.
        StartSessionEventParam.LoadByParam = StartSessionEventParam.LoadBy.Push;
        EngineLoop.RunFrame();

        AnalyticsManager.Instance.OpenBonusContent("winter");
        AnalyticsManager.Instance.PurchaseFromAd("no_ads", "ad7");

        Assert.Equal("winter", Logged("redeem_bonus").Parameters["pack"]);
        Assert.Equal("ad7", Logged("purchase_from_ad").Parameters["ad_id"]);
        // purchase_from_ad goes to Facebook only: the sole Firebase call is redeem_bonus, whose
        // parameters are sent as a JSON string.
        object[] sent = Assert.Single(FirebaseCalls());
        Assert.Equal(new object[] { "redeem_bonus", "{\"pack\":\"winter\"}" }, sent);

        // The session start waits five seconds: nothing is logged at 4.5, and it is logged once
        // the clock passes 5.1.
        EngineLoop.RunSeconds(4.5f);
        Assert.Null(Logged("session_start_device"));
        EngineLoop.RunSeconds(0.6f);
        Assert.Equal("New", Logged("session_start_device").Parameters["load_type"]);
        Assert.Equal("Push", Logged("session_start_device").Parameters["load_by"]);
        Assert.Equal("session_start_device", FirebaseCalls().Last()[0]);
    }

    [Fact]
    public void StartSession_ResumeAfterPushLaunch_ReportsAltTabByIcon()
    {
        AnalyticsManager.Instance.Init();
        StartSessionEventParam.LoadByParam = StartSessionEventParam.LoadBy.Push;
        EngineLoop.RunSeconds(5.1f);

        EngineLoop.SendApplicationPause(true);
        EngineLoop.SendApplicationPause(false);
        EngineLoop.RunSeconds(5.1f);

        // The resume after the pause is a second session start, reported as AltTab and by Icon
        // even though the launch was set to Push.
        Assert.Equal(2, FB.LoggedEvents.Count(e => e.Name == "session_start_device"));
        Assert.Equal("AltTab", Logged("session_start_device").Parameters["load_type"]);
        Assert.Equal("Icon", Logged("session_start_device").Parameters["load_by"]);
    }

    [Fact]
    public void J24_Support_AgentReplyCountPublished_PushOpensTicket()
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
        ZenDeskWrapper.ContactUs();
        string id = ZendeskService.CreateRequest("The picture does not open");
        ZendeskService.AddAgentReply(id, "Fixed in the next version");

        EngineLoop.RunSeconds(2.2f);
        ZenDeskWrapper.Instance.WaitInitializingAndOpenTicket(id);
        EngineLoop.RunFrame();

        Assert.Equal(new[] { "HelpCenter" }, ZendeskService.ShownScreens);
        // The device model set by the wrapper as a custom field is copied into the ticket when it
        // is created.
        Assert.Equal(SystemInfo.deviceModel, ZendeskService.Requests[0].CustomFields["360000836112"]);
        // The first count published is 0, and after the agent's reply and 2.2 seconds it is 1.
        Assert.Equal(new long[] { 0, 1 }, m_counts);
        Assert.Equal("1", GameObject.Find("Canvas/MainMenu/HelpButton/Badge").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(1, AppData.ZenDeskCount);
        // The ticket id is the second argument of the last OpenTicket call made to the Android
        // plugin.
        int open = AndroidJavaObject.Calls.LastIndexOf("com.my.ZendeskWrapper.OpenTicket");
        Assert.Equal(id, AndroidJavaObject.CallArguments[open][1]);
    }

    [Fact]
    public void OpenHelp_WithUnreadReply_OpensRequestListAndMarksItRead()
    {
        ZenDeskWrapper.Instance.Init();
        ZenDeskWrapper.ContactUs();
        string id = ZendeskService.CreateRequest("Where are my pictures?");
        ZendeskService.AddAgentReply(id, "In My Works");
        EngineLoop.RunSeconds(2.2f);

        // With one unread reply, the help entry opens the request list, and marking the request
        // read brings the published count back to 0.
        ZenDeskWrapper.OpenHelp();
        EngineLoop.RunFrame();

        Assert.Equal("RequestList", ZendeskService.ShownScreens.Last());
        Assert.Equal(0, ZendeskService.Requests[0].UnreadReplies);
        Assert.Equal(0, m_counts.Last());
    }

    [Fact]
    public void J25_DiagnosticsLog_SystemInfoAndErrorsInLogFile_SentByMail()
    {
        File.WriteAllText(AppPathsConfig.SavesPath + "work1.dat", "save");
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);

        Debug.LogError("Texture failed to load");
        // The pause comes before the mail is sent and the log file is read, and the test expects
        // the logged error to be in the file by then.
        EngineLoop.SendApplicationPause(true);
        ExceptionHandler.Instance.SendLogToEmail();

        string logPath = Path.Combine(Application.persistentDataPath, "log10.txt");
        string log = File.ReadAllText(logPath);
        Assert.Contains("SystemInfo.deviceModel = " + SystemInfo.deviceModel, log);
        Assert.Contains("<Error> Texture failed to load", log);
        int send = AndroidJavaObject.Calls.LastIndexOf("com.briralix.androidemail.sendemail.SendEmail.Send");
        // The fourth argument is the mail body, with the save file list, and the fifth is the path
        // of the log file to attach.
        object[] mail = AndroidJavaObject.CallArguments[send];
        Assert.Contains("Save Files Count = 1", (string)mail[3]);
        Assert.Contains("File Name = work1.dat", (string)mail[3]);
        Assert.Equal(logPath, mail[4]);
    }
}
