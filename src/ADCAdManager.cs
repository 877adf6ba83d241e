using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Video ads by zone key. Each zone key names a placement of the ads service; a zone's video is
/// available when that placement is ready, and the result of a video shown here goes to
/// onVideoFinished.
/// </summary>
public class ADCAdManager {
    private static ADCAdManager _instance;

    public static ADCAdManager Instance {
        get {
            if (_instance == null) {
                _instance = new ADCAdManager();
            }
            return _instance;
        }
    }

    // Zone key to ad placement.
    private static readonly Dictionary<string, string> zones = new Dictionary<string, string> {
        { "Video", "rewardedVideo" }
    };

    /// <summary>
    /// Told the result of each video shown through a zone key.
    /// </summary>
    public static Action<ShowResult> onVideoFinished;

    public static bool IsVideoAvailableByZoneKey(string zoneKey) {
        string placement;
        return zones.TryGetValue(zoneKey, out placement) && Advertisement.IsReady(placement);
    }

    /// <summary>
    /// Shows the zone's video if one is ready. No popups are shown around it here, whatever the
    /// two flags ask.
    /// </summary>
    public static void ShowVideoAdByZoneKey(string zoneKey, bool showPrePopup, bool showPostPopup) {
        if (!IsVideoAvailableByZoneKey(zoneKey)) {
            Debug.Log("No video ready for zone " + zoneKey);
            return;
        }
        LevelManager.Instance.isAdPlaying = true;
        ShowOptions options = new ShowOptions();
        options.resultCallback = OnVideoResult;
        Advertisement.Show(zones[zoneKey], options);
    }

    private static void OnVideoResult(ShowResult result) {
        LevelManager.Instance.isAdPlaying = false;
        if (onVideoFinished != null) {
            onVideoFinished(result);
        }
    }
}
