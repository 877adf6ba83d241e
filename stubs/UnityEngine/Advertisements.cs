// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready and finishes at once, showing nothing.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions) {
            Debug.Log("Unity Ads: shown " + (placementId ?? "default placement") + ", finished");
            if (showOptions != null && showOptions.resultCallback != null) {
                showOptions.resultCallback(ShowResult.Finished);
            }
        }
    }
}
