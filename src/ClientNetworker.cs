/*
 * Joins shared coloring rooms as a client and keeps the session alive across drops. It joins
 * either through the matchmaker relay (JoinOnline) or straight to a LAN host address (JoinLocal).
 * Each join starts a new NetworkClient, registers the message handlers on it and sets flags that
 * later handlers read: m_isLocal picks the reconnect path, m_reconnect tells a first connect (open
 * the picture) from a rejoin (ask for image progress), and m_isLeftGame ends every reconnect loop.
 * Drops and app pauses lead to StartReconnecting, which polls until the same host is listed again
 * and rejoins it. Pixel changes and progress travel as custom messages to and from the
 * NumberColoring set from outside.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;

public class ClientNetworker : MonoBehaviour, INetworker
{
    /// <summary>
    /// Set in Awake, so the last ClientNetworker to wake is the one other code reaches.
    /// </summary>
    public static ClientNetworker Instance;
    public bool IsConnected { get; set; }
    public NumberColoring NumberColoring { get; set; }
    public System.Action<List<LanConnectionInfo>> OnGetLocalRoomList;
    public System.Action<List<RoomInfo>> OnGetOnlineRoomList;

    /// <summary>
    /// Matchmaker request domain; Awake replaces this initial value with
    /// CustomNetworkManager.Domain, so listing and joining only see matches in that domain.
    /// </summary>
    private int domain = 5;
    private bool firstJoin;
    private string m_fromAddress;
    private string m_broadcastData;
    
    private LanConnectionInfo currentLanConnectionInfo;

    private bool m_isLocal;
    private bool m_isLeftGame;
    private bool m_isHostCandidate;
    /// <summary>
    /// False until the first connect of a session has opened the picture, then true, so later
    /// connects ask for image progress instead.
    /// </summary>
    private bool m_reconnect;
    /// <summary>
    /// Blocks a second JoinOnline while a lookup and join is in flight.
    /// </summary>
    private bool m_lockJoin;

    private Coroutine m_reconnectCoroutine;

    private NetworkClient m_client;
    private RoomInfo m_currentRoomInfo;
    private UserInfo m_currentUserInfo;
    private MatchInfo m_currentMatchInfo;

    private List<RoomInfo> m_roomInfos = new List<RoomInfo>();
    private List<UserInfo> m_users = new List<UserInfo>();

    private void Awake()
    {
        Instance = this;
        domain = CustomNetworkManager.Domain;
    }

    /// <summary>
    /// Pausing drops the link but leaves IsConnected and m_isLeftGame unchanged, so resuming can
    /// start a fast reconnect; StartReconnecting replaces any loop the disconnect handler already
    /// started.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (IsConnected)
            {
                DisconnectTemporary();
            }
        }
        else
        {
            if (IsConnected)
            {
                StartReconnecting(true);
            }
        }
    }
    private void Update()
    {
        if (!IsConnected)
            return;
    }

    public void Refresh()
    {
        LocalDiscovery.Instance.StartListen();
        FindInternetMatch();
    }

    public void JoinOnline(RoomInfo roomInfo, bool isReconnect = false)
    {
        m_currentUserInfo = CustomNetworkManager.CurrentUserInfo;

        if (m_lockJoin)
            return;

        m_lockJoin = true;

        // The host id serves as the list filter, and the first listed match is taken as the room.
        FindDirectInternetMatch(roomInfo.uHostId, delegate (MatchInfoSnapshot match)
            {
                Debug.Log("match for join is found");
                // No match: the lock is released so the user can try again.
                if (match == null)
                {
                    m_lockJoin = false;
                    return;
                }
                
                m_currentRoomInfo = RoomInfo.CreateRoomInfo(match);

                // Joins with an empty password, empty addresses and zero elo score, in the same
                // domain as the lookup; the lock opens whatever the answer.
                NetworkManager.singleton.matchMaker.JoinMatch(match.networkId, "", "", "", 0, domain, delegate (bool success, string extendedInfo, MatchInfo responseData)
                {
                    m_lockJoin = false;

                    if (success)
                    {
                        m_currentMatchInfo = responseData;

                        // A first join leaves m_reconnect false so OnClientConnect opens the
                        // picture.
                        m_reconnect = isReconnect;

                        LocalDiscovery.Instance.StopDiscovery();

                        m_isLocal = false;

                        // Each StartClient yields a new NetworkClient, so handlers are registered
                        // on it right after.
                        m_client = NetworkManager.singleton.StartClient(m_currentMatchInfo);

                        RegisterHandlers();

                        IsConnected = true;
                        m_isLeftGame = false;


                    }
                    else
                    {
                        Debug.LogError("Can't join ");
                    }
                });
            });
    }

    /// <summary>
    /// Skips the join lock and marks the session as a rejoin, so the connect handler requests
    /// progress instead of reopening the picture.
    /// </summary>
    private void ReconnectOnline(MatchInfoSnapshot matchInfoSnapshot)
    {
        m_reconnect = true;

        NetworkManager.singleton.matchMaker.JoinMatch(matchInfoSnapshot.networkId, "", "", "", 0, domain, delegate (bool success, string extendedInfo, MatchInfo responseMatchInfo)
        {
            if (success)
            { 
                m_currentMatchInfo = responseMatchInfo;

                m_isLocal = false;

                m_client = NetworkManager.singleton.StartClient(m_currentMatchInfo);

                RegisterHandlers();

                IsConnected = true;
                m_isLeftGame = false;
                NewWorkbookManager.Instance.SetupClient();   
				
			}
            else
            {
                // The match was found but took no join (full, or gone meanwhile): keep looking for it.
                StartReconnecting(false);
            }
        });
    }

    private void RegisterHandlers()
    {
        Debug.Log("client handlers registred");
        m_client.RegisterHandler(MsgType.Connect, OnClientConnect);
        m_client.RegisterHandler(MsgType.Disconnect, OnClientDisconnect);
        m_client.RegisterHandler(MsgType.Error, OnClientError);
        m_client.RegisterHandler(CustomMessageType.SetPixel, OnSetPixel);
        m_client.RegisterHandler(CustomMessageType.ImageProgressResponse, OnImageProgressResponse);
        m_client.RegisterHandler(CustomMessageType.ImageProgressRequest, OnImageProgressRequest);
        m_client.RegisterHandler(CustomMessageType.UserInfoData, OnUserInfoReceived);
        m_client.RegisterHandler(CustomMessageType.HostInBackground, OnHostInBackground);
        m_client.RegisterHandler(CustomMessageType.HostFromBackground, OnHostFromBackground);
        m_client.RegisterHandler(CustomMessageType.UsersInfoData, OnUsersInfoReceived);
    }

    /// <summary>
    /// Lists at most 10 public matches from page 0; the same m_roomInfos list is cleared and
    /// refilled on each call and is passed to OnGetOnlineRoomList even after a failure, when it is
    /// empty.
    /// </summary>
    public void FindInternetMatch(string filter = "")
    {
        NetworkManager.singleton.StartMatchMaker();

        NetworkManager.singleton.matchMaker.ListMatches(0, 10, filter, true, 0, domain, (bool success, string extendedInfo, List<MatchInfoSnapshot> matches) =>
        {
            m_roomInfos.Clear();

            if (success)
            {
                if (matches.Count != 0)
                {
                    foreach(MatchInfoSnapshot match in matches)
                    {
                        m_roomInfos.Add(RoomInfo.CreateRoomInfo(match));
                    }
                }
                else
                {
                    Debug.Log("No matches in requested room!");
                }
            }
            else
            {
                Debug.LogError("Couldn't connect to match maker");
            }

            OnGetOnlineRoomList.SafeInvoke(m_roomInfos);
        });
    }

    /// <summary>
    /// Only a non-empty filter gets the first listed match back; a failed or empty listing calls
    /// back with null.
    /// </summary>
    public void FindDirectInternetMatch(string filter = "", System.Action<MatchInfoSnapshot> callback = null)
    {
        NetworkManager.singleton.StartMatchMaker();

        NetworkManager.singleton.matchMaker.ListMatches(0, 10, filter, true, 0, domain, (bool success, string extendedInfo, List<MatchInfoSnapshot> matches) =>
        {
            if (success)
            {
                if (matches.Count != 0)
                {
                    if (filter != string.Empty)
                        callback.SafeInvoke(matches[0]);
                }
                else
                {
                    callback.SafeInvoke(null);
                    Debug.Log("No matches in requested room!");
                }
            }
            else
            {
                callback.SafeInvoke(null);
                Debug.LogError("Couldn't connect to match maker");
            }

        });
    }

    public void SetupRoomInfo(RoomInfo roomInfo)
    {
        m_currentRoomInfo = roomInfo;
    }

    /// <summary>
    /// Marking the game as left makes OnClientDisconnect ignore the drop and ends any reconnect
    /// loop at its next check.
    /// </summary>
    public void Disconnect()
    {
        m_client.connection.Disconnect();
        IsConnected = false;
        m_isLeftGame = true;
    }

    /// <summary>
    /// Keeps every flag, so the disconnect handler and the resume path still treat the session as
    /// live.
    /// </summary>
    public void DisconnectTemporary()
    {
        m_client.connection.Disconnect();
    }

    /// <summary>
    /// Only one reconnect loop runs at a time; m_isLocal chooses LAN or matchmaker polling, and
    /// fast matters only online.
    /// </summary>
    public void StartReconnecting(bool fast)
    {
        if (m_reconnectCoroutine != null)
            StopCoroutine(m_reconnectCoroutine);

        m_reconnectCoroutine = StartCoroutine(m_isLocal ? WaitForLocalReconnect() : WaitForOnlineReconnect(fast));
    }

    /// <summary>
    /// Always starts the picture fresh: a completed or missing save is left alone, while an
    /// unfinished save of this picture is deleted first.
    /// </summary>
    public void OpenPicture(string id)
    {
        var info = DataManager.Instance.GetAnyImageInfo(id);
        var loadedPath = MainManager.Instance.SavedWorksList.LastSaveOfImageId(info.Id);
        var savedData = MainManager.Instance.SavedWorksList.Load(SavedWorksList.GetPathToSave(loadedPath));

        var completed = false;
        if (savedData != null)
        {
            completed = savedData.Completed;
        }

        if (completed || string.IsNullOrEmpty(loadedPath) || savedData == null)
        {
            MainManager.Instance.StartWorkbook(info, ImageOpenType.New, MainMenuPage.Editor, null);
        }
        else
        {
            MainManager.Instance.SavedWorksList.Delete(loadedPath);
            MainManager.Instance.StartWorkbook(info, ImageOpenType.New, MainMenuPage.Editor, null);
        }
    }

    public void SendSetPixelColor(Vector2 pixelPos, Color color, bool isLasso, bool isBomb)
    {
        // senderId is the room id taken from the last users list, so receivers can tell who
        // painted.
        if (m_client != null && m_client.isConnected)
        {
            var setPixelMessage = new PixelColorMessage
            {
                pos = pixelPos,
                color = color,
                isLasso = isLasso,
                isBomb = isBomb,
                senderId = CustomNetworkManager.ClientRoomId
            };
            
            m_client.Send(CustomMessageType.SetPixel, setPixelMessage);
        } 
    }

    public void SendLeftGame()
    {
    }

    public void SendUserInfo()
    {
        UserInfoMessage userInfoMessage = new UserInfoMessage
        {
            userInfo = m_currentUserInfo
        };
        // Needs a client from a join; m_currentUserInfo was copied from CustomNetworkManager at
        // join time.
        m_client.Send(CustomMessageType.UserInfoData, userInfoMessage);
    }

    private void OnImageProgressRequest(NetworkMessage netMsg)
    {
        // Replies with the current progress only when a coloring is attached.
        if (NumberColoring != null)
        {
            var imageProgressMessage = new ImageProgressMessage { colors = NumberColoring.GetImageProgress() };
            m_client.Send(CustomMessageType.ImageProgressResponse, imageProgressMessage);
        }
    }

    private void OnImageProgressResponse(NetworkMessage netMsg)
    {
        ImageProgressMessage msg = netMsg.ReadMessage<ImageProgressMessage>();
        NumberColoring.OnGetImageProgress(msg.colors);
    }

    private void OnSetPixel(NetworkMessage netMsg)
    {
        PixelColorMessage message = netMsg.ReadMessage<PixelColorMessage>();
        NumberColoring.SetPixelColorFromPartner(message.pos, message.color, message.isLasso, message.isBomb, message.senderId);
    }

    private void OnUserInfoReceived(NetworkMessage netMsg)
    {
    }

    private void OnUsersInfoReceived(NetworkMessage netMsg)
    {
        UsersInfoMessage message = netMsg.ReadMessage<UsersInfoMessage>();
        // Replaces the roster with the full list from the message instead of merging.
        m_users.Clear();
        m_users.AddRange(message.usersInfo);
        // A list sent before the host heard this device's own info leaves its room id as it is.
        CustomNetworkManager.ClientRoomId = m_users.Find(x => x.staticId == CustomNetworkManager.CurrentUserInfo.staticId)?.roomId ?? CustomNetworkManager.ClientRoomId;
        // Exactly two users marks this device as host candidate; the flag is never reset here.
        if (m_users.Count == 2)
        {
            m_isHostCandidate = true;
        }
    }

    private void OnHostInBackground(NetworkMessage netMsg)
    {
        Debug.Log("host in background");
    }

    private void OnHostFromBackground(NetworkMessage netMsg)
    {
        Debug.Log("host out background");
    }

    public IEnumerator WaitForOnlineReconnect(bool fast)
    {
        // After a drop the first lookup waits 3 s; a resume passes fast and looks at once.
        if (!fast)
            yield return new WaitForSeconds(3.0f);

        while (true)
        {
            if (m_isLeftGame)
                yield break;

            bool findComplete = false;
            MatchInfoSnapshot foundMatch = null;

            // The lookup answers through a callback, so the coroutine waits on findComplete; with
            // a non-empty host id every outcome calls back.
            FindDirectInternetMatch(m_currentRoomInfo.uHostId, delegate (MatchInfoSnapshot match)
            {
                findComplete = true;
                foundMatch = match;
            });
            yield return new WaitUntil(() => findComplete);

            if (foundMatch != null)
            {
                m_currentRoomInfo = RoomInfo.CreateRoomInfo(foundMatch);
                ReconnectOnline(foundMatch);
                yield break;
            }

            // Not found: retry 2 s later, so a drop at t=0 looks at about 3 s, 5 s, 7 s, plus each
            // lookup's own time.
            yield return new WaitForSeconds(2.0f);
        }
    }

    public void SendImageProgressRequest()
    {
        // The answer arrives through OnImageProgressResponse.
        m_client.Send(CustomMessageType.ImageProgressRequest, new EmptyMessage());
    }

    private void OnClientError(NetworkMessage netMsg)
    {
    }

    private void OnClientDisconnect(NetworkMessage netMsg)
    {
        Debug.Log("client disconnected");

        // A deliberate Disconnect is never retried.
        if (m_isLeftGame)
            return;

        // A first join whose connection never came up has no room to rejoin: the next join is free.
        if (!m_reconnect)
        {
            IsConnected = false;
            return;
        }

        if (m_isLocal)
        {
            HandleLocalDisconnect();
        }
        else
        {
            HandleOnlineDisconnect();
        }
    }

    private void HandleLocalDisconnect()
    {
        StartReconnecting(false);
    }

    public void HandleOnlineDisconnect()
    {
        StartReconnecting(false);
    }

    private void OnClientConnect(NetworkMessage netMsg)
    {
        // Only connect events for this client's own connection are acted on.
        if (m_client.connection == netMsg.conn)
        {
            // The first connect opens the picture from the room info and flips m_reconnect, so a
            // later connect asks for progress instead; user info goes out on every connect.
            if (!m_reconnect)
            {
                OpenPicture(m_currentRoomInfo.pictureId);
                m_reconnect = true;
            }
            else
            {
                SendImageProgressRequest();
            }
            SendUserInfo();
        }

        Debug.Log("client connected");
    }

    public void JoinLocal(LanConnectionInfo info, bool isReconnect = false)
    {
        // A rejoin passes even though IsConnected is still true, since it stays true through a
        // temporary drop.
        if (IsConnected && !isReconnect)
        {
            Debug.LogError("Already connected");
            return;
        }

        m_broadcastData = info.broadcastData;
        m_fromAddress = info.ipAddress;

        currentLanConnectionInfo = info;

        // LAN joins connect straight to the discovered address with no match info.
        NetworkManager.singleton.networkAddress = m_fromAddress;
        m_client = NetworkManager.singleton.StartClient();

        RegisterHandlers();

        m_reconnect = isReconnect;
        m_currentUserInfo = CustomNetworkManager.CurrentUserInfo;
        // The broadcast data carries the picture id that OnClientConnect later opens.
        SetupRoomInfo(new RoomInfo { pictureId = m_broadcastData });

        IsConnected = true;
        m_isLeftGame = false;
        m_isLocal = true;
        LocalDiscovery.Instance.StopDiscovery();

    }

    /// <summary>
    /// Every 2 s checks whether the previous host's address is in the discovered list again, then
    /// rejoins it as a reconnect.
    /// </summary>
    public IEnumerator WaitForLocalReconnect()
    {
        LocalDiscovery.Instance.StartListen();

        while (true)
        {
            if (m_isLeftGame)
                yield break;

            yield return new WaitForSeconds(2.0f);

            bool foundCurServer = LocalDiscovery.Instance.lanAddressesList.Exists(x => x.ipAddress == currentLanConnectionInfo.ipAddress);

            if (foundCurServer)
            {
                JoinLocal(currentLanConnectionInfo, true);
                yield break;
            }
        }
    }
}
