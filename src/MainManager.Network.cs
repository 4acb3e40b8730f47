using UnityEngine;
using UnityEngine.UI;

// Shared colouring as the scenes hold it: the UNet manager with the LAN discovery and both networkers in the main
// scene, and the create-room button on the colouring screen.
public partial class MainManager
{
    private static void BuildNetwork()
    {
        var network = new GameObject("NetworkManager");
        network.AddComponent<CustomNetworkManager>();
        network.AddComponent<LocalDiscovery>();
        new GameObject("HostNetworker").AddComponent<HostNetworker>();
        new GameObject("ClientNetworker").AddComponent<ClientNetworker>();
    }

    // One icon that turns green once the room is made, and a button for each kind of room.
    private static void BuildCreateRoomButton(Transform topPanel)
    {
        RectTransform root = SceneLoader.Node("CreateRoomButton", topPanel, new Vector2(300f, 150f), new Vector2(300f, 0f));
        var button = root.gameObject.AddComponent<CreateRoomButton>();
        button.Set("buttonIcon", SceneLoader.Add<Image>("Icon", root));
        SetRect(SceneLoader.TranslatedButton("LocalButton", root, "room_lan", button.CreateLocal).transform, Vector2.zero, new Vector2(0.5f, 1f), Vector2.zero, Vector2.zero);
        SetRect(SceneLoader.TranslatedButton("OnlineButton", root, "room_online", button.CreateOnline).transform, new Vector2(0.5f, 0f), Vector2.one, Vector2.zero, Vector2.zero);
    }
}
