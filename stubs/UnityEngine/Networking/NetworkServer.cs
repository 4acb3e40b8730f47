// Stand-in for UNet's NetworkServer, NetworkClient and NetworkConnection: a transport over loopback TCP. The server
// listens on 127.0.0.1 (on its port, or for a match on a free port the match table names); a client on this machine's
// address connects to it, a message travels as its length, its type and the bytes its Serialize wrote, and the
// frames that arrived are read at the end of each frame. The host's own client is joined to the server in process.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    // Deliveries queued in frame N run at the end of frame N+1, after what the sockets brought in by then.
    internal static class Loopback
    {
        private static readonly List<KeyValuePair<int, Action>> s_queue = new List<KeyValuePair<int, Action>>();
        private static bool s_hooked;

        internal static void Enqueue(Action delivery)
        {
            Hook();
            s_queue.Add(new KeyValuePair<int, Action>(Time.frameCount, delivery));
        }

        internal static void Hook()
        {
            if (!s_hooked)
            {
                s_hooked = true;
                EngineLoop.FrameEnded += Drain;
            }
        }

        private static void Drain()
        {
            NetworkDiscovery.Broadcast();
            NetworkServer.Accept();
            NetworkConnection.ReadAll();
            List<KeyValuePair<int, Action>> due = s_queue.FindAll(p => p.Key < Time.frameCount);
            s_queue.RemoveAll(p => p.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> delivery in due)
            {
                try
                {
                    delivery.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static bool IsLocal(string address)
        {
            return address != null && (address == "localhost" || address == "127.0.0.1"
                || string.Equals(address, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(address, Environment.MachineName, StringComparison.OrdinalIgnoreCase));
        }

        internal static void Reset()
        {
            NetworkServer.Shutdown();
            NetworkConnection.CloseAll();
            NetworkMatch.Reset();
            NetworkDiscovery.Reset();
            s_queue.Clear();
            s_hooked = false;
        }
    }

    public static class NetworkServer
    {
        internal static readonly Dictionary<short, NetworkMessageDelegate> s_handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<NetworkConnection> s_connections = new List<NetworkConnection>();
        private static TcpListener s_listener;
        private static NetworkID s_match = NetworkID.Invalid;

        public static bool active { get; private set; }

        // Slot 0 is the host's own client (null when there is none); a dropped connection leaves a null slot.
        public static ReadOnlyCollection<NetworkConnection> connections => s_connections.AsReadOnly();

        public static bool Listen(int serverPort)
        {
            return Listen(serverPort, NetworkID.Invalid);
        }

        internal static bool Listen(int port, NetworkID match)
        {
            if (active)
            {
                Debug.LogError("NetworkServer is already listening");
                return false;
            }
            try
            {
                s_listener = new TcpListener(IPAddress.Loopback, match != NetworkID.Invalid ? 0 : port);
                s_listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkServer cannot listen on port " + port + ": " + e.Message);
                s_listener = null;
                return false;
            }
            Loopback.Hook();
            active = true;
            s_match = match;
            s_connections.Add(null);
            Publish();
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            s_handlers[msgType] = handler;
        }

        public static void Shutdown()
        {
            foreach (NetworkConnection conn in s_connections)
            {
                if (conn != null)
                {
                    conn.m_connected = false;
                    conn.m_closed = true;
                    conn.Close();
                    conn.m_peer?.Drop();
                }
            }
            s_listener?.Stop();
            s_listener = null;
            s_connections.Clear();
            s_handlers.Clear();
            active = false;
            s_match = NetworkID.Invalid;
        }

        // A match's entry in the table names the port its host listens on and how many players it holds.
        private static void Publish()
        {
            if (active && s_match != NetworkID.Invalid)
            {
                NetworkMatch.Publish(s_match, ((IPEndPoint)s_listener.LocalEndpoint).Port, s_connections.Count(c => c != null));
            }
        }

        // The host's own client, joined in process.
        internal static void AcceptLocal(NetworkConnection clientSide)
        {
            var serverSide = new NetworkConnection(s_handlers, "localClient") { m_peer = clientSide, m_connected = true };
            s_connections[0] = serverSide;
            clientSide.m_peer = serverSide;
            clientSide.m_connected = true;
            Publish();
            serverSide.Invoke(MsgType.Connect, new byte[0]);
            clientSide.Invoke(MsgType.Connect, new byte[0]);
        }

        internal static void Accept()
        {
            while (active && s_listener.Pending())
            {
                var serverSide = new NetworkConnection(s_handlers, "127.0.0.1") { connectionId = s_connections.Count, m_connected = true };
                serverSide.Attach(s_listener.AcceptSocket());
                s_connections.Add(serverSide);
                Publish();
                serverSide.Invoke(MsgType.Connect, new byte[0]);
            }
        }

        internal static void Forget(NetworkConnection conn)
        {
            int slot = s_connections.IndexOf(conn);
            if (slot >= 0)
            {
                s_connections[slot] = null;
                Publish();
            }
        }
    }

    public class NetworkConnection
    {
        private static readonly List<NetworkConnection> s_open = new List<NetworkConnection>();
        internal readonly Dictionary<short, NetworkMessageDelegate> m_handlers;
        internal NetworkConnection m_peer;
        internal bool m_connected;
        internal bool m_closed;
        private Socket m_socket;
        private byte[] m_received = new byte[0];

        internal NetworkConnection(Dictionary<short, NetworkMessageDelegate> handlers, string address)
        {
            m_handlers = handlers;
            this.address = address;
        }

        public int connectionId { get; internal set; }
        public string address { get; }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!m_connected)
            {
                Debug.LogError("NetworkConnection " + connectionId + ": Send when not connected");
                return false;
            }
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            byte[] bytes = writer.ToArray();
            NetworkConnection peer = m_peer;
            if (m_socket == null)
            {
                Loopback.Enqueue(() =>
                {
                    if (peer.m_connected)
                    {
                        peer.Invoke(msgType, bytes);
                    }
                });
                return true;
            }
            byte[] frame = BitConverter.GetBytes(bytes.Length).Concat(BitConverter.GetBytes(msgType)).Concat(bytes).ToArray();
            try
            {
                m_socket.Send(frame);
                return true;
            }
            catch (SocketException)
            {
                Drop();
                return false;
            }
        }

        // Ends the connection (or a pending connect); each side gets MsgType.Disconnect on the next frame.
        public void Disconnect()
        {
            m_closed = true;
            if (m_connected)
            {
                Drop();
                m_peer?.Drop();
            }
        }

        internal void Drop()
        {
            m_connected = false;
            m_closed = true;
            Close();
            NetworkServer.Forget(this);
            Loopback.Enqueue(() => Invoke(MsgType.Disconnect, new byte[0]));
        }

        internal void Attach(Socket socket)
        {
            m_socket = socket;
            m_socket.NoDelay = true;
            s_open.Add(this);
        }

        internal void Close()
        {
            m_socket?.Close();
            s_open.Remove(this);
        }

        internal static void CloseAll()
        {
            foreach (NetworkConnection conn in s_open.ToList())
            {
                conn.Close();
            }
        }

        // The frames that have arrived on every open socket; a socket the other side closed ends its connection.
        internal static void ReadAll()
        {
            foreach (NetworkConnection conn in s_open.ToList())
            {
                try
                {
                    conn.Read();
                }
                catch (SocketException)
                {
                    conn.Drop();
                }
            }
        }

        private void Read()
        {
            if (!m_socket.Poll(0, SelectMode.SelectRead))
            {
                return;
            }
            var chunk = new byte[Math.Max(m_socket.Available, 1)];
            int count = m_socket.Receive(chunk);
            if (count == 0)
            {
                Drop();
                return;
            }
            m_received = m_received.Concat(chunk.Take(count)).ToArray();
            while (m_connected && m_received.Length >= 6 && m_received.Length >= 6L + BitConverter.ToUInt32(m_received, 0))
            {
                int length = (int)BitConverter.ToUInt32(m_received, 0);
                short msgType = BitConverter.ToInt16(m_received, 4);
                byte[] bytes = m_received.Skip(6).Take(length).ToArray();
                m_received = m_received.Skip(6 + length).ToArray();
                Invoke(msgType, bytes);
            }
        }

        internal void Invoke(short msgType, byte[] bytes)
        {
            if (m_handlers.TryGetValue(msgType, out NetworkMessageDelegate handler))
            {
                handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(bytes) });
            }
            else if (msgType > MsgType.Error)
            {
                Debug.LogWarning("Unknown message ID " + msgType + " connId:" + connectionId);
            }
        }
    }

    public class NetworkClient
    {
        private readonly Dictionary<short, NetworkMessageDelegate> m_handlers = new Dictionary<short, NetworkMessageDelegate>();

        public NetworkConnection connection { get; private set; }
        public bool isConnected => connection != null && connection.m_connected;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            m_handlers[msgType] = handler;
        }

        /// <summary>
        /// Reaches a server only when serverIp names this machine. Any other address gets port 0
        /// and fails with DNSFailure, where Unity would resolve the name and connect to it.
        /// </summary>
        public void Connect(string serverIp, int serverPort)
        {
            Open(serverIp, () => Loopback.IsLocal(serverIp) ? serverPort : 0);
        }

        /// <summary>
        /// Reads the host's port from the match table on this machine and connects over loopback,
        /// where Unity connects to the match through its relay server.
        /// </summary>
        public void Connect(MatchInfo matchInfo)
        {
            Open("127.0.0.1", () => NetworkMatch.PortOf(matchInfo.networkId));
        }

        internal void ConnectLocal()
        {
            NetworkConnection conn = new NetworkConnection(m_handlers, "localClient");
            connection = conn;
            Loopback.Enqueue(() =>
            {
                if (!conn.m_closed && NetworkServer.active)
                {
                    NetworkServer.AcceptLocal(conn);
                }
                else if (!conn.m_closed)
                {
                    Fail(conn, NetworkError.Timeout);
                }
            });
        }

        // Connects on the next frame to the port that port() then gives (0: none), on 127.0.0.1 only.
        private void Open(string address, Func<int> port)
        {
            NetworkConnection conn = new NetworkConnection(m_handlers, address) { connectionId = 1 };
            connection = conn;
            Loopback.Enqueue(() =>
            {
                if (conn.m_closed)
                {
                    return;
                }
                int serverPort = port();
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    if (serverPort <= 0)
                    {
                        throw new SocketException((int)SocketError.ConnectionRefused);
                    }
                    socket.Connect(IPAddress.Loopback, serverPort);
                }
                catch (SocketException)
                {
                    socket.Close();
                    Fail(conn, Loopback.IsLocal(address) ? NetworkError.Timeout : NetworkError.DNSFailure);
                    return;
                }
                conn.Attach(socket);
                conn.m_connected = true;
                conn.Invoke(MsgType.Connect, new byte[0]);
            });
        }

        private static void Fail(NetworkConnection conn, NetworkError error)
        {
            conn.m_closed = true;
            var writer = new NetworkWriter();
            new ErrorMessage { errorCode = (int)error }.Serialize(writer);
            conn.Invoke(MsgType.Error, writer.ToArray());
            conn.Invoke(MsgType.Disconnect, new byte[0]);
        }

        public bool Send(short msgType, MessageBase message)
        {
            if (!isConnected)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return connection.Send(msgType, message);
        }

        public void Disconnect()
        {
            connection?.Disconnect();
        }
    }
}
