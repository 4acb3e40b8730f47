// Stand-in for the device side of the ads / A-B plugin (Java class com.my.CalroRexWrapper): it keeps the A/B groups
// that the game sets or the A/B server gives (the setting CALROREX_AB_GROUPS, or a test's AssignGroup) and answers
// their getters; it prints the ads badge's start and end and the ad banner's show and hide; other calls do nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalroRex
{
    public static class CalroRexNative
    {
        public const string ClassName = "com.my.CalroRexWrapper";

        // The A/B server's groups for this device, read when the plugin starts: getter=group pairs, comma separated,
        // e.g. "EbGetCatGroup=test_categories_displayed,EbGetAbTestGroup=rewarded_no_content_hard".
        public const string GroupsVariable = "CALROREX_AB_GROUPS";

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

        // A test's call: the A/B server puts the user in a group, read back by the getter (e.g. "EbGetAbTestGroup").
        public static void AssignGroup(string getter, string group)
        {
            s_groups[getter] = group;
        }

        internal static object Call(string method, object[] args)
        {
            switch (method)
            {
                case "Init":
                    foreach (string pair in (Environment.GetEnvironmentVariable(GroupsVariable) ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = pair.Split('=');
                        AssignGroup(parts[0].Trim(), parts[1].Trim());
                    }
                    return null;
                case "onGameStart":
                    Console.WriteLine("ads badge: shown at " + args[0] + ", " + args[1]);
                    return null;
                case "onGameEnd":
                    Console.WriteLine("ads badge: hidden");
                    return null;
                case "ShowBanner":
                case "HideBanner":
                    Console.WriteLine("ad banner: " + (method == "ShowBanner" ? "shown" : "hidden"));
                    return null;
            }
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
