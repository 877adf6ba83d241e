// Stand-in for the Facebook Graph API as the SDK reaches it: user nodes, friends, pictures and app scores answered from the signed-in player and their friends.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    internal static class FacebookGraph
    {
        internal const string PictureHost = "https://graph.example/";
        private const int DefaultPictureSize = 50;

        private class Field
        {
            public string Name;
            public Dictionary<string, string> Modifiers = new Dictionary<string, string>();
            public List<Field> Fields;
        }

        internal static FacebookResult Answer(FacebookUser player, string query, HttpMethod method, IDictionary<string, string> formData) {
            string path = query;
            Dictionary<string, string> args = new Dictionary<string, string>();
            int mark = query.IndexOf('?');
            if (mark >= 0) {
                path = query.Substring(0, mark);
                foreach (string pair in query.Substring(mark + 1).Split('&')) {
                    if (pair.Length == 0) {
                        continue;
                    }
                    int eq = pair.IndexOf('=');
                    string key = eq < 0 ? pair : pair.Substring(0, eq);
                    string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                    args[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value.Replace('+', ' '));
                }
            }
            if (formData != null) {
                foreach (KeyValuePair<string, string> pair in formData) {
                    args[pair.Key] = pair.Value;
                }
            }

            string[] parts = path.Trim('/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) {
                return FacebookResult.Failed("(#100) Unknown path components: /" + path);
            }

            if (parts[0] == "app") {
                if (parts.Length == 2 && parts[1] == "scores" && method == HttpMethod.POST) {
                    long score;
                    string text;
                    if (!args.TryGetValue("score", out text) || !long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out score)) {
                        return FacebookResult.Failed("(#100) Param score must be an integer");
                    }
                    FB.PostScore(player, score);
                    return FacebookResult.FromData(new Dictionary<string, object> { { "success", true } });
                }
                return FacebookResult.Failed("(#100) Unknown path components: /" + path.Trim('/'));
            }

            FacebookUser node = FindUser(player, parts[0]);
            if (node == null) {
                return FacebookResult.Failed("(#803) Some of the aliases you requested do not exist: " + parts[0]);
            }
            if (method != HttpMethod.GET) {
                return FacebookResult.Failed("(#100) Unsupported " + method + " request on /" + path.Trim('/'));
            }

            List<Field> fields = null;
            string fieldsArg;
            if (args.TryGetValue("fields", out fieldsArg)) {
                int at = 0;
                fields = ParseFields(fieldsArg, ref at, '\0');
            }

            if (parts.Length == 1) {
                string error;
                Dictionary<string, object> user = RenderUser(player, node, fields ?? DefaultFields(), out error);
                return error != null ? FacebookResult.Failed(error) : FacebookResult.FromData(user);
            }
            if (parts.Length == 2 && parts[1] == "picture") {
                int width = Size(args, "width");
                int height = Size(args, "height");
                string redirect;
                if (args.TryGetValue("redirect", out redirect) && (redirect == "false" || redirect == "0")) {
                    return FacebookResult.FromData(new Dictionary<string, object> { { "data", PictureData(node, width, height) } });
                }
                FacebookResult picture = FacebookResult.FromData(new Dictionary<string, object>());
                picture.RawResult = string.Empty;
                picture.Texture = BlankPicture(PictureUrl(node, width, height), width, height);
                return picture;
            }
            if (parts.Length == 2 && parts[1] == "friends" && node == player) {
                string limit;
                args.TryGetValue("limit", out limit);
                string error;
                Dictionary<string, object> friends = FriendsEdge(player, limit, fields, out error);
                return error != null ? FacebookResult.Failed(error) : FacebookResult.FromData(friends);
            }
            // Only the picture and friends edges are answered here; any other user edge, such as
            // permissions, is refused as an unknown path, while the Graph API serves many more
            // edges on a user node.
            return FacebookResult.Failed("(#100) Unknown path components: /" + parts[1]);
        }

        /// <summary>
        /// A blank picture, as the downloaded avatar stands for nothing here.
        /// </summary>
        internal static Texture2D BlankPicture(string name, int width, int height) {
            Texture2D texture = new Texture2D(width, height);
            texture.name = name;
            return texture;
        }

        private static FacebookUser FindUser(FacebookUser player, string id) {
            if (id == "me" || id == player.Id) {
                return player;
            }
            foreach (FacebookUser friend in player.Friends) {
                if (friend.Id == id) {
                    return friend;
                }
            }
            return null;
        }

        private static List<Field> DefaultFields() {
            int at = 0;
            return ParseFields("id,name", ref at, '\0');
        }

        private static Dictionary<string, object> RenderUser(FacebookUser player, FacebookUser node, List<Field> fields, out string error) {
            error = null;
            Dictionary<string, object> user = new Dictionary<string, object>();
            foreach (Field field in fields) {
                switch (field.Name) {
                    case "id":
                        user["id"] = node.Id;
                        break;
                    case "name":
                        user["name"] = node.Name;
                        break;
                    case "first_name":
                        user["first_name"] = node.FirstName;
                        break;
                    case "last_name":
                        user["last_name"] = node.LastName;
                        break;
                    case "email":
                        // No address is known for anyone, so the field is left out, as when the
                        // user has none.
                        break;
                    case "picture":
                        user["picture"] = new Dictionary<string, object> {
                            { "data", PictureData(node, Size(field.Modifiers, "width"), Size(field.Modifiers, "height")) }
                        };
                        break;
                    case "friends":
                        if (node == player) {
                            string limit;
                            field.Modifiers.TryGetValue("limit", out limit);
                            user["friends"] = FriendsEdge(player, limit, field.Fields, out error);
                        }
                        break;
                    default:
                        error = "(#100) Tried accessing nonexisting field (" + field.Name + ") on node type (User)";
                        break;
                }
                if (error != null) {
                    return null;
                }
            }
            if (!user.ContainsKey("id")) {
                user["id"] = node.Id;
            }
            return user;
        }

        private static Dictionary<string, object> FriendsEdge(FacebookUser player, string limit, List<Field> fields, out string error) {
            error = null;
            int max = player.Friends.Count;
            int parsed;
            if (limit != null && int.TryParse(limit, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) && parsed >= 0) {
                max = Math.Min(max, parsed);
            }
            List<object> data = new List<object>();
            for (int i = 0; i < max; i++) {
                Dictionary<string, object> friend = RenderUser(player, player.Friends[i], fields ?? DefaultFields(), out error);
                if (error != null) {
                    return null;
                }
                data.Add(friend);
            }
            // Every friend from the file is listed, with no paging object; the Graph API lists
            // only friends who also use the app and adds paging cursors, while total_count still
            // counts all friends.
            return new Dictionary<string, object> {
                { "data", data },
                { "summary", new Dictionary<string, object> { { "total_count", (long)player.Friends.Count } } }
            };
        }

        private static Dictionary<string, object> PictureData(FacebookUser node, int width, int height) {
            // The is_silhouette flag is always true here, as every picture is blank; the Graph API
            // sets it only for users who have no profile picture.
            return new Dictionary<string, object> {
                { "height", (long)height },
                { "width", (long)width },
                { "is_silhouette", true },
                { "url", PictureUrl(node, width, height) }
            };
        }

        private static string PictureUrl(FacebookUser node, int width, int height) {
            return PictureHost + Uri.EscapeDataString(node.Id) + "/picture?width=" + width + "&height=" + height;
        }

        private static int Size(Dictionary<string, string> values, string key) {
            string text;
            int size;
            if (values.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out size) && size > 0) {
                return size;
            }
            return DefaultPictureSize;
        }

        /// <summary>
        /// Reads a Graph field list such as "id,name,picture.width(128).height(128)" or
        /// "friends.limit(10){id,name}" up to the closing character.
        /// </summary>
        private static List<Field> ParseFields(string text, ref int at, char close) {
            List<Field> fields = new List<Field>();
            while (at < text.Length && text[at] != close) {
                if (text[at] == ',' || text[at] == ' ') {
                    at++;
                    continue;
                }
                Field field = new Field();
                field.Name = ReadName(text, ref at);
                while (at < text.Length && text[at] == '.') {
                    at++;
                    string modifier = ReadName(text, ref at);
                    string value = string.Empty;
                    if (at < text.Length && text[at] == '(') {
                        int start = ++at;
                        int depth = 1;
                        while (at < text.Length && depth > 0) {
                            if (text[at] == '(') {
                                depth++;
                            }
                            else if (text[at] == ')') {
                                depth--;
                            }
                            at++;
                        }
                        value = text.Substring(start, Math.Max(0, at - start - 1));
                    }
                    if (modifier == "fields") {
                        int inner = 0;
                        field.Fields = ParseFields(value, ref inner, '\0');
                    }
                    else {
                        field.Modifiers[modifier] = value;
                    }
                }
                if (at < text.Length && text[at] == '{') {
                    at++;
                    field.Fields = ParseFields(text, ref at, '}');
                    at++;
                }
                if (field.Name.Length > 0) {
                    fields.Add(field);
                }
                else if (at < text.Length && text[at] != close) {
                    at++;
                }
            }
            return fields;
        }

        private static string ReadName(string text, ref int at) {
            int start = at;
            while (at < text.Length && ".,{}() ".IndexOf(text[at]) < 0) {
                at++;
            }
            return text.Substring(start, at - start);
        }
    }
}
