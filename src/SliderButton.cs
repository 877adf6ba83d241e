using UnityEngine;

/// <summary>
/// Next or prev button of a paged popup. slideNumber is the 1-based page the button leads to;
/// the popup moves both buttons' numbers together and writes the label of the next button.
/// </summary>
public class SliderButton : MonoBehaviour {
    public enum Direction {
        NEXT,
        PREV
    }

    public Direction direction;
    public int slideNumber;
    public UILabel label;

    void Awake() {
        // The caption is the label under the button when none is linked.
        if (label == null) {
            label = GetComponentInChildren<UILabel>();
        }
    }
}
