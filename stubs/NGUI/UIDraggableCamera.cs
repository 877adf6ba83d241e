// Stand-in for NGUI's UIDraggableCamera: a camera the player pans by dragging, kept over the widgets under rootForBounds.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour {
    public Transform rootForBounds;
    public Vector2 scale = Vector2.one;
    Vector3 lastMouse;

    // NGUI's event camera hands a press that no widget takes to the drag camera: press, drag by
    // each move of the pointer, release.
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            lastMouse = Input.mousePosition;
            Press(true);
        } else if (Input.GetMouseButton(0)) {
            Drag(Input.mousePosition - lastMouse);
            lastMouse = Input.mousePosition;
        } else if (Input.GetMouseButtonUp(0)) {
            Press(false);
        }
    }

    // A finger down stops the camera's spring; lifting it brings the view back within bounds.
    public void Press(bool isPressed) {
        SpringPosition sp = GetComponent<SpringPosition>();
        if (isPressed) {
            if (sp != null) {
                sp.enabled = false;
            }
        } else {
            ConstrainToBounds(false);
        }
    }

    // A drag of the finger by delta screen pixels moves the view the other way.
    public void Drag(Vector2 delta) {
        Vector3 pos = transform.localPosition;
        pos.x -= delta.x * scale.x;
        pos.y -= delta.y * scale.y;
        transform.localPosition = pos;
    }

    // Moves the camera so its view stays over the widgets under rootForBounds (centred on them
    // when they are smaller than the view); true if it had to move.
    public bool ConstrainToBounds(bool immediate) {
        if (rootForBounds == null) {
            return false;
        }
        UIWidget[] widgets = rootForBounds.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) {
            return false;
        }
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        foreach (UIWidget w in widgets) {
            Vector3 centre = w.transform.position;
            Vector3 size = w.transform.lossyScale;
            float halfW = w.width * 0.5f * Mathf.Abs(size.x);
            float halfH = w.height * 0.5f * Mathf.Abs(size.y);
            min.x = Mathf.Min(min.x, centre.x - halfW);
            min.y = Mathf.Min(min.y, centre.y - halfH);
            max.x = Mathf.Max(max.x, centre.x + halfW);
            max.y = Mathf.Max(max.y, centre.y + halfH);
        }

        Vector2 view = Vector2.zero;
        Camera cam = GetComponent<Camera>();
        if (cam != null) {
            Vector3 corner = cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f)) - cam.ViewportToWorldPoint(Vector3.zero);
            view = new Vector2(Mathf.Abs(corner.x) * 0.5f, Mathf.Abs(corner.y) * 0.5f);
        }

        Vector3 pos = transform.position;
        Vector3 to = pos;
        to.x = Keep(pos.x, min.x + view.x, max.x - view.x);
        to.y = Keep(pos.y, min.y + view.y, max.y - view.y);
        if (to == pos) {
            return false;
        }
        if (immediate) {
            transform.position = to;
        } else {
            SpringPosition.Begin(gameObject, to, 13f).worldSpace = true;
        }
        return true;
    }

    static float Keep(float value, float low, float high) {
        if (low > high) {
            return (low + high) * 0.5f;
        }
        return Mathf.Clamp(value, low, high);
    }
}
