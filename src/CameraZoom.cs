/*
 * Handles two-finger pinch zoom on an NGUI viewport and pulses a background texture's border. Each
 * frame Update runs zoomCamera, then AnimateBg. A pinch changes the UIViewport's fullSize by one
 * fixed step and re-clamps the draggable camera to its bounds; zooming is skipped while a loaded
 * level manager reports the map busy. A LeanTween value tween ping-pongs between 0 and 0.3 and
 * writes bgTrim, which AnimateBg copies into all four border sides.
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour {
    LevelManager LM;
    UIViewport viewPort;
    /// <summary>
    /// The scene sets the zoom's step and limits; the field-of-view ones stay 0.
    /// </summary>
    [SerializeField]
    float orthZoomStep, orthZoomMinSize, orthZoomMaxSize, fieldOfViewStep, fieldOfViewMaxSize,fieldOfViewMinSize, bgTrim;
    public UITexture bg;

    void Awake()
    {
        LM = LevelManager.Instance;
    }

	// Use this for initialization
	void Start () {
        viewPort = GetComponent<UIViewport>();
	}

	// Update is called once per frame
	void Update () {
        zoomCamera();
        AnimateBg();
	}



    private void zoomCamera()
    {
        // The busy flag is only consulted once the level manager reports itself loaded.
        if (LM.LMLoaded)
        {
            if (LM.isMapBusy)
                return;
        }

        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);

            if (touchZero.phase == TouchPhase.Moved)
            {
                Touch touchOne = Input.GetTouch(1);

                // Both fingers must be moving this frame: a finger's move from last frame is read
                // from its deltaPosition, which is zero in the frame it lands.
                if (touchOne.phase == TouchPhase.Moved)
                {
                    Vector2 touchDeltaPos = Input.GetTouch(0).position - Input.GetTouch(1).position;

                    Vector2 touchZeroPrevPos = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition;
                    Vector2 touchOnePrevPos = Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition;

                    Vector2 prevTouchDeltaPos = touchZeroPrevPos - touchOnePrevPos;
                    float deltaMagnitudeDiff = touchDeltaPos.magnitude - prevTouchDeltaPos.magnitude;

                    // Spreading fingers shrinks fullSize: if the fingers were 100 px apart last
                    // frame and 110 px now, the difference is 10 and size drops one step; zero
                    // difference changes nothing.
                    if (deltaMagnitudeDiff > 0)
                    {
                        // The limit is checked before stepping, so with minimum 1, step 0.5 and
                        // size 1 the size becomes 0.5.
                        if (viewPort.fullSize >= orthZoomMinSize)
                        {
                            viewPort.fullSize -= orthZoomStep;
                        }
                        // Re-clamping after a size change keeps the view inside the draggable
                        // camera's bounds.
                        GetComponent<UIDraggableCamera>().ConstrainToBounds(true);
                    }
                    else if (deltaMagnitudeDiff < 0)
                    {
                        if (viewPort.fullSize <= orthZoomMaxSize)
                        {
                            viewPort.fullSize += orthZoomStep;
                        }
                        GetComponent<UIDraggableCamera>().ConstrainToBounds(true);
                    }
                }
            }
        }
    }

    private void AnimateBg()
    {
        // A new tween starts only when none is running on the background, so the loop is created
        // once and restarted if stopped.
        if (!LeanTween.isTweening(bg.gameObject))
        {
            LeanTween.value(bg.gameObject, 0, 0.3f, .9f).setLoopPingPong().setOnUpdate(OnUpdateFloat);
        }

        // The border is reassigned whole each frame so the tweened bgTrim reaches the texture.
        Vector4 border = bg.border;
        border.x = bgTrim;
        border.y = bgTrim;
        border.z = bgTrim;
        border.w = bgTrim;
        bg.border = border;
    }
    private void OnUpdateFloat(float val)
    {
        bgTrim = val;
    }
}
