// Stand-in for UNet's NetworkDiscovery: a server sends broadcastData every broadcastInterval ms to the listening
// clients of this process with the same port and key; each reception lands on the next frame.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkDiscovery : MonoBehaviour
    {
        internal static readonly List<NetworkDiscovery> s_running = new List<NetworkDiscovery>();

        [field: SerializeField] public int broadcastPort { get; set; } = 47777;
        [field: SerializeField] public int broadcastKey { get; set; } = 2222;
        [field: SerializeField] public int broadcastInterval { get; set; } = 1000;
        [field: SerializeField] public string broadcastData { get; set; } = "HELLO";

        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }

        private bool m_initialized;
        private float m_nextBroadcast;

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
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }

        internal static void Broadcast()
        {
            s_running.RemoveAll(d => d == null);
            foreach (NetworkDiscovery server in s_running.FindAll(d => d.isServer && Time.time >= d.m_nextBroadcast))
            {
                server.m_nextBroadcast = Time.time + server.broadcastInterval / 1000f;
                string data = server.broadcastData;
                foreach (NetworkDiscovery listener in s_running.FindAll(d => d.isClient && d.broadcastPort == server.broadcastPort && d.broadcastKey == server.broadcastKey))
                {
                    Loopback.Enqueue(() =>
                    {
                        if (listener != null && listener.isClient)
                        {
                            listener.OnReceivedBroadcast("127.0.0.1", data);
                        }
                    });
                }
            }
        }
    }
}
