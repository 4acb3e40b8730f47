/*
 * Wraps Unity's NetworkDiscovery for LAN rooms. A host broadcasts its picture id, and a listener
 * records each address-and-data pair with an expiry time. The listener drops entries not heard
 * from within the timeout and reports the current list through ClientNetworker.OnGetLocalRoomList.
 * StartListen sets clientNetworker, and receiving a broadcast depends on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class LocalDiscovery : NetworkDiscovery
{
    public ClientNetworker clientNetworker;

    public static LocalDiscovery Instance;

    private float timeout = 5f;
    private Coroutine m_cleanupCoroutine;

    /// <summary>
    /// Maps each room to the Time.time at which it expires; the struct key compares both strings,
    /// so the same address and data form one entry. The public list keeps arrival order for the UI.
    /// </summary>
    private Dictionary<LanConnectionInfo, float> lanAddresses =
        new Dictionary<LanConnectionInfo, float>();
    public List<LanConnectionInfo> lanAddressesList =
        new List<LanConnectionInfo>();

    void Awake()
    {
        Instance = this;
    }

    public void StartListen()
    {
        if (running)
            return;

        clientNetworker = ClientNetworker.Instance;
        Initialize();
        StartAsClient();
        if (m_cleanupCoroutine != null)
            StopCoroutine(m_cleanupCoroutine);

        m_cleanupCoroutine = StartCoroutine(CleanupExpiredEntries());
    }

    public void StartBroadcast(string id)
    {
        if (running)
            StopBroadcast();

        broadcastData = id;
        Initialize();
        StartAsServer();
    }

    public void StopDiscovery()
    {
        if(running)
            StopBroadcast();
    }

    private IEnumerator CleanupExpiredEntries()
    {
        while (true)
        {
            bool changed = true;
            var keys = lanAddresses.Keys.ToList();
            foreach (var key in keys)
            {
                // With the 5-second timeout, a room last heard at time 10 expires at 15 and is
                // removed by the first sweep at or after then. Because sweeps run every 5 seconds,
                // a silent room can stay listed for up to about 10 seconds.
                if (lanAddresses[key] <= Time.time)
                {
                    lanAddresses.Remove(key);
                    changed = true;
                    lanAddressesList.Remove(key);
                }
            }

            if (changed)
            {
                clientNetworker.OnGetLocalRoomList.SafeInvoke(lanAddressesList);
            }

            yield return new WaitForSeconds(timeout);
        }
    }

    override public void OnReceivedBroadcast(string fromAddress, string data)
    {
        base.OnReceivedBroadcast(fromAddress, data);
        // Strips NUL characters from the payload, so repeated broadcasts from one host produce
        // equal keys.
        LanConnectionInfo info = new LanConnectionInfo(fromAddress, data.Replace("\0", string.Empty));
        if (!lanAddresses.ContainsKey(info))
        {
            // A new room is reported at once; for a known room only the expiry moves forward, and
            // no report is sent.
            lanAddresses.Add(info, Time.time + timeout);
            lanAddressesList.Add(info);
            clientNetworker.OnGetLocalRoomList.SafeInvoke(lanAddressesList);
        }
        else
        {
            lanAddresses[info] = Time.time + timeout;
        }
        Debug.Log("receive some");
    }
}

public struct LanConnectionInfo
{
    public string ipAddress;
    public string broadcastData;

    public LanConnectionInfo(string fromAddress, string data)
    {
        ipAddress = fromAddress;
        broadcastData = data;
    }
}
