// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the local player signs in at once; reported achievements are kept in memory and logged.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's ILocalUser also carries friends, underage and the IUserProfile members; this
    /// interface keeps only these two.
    /// </summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback) {
            if (!authenticated) {
                authenticated = true;
                Debug.Log("Social: local player signed in");
            }
            if (callback != null) {
                callback(true);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser player = new LocalUser();
        private static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static ILocalUser localUser {
            get { return player; }
        }

        /// <summary>
        /// Keeps the highest progress reported for the achievement (100 unlocks it). Fails while
        /// nobody is signed in.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            bool ok = player.authenticated;
            if (ok) {
                double kept;
                if (!achievements.TryGetValue(achievementID, out kept) || progress > kept) {
                    achievements[achievementID] = progress;
                }
                Debug.Log("Social: achievement " + achievementID + " progress " + achievements[achievementID]);
            }
            else {
                Debug.Log("Social: achievement " + achievementID + " not reported, nobody signed in");
            }
            if (callback != null) {
                callback(ok);
            }
        }

        public static void ShowAchievementsUI() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, double> pair in achievements) {
                lines.Add(pair.Key + " " + pair.Value);
            }
            Debug.Log("Social: achievements screen shown (" + (lines.Count == 0 ? "none reported" : string.Join(", ", lines)) + ")");
        }
    }
}
