// Stand-in for UNet's matchmaker (UnityEngine.Networking.Match): matches live in a process-wide table, and each
// answer comes back on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }
}

namespace UnityEngine.Networking.Match
{
    public delegate void BasicResponseDelegate(bool success, string extendedInfo);

    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class MatchInfo
    {
        public NetworkID networkId { get; internal set; }
        public int domain { get; internal set; }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public string name { get; internal set; }
    }

    public class NetworkMatch : MonoBehaviour
    {
        internal class Entry
        {
            public string Name;
            public uint Size;
            public bool Advertise;
            public string Password;
            public int Domain;
        }

        internal static readonly SortedDictionary<NetworkID, Entry> s_matches = new SortedDictionary<NetworkID, Entry>();
        internal static ulong s_lastId;

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword,
            string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain,
            DataResponseDelegate<MatchInfo> callback)
        {
            NetworkID id = (NetworkID)(++s_lastId);
            s_matches[id] = new Entry { Name = matchName, Size = matchSize, Advertise = matchAdvertise, Password = matchPassword ?? "", Domain = requestDomain };
            var info = new MatchInfo { networkId = id, domain = requestDomain };
            return Answer(() => callback(true, "", info));
        }

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter,
            bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain,
            DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> found = s_matches
                .Where(m => m.Value.Advertise && m.Value.Domain == requestDomain
                    && (string.IsNullOrEmpty(matchNameFilter) || m.Value.Name.Contains(matchNameFilter))
                    && !(filterOutPrivateMatchesFromResults && m.Value.Password != ""))
                .Skip(startPageNumber * resultPageSize).Take(resultPageSize)
                .Select(m => new MatchInfoSnapshot { networkId = m.Key, name = m.Value.Name }).ToList();
            return Answer(() => callback(true, "", found));
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            string error = null;
            if (!s_matches.TryGetValue(netId, out Entry entry) || entry.Domain != requestDomain)
            {
                error = "Match not found";
            }
            else if (entry.Password != (matchPassword ?? ""))
            {
                error = "Wrong password";
            }
            else if (NetworkServer.PlayerCount(netId) >= entry.Size)
            {
                error = "Match is full";
            }
            MatchInfo info = error == null ? new MatchInfo { networkId = netId, domain = requestDomain } : null;
            return Answer(() => callback(error == null, error ?? "", info));
        }

        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            bool found = s_matches.TryGetValue(netId, out Entry entry) && entry.Domain == requestDomain;
            if (found)
            {
                s_matches.Remove(netId);
            }
            return Answer(() => callback(found, found ? "" : "Match not found"));
        }

        private Coroutine Answer(Action answer)
        {
            return StartCoroutine(NextFrame(answer));
        }

        private static IEnumerator NextFrame(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
