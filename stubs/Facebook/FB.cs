// Stand-in for the Facebook SDK (Facebook.Unity.FB): Init completes on the next frame; logged app events are printed and kept in FB.LoggedEvents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public sealed class LoggedAppEvent
    {
        public string Name;
        public float? ValueToSum;
        public Dictionary<string, object> Parameters;
    }

    public static class FB
    {
        // Stand-in record of the app events handed to the SDK, oldest first.
        public static readonly List<LoggedAppEvent> LoggedEvents = new List<LoggedAppEvent>();

        static FB()
        {
            EngineLoop.Resetting += () =>
            {
                IsInitialized = false;
                LoggedEvents.Clear();
            };
        }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// This stub ignores authResponse and never calls onHideUnity; the SDK calls onHideUnity
        /// with false or true as the game is hidden or shown again.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("FB.Init has not completed: the Facebook object is not loaded yet.");
            }
            Console.WriteLine("Facebook event: " + logEvent + (valueToSum == null ? "" : " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture))
                + (parameters == null ? "" : " " + JsonSerializer.Serialize(parameters)));
            LoggedEvents.Add(new LoggedAppEvent
            {
                Name = logEvent,
                ValueToSum = valueToSum,
                Parameters = parameters == null ? null : new Dictionary<string, object>(parameters)
            });
        }
    }
}
