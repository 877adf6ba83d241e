using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Player preferences kept with a check. Each value goes through PlayerPrefs together with an MD5
/// over its name, the value and one of the secret keys, so a value edited by hand in the prefs file
/// no longer matches its check and reads back as the default.
/// </summary>
public class EncryptedPlayerPrefs {
    // Stored names carry a prefix so they never meet plain PlayerPrefs entries of the same name.
    private const string PREFIX = "epp.";
    private const char SEPARATOR = '|';

    /// <summary>
    /// The secret keys, set by the level manager when it is enabled. Each name is checked with the
    /// key its characters select, so these must stay the same between runs.
    /// </summary>
    public static string[] keys;

    public static int GetInt(string key) {
        return GetInt(key, 0);
    }

    public static int GetInt(string key, int defaultValue) {
        string value = Read(key);
        int result;
        if (value == null || !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
            return defaultValue;
        }
        return result;
    }

    public static void SetInt(string key, int value) {
        Write(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static string GetString(string key) {
        return GetString(key, string.Empty);
    }

    public static string GetString(string key, string defaultValue) {
        string value = Read(key);
        return value ?? defaultValue;
    }

    public static void SetString(string key, string value) {
        Write(key, value ?? string.Empty);
    }

    /// <summary>
    /// The MD5 of the text's UTF-8 bytes as 32 lower-case hex digits.
    /// </summary>
    public static string Md5(string text) {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
        StringBuilder hex = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash) {
            hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
        }
        return hex.ToString();
    }

    private static string Check(string key, string value) {
        string secret = string.Empty;
        if (keys != null && keys.Length > 0) {
            int sum = 0;
            foreach (char c in key) {
                sum += c;
            }
            secret = keys[sum % keys.Length];
        }
        return Md5(key + SEPARATOR + value + SEPARATOR + secret);
    }

    // The value, or null when nothing is stored or the stored check does not match.
    private static string Read(string key) {
        string stored = PlayerPrefs.GetString(PREFIX + key, null);
        if (stored == null) {
            return null;
        }
        int cut = stored.LastIndexOf(SEPARATOR);
        if (cut < 0) {
            return null;
        }
        string value = stored.Substring(0, cut);
        if (stored.Substring(cut + 1) != Check(key, value)) {
            return null;
        }
        return value;
    }

    private static void Write(string key, string value) {
        PlayerPrefs.SetString(PREFIX + key, value + SEPARATOR + Check(key, value));
    }
}
