// Stand-in for UNet's NetworkDiscovery over UDP on the loopback network: a server sends its key and broadcastData
// every broadcastInterval ms to 127.255.255.255 on broadcastPort; a client listens there with address reuse (so every
// listener on this machine hears it) and hands on each reception with the same key, read at the end of a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// This stub lacks Unity's broadcastVersion, broadcastSubVersion, useNetworkManager, showGUI
    /// and broadcastsReceived members. A packet carries only the key and the data, and no table of
    /// received broadcasts is kept.
    /// </summary>
    public class NetworkDiscovery : MonoBehaviour
    {
        internal static readonly List<NetworkDiscovery> s_running = new List<NetworkDiscovery>();
        private static readonly IPAddress s_broadcast = IPAddress.Parse("127.255.255.255");

        [field: SerializeField] public int broadcastPort { get; set; } = 47777;
        [field: SerializeField] public int broadcastKey { get; set; } = 2222;
        [field: SerializeField] public int broadcastInterval { get; set; } = 1000;
        [field: SerializeField] public string broadcastData { get; set; } = "HELLO";

        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }

        private bool m_initialized;
        private float m_nextBroadcast;
        private Socket m_socket;

        public bool Initialize()
        {
            if (broadcastData.Length >= 1024)
            {
                Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024");
                return false;
            }
            m_initialized = true;
            return true;
        }

        public bool StartAsServer()
        {
            if (!Begin(true))
            {
                return false;
            }
            m_nextBroadcast = Time.time;
            return true;
        }

        public bool StartAsClient()
        {
            return Begin(false);
        }

        private bool Begin(bool server)
        {
            if (!m_initialized || running)
            {
                Debug.LogError("NetworkDiscovery " + (running ? "already running" : "not initialized"));
                return false;
            }
            m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                m_socket.EnableBroadcast = server;
                if (!server)
                {
                    m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    m_socket.Bind(new IPEndPoint(s_broadcast, broadcastPort));
                }
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkDiscovery cannot listen on port " + broadcastPort + ": " + e.Message);
                m_socket.Close();
                return false;
            }
            running = true;
            isServer = server;
            isClient = !server;
            s_running.Add(this);
            Loopback.Hook();
            return true;
        }

        public void StopBroadcast()
        {
            if (!running)
            {
                Debug.LogError("NetworkDiscovery StopBroadcast not running");
                return;
            }
            running = false;
            isServer = false;
            isClient = false;
            s_running.Remove(this);
            m_socket.Close();
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }

        internal static void Broadcast()
        {
            foreach (NetworkDiscovery gone in s_running.FindAll(d => d == null))
            {
                gone.m_socket.Close();
                s_running.Remove(gone);
            }
            foreach (NetworkDiscovery discovery in s_running.ToList())
            {
                try
                {
                    discovery.Poll();
                }
                catch (SocketException e)
                {
                    Debug.LogWarning("NetworkDiscovery: " + e.Message);
                }
            }
        }

        private void Poll()
        {
            if (isServer && Time.time >= m_nextBroadcast)
            {
                m_nextBroadcast = Time.time + broadcastInterval / 1000f;
                byte[] packet = BitConverter.GetBytes(broadcastKey).Concat(Encoding.UTF8.GetBytes(broadcastData)).ToArray();
                m_socket.SendTo(packet, new IPEndPoint(s_broadcast, broadcastPort));
            }
            while (isClient && m_socket.Available > 0)
            {
                var packet = new byte[m_socket.Available];
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int count = m_socket.ReceiveFrom(packet, ref from);
                if (count >= 4 && BitConverter.ToInt32(packet, 0) == broadcastKey)
                {
                    OnReceivedBroadcast(((IPEndPoint)from).Address.ToString(), Encoding.UTF8.GetString(packet, 4, count - 4));
                }
            }
        }

        internal static void Reset()
        {
            s_running.ForEach(d => d.m_socket.Close());
            s_running.Clear();
        }
    }
}
