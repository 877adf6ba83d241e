// Stand-in for Google Play Games (PlayGamesPlatform): activation, and incremental achievements kept in memory and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        public static PlayGamesPlatform Instance {
            get {
                if (instance == null) {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public static PlayGamesPlatform Activate() {
            return Instance;
        }

        /// <summary>
        /// Adds steps to the achievement's count. Fails while nobody is signed in.
        /// </summary>
        public void IncrementAchievement(string achievementID, int stepsToIncrement, Action<bool> callback) {
            bool ok = Social.localUser.authenticated;
            if (ok) {
                int count;
                steps.TryGetValue(achievementID, out count);
                steps[achievementID] = count + stepsToIncrement;
                Debug.Log("Google Play Games: achievement " + achievementID + " at " + steps[achievementID] + " steps");
            }
            else {
                Debug.Log("Google Play Games: achievement " + achievementID + " not incremented, nobody signed in");
            }
            if (callback != null) {
                callback(ok);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // Imported by the scripts; nothing in it is used.
    internal static class NamespacePlaceholder
    {
    }
}
