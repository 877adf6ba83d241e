// Stand-in for NGUI's UIScrollView: a panel whose content scrolls; ResetPosition scrolls back to where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour {
    Vector3 mStartPosition;
    bool mStartKnown = false;

    void Start() {
        RememberStart();
    }

    void RememberStart() {
        if (!mStartKnown) {
            mStartPosition = transform.localPosition;
            mStartKnown = true;
        }
    }

    // Stops any spring scrolling and shows the content from its beginning again.
    public void ResetPosition() {
        RememberStart();
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) {
            sp.enabled = false;
        }
        transform.localPosition = mStartPosition;
    }
}
