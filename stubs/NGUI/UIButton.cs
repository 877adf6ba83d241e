// Stand-in for NGUI's UIButton: a clickable widget whose onClick list runs with UIButton.current set to it.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour {
    // The button whose onClick list is running, for handlers that look up their row.
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] bool mIsEnabled = true;

    public bool isEnabled {
        get { return enabled && mIsEnabled; }
        set { mIsEnabled = value; }
    }

    // Why the UI camera's ray passes the button by: it is not on the screen, its collider is off, or
    // its own widget is not drawn. Null when a tap reaches it.
    public string TapMissesBecause() {
        if (!gameObject.activeInHierarchy) {
            return "it is not on the screen";
        }
        Collider hit = GetComponent<Collider>();
        if (hit != null && !hit.enabled) {
            return "its collider is off";
        }
        UIWidget widget = GetComponent<UIWidget>();
        return widget != null && !widget.enabled ? "its widget is not drawn" : null;
    }

    // A tap on the button: runs onClick when the button is enabled and shown and the tap reaches it.
    public void Click() {
        if (!isEnabled || TapMissesBecause() != null) {
            return;
        }
        UIButton before = current;
        current = this;
        try {
            EventDelegate.Execute(onClick);
        } finally {
            current = before;
        }
    }
}
