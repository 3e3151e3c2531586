// Stand-in for the CloudOnce sign-in and leaderboards SDK (Trollpants.CloudOnce...): a guest by
// default; signing in is simulated; the leaderboards keep each board's best submitted score.
using System;
using System.Collections.Generic;
using System.Linq;
using Trollpants.CloudOnce.Internal.Providers;

namespace Trollpants.CloudOnce
{
    public interface ICloudProvider
    {
        bool IsSignedIn { get; }
        bool CloudSaveEnabled { get; }
        CloudLeaderboards Leaderboards { get; }
        event Action<bool> OnStartupComplete;
        void Initialize(bool cloudSaveEnabled = true, bool autoSignIn = true, bool autoCloudLoad = true);
    }

    public static class Cloud
    {
        public static ICloudProvider Provider
        {
            get { return GooglePlayGamesCloudProvider.Instance; }
        }

        // host/tests: back to the first state (guest, not signed in, no scores, no handlers).
        public static void Reset()
        {
            GooglePlayGamesCloudProvider.DropInstance();
        }
    }

    // The game's three boards, each holding its best submitted score.
    public class CloudLeaderboards
    {
        public static readonly string[] Boards = { "Score", "MinionKills", "BossKills" };

        public readonly Dictionary<string, long> Best = new Dictionary<string, long>();

        internal void Submit(string board, long score, Action<bool> onComplete)
        {
            if (!Cloud.Provider.IsSignedIn)
            {
                UnityEngine.Engine.Print("[leaderboard] " + board + " <- " + score + " refused: not signed in");
                if (onComplete != null) onComplete(false);
                return;
            }
            long best;
            // Keeps only the highest score per board in memory and calls onComplete before
            // returning, while CloudOnce sends the score to the platform's leaderboard service and
            // reports the result later.
            if (!Best.TryGetValue(board, out best) || score > best)
                Best[board] = score;
            UnityEngine.Engine.Print("[leaderboard] " + board + " <- " + score);
            if (onComplete != null) onComplete(true);
        }

        public long Get(string board)
        {
            long best;
            return Best.TryGetValue(board, out best) ? best : 0;
        }

        public void ShowOverlay()
        {
            // Prints each board's best score, where CloudOnce opens the platform's leaderboard
            // screen.
            UnityEngine.Engine.Print("[leaderboard] " + string.Join(", ", Boards.Select(b => b + ": " + Get(b))));
        }
    }
}

namespace Trollpants.CloudOnce.Leaderboards
{
    public static class Score
    {
        public static void SubmitScore(long score, Action<bool> onComplete = null)
        {
            Cloud.Provider.Leaderboards.Submit("Score", score, onComplete);
        }
    }

    public static class MinionKills
    {
        public static void SubmitScore(long score, Action<bool> onComplete = null)
        {
            Cloud.Provider.Leaderboards.Submit("MinionKills", score, onComplete);
        }
    }

    public static class BossKills
    {
        public static void SubmitScore(long score, Action<bool> onComplete = null)
        {
            Cloud.Provider.Leaderboards.Submit("BossKills", score, onComplete);
        }
    }
}

namespace Trollpants.CloudOnce.Internal
{
    public abstract class CloudServiceSingletonBase<T> where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }

        internal static void DropInstance()
        {
            instance = null;
        }
    }
}

namespace Trollpants.CloudOnce.Internal.Providers
{
    public class GooglePlayGamesCloudProvider : CloudServiceSingletonBase<GooglePlayGamesCloudProvider>, ICloudProvider
    {
        private readonly CloudLeaderboards leaderboards = new CloudLeaderboards();

        // A guest unless the game asks for a real sign-in (TestScript sets it false on Escape).
        public bool IsGuestUserDefault { get; set; } = true;
        public bool IsSignedIn { get; private set; }
        public bool CloudSaveEnabled { get; private set; }
        public CloudLeaderboards Leaderboards { get { return leaderboards; } }

        public event Action<bool> OnStartupComplete;

        public void Initialize(bool cloudSaveEnabled = true, bool autoSignIn = true, bool autoCloudLoad = true)
        {
            CloudSaveEnabled = cloudSaveEnabled;
            UnityEngine.Engine.Print("[cloud] initialize");
            // Sign-in here is immediate and needs no user or network, and OnStartupComplete fires
            // before Initialize returns, whereas CloudOnce signs in through the platform and
            // reports later.
            if (autoSignIn && !IsGuestUserDefault)
                IsSignedIn = true;
            UnityEngine.Engine.Print(IsSignedIn ? "[cloud] signed in" : "[cloud] playing as guest (not signed in)");
            Action<bool> handlers = OnStartupComplete;
            if (handlers != null) handlers(IsSignedIn);
        }
    }
}
