// Stand-in for Unity's WWW and WWWForm: the game server's URLs are answered by the in-process server, picture URLs give a blank texture, any other URL fails as without a network.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i) {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private readonly string answer;
        private readonly Texture2D picture;

        public WWW(string url) : this(url, null) {
        }

        /// <summary>
        /// The request is answered at once: nothing leaves the machine.
        /// </summary>
        public WWW(string url, WWWForm form) {
            this.url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) {
                error = "Malformed URL";
                return;
            }
            if (uri.Host == global::GameServer.WebServer.Host) {
                int status;
                answer = global::GameServer.WebServer.Handle(uri.AbsolutePath, form == null ? null : form.fields, out status);
                if (status != 200) {
                    error = status + " " + answer;
                    answer = string.Empty;
                }
                return;
            }
            if (IsPicture(uri.AbsolutePath)) {
                picture = new Texture2D(Size(uri.Query, "width"), Size(uri.Query, "height"));
                picture.name = url;
                answer = string.Empty;
                return;
            }
            error = "Could not resolve host: " + uri.Host;
        }

        public string url { get; private set; }
        /// <summary>
        /// Unity's WWW downloads in the background, and isDone stays false until the download ends.
        /// Here the constructor finishes the request, so isDone is always true and a coroutine
        /// yielding this resumes at once.
        /// </summary>
        public bool isDone { get { return true; } }
        public string error { get; private set; }

        public string text {
            get { return answer ?? string.Empty; }
        }

        /// <summary>
        /// The downloaded picture, or null when the answer is no picture.
        /// </summary>
        public Texture2D texture {
            get { return picture; }
        }

        public override bool keepWaiting {
            get { return !isDone; }
        }

        private static bool IsPicture(string path) {
            string lower = path.ToLowerInvariant();
            return lower.EndsWith("/picture") || lower.EndsWith(".png") || lower.EndsWith(".jpg") || lower.EndsWith(".jpeg");
        }

        private static int Size(string query, string key) {
            foreach (string pair in query.TrimStart('?').Split('&')) {
                int size;
                if (pair.StartsWith(key + "=") && int.TryParse(pair.Substring(key.Length + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out size) && size > 0) {
                    return size;
                }
            }
            return 128;
        }
    }
}
