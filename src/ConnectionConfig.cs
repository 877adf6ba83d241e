using System;

/// <summary>
/// Where the internet check pings: the PING_HOST setting, this machine by default.
/// </summary>
public class ConnectionConfig {
    public static readonly string PING = HostSetting();

    private static string HostSetting() {
        string host = Environment.GetEnvironmentVariable("PING_HOST");
        return string.IsNullOrEmpty(host) ? "127.0.0.1" : host;
    }
}
