// Stand-in for the Zendesk support SDK (ZendeskSDK): the support service keeps its requests in zendesk/requests.json
// under the data folder, read each time the game asks for them. Answers come on the next frame through the OnZendeskCallback message of the GameObject given
// to ZDKConfig.Initialize, which hands them back to ZDKConfig.CallbackResponse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace ZendeskSDK
{
    public class ZDKError
    {
        public ZDKError(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public static class ZDKConfig
    {
        /// <summary>
        /// The Zendesk URL, application id and OAuth client id are ignored in this stub and no
        /// server is contacted, whereas the real SDK uses them to connect to the account's Zendesk.
        /// </summary>
        public static void Initialize(GameObject gameObject, string zendeskUrl, string applicationId, string oauthClientId)
        {
            ZendeskService.s_callbackTarget = gameObject;
            ZendeskService.s_initialized = true;
        }

        public static void AuthenticateAnonymousIdentity()
        {
            ZendeskService.s_identified = ZendeskService.s_initialized;
        }

        public static void SetCustomFields(Hashtable customFields)
        {
            ZendeskService.s_customFields = customFields.Cast<DictionaryEntry>().ToDictionary(
                e => Convert.ToString(e.Key, CultureInfo.InvariantCulture), e => Convert.ToString(e.Value, CultureInfo.InvariantCulture));
        }

        public static void CallbackResponse(string results)
        {
            using (JsonDocument document = JsonDocument.Parse(results))
            {
                int id = document.RootElement.GetProperty("callbackId").GetInt32();
                if (ZendeskService.s_callbacks.Remove(id, out Action answer))
                {
                    answer();
                }
            }
        }
    }

    public static class ZDKHelpCenter
    {
        public static void ShowHelpCenter(string closeLabel)
        {
            ZendeskService.Show("HelpCenter");
        }
    }

    public static class ZDKRequests
    {
        public static void ShowRequestList()
        {
            ZendeskService.Show("RequestList");
        }
    }

    public static class ZDKRequestProvider
    {
        public static void GetAllRequests(Action<ArrayList, ZDKError> callback)
        {
            ZendeskService.Answer(error => callback(error == null
                ? new ArrayList(ZendeskService.Requests.Select(r => new Hashtable { { "requestId", r.Id } }).ToList())
                : null, error));
        }

        public static void MarkRequestAsRead(string requestId)
        {
            SupportRequest request = ZendeskService.Find(requestId);
            if (request != null)
            {
                request.UnreadReplies = 0;
                ZendeskService.Save();
            }
        }

        public static void GetUpdatesForDevice(Action<Hashtable, ZDKError> callback)
        {
            ZendeskService.Answer(error =>
            {
                if (error != null)
                {
                    callback(null, error);
                    return;
                }
                long count = ZendeskService.Requests.Sum(r => (long)r.UnreadReplies);
                callback(new Hashtable { { "hasUpdates", count > 0 }, { "updateCount", count } }, null);
            });
        }
    }

    public class SupportComment
    {
        public bool FromAgent { get; set; }
        public string Text { get; set; }
    }

    public class SupportRequest
    {
        public string Id { get; set; }
        public Dictionary<string, string> CustomFields { get; set; } = new Dictionary<string, string>();
        public List<SupportComment> Comments { get; set; } = new List<SupportComment>();
        public int UnreadReplies { get; set; }
    }

    // The service's side, for the host and tests: the requests, the screens shown, a user's new ticket, an agent's reply.
    public static class ZendeskService
    {
        // Stand-in record of the SDK screens opened ("HelpCenter", "RequestList"), oldest first.
        public static readonly List<string> ShownScreens = new List<string>();

        internal static GameObject s_callbackTarget;
        internal static bool s_initialized;
        internal static bool s_identified;
        internal static Dictionary<string, string> s_customFields = new Dictionary<string, string>();
        internal static readonly Dictionary<int, Action> s_callbacks = new Dictionary<int, Action>();
        private static int s_nextCallback;
        private static List<SupportRequest> s_requests;
        private static string s_path;

        static ZendeskService()
        {
            EngineLoop.Resetting += () =>
            {
                ShownScreens.Clear();
                s_callbackTarget = null;
                s_initialized = false;
                s_identified = false;
                s_customFields = new Dictionary<string, string>();
                s_callbacks.Clear();
                s_requests = null;
            };
        }

        // Read from the file each time, so the agents' replies written there during a run are seen.
        public static IReadOnlyList<SupportRequest> Requests
        {
            get
            {
                s_path = Path.Combine(Application.persistentDataPath, "zendesk", "requests.json");
                s_requests = File.Exists(s_path) ? JsonSerializer.Deserialize<List<SupportRequest>>(File.ReadAllText(s_path)) : new List<SupportRequest>();
                return s_requests;
            }
        }

        // The user sends a new ticket from an SDK screen; it carries the custom fields set last. Gives the request id.
        public static string CreateRequest(string comment)
        {
            if (!s_identified)
            {
                throw new InvalidOperationException("Zendesk: no identity; call ZDKConfig.Initialize and AuthenticateAnonymousIdentity first.");
            }
            var request = new SupportRequest
            {
                Id = (Requests.Count + 1).ToString(CultureInfo.InvariantCulture),
                CustomFields = new Dictionary<string, string>(s_customFields),
                Comments = { new SupportComment { Text = comment } }
            };
            s_requests.Add(request);
            Save();
            return request.Id;
        }

        // An agent answers a request: the reply counts as unread until the app marks the request read.
        public static void AddAgentReply(string requestId, string text)
        {
            SupportRequest request = Find(requestId) ?? throw new ArgumentException("Zendesk: no request " + requestId);
            request.Comments.Add(new SupportComment { FromAgent = true, Text = text });
            request.UnreadReplies++;
            Save();
        }

        internal static SupportRequest Find(string requestId) => Requests.FirstOrDefault(r => r.Id == requestId);

        internal static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(s_path));
            File.WriteAllText(s_path, JsonSerializer.Serialize(s_requests));
        }

        internal static void Show(string screen)
        {
            if (!s_initialized)
            {
                Debug.LogError("Zendesk: " + screen + " opened before ZDKConfig.Initialize");
                return;
            }
            ShownScreens.Add(screen);
        }

        internal static void Answer(Action<ZDKError> answer)
        {
            ZDKError error = s_identified ? null : new ZDKError("No identity: the SDK is not initialised");
            int id = ++s_nextCallback;
            s_callbacks[id] = () => answer(error);
            GameObject target = s_callbackTarget;
            string message = "{\"callbackId\":" + id.ToString(CultureInfo.InvariantCulture) + "}";
            EngineLoop.Post(() =>
            {
                if (target != null)
                {
                    target.SendMessage("OnZendeskCallback", message);
                }
                else
                {
                    ZDKConfig.CallbackResponse(message);
                }
            });
        }
    }
}
