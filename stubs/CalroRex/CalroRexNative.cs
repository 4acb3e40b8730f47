// Stand-in for the device side of the ads / A-B plugin (Java class com.my.CalroRexWrapper): it keeps the A/B groups
// that the game sets or the host assigns (standing for the A/B server) and answers their getters; other calls do nothing.
using System.Collections.Generic;
using UnityEngine;

namespace CalroRex
{
    public static class CalroRexNative
    {
        public const string ClassName = "com.my.CalroRexWrapper";

        // Each setter the game calls, with the getter that reads the same group back.
        private static readonly Dictionary<string, string> s_setters = new Dictionary<string, string>
        {
            { "EbSetAbTestGroup", "EbGetAbTestGroup" },
            { "EbSetAbTestTextGroup", "EbGetTestTextGroup" },
            { "EbSetInterGroup", "EbGetInterGroup" },
            { "EbSetCatGroup", "EbGetCatGroup" }
        };

        private static readonly Dictionary<string, string> s_groups = new Dictionary<string, string>();

        static CalroRexNative()
        {
            EngineLoop.Resetting += () => s_groups.Clear();
        }

        // The host's call: the A/B server puts the user in a group, read back by the getter (e.g. "EbGetAbTestGroup").
        public static void AssignGroup(string getter, string group)
        {
            s_groups[getter] = group;
        }

        internal static object Call(string method, object[] args)
        {
            string getter;
            if (s_setters.TryGetValue(method, out getter))
            {
                s_groups[getter] = args[0] as string;
                return null;
            }
            string group;
            return s_groups.TryGetValue(method, out group) ? group : null;
        }
    }
}
