// Stand-in for NGUI's UIViewport: sets the size its camera sees each frame from fullSize.
using UnityEngine;

public class UIViewport : MonoBehaviour {
    public float fullSize = 1f;

    Camera mCam;

    void Start() {
        mCam = GetComponent<Camera>();
    }

    void LateUpdate() {
        if (mCam != null && fullSize > 0f) {
            mCam.orthographicSize = fullSize;
        }
    }
}
