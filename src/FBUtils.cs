using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Facebook.MiniJSON;
using UnityEngine;

/// <summary>
/// Reading Facebook graph replies and the game server's replies, over MiniJSON.
/// </summary>
public class FBUtils {
    // Field names of the game server's replies.
    public const string DICTIONARY_KEY = "status";
    public const string FRIENDS_KEY = "friends";
    public const string DICTIONARY_ID_KEY = "fbId";
    public const string NAME_KEY = "name";
    // The number the server answers beside the saved data: the index of the key its check was
    // made with (see LevelManager.SetPlayerData).
    public const string FACEBOOK_KEY = "level";
    // Line breaks the server leaves in the saved data text, removed before it is read.
    public const string CONTENT = "\r\n";

    /// <summary>
    /// A graph path for a user's picture; the reply carries the picture's address under data.url.
    /// </summary>
    public static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null) {
        StringBuilder url = new StringBuilder("/" + facebookID + "/picture?redirect=false");
        if (width != null) {
            url.Append("&width=").Append(width.Value.ToString(CultureInfo.InvariantCulture));
        }
        if (height != null) {
            url.Append("&height=").Append(height.Value.ToString(CultureInfo.InvariantCulture));
        }
        if (type != null) {
            url.Append("&type=").Append(type);
        }
        return url.ToString();
    }

    /// <summary>
    /// The picture address of a picture reply, or null if it holds none.
    /// </summary>
    public static string DeserializePictureURLString(string response) {
        Dictionary<string, object> reply = Json.Deserialize(response) as Dictionary<string, object>;
        if (reply == null) {
            return null;
        }
        object picture;
        if (reply.TryGetValue("picture", out picture) && picture is Dictionary<string, object>) {
            reply = (Dictionary<string, object>)picture;
        }
        object data;
        if (!reply.TryGetValue("data", out data) || !(data is Dictionary<string, object>)) {
            return null;
        }
        object url;
        return ((Dictionary<string, object>)data).TryGetValue("url", out url) && url != null ? url.ToString() : null;
    }

    /// <summary>
    /// The plain fields of a profile reply (id, name, first_name...) as text.
    /// </summary>
    public static Dictionary<string, string> DeserializeJSONProfile(string response) {
        Dictionary<string, string> profile = new Dictionary<string, string>();
        Dictionary<string, object> reply = Json.Deserialize(response) as Dictionary<string, object>;
        if (reply == null) {
            return profile;
        }
        foreach (KeyValuePair<string, object> field in reply) {
            if (field.Value != null && !(field.Value is Dictionary<string, object>) && !(field.Value is List<object>)) {
                profile[field.Key] = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
            }
        }
        return profile;
    }

    /// <summary>
    /// The friends listed in a profile reply (friends.data), or an empty list.
    /// </summary>
    public static List<object> DeserializeJSONFriends(string response) {
        Dictionary<string, object> reply = Json.Deserialize(response) as Dictionary<string, object>;
        object friends;
        if (reply == null || !reply.TryGetValue("friends", out friends) || !(friends is Dictionary<string, object>)) {
            return new List<object>();
        }
        object data;
        if (!((Dictionary<string, object>)friends).TryGetValue("data", out data) || !(data is List<object>)) {
            return new List<object>();
        }
        return (List<object>)data;
    }

    /// <summary>
    /// A game server reply as a dictionary, or null if it is not a JSON object.
    /// </summary>
    public static Dictionary<string, object> DeserializeServerResponse(string response) {
        if (string.IsNullOrEmpty(response)) {
            return null;
        }
        return Json.Deserialize(response) as Dictionary<string, object>;
    }

    /// <summary>
    /// The score of an app score entry; 0 if it has none.
    /// </summary>
    public static int GetScoreFromEntry(object entry) {
        Dictionary<string, object> fields = entry as Dictionary<string, object>;
        object value;
        if (fields == null || !fields.TryGetValue("score", out value) || value == null) {
            return 0;
        }
        try {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        } catch (FormatException) {
            return 0;
        } catch (OverflowException) {
            return int.MaxValue;
        }
    }

    public static void Log(string message) {
        Debug.Log(message);
    }

    public static void LogError(string message) {
        Debug.LogError(message);
    }
}
