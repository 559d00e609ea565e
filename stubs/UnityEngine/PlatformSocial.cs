// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local
// platform whose one user signs in at once; reports are logged and kept in a list tests can read.
// A board holds that one user: its best reported score, 0 until one is reported.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }

        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; }

        long value { get; }

        string userID { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ReportScore(long score, string board, Action<bool> callback);

        void LoadScores(string leaderboardID, Action<IScore[]> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }

    /// <summary>One report made to the local platform: kind is "progress" or "score".</summary>
    public class SocialReport
    {
        public string kind;
        public string id;
        public double value;

        public override string ToString()
        {
            return kind + " " + id + " " + value;
        }
    }

    public class LocalUser : ILocalUser
    {
        public string id { get; set; } = "local-user";

        public string userName { get; set; } = "LocalUser";

        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social: local user " + id + " signed in");
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    public class LocalScore : IScore
    {
        public string leaderboardID { get; set; }

        public long value { get; set; }

        public string userID { get; set; }
    }

    /// <summary>The platform Social.Active starts with.</summary>
    public class LocalSocialPlatform : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Record("progress", achievementID, progress);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Record("score", board, score);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            // Because best starts at 0, a board whose reported scores are all negative loads as 0
            // here, where Unity's platforms give back the score that was reported.
            long best = 0;
            lock (Social.Reports)
            {
                foreach (SocialReport report in Social.Reports)
                {
                    if (report.kind == "score" && report.id == leaderboardID)
                    {
                        best = Math.Max(best, (long)report.value);
                    }
                }
            }
            if (callback != null)
            {
                callback(new IScore[] { new LocalScore { leaderboardID = leaderboardID, value = best, userID = user.id } });
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements screen (not shown here)");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboard screen (not shown here)");
        }

        private static void Record(string kind, string id, double value)
        {
            Debug.Log("Social: report " + kind + " " + id + " = " + value);
            lock (Social.Reports)
            {
                Social.Reports.Add(new SocialReport { kind = kind, id = id, value = value });
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>Every ReportProgress/ReportScore made to the local platform, in order.</summary>
        public static readonly List<SocialReport> Reports = new List<SocialReport>();

        public static ISocialPlatform Active { get; set; } = new LocalSocialPlatform();

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            Active.LoadScores(leaderboardID, callback);
        }
    }
}
