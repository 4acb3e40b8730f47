using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Xunit;

// Both sides of a room run in this one process, as the engine is one process. The main scene holds one
// LocalDiscovery, one ClientNetworker and one HostNetworker, and opens one picture at a time, so: the host is the
// scene's HostNetworker serving the picture opened first; the joining side is the same UI back in the menu, with a
// LocalDiscovery of its own (its device's); and when the joiner's picture opens, NewWorkbookManager.Init also points
// the (connected) HostNetworker at that picture, so the test points it back at the host's own, as its device would.
// The two sides still talk through the stand-in's sockets, and the match table is this test's own folder.
public class SharedColouringTests : GameTest
{
    private const string Views = "Canvas/MainMenu/Pages/LibraryPage/Scroll/Viewport/Content/Views/";
    private readonly string m_matches;

    public SharedColouringTests()
    {
        m_matches = Path.Combine(DataPath, "matches");
        Environment.SetEnvironmentVariable(NetworkMatch.TableVariable, m_matches);
    }

    private static void StartGame()
    {
        CustomNetworkManager.ClientRoomId = 0;
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunFrames(30);
    }

    // Opens the first free 2D picture of the New tab, as a tap on it does; returns its colouring.
    private static NumberColoring OpenPicture()
    {
        Transform grid = GameObject.Find(Views + "NewView/Scroll/Viewport/Content").transform;
        GameObject cell = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i))
            .First(c => !c.Find("Locked").gameObject.activeSelf && !c.Find("3DMark").gameObject.activeSelf).gameObject;
        PointerInput.Tap(cell.transform.Find("Image").gameObject);
        EngineLoop.RunFrames(5);
        return NewWorkbookManager.Instance.NumberColoring;
    }

    // The host device's room, then the joining device in the menu on the Join tab.
    private static NumberColoring HostThenJoinTab(string createButton, out string pictureId)
    {
        NumberColoring host = OpenPicture();
        pictureId = MainMenu.CurrentImageInfo.Id;
        host.ColorPixel(FirstNumbered(host), 0, false, false);
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/CreateRoomButton/" + createButton));
        EngineLoop.RunFrames(3);
        Assert.Equal(new Color(0.28f, 0.86f, 0.3f, 1f), GameObject.Find("Canvas/Workbook/TopPanel/CreateRoomButton/Icon").GetComponent<UnityEngine.UI.Image>().color);
        // The host's device stays in its room; this UI leaves the picture as the joining device's, without Back.
        UnityEngine.Object.Destroy(NewWorkbookManager.Instance.gameObject);
        MainManager.Instance.StartLibrary(MainMenu.LastPage, true);
        new GameObject("JoinerDiscovery").AddComponent<LocalDiscovery>();
        EngineLoop.RunFrames(3);
        PointerInput.Tap(GameObject.Find("Canvas/MainMenu/Pages/LibraryPage/Scroll/Viewport/Content/Header/JoinButton"));
        EngineLoop.RunFrames(10);
        Debug.Errors.Clear();
        return host;
    }

    private static int FirstNumbered(NumberColoring coloring, int from = 0)
    {
        return Enumerable.Range(from, coloring.GetFullTexture().width).First(x => coloring.GetNumber(x, 0) != 0);
    }

    private static GameObject RoomCell()
    {
        Transform list = GameObject.Find(Views + "JoinView/Scroll/Viewport/Content").transform;
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject).FirstOrDefault(c => c.name.StartsWith("JoinViewElement"));
    }

    // The joiner taps the room; its picture opens on connecting, and the messages pass.
    private static NumberColoring JoinAndColour(NumberColoring host)
    {
        PointerInput.Tap(RoomCell().transform.Find("Image").gameObject);
        Assert.True(EngineLoop.RunUntil(() => NewWorkbookManager.Instance != null, 60));
        NumberColoring joiner = NewWorkbookManager.Instance.NumberColoring;
        HostNetworker.Instance.NumberColoring = host;
        Assert.True(EngineLoop.RunUntil(() => CustomNetworkManager.ClientRoomId == 1, 30));
        EngineLoop.RunFrames(3);

        int hostPixel = FirstNumbered(host), joinerPixel = FirstNumbered(joiner, hostPixel + 1);
        Assert.Equal(host.GetFullTexture().GetPixel(hostPixel, 0), joiner.GetResTexture().GetPixel(hostPixel, 0));
        NewWorkbookManager.Instance.ColorPixel(joinerPixel, 0, false, false);
        EngineLoop.RunFrames(3);
        Assert.Equal(joiner.GetFullTexture().GetPixel(joinerPixel, 0), host.GetResTexture().GetPixel(joinerPixel, 0));
        return joiner;
    }

    [Fact]
    public void J16_LanRoom_CreatedListedByPull_Joined_ProgressAndColoursPass()
    {
        StartGame();
        NumberColoring host = HostThenJoinTab("LocalButton", out string pictureId);
        Assert.True(NetworkServer.active);

        PointerInput.Drag(GameObject.Find(Views + "JoinView/Scroll"), new Vector2(0f, -300f), 5);
        Assert.True(EngineLoop.RunUntil(() => RoomCell() != null, 120));
        NumberColoring joiner = JoinAndColour(host);
        Assert.Equal(pictureId, MainMenu.CurrentImageInfo.Id);

        int hostPixel = FirstNumbered(host, FirstNumbered(joiner, FirstNumbered(host) + 1) + 1);
        host.ColorPixel(hostPixel, 0, false, false);
        HostNetworker.Instance.SendSetPixelColor(new Vector2(hostPixel, 0), host.GetFullTexture().GetPixel(hostPixel, 0), false, false);
        EngineLoop.RunFrames(3);
        Assert.Equal(host.GetFullTexture().GetPixel(hostPixel, 0), joiner.GetResTexture().GetPixel(hostPixel, 0));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void J17_OnlineMatch_NamedPictureAndHost_ListedJoined_ProgressAndColoursPass()
    {
        StartGame();
        NumberColoring host = HostThenJoinTab("OnlineButton", out string pictureId);
        Assert.True(EngineLoop.RunUntil(() => RoomCell() != null, 30));
        Assert.Equal(pictureId, RoomCell().GetComponent<JoinViewElement>().roomInfo.pictureId);

        JoinAndColour(host);
        Assert.Equal(pictureId, MainMenu.CurrentImageInfo.Id);
        Assert.Empty(Debug.Errors);

        // Back leaves the room: here both sides' (one process), so the match is gone and nobody stays connected.
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/BackButton"));
        EngineLoop.RunFrames(3);
        Assert.False(NetworkServer.active || ClientNetworker.Instance.IsConnected || NetworkManager.singleton.client != null);
        Assert.Empty(Directory.GetFiles(m_matches));
    }

    [Fact]
    public void ClientNetworker_OnlineJoin_OfAGoneMatch_LeavesTheNextJoinFree()
    {
        StartGame();
        NumberColoring host = HostThenJoinTab("OnlineButton", out _);
        ClientNetworker.Instance.JoinOnline(new RoomInfo { pictureId = "gone", uHostId = "gone" });
        EngineLoop.RunFrames(3);
        Assert.True(EngineLoop.RunUntil(() => RoomCell() != null, 30));
        JoinAndColour(host);
    }

    // Only the joining device pauses; on resume it rejoins the LAN room, and its colours reach the host again.
    [Fact]
    public void ClientNetworker_PauseInALanRoom_RejoinsItOnResume()
    {
        StartGame();
        NumberColoring host = HostThenJoinTab("LocalButton", out _);
        Assert.True(EngineLoop.RunUntil(() => RoomCell() != null, 120));
        NumberColoring joiner = JoinAndColour(host);

        ClientNetworker.Instance.OnApplicationPause(true);
        ClientNetworker.Instance.OnApplicationPause(false);
        Assert.True(EngineLoop.RunUntil(() => NetworkManager.singleton.client.isConnected, 150));
        EngineLoop.RunFrames(3);
        int pixel = FirstNumbered(joiner, FirstNumbered(joiner, FirstNumbered(host) + 1) + 1);
        NewWorkbookManager.Instance.ColorPixel(pixel, 0, false, false);
        EngineLoop.RunFrames(3);
        Assert.Equal(joiner.GetFullTexture().GetPixel(pixel, 0), host.GetResTexture().GetPixel(pixel, 0));
        Assert.Empty(Debug.Errors);
    }

    // Another device joins the online match as the game does: it lists it, joins it and on connecting says who it is.
    private static NetworkClient AnotherDevice(string staticId)
    {
        var other = new NetworkClient();
        other.RegisterHandler(MsgType.Connect, m => other.Send(206, new UserInfoMessage { userInfo = new UserInfo { staticId = staticId } }));
        NetworkMatch table = NetworkManager.singleton.matchMaker;
        table.ListMatches(0, 1, "", true, 0, CustomNetworkManager.Domain, (listed, _, matches) =>
            table.JoinMatch(matches[0].networkId, "", "", "", 0, CustomNetworkManager.Domain, (joined, __, info) => other.Connect(info)));
        return other;
    }

    // Another device joins at the same moment and the host hears it first: the first users list lacks the joiner.
    [Fact]
    public void ClientNetworker_JoinAlongsideAnotherDevice_TakesTheRoomIdAfterIt()
    {
        StartGame();
        HostThenJoinTab("OnlineButton", out _);
        Assert.True(EngineLoop.RunUntil(() => RoomCell() != null, 30));
        AnotherDevice("c");
        PointerInput.Tap(RoomCell().transform.Find("Image").gameObject);
        Assert.True(EngineLoop.RunUntil(() => CustomNetworkManager.ClientRoomId == 2, 60));
    }

    // While the joining device is away, three other devices take the match's four seats; it rejoins once one leaves.
    [Fact]
    public void ClientNetworker_RejoinOfAFullMatch_RejoinsOnceASeatFrees()
    {
        StartGame();
        NumberColoring host = HostThenJoinTab("OnlineButton", out _);
        Assert.True(EngineLoop.RunUntil(() => RoomCell() != null, 30));
        JoinAndColour(host);
        ClientNetworker.Instance.OnApplicationPause(true);
        EngineLoop.RunFrames(3);

        NetworkClient[] others = { AnotherDevice("c"), AnotherDevice("d"), AnotherDevice("e") };
        Assert.True(EngineLoop.RunUntil(() => others.All(c => c.isConnected), 30));

        ClientNetworker.Instance.OnApplicationPause(false);
        EngineLoop.RunFrames(30);
        others[0].Disconnect();
        Assert.True(EngineLoop.RunUntil(() => NetworkManager.singleton.client.isConnected, 150));
    }

    [Fact]
    public void HostNetworker_HostClientDisconnect_ReachesOnHostDisconnect()
    {
        StartGame();
        OpenPicture();
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/CreateRoomButton/OnlineButton"));
        Assert.True(EngineLoop.RunUntil(() => HostNetworker.Instance.IsConnected, 10));
        EngineLoop.RunFrames(3);

        NetworkManager.singleton.client.Disconnect();
        EngineLoop.RunFrames(3);
        Assert.Equal("ön host disconnect", DebugControllerGUI.Instance.message);
    }

    [Fact]
    public void ClientNetworker_LanJoin_OfAGoneRoomLeavesTheNextFree_OpensTheBroadcastPictureOnceConnected()
    {
        StartGame();
        string id = GameObject.Find(Views + "NewView/Scroll/Viewport/Content").GetComponentInChildren<NewViewElement>().ViewableInfo.Id;
        ClientNetworker.Instance.JoinLocal(new LanConnectionInfo("127.0.0.1", id));
        EngineLoop.RunFrames(3);
        HostNetworker.Instance.Create(DataManager.Instance.GetAnyImageInfo(id), true);
        Debug.Errors.Clear();

        ClientNetworker.Instance.JoinLocal(new LanConnectionInfo("127.0.0.1", id));
        Assert.True(NewWorkbookManager.Instance == null);
        Assert.True(EngineLoop.RunUntil(() => CustomNetworkManager.ClientRoomId == 1, 30));
        Assert.Equal(id, MainMenu.CurrentImageInfo.Id);
        Assert.Empty(Debug.Errors);
    }
}
