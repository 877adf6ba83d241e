// Stand-in for the game's web server (the game-server.example endpoints): keeps each player's posted progress in a file beside the prefs and answers with the player's data and friends' records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

namespace GameServer
{
    /// <summary>
    /// Two endpoints. The save (".../unityWWW.php") takes the player's progress as JSON in "data"
    /// with its check values ("requestIndex", "md5Str"); the answer gives back the progress the
    /// server now holds as "data", its check values as "level" and "taps", the player's name as
    /// "fbUserName" and the friends' records as "friends". The records query ("/test_api.php")
    /// answers with the name and the friends' records only. Players are known by their Facebook
    /// access token; friends are the player's Facebook friends and the ids posted, each with the
    /// progress they saved themselves, flattened into one entry with "fbId" and "name".
    /// </summary>
    internal static class WebServer
    {
        internal const string Host = "game-server.example";

        // The entry of the posted progress that holds the furthest mission reached: the client
        // reads it back to place the player on the map.
        private const string ProgressKey = "lastlevelpointer";

        private static readonly Regex MissionScoreKey = new Regex("^level[0-9]+$");

        internal static string Folder {
            get { return Path.Combine(Application.persistentDataPath, "game-server"); }
        }

        /// <summary>
        /// Answers a request to the server's path with the posted fields; status is the HTTP status.
        /// </summary>
        internal static string Handle(string path, List<KeyValuePair<string, string>> form, out int status) {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            if (form != null) {
                foreach (KeyValuePair<string, string> field in form) {
                    fields[field.Key] = field.Value;
                }
            }
            status = 200;
            if (path.EndsWith("/unityWWW.php")) {
                return Json.Serialize(Save(fields));
            }
            if (path.EndsWith("/test_api.php")) {
                return Json.Serialize(FriendsRecords(fields));
            }
            status = 404;
            return "Not Found";
        }

        private static Dictionary<string, object> Save(Dictionary<string, string> fields) {
            FacebookUser player = FB.UserForToken(Field(fields, "facebookAccessToken"));
            if (player == null) {
                Debug.Log("Game server: save refused, unknown access token");
                return Error();
            }
            string dataText = Field(fields, "data");
            Dictionary<string, object> data = dataText == null ? null : Json.Deserialize(dataText) as Dictionary<string, object>;
            if (data == null) {
                Debug.Log("Game server: save refused, the data of " + player.Id + " is not a JSON object");
                return Error();
            }
            long requestIndex;
            if (!long.TryParse(Field(fields, "requestIndex"), NumberStyles.Integer, CultureInfo.InvariantCulture, out requestIndex)) {
                requestIndex = 0;
            }

            Dictionary<string, object> posted = new Dictionary<string, object>();
            posted["fbId"] = player.Id;
            posted["name"] = player.Name;
            posted["data"] = dataText;
            posted["requestIndex"] = requestIndex;
            posted["md5Str"] = Field(fields, "md5Str") ?? string.Empty;
            posted["version"] = Field(fields, "version") ?? string.Empty;

            Dictionary<string, object> stored = Load(player.Id);
            Dictionary<string, object> kept;
            string status;
            if (stored == null) {
                // First save of this player: the server takes the progress as it is.
                Store(player.Id, posted);
                kept = posted;
                status = "created";
            }
            else if (Progress(Json.Deserialize(stored["data"].ToString()) as Dictionary<string, object>) > Progress(data)) {
                // The server holds more progress than this install: it keeps it and sends it back
                // to be restored.
                kept = stored;
                status = "ok";
            }
            else {
                Store(player.Id, posted);
                kept = posted;
                status = "updated";
            }
            Debug.Log("Game server: progress of " + player.Name + " (" + player.Id + ") " + status);

            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["status"] = status;
            answer["data"] = kept["data"];
            answer["level"] = kept["requestIndex"];
            answer["taps"] = kept["md5Str"];
            answer["fbUserName"] = player.Name;
            answer["name"] = player.Name;
            answer["friends"] = FriendEntries(player, Field(fields, "friends"), Field(fields, "getMissionRecord"));
            return answer;
        }

        private static Dictionary<string, object> FriendsRecords(Dictionary<string, string> fields) {
            FacebookUser player = FB.UserForToken(Field(fields, "token"));
            if (player == null || player.Id != Field(fields, "Id")) {
                Debug.Log("Game server: records refused, unknown access token");
                return Error();
            }
            if (Load(player.Id) == null) {
                // Nothing was ever saved by this player, so the server does not know them.
                Debug.Log("Game server: no progress saved for " + player.Id);
                return Error();
            }
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["status"] = "ok";
            answer["fbUserName"] = player.Name;
            answer["name"] = player.Name;
            answer["friends"] = FriendEntries(player, Field(fields, "remote_ids"), Field(fields, "grid_id"));
            return answer;
        }

        /// <summary>
        /// The records of the friends who saved progress here. A mission score ("level&lt;N&gt;")
        /// is sent only for the mission asked for, if any.
        /// </summary>
        private static List<object> FriendEntries(FacebookUser player, string postedFriends, string mission) {
            List<string> ids = new List<string>();
            foreach (FacebookUser friend in player.Friends) {
                ids.Add(friend.Id);
            }
            List<object> posted = postedFriends == null ? null : Json.Deserialize(postedFriends) as List<object>;
            if (posted != null) {
                foreach (object item in posted) {
                    Dictionary<string, object> entry = item as Dictionary<string, object>;
                    object id = entry == null ? item : (entry.ContainsKey("id") ? entry["id"] : null);
                    if (id != null && !ids.Contains(id.ToString())) {
                        ids.Add(id.ToString());
                    }
                }
            }

            List<object> friends = new List<object>();
            foreach (string id in ids) {
                if (id == player.Id) {
                    continue;
                }
                Dictionary<string, object> stored = Load(id);
                if (stored == null) {
                    continue;
                }
                Dictionary<string, object> data = Json.Deserialize(stored["data"].ToString()) as Dictionary<string, object>;
                Dictionary<string, object> record = new Dictionary<string, object>();
                if (data != null) {
                    foreach (KeyValuePair<string, object> pair in data) {
                        if (MissionScoreKey.IsMatch(pair.Key) && pair.Key != "level" + mission) {
                            continue;
                        }
                        record[pair.Key] = pair.Value;
                    }
                }
                record["fbId"] = id;
                record["name"] = stored["name"];
                friends.Add(record);
            }
            return friends;
        }

        private static long Progress(Dictionary<string, object> data) {
            long value;
            if (data != null && data.ContainsKey(ProgressKey) && data[ProgressKey] != null
                && long.TryParse(data[ProgressKey].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
                return value;
            }
            return 0;
        }

        private static Dictionary<string, object> Error() {
            return new Dictionary<string, object> { { "status", "error" } };
        }

        private static string Field(Dictionary<string, string> fields, string name) {
            string value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        private static string FileOf(string playerId) {
            StringBuilder safe = new StringBuilder();
            foreach (char c in playerId) {
                safe.Append(char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_');
            }
            return Path.Combine(Folder, safe + ".json");
        }

        private static Dictionary<string, object> Load(string playerId) {
            string file = FileOf(playerId);
            if (!File.Exists(file)) {
                return null;
            }
            Dictionary<string, object> record = Json.Deserialize(File.ReadAllText(file)) as Dictionary<string, object>;
            if (record == null || !record.ContainsKey("data") || record["data"] == null) {
                Debug.LogError("Game server: unreadable record " + file);
                return null;
            }
            if (!(record["data"] is string)) {
                // A record written by hand may hold the progress as an object rather than as text.
                record["data"] = Json.Serialize(record["data"]);
            }
            if (!record.ContainsKey("name") || record["name"] == null) {
                record["name"] = playerId;
            }
            if (!record.ContainsKey("requestIndex")) {
                record["requestIndex"] = 0L;
            }
            if (!record.ContainsKey("md5Str")) {
                record["md5Str"] = string.Empty;
            }
            return record;
        }

        private static void Store(string playerId, Dictionary<string, object> record) {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FileOf(playerId), Json.Serialize(record));
        }
    }
}
