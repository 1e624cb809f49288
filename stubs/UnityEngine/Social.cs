// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms): a plain local platform, no server.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        /// <summary>The platform the calls go to; a local one until the game sets another.</summary>
        public static ISocialPlatform Active
        {
            // With none set, this always falls back to a Local platform, while Unity picks a
            // default that depends on the build platform.
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The local platform: sign-in succeeds at once, reports are kept here and logged, and every report succeeds.</summary>
    public class Local : ISocialPlatform
    {
        /// <summary>Progress per achievement id (the highest reported, as achievement services keep it).</summary>
        public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
        /// <summary>Scores per leaderboard id, in the order reported.</summary>
        public static readonly Dictionary<string, List<long>> Scores = new Dictionary<string, List<long>>();

        private readonly string platformName;
        private readonly LocalUser user;

        public Local() : this("local") { }

        protected Local(string platformName)
        {
            this.platformName = platformName;
            user = new LocalUser(platformName);
        }

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double old;
            Progress[achievementID] = Progress.TryGetValue(achievementID, out old) ? Math.Max(old, progress) : progress;
            Debug.Log("[social] " + platformName + ": achievement " + achievementID + " progress " + progress);
            if (callback != null) callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            List<long> list;
            if (!Scores.TryGetValue(board, out list)) Scores[board] = list = new List<long>();
            list.Add(score);
            Debug.Log("[social] " + platformName + ": leaderboard " + board + " score " + score);
            if (callback != null) callback(true);
        }

        public void ShowAchievementsUI() { Debug.Log("[social] " + platformName + ": shows the achievements"); }

        public void ShowLeaderboardUI() { Debug.Log("[social] " + platformName + ": shows the leaderboard"); }

        private sealed class LocalUser : ILocalUser
        {
            private readonly string platformName;

            public LocalUser(string platformName) { this.platformName = platformName; }

            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Debug.Log("[social] " + platformName + ": local user signed in (no server)");
                if (callback != null) callback(true);
            }
        }
    }
}
