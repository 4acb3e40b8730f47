/*
 * Extends the network manager with static session settings used elsewhere: the matchmaker domain,
 * this device's user info built at Start, and the room id assigned to it.
 */
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class CustomNetworkManager : NetworkManager
{
    public static int Domain = 0;
    public static UserInfo CurrentUserInfo;
    public static int ClientRoomId;

    public static void SetDisconnectTimeout(uint seconds)
    {
        // Takes seconds and stores milliseconds, so 5 becomes 5000.
        singleton.connectionConfig.DisconnectTimeout = seconds * 1000;
    }

    public void Start()
    {
        InitUserInfo();
    }

    public void InitUserInfo()
    {
        CurrentUserInfo = new UserInfo();
        CurrentUserInfo.staticId = AppData.MultiplayerStaticId;
        CurrentUserInfo.Name = "Sample";
    }
    
}
