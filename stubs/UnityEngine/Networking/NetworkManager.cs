// Stand-in for UNet's NetworkManager: starts the server (on loopback TCP), the host and the client, and the matchmaker.
namespace UnityEngine.Networking
{
    public class ConnectionConfig
    {
        public uint DisconnectTimeout = 2000;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public ConnectionConfig connectionConfig = new ConnectionConfig();

        public NetworkClient client;
        public Match.NetworkMatch matchMaker;

        private void Awake()
        {
            singleton = this;
        }

        /// <summary>
        /// Only listens; Unity's NetworkManager also registers its own server message handlers and
        /// calls OnStartServer, and this stub has neither.
        /// </summary>
        public bool StartServer()
        {
            return NetworkServer.Listen(networkPort);
        }

        // The server listens on the match rather than on a port; StartClient(MatchInfo) reaches it there.
        public NetworkClient StartHost(Match.MatchInfo info)
        {
            return NetworkServer.Listen(networkPort, info.networkId) ? ConnectLocalClient() : null;
        }

        private NetworkClient ConnectLocalClient()
        {
            client = new NetworkClient();
            client.ConnectLocal();
            return client;
        }

        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            client.Connect(networkAddress, networkPort);
            return client;
        }

        public NetworkClient StartClient(Match.MatchInfo info)
        {
            client = new NetworkClient();
            client.Connect(info);
            return client;
        }

        public void StopServer()
        {
            NetworkServer.Shutdown();
        }

        public void StopClient()
        {
            client?.Disconnect();
            client = null;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null)
            {
                matchMaker = gameObject.AddComponent<Match.NetworkMatch>();
            }
        }

        public void StopMatchMaker()
        {
            if (matchMaker != null)
            {
                Destroy(matchMaker);
                matchMaker = null;
            }
        }
    }
}
