// Stand-in for UNet's matchmaker (UnityEngine.Networking.Match), a game's server: a table of matches that the
// processes on this machine share, one file per match in the folder that MATCH_TABLE_PATH names (default: match-table
// under the system's temporary folder). The host's server writes its port and player count there; each answer comes
// back on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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

    /// <summary>
    /// Holds only networkId and domain; Unity's MatchInfo also carries the address, port, access
    /// token, node id and relay flag, which this stub leaves out.
    /// </summary>
    public class MatchInfo
    {
        public NetworkID networkId { get; internal set; }
        public int domain { get; internal set; }
    }

    /// <summary>
    /// Only the id and name; Unity's snapshot also reports sizes, privacy and other match details
    /// that this stub does not fill.
    /// </summary>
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
            public int Port;
            public int Players;
        }

        public const string TableVariable = "MATCH_TABLE_PATH";

        // The matches this process made, taken away on EngineLoop.Reset.
        private static readonly List<NetworkID> s_made = new List<NetworkID>();

        private static string Folder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(TableVariable);
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "match-table") : path;
            }
        }

        private static string PathOf(NetworkID id)
        {
            return Path.Combine(Folder, ((ulong)id).ToString());
        }

        private static void Write(NetworkID id, Entry entry)
        {
            string temp = PathOf(id) + ".tmp";
            File.WriteAllLines(temp, new[] { entry.Name, entry.Size.ToString(), entry.Advertise.ToString(), entry.Password,
                entry.Domain.ToString(), entry.Port.ToString(), entry.Players.ToString() });
            File.Move(temp, PathOf(id), true);
        }

        // Null when the table holds no such match (or another process is still writing it).
        private static Entry Read(NetworkID id)
        {
            try
            {
                string[] lines = File.ReadAllLines(PathOf(id));
                return new Entry { Name = lines[0], Size = uint.Parse(lines[1]), Advertise = bool.Parse(lines[2]), Password = lines[3],
                    Domain = int.Parse(lines[4]), Port = int.Parse(lines[5]), Players = int.Parse(lines[6]) };
            }
            catch (Exception e) when (e is IOException || e is IndexOutOfRangeException || e is FormatException)
            {
                return null;
            }
        }

        private static SortedDictionary<NetworkID, Entry> Matches()
        {
            var matches = new SortedDictionary<NetworkID, Entry>();
            foreach (string file in Directory.Exists(Folder) ? Directory.GetFiles(Folder) : new string[0])
            {
                if (ulong.TryParse(Path.GetFileName(file), out ulong id) && Read((NetworkID)id) is Entry entry)
                {
                    matches[(NetworkID)id] = entry;
                }
            }
            return matches;
        }

        internal static void Publish(NetworkID id, int port, int players)
        {
            Entry entry = Read(id);
            if (entry != null)
            {
                entry.Port = port;
                entry.Players = players;
                Write(id, entry);
            }
        }

        internal static int PortOf(NetworkID id)
        {
            return Read(id)?.Port ?? 0;
        }

        internal static void Reset()
        {
            s_made.ForEach(id => File.Delete(PathOf(id)));
            s_made.Clear();
        }

        /// <summary>
        /// The client addresses and Elo score are ignored, and the callback always reports success;
        /// Unity sends these to the matchmaking service, whose answer can be a failure.
        /// </summary>
        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword,
            string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain,
            DataResponseDelegate<MatchInfo> callback)
        {
            Directory.CreateDirectory(Folder);
            ulong next = 1;
            while (true)
            {
                try
                {
                    new FileStream(PathOf((NetworkID)next), FileMode.CreateNew).Dispose();
                    break;
                }
                catch (IOException) when (File.Exists(PathOf((NetworkID)next)))
                {
                    next++;
                }
            }
            var id = (NetworkID)next;
            s_made.Add(id);
            Write(id, new Entry { Name = matchName, Size = matchSize, Advertise = matchAdvertise, Password = matchPassword ?? "", Domain = requestDomain });
            var info = new MatchInfo { networkId = id, domain = requestDomain };
            return Answer(() => callback(true, "", info));
        }

        /// <summary>
        /// eloScoreTarget is ignored here, unlike Unity, which passes it to the matchmaking
        /// service.
        /// </summary>
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter,
            bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain,
            DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> found = Matches()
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
            Entry entry = Read(netId);
            if (entry == null || entry.Domain != requestDomain)
            {
                error = "Match not found";
            }
            else if (entry.Password != (matchPassword ?? ""))
            {
                error = "Wrong password";
            }
            else if (entry.Players >= entry.Size)
            {
                error = "Match is full";
            }
            MatchInfo info = error == null ? new MatchInfo { networkId = netId, domain = requestDomain } : null;
            return Answer(() => callback(error == null, error ?? "", info));
        }

        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            bool found = Read(netId)?.Domain == requestDomain;
            if (found)
            {
                File.Delete(PathOf(netId));
                s_made.Remove(netId);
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
