/*
 * Holds the LAN or matchmaker details behind one listed host entry.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

public class HostElementView : MonoBehaviour {

    public LanConnectionInfo lanInfo;
    public MatchInfoSnapshot matchInfo;
}
