// Stand-in for UNet's NetworkServer, NetworkClient and NetworkConnection: an in-process transport. The server
// listens on a port (or on a match); a client on this machine's address connects to it; messages travel as the
// bytes their Serialize wrote and arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    // Deliveries queued in frame N run at the end of frame N+1; discovery broadcasts are driven from here too.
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
            NetworkMatch.s_matches.Clear();
            NetworkMatch.s_lastId = 0;
            NetworkDiscovery.s_running.Clear();
            s_queue.Clear();
            s_hooked = false;
        }
    }

    public static class NetworkServer
    {
        internal static readonly Dictionary<short, NetworkMessageDelegate> s_handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<NetworkConnection> s_connections = new List<NetworkConnection>();
        private static int s_port = -1;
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
            active = true;
            s_port = port;
            s_match = match;
            s_connections.Add(null);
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
                    conn.m_peer.Drop();
                }
            }
            s_connections.Clear();
            s_handlers.Clear();
            active = false;
            s_port = -1;
            s_match = NetworkID.Invalid;
        }

        internal static bool Serves(int port, NetworkID match)
        {
            return active && s_match == match && (match != NetworkID.Invalid ? NetworkMatch.s_matches.ContainsKey(match) : s_port == port);
        }

        internal static int PlayerCount(NetworkID match)
        {
            return active && s_match == match ? s_connections.FindAll(c => c != null).Count : 0;
        }

        internal static void Accept(NetworkConnection clientSide, bool local)
        {
            var serverSide = new NetworkConnection(s_handlers, local ? "localClient" : "127.0.0.1")
            {
                connectionId = local ? 0 : s_connections.Count,
                m_peer = clientSide,
                m_connected = true
            };
            if (local)
            {
                s_connections[0] = serverSide;
            }
            else
            {
                s_connections.Add(serverSide);
            }
            clientSide.m_peer = serverSide;
            clientSide.m_connected = true;
            serverSide.Invoke(MsgType.Connect, new byte[0]);
            clientSide.Invoke(MsgType.Connect, new byte[0]);
        }

        internal static void Forget(NetworkConnection conn)
        {
            int slot = s_connections.IndexOf(conn);
            if (slot >= 0)
            {
                s_connections[slot] = null;
            }
        }
    }

    public class NetworkConnection
    {
        internal readonly Dictionary<short, NetworkMessageDelegate> m_handlers;
        internal NetworkConnection m_peer;
        internal bool m_connected;
        internal bool m_closed;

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
            Loopback.Enqueue(() =>
            {
                if (peer.m_connected)
                {
                    peer.Invoke(msgType, bytes);
                }
            });
            return true;
        }

        // Ends the connection (or a pending connect); each side gets MsgType.Disconnect on the next frame.
        public void Disconnect()
        {
            m_closed = true;
            if (m_connected)
            {
                Drop();
                m_peer.Drop();
            }
        }

        internal void Drop()
        {
            m_connected = false;
            m_closed = true;
            NetworkServer.Forget(this);
            Loopback.Enqueue(() => Invoke(MsgType.Disconnect, new byte[0]));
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

        public void Connect(string serverIp, int serverPort)
        {
            Open(serverIp, () => Loopback.IsLocal(serverIp) && NetworkServer.Serves(serverPort, NetworkID.Invalid), false);
        }

        public void Connect(MatchInfo matchInfo)
        {
            Open("127.0.0.1", () => NetworkServer.Serves(0, matchInfo.networkId), false);
        }

        internal void ConnectLocal()
        {
            Open("localClient", () => NetworkServer.active, true);
        }

        private void Open(string address, Func<bool> reachable, bool local)
        {
            NetworkConnection conn = new NetworkConnection(m_handlers, address) { connectionId = local ? 0 : 1 };
            connection = conn;
            Loopback.Enqueue(() =>
            {
                if (conn.m_closed)
                {
                    return;
                }
                if (reachable())
                {
                    NetworkServer.Accept(conn, local);
                    return;
                }
                conn.m_closed = true;
                var writer = new NetworkWriter();
                new ErrorMessage { errorCode = (int)(local || Loopback.IsLocal(address) ? NetworkError.Timeout : NetworkError.DNSFailure) }.Serialize(writer);
                conn.Invoke(MsgType.Error, writer.ToArray());
                conn.Invoke(MsgType.Disconnect, new byte[0]);
            });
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
