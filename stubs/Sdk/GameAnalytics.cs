// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): error events are printed and
// kept; nothing is sent. Studio and GAPlatform come from src/GameAnalyticsSDK/.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        // host/tests: the messages of the error events, in order.
        public static readonly List<string> Errors = new List<string>();

        public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message)
        {
            Errors.Add(message);
            UnityEngine.Engine.Print("[analytics] error " + severity.ToString().Replace("GAErrorSeverity", "") + ": " + message);
        }
    }

    public class GA_Error
    {
        public enum GAErrorSeverity
        {
            GAErrorSeverityDebug = 1,
        }
    }

    public class Game
    {
        public string Name { get; private set; }

        public Game(string name, int id, string gameKey, string secretKey)
        {
            Name = name;
        }
    }
}
