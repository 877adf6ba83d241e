// Stand-in for Google Analytics (GoogleAnalyticsV3): a component that logs the hits it is sent instead of sending them.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    private void Start() {
        Debug.Log("Google Analytics: session started");
    }

}
