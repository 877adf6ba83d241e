// Stand-in for Unity's Ping: the address named by the PING_HOST setting (this machine by default) answers at once; any other never answers.
using System;

namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address) {
            string host = Environment.GetEnvironmentVariable("PING_HOST");
            if (string.IsNullOrEmpty(host)) {
                host = "127.0.0.1";
            }
            isDone = address == host;
            time = isDone ? 0 : -1;
        }

        public bool isDone { get; private set; }

        /// <summary>
        /// Round trip in milliseconds; -1 while there is no answer.
        /// </summary>
        public int time { get; private set; }
    }
}
