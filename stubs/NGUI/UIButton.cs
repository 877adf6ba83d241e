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

    // A tap on the button: runs onClick when the button is enabled and shown, its own widget, if any,
    // is drawn (the UI camera's ray passes over an undrawn one), and its collider, if any, is on.
    public void Click() {
        Collider hit = GetComponent<Collider>();
        UIWidget widget = GetComponent<UIWidget>();
        if (!isEnabled || !gameObject.activeInHierarchy || (hit != null && !hit.enabled) || (widget != null && !widget.enabled)) {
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
