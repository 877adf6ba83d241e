using System.Globalization;
using UnityEngine;

/// <summary>
/// A number shown in the UILabel on the same object. setNumberTo either shows the new value at
/// once or counts the shown value to it over a number of frames, with an optional suffix and
/// optional thousands separators.
/// </summary>
public class NumberLabel : MonoBehaviour {
    private UILabel label;
    private int targetNumber;
    private int shownNumber;
    private int stepSize;
    private string suffix = string.Empty;
    private bool separateThousands;

    /// <summary>
    /// The value the label shows, or is counting to.
    /// </summary>
    public int number {
        get { return targetNumber; }
    }

    /// <summary>
    /// True while the shown value has not reached the target yet.
    /// </summary>
    public bool isCounting {
        get { return shownNumber != targetNumber; }
    }

    void Awake() {
        FindLabel();
    }

    void Update() {
        if (shownNumber == targetNumber) {
            return;
        }

        // Moves one step a frame toward the target; the last step lands exactly on it.
        if (shownNumber < targetNumber) {
            shownNumber = Mathf.Min(shownNumber + stepSize, targetNumber);
        } else {
            shownNumber = Mathf.Max(shownNumber - stepSize, targetNumber);
        }
        ShowNumber(shownNumber);
    }

    /// <summary>
    /// Shows value. With steps above zero the shown number counts to it over that many frames;
    /// with steps zero or below it is shown at once. The suffix is written after the number, and
    /// separateThousands groups the digits in threes ("12,500").
    /// </summary>
    public void setNumberTo(int value, int steps = 0, string suffix = "", bool separateThousands = false) {
        FindLabel();
        this.suffix = suffix ?? string.Empty;
        this.separateThousands = separateThousands;
        targetNumber = value;

        if (steps <= 0 || !gameObject.activeInHierarchy) {
            // A hidden label has no frames to count in, so it takes the value at once.
            shownNumber = value;
            ShowNumber(shownNumber);
            return;
        }

        int distance = Mathf.Abs(targetNumber - shownNumber);
        // Rounded up so the count never takes more than the given number of frames.
        stepSize = Mathf.Max(1, (distance + steps - 1) / steps);
        if (distance == 0) {
            ShowNumber(shownNumber);
        }
    }

    private void FindLabel() {
        if (label != null) {
            return;
        }
        label = GetComponent<UILabel>();
        if (label == null) {
            label = gameObject.AddComponent<UILabel>();
        }
    }

    private void ShowNumber(int value) {
        string text = separateThousands
            ? value.ToString("N0", CultureInfo.InvariantCulture)
            : value.ToString(CultureInfo.InvariantCulture);
        label.text = text + suffix;
    }
}
