/*
 * Runs the host side of a shared coloring session over Unity's legacy networking, either as a LAN
 * server announced through LocalDiscovery or as an online match created through the matchmaker.
 * Create picks the mode, and the start methods register the server message handlers. Those
 * handlers apply incoming pixel and progress messages to NumberColoring and relay them to the
 * other connections. The host also keeps the list of joined users and assigns their room ids. On
 * pause it tells clients that it went to the background, and on resume it recreates the online
 * match under the same room identity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class HostNetworker : MonoBehaviour, INetworker {

	public string PictureId;
	public static HostNetworker Instance;

	int m_nonNullConnectionsCount;
	
	NetworkClient m_hostClient;
	
	MatchInfo m_currentMatchInfo;
    RoomInfo m_currentRoomInfo;

    /// <summary>
    /// Awake replaces this default with CustomNetworkManager.Domain; the value goes to every
    /// create, list and destroy call, so only matches in the same domain can see each other.
    /// </summary>
    int domain = 5;
	bool m_isLocal;

    public bool IsConnected { get; set; }

	/// <summary>
	/// Set when the app pauses while connected; RestartServer recreates the online match only while
	/// this is true, and Disconnect clears it.
	/// </summary>
	public bool m_isHostReconnect;
	DateTime m_backTime;
	/// <summary>
	/// Background time beyond which RestartServerCoroutine recreates the match directly instead of
	/// first looking it up.
	/// </summary>
	uint m_disconnectTimeout = 20; //seconds
	int m_activeConnectionsCount;
	bool m_needToFindNewHost;

	UserInfo m_currentUserInfo;

    private List<UserInfo> m_users = new List<UserInfo>();
    public NumberColoring NumberColoring { get; set; }

    void Awake()
	{
		Instance = this;
		domain = CustomNetworkManager.Domain;
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{	
			if (IsConnected)
            {
                m_needToFindNewHost = m_activeConnectionsCount > 2;
				m_backTime = DateTime.Now;
				m_isHostReconnect = true;
				SendHostInBackground();
				BreakServerOnPause();
			}
		}
		else
		{
			if (IsConnected)
			RestartServer();
		}
	}

    /// <summary>
    /// A null info keeps the previous PictureId; local true starts a LAN server, otherwise an
    /// online match is created.
    /// </summary>
    public void Create(ImageInfo info = null, bool local = true)
    {
	    m_currentUserInfo = CustomNetworkManager.CurrentUserInfo;
        if (info != null)
            PictureId = info.Id;
        if (local)
            StartLocalServer();
        else
            StartOnlineServer();
    }

    public void SetupRoomInfo(RoomInfo roomInfo)
    {
        m_currentRoomInfo = roomInfo;
    }

	public void StartOnlineServer(bool isReconnect = false)
	{
		NetworkManager.singleton.StartMatchMaker();
		CustomNetworkManager.ClientRoomId = 0;
        if (!isReconnect)
        {
            // A fresh room gets a host id made of the current time to the second plus a random
            // suffix from 0 to 99. On reconnect the stored room info is reused instead, so clients
            // can find the same room by name.
            m_currentRoomInfo = new RoomInfo();
            m_currentRoomInfo.pictureId = this.PictureId;
            m_currentRoomInfo.uHostId = DateTime.Now.ToString("yyyyMMddHHmmss") + UnityEngine.Random.Range(0, 100);
        }
        // The match name is "pictureId,uHostId"; RoomInfo.CreateRoomInfo splits it back on commas
        // and takes the first two parts.
        string roomName = m_currentRoomInfo.pictureId + "," + m_currentRoomInfo.uHostId;
        // Creates a public match of size 4 with an empty password and addresses, elo 0 and this
        // domain. The callback runs later, so IsConnected stays false until creation succeeds.
        NetworkManager.singleton.matchMaker.CreateMatch(roomName, 
					4, 
					true,
					string.Empty, 
					string.Empty, 
					string.Empty,
					0, 
					domain,
					(success, extendedInfo, matchInfo) => 
					{
						if (success)
						{
							Debug.Log("Create match succeeded");
							m_currentMatchInfo = matchInfo;
							// StartHost returns the local client that RegisterHandlers hooks for
							// host disconnects, so it has to be assigned before that call.
							m_hostClient = NetworkManager.singleton.StartHost(m_currentMatchInfo);			
							RegisterHandlers();
							IsConnected = true;
                            NewWorkbookManager.Instance.SetupServer();
                            Debug.Log("online server is running");
						} 
						else 
						{
							Debug.LogError("Create match failed");
						}
					});
	}

	public void StartLocalServer()
	{
		// Prevents a second start while a server is already running.
		if (IsConnected)
			return;

		m_isLocal = true;
		NetworkManager.singleton.StartServer();
        LocalDiscovery.Instance.StartBroadcast(PictureId);
		RegisterHandlers();
		IsConnected = true;
		Debug.Log("local server is running");
	}

	/// <summary>
	/// Called only after a server has started. m_hostClient is set only on the online path, so only
	/// an online host registers the client-side disconnect handler.
	/// </summary>
	public void RegisterHandlers()
	{
		NetworkServer.RegisterHandler(MsgType.Connect, OnConnectedClientConnect);	// new player has connected
		NetworkServer.RegisterHandler(MsgType.Disconnect, OnConnectedClientDisconnect);
		NetworkServer.RegisterHandler(MsgType.Error, OnClientError);

		if (m_hostClient != null)
			m_hostClient.RegisterHandler(MsgType.Disconnect, OnHostDisconnect);

		NetworkServer.RegisterHandler(CustomMessageType.ImageProgressRequest, OnImageProgressRequest);
		NetworkServer.RegisterHandler(CustomMessageType.ImageProgressResponse, OnImageProgressResponse);
	    NetworkServer.RegisterHandler(CustomMessageType.UserInfoData, OnUserInfoReceived);
		NetworkServer.RegisterHandler(CustomMessageType.SetPixel, OnSetPixel);
	}

	void Update()
	{
		if (!IsConnected)
			return;

		// Counts only non-null entries, because NetworkServer.connections can hold null slots for
		// free connection ids.
		m_activeConnectionsCount = NetworkServer.connections.Count(x => x != null);
		m_nonNullConnectionsCount = NetworkServer.connections.Count(x => x != null);
	}

	public void Disconnect()
	{
		LocalDiscovery.Instance.StopDiscovery();
		CloseRoom();

		// Discovery and the matchmaker room are closed first, while the host is still running.
		NetworkManager.singleton.StopHost();

        IsConnected = false;
		m_isHostReconnect = false;

        if (!m_isLocal)
        {
            NetworkManager.singleton.StopMatchMaker();
            NetworkManager.singleton.StopHost();
        }
	}

	void CloseRoom()
	{
		Debug.Log("try1 to DESTROY");
		if (m_currentMatchInfo != null && NetworkManager.singleton.matchMaker != null)
		{
			Debug.Log("try2 to DESTROY");
			NetworkManager.singleton.matchMaker.DestroyMatch(m_currentMatchInfo.networkId, domain, (success, extendedInfo) => 
			{
				Debug.Log("DESTROYED");
			});
		}
	}

	public void BreakServerOnPause()
	{
	}

	public void RestartServer()
	{
		// Only an online host that paused while connected is restarted, reusing its room info; a
		// LAN server is left as it is.
		if (m_isHostReconnect && !m_isLocal)
		{
			StartOnlineServer(true);	
		}
	}

	public void BecomeHost(RoomInfo roomInfo)
    {
        SetupRoomInfo(roomInfo);
        StartOnlineServer(true);
    }

	IEnumerator RestartServerCoroutine ()
	{
	    int secondsInBackground = (DateTime.Now - m_backTime).Seconds;
		// Past the timeout the match is recreated after a one-frame wait. Otherwise the room is
		// looked up by its host id and recreated only when no match is listed.
		if(secondsInBackground > m_disconnectTimeout)
        {
			BreakServerOnPause();

            yield return null;
            StartOnlineServer(true);
		}
		else
        {
            FindInternetMatch(m_currentRoomInfo.uHostId, match =>
			{
				if (match == null)
				{
					BreakServerOnPause();
					StartOnlineServer(true);	
				}
			});
		}
	}

    public void FindInternetMatch(string filter = "", Action<MatchInfoSnapshot> callback = null)
	{	
		NetworkManager.singleton.StartMatchMaker();
		// Requests page 0 with up to 10 results, filtered by name and excluding private matches.
		// Only the first hit is passed to callback, or null when the request fails or finds
		// nothing.
		NetworkManager.singleton.matchMaker.ListMatches(0, 10, filter, true, 0, domain, (success, extendedInfo, matches) =>
		{
			if (success && matches != null && matches.Count > 0)
				callback.SafeInvoke(matches[0]);
			else
				callback.SafeInvoke(null);
		});
	}

	#region Test
	//test for connection with pause
	public void TestInPause()
	{
		if (IsConnected)
		{
			m_backTime = DateTime.Now;
			m_isHostReconnect = true;
			SendHostInBackground();
			BreakServerOnPause();
		}
	}
	
	public void TestFromPause()
	{
		if (IsConnected)
			RestartServer();
	}

	#endregion

	void OnDestroy()
	{
		// Only an online host that actually created a match tears it down here.
		if (!m_isLocal && NetworkManager.singleton.matchMaker != null && m_currentMatchInfo != null)
			Disconnect();
	}

    void OnImageProgressRequest(NetworkMessage netMsg)
    {
		ImageProgressMessage msgResponse = new ImageProgressMessage();
		// Answers the requesting connection alone, with the host's own current progress.
		msgResponse.colors = NumberColoring.GetImageProgress();

        Debug.Log("host img progress request");
        SendToOneClient(CustomMessageType.ImageProgressResponse, msgResponse, netMsg.conn);
    }

    void OnImageProgressResponse(NetworkMessage netMsg)
    {
		ImageProgressMessage msg = netMsg.ReadMessage<ImageProgressMessage>();
        NumberColoring.OnGetImageProgress(msg.colors);
        // Applies a client's progress locally, then relays it to every connection except the
        // sender.
        SendToOtherClients(CustomMessageType.ImageProgressResponse, msg, netMsg.conn);
    }

    void OnSetPixel(NetworkMessage netMsg)
    {
		PixelColorMessage msg = netMsg.ReadMessage<PixelColorMessage>();
        NumberColoring.SetPixelColorFromPartner(msg.pos, msg.color, msg.isLasso, msg.isBomb, msg.senderId);

		// Same pattern as progress: apply locally, then forward to everyone but the sender, so no
		// client receives its own pixel back.
		SendToOtherClients(CustomMessageType.SetPixel, msg, netMsg.conn);
        Debug.Log("Host on set pixel");
    }

    void OnUserInfoReceived(NetworkMessage netMsg)
    {
        UserInfoMessage msg = netMsg.ReadMessage<UserInfoMessage>();
	    // Users are deduplicated by staticId. A new user gets roomId = count + 1, so the first
	    // joiner gets 1 and the second gets 2. A repeated staticId keeps its id, and the full list
	    // is still rebroadcast.
	    if (!m_users.Exists(x => x.staticId == msg.userInfo.staticId))
	    {
		    UserInfo newUser = msg.userInfo;
		    newUser.roomId = m_users.Count + 1;
		    m_users.Add(newUser);
	    }

	    UsersInfoMessage response = new UsersInfoMessage {usersInfo = m_users.ToArray()};
        SendToAllClients(CustomMessageType.UsersInfoData, response);
    }

	public void SendImageProgressRequest()
	{
		SendToAllClients(CustomMessageType.ImageProgressRequest, new EmptyMessage());
	}

	public void SendSetPixelColor(Vector2 pixelPos, Color color, bool isLasso, bool isBomb)
    {
	    PixelColorMessage msg = new PixelColorMessage
	    {
		    pos = pixelPos,
		    color = color,
		    isLasso = isLasso,
		    isBomb = isBomb,
			senderId = 0//host always 0
	    };
        SendToAllClients(CustomMessageType.SetPixel, msg);
    }

    public void SendHostInBackground()
    {
        SendToAllClients(CustomMessageType.HostInBackground, new EmptyMessage());
    }

    public void SendHostFromBackground()
    {
        SendToAllClients(CustomMessageType.HostFromBackground, new EmptyMessage());
    }

	void SendToAllClients(short msgType, MessageBase message)
	{
		// Nothing is sent before the server is running or while no connection slots exist.
		if (NetworkServer.connections.Count < 1 || !IsConnected)
			return;
		
		foreach (NetworkConnection connection in NetworkServer.connections)
		{
			if (connection == null)
			    continue;
            connection.Send(msgType, message);
		}	
	}

	void SendToOneClient(short msgType, MessageBase message, NetworkConnection connection)
	{
		if (NetworkServer.connections.Count < 1 || !IsConnected)
			return;

		if (connection != null)
		{
			connection.Send(msgType, message);
		}
	}

	void SendToOtherClients(short msgType, MessageBase message, NetworkConnection fromConnection)
	{
		if (NetworkServer.connections.Count < 1 || !IsConnected)
			return;

		foreach (NetworkConnection connection in NetworkServer.connections)
		{
			if (connection == null)
			    continue;
            
			// The reference comparison skips only the connection the message came from.
			if (connection != fromConnection)
			{
				connection.Send(msgType, message);
			}
		}	
	}

	void OnClientError(NetworkMessage netMsg)
	{
		Debug.Log("client error");
	}

	void OnConnectedClientDisconnect(NetworkMessage netMsg)
	{
		Debug.Log("client disconnected");
		if (netMsg.conn == null)
			DebugControllerGUI.Instance.message = "ön host disconnect";
	}

    void OnConnectedClientConnect(NetworkMessage netMsg)
	{
		Debug.Log("client connected");
		// A newly connected client is asked for its progress at once; its reply reaches
		// OnImageProgressResponse, which applies and relays it.
		netMsg.conn.Send(CustomMessageType.ImageProgressRequest, new EmptyMessage());
	}

	void OnHostConnect(NetworkMessage netMsg)
	{
	}

	void OnHostDisconnect(NetworkMessage netMsg)
	{
		DebugControllerGUI.Instance.message = "ön host disconnect";
	}

	public void OnServerDisconnect()
    {
		DebugControllerGUI.Instance.message = "önserver disconnect";
	}
}

public class RoomInfo
{
    public string pictureId;
    public string uHostId;

    public static RoomInfo CreateRoomInfo(MatchInfoSnapshot match)
    {
        // Expects the "pictureId,uHostId" name format; a name without a comma throws
        // IndexOutOfRangeException at nameParts[1].
        string[] nameParts = match.name.Split(',');
        return new RoomInfo {pictureId = nameParts[0], uHostId = nameParts[1]};
    }
}
