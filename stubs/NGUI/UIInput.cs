// Stand-in for NGUI's UIInput: a text field; a change of value runs onChange with UIInput.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour {
    public static UIInput current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = "";

    public string value {
        get { return mValue; }
        set {
            string v = value ?? "";
            if (v == mValue) {
                return;
            }
            mValue = v;
            UIInput before = current;
            current = this;
            try {
                EventDelegate.Execute(onChange);
            } finally {
                current = before;
            }
        }
    }
}
