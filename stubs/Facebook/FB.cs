// Stand-in for the Facebook SDK's FB: sign-in of the local player (FB_USER_ID, FB_USER_NAME), friends from the FB_FRIENDS file, Graph queries answered from them, app requests and posts logged.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private static readonly Dictionary<string, FacebookUser> sessions = new Dictionary<string, FacebookUser>();
        private static int loginCount;
        private static int requestCount;

        private static bool initialized;

        public static bool IsInitialized {
            get {
                ForgetIfPlayerReset();
                return initialized;
            }
        }

        public static bool IsLoggedIn {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) {
            ForgetIfPlayerReset();
            initialized = true;
            FacebookDispatcher.Ensure();
            if (onInitComplete != null) {
                FacebookDispatcher.Post(delegate { onInitComplete(); });
            }
        }

        public static void ActivateApp() {
            Debug.Log("Facebook: app activated");
        }

        /// <summary>
        /// Signs in the local player whose id and name are the FB_USER_ID and FB_USER_NAME
        /// settings, granting the permissions asked for. The answer comes on the next frame.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
            FacebookResult result;
            FacebookUser player = null;
            if (!IsInitialized) {
                result = FacebookResult.Failed("Facebook SDK is not initialized: call FB.Init first");
            }
            else {
                player = FacebookUser.LocalPlayer();
                loginCount++;
                string token = "local-" + player.Id + "-" + loginCount;
                sessions[token] = player;
                List<string> granted = new List<string>(permissions ?? new string[] { "public_profile" });

                Dictionary<string, object> data = new Dictionary<string, object>();
                data["user_id"] = player.Id;
                data["access_token"] = token;
                data["granted_permissions"] = string.Join(",", granted);
                result = FacebookResult.FromData(data);
                result.AccessToken = new AccessToken(token, player.Id, granted);
            }
            FacebookDispatcher.Post(delegate {
                // Signed in once the login answer arrives, as after the login dialog.
                if (result.AccessToken != null) {
                    AccessToken.CurrentAccessToken = result.AccessToken;
                    Debug.Log("Facebook: signed in as " + player.Name + " (" + player.Id + ")");
                }
                if (callback != null) {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// The SDK's state lives as long as the player: when the player is started afresh
        /// (PlayerLoop.Reset), nobody is signed in and the SDK is not initialized any more.
        /// </summary>
        internal static void ForgetIfPlayerReset() {
            if (FacebookDispatcher.PlayerWasReset()) {
                initialized = false;
                sessions.Clear();
                AccessToken.current = null;
            }
        }

        /// <summary>
        /// Answers a Graph query on the next frame: the signed-in player's node ("me" or the id)
        /// and friends' nodes with the fields asked for, "me/friends", "&lt;id&gt;/picture" (a blank
        /// texture, or its address with redirect=false) and posted app scores.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) {
            FacebookResult result;
            if (!IsLoggedIn) {
                result = FacebookResult.Failed("An active access token must be used to query information about the current user.");
            }
            else {
                result = FacebookGraph.Answer(sessions[AccessToken.CurrentAccessToken.TokenString], query ?? string.Empty, method, formData);
            }
            if (callback != null) {
                FacebookDispatcher.Post(delegate { callback(result); });
            }
        }

        /// <summary>
        /// Sends an app request: to the ids given, or else to every friend (what the friend
        /// picker lists). It is logged; with nobody to send to the dialog counts as cancelled.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null) {
            FacebookResult result;
            if (!IsLoggedIn) {
                result = FacebookResult.Failed("An active access token must be used to send app requests.");
            }
            else {
                List<string> recipients = new List<string>();
                if (to != null) {
                    recipients.AddRange(to);
                }
                else {
                    foreach (FacebookUser friend in sessions[AccessToken.CurrentAccessToken.TokenString].Friends) {
                        recipients.Add(friend.Id);
                    }
                }
                if (excludeIds != null) {
                    foreach (string id in excludeIds) {
                        recipients.Remove(id);
                    }
                }
                if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value) {
                    recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
                }

                if (recipients.Count == 0) {
                    Debug.Log("Facebook: app request \"" + title + "\" not sent, nobody to send it to");
                    result = new FacebookResult();
                    result.Cancelled = true;
                    result.RawResult = "{\"cancelled\":true}";
                    result.ResultDictionary = new Dictionary<string, object> { { "cancelled", true } };
                }
                else {
                    requestCount++;
                    Debug.Log("Facebook: app request \"" + title + "\": \"" + message + "\" sent to " + string.Join(",", recipients));
                    Dictionary<string, object> answer = new Dictionary<string, object>();
                    answer["request"] = requestCount.ToString();
                    answer["to"] = string.Join(",", recipients);
                    result = FacebookResult.FromData(answer);
                    result.RequestID = requestCount.ToString();
                    result.To = recipients;
                }
            }
            if (callback != null) {
                FacebookDispatcher.Post(delegate { callback(result); });
            }
        }

        /// <summary>
        /// The player signed in with that access token, for the game server; null if none.
        /// </summary>
        internal static FacebookUser UserForToken(string token) {
            FacebookUser user;
            if (token != null && sessions.TryGetValue(token, out user)) {
                return user;
            }
            return null;
        }

        internal static void PostScore(FacebookUser user, long score) {
            Debug.Log("Facebook: score " + score + " posted for " + user.Name + " (" + user.Id + ")");
        }
    }

    internal class FacebookUser
    {
        public string Id;
        public string Name;
        public List<FacebookUser> Friends = new List<FacebookUser>();

        public string FirstName {
            get {
                int space = Name.IndexOf(' ');
                return space < 0 ? Name : Name.Substring(0, space);
            }
        }

        public string LastName {
            get {
                int space = Name.IndexOf(' ');
                return space < 0 ? string.Empty : Name.Substring(space + 1);
            }
        }

        /// <summary>
        /// The local player from the settings, with the friends listed in the FB_FRIENDS file
        /// (a JSON list of {"id","name"}); no file, no friends.
        /// </summary>
        internal static FacebookUser LocalPlayer() {
            FacebookUser player = new FacebookUser();
            player.Id = Setting("FB_USER_ID", "1000");
            player.Name = Setting("FB_USER_NAME", "Player");

            string friendsFile = Environment.GetEnvironmentVariable("FB_FRIENDS");
            if (string.IsNullOrEmpty(friendsFile)) {
                return player;
            }
            if (!File.Exists(friendsFile)) {
                Debug.LogError("Facebook: friends file not found: " + friendsFile);
                return player;
            }
            List<object> list = Json.Deserialize(File.ReadAllText(friendsFile)) as List<object>;
            if (list == null) {
                Debug.LogError("Facebook: friends file is not a JSON list: " + friendsFile);
                return player;
            }
            foreach (object item in list) {
                Dictionary<string, object> entry = item as Dictionary<string, object>;
                if (entry == null || !entry.ContainsKey("id") || entry["id"] == null || entry["id"].ToString() == player.Id) {
                    continue;
                }
                FacebookUser friend = new FacebookUser();
                friend.Id = entry["id"].ToString();
                friend.Name = entry.ContainsKey("name") && entry["name"] != null ? entry["name"].ToString() : friend.Id;
                player.Friends.Add(friend);
            }
            return player;
        }

        private static string Setting(string name, string fallback) {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }

    /// <summary>
    /// Runs SDK callbacks on the frame after the call, as the SDK answers asynchronously.
    /// </summary>
    internal class FacebookDispatcher : MonoBehaviour
    {
        private static FacebookDispatcher instance;
        private static List<Action> pending = new List<Action>();

        internal static void Ensure() {
            if (instance == null) {
                GameObject go = new GameObject("FacebookDispatcher");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<FacebookDispatcher>();
            }
        }

        internal static void Post(Action action) {
            Ensure();
            pending.Add(action);
        }

        /// <summary>
        /// True once after the player forgot every object, this one included.
        /// </summary>
        internal static bool PlayerWasReset() {
            if (ReferenceEquals(instance, null)) {
                return false;
            }
            foreach (GameObject root in PlayerLoop.Roots()) {
                if (root == instance.gameObject) {
                    return false;
                }
            }
            instance = null;
            pending.Clear();
            return true;
        }

        private void Update() {
            List<Action> now = pending;
            pending = new List<Action>();
            while (now.Count > 0) {
                Action action = now[0];
                now.RemoveAt(0);
                try {
                    action();
                }
                catch {
                    // The callback's error goes on to the frame loop; the others still run next frame.
                    pending.InsertRange(0, now);
                    throw;
                }
            }
        }
    }
}
