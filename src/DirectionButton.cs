/*
 * A paging arrow that greys out and stops taking touches when disabled. On its first Start it
 * shows a bouncing marker if a stored per-page flag is 1, then resets that flag to 0 so the marker
 * appears only once.
 */
using UnityEngine;

public class DirectionButton : MonoBehaviour
{
    public enum Direction
    {
        NONE = 0,
        NEXT = 1,
        PREV = 2,
    }

    public int pageNumber;

    public GameObject selected;

    public Direction direction;

    public GameObject newItem;

    /// <summary>
    /// Once true, Start skips the marker check. It is public, so other code can also set it.
    /// </summary>
    public bool directionButtonInit;

    private bool _disabled;

    public bool disabled
    {
        get
        {
            return _disabled;
        }
        set
        {
            _disabled = value;
            if (!value)
            {
                // Enabled means full white with the collider on. Disabled means 127 grey with the
                // collider off, so the button cannot be pressed.
                GetComponent<UISprite>().color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
                GetComponent<Collider>().enabled = true;
            }
            else
            {
                GetComponent<UISprite>().color = new Color32(127, 127, 127, byte.MaxValue);
                GetComponent<Collider>().enabled = false;
            }
        }
    }

    private void Start()
    {
        if (directionButtonInit)
        {
            return;
        }

        // The key is a prefix, then pageNumber, then a suffix. A missing key reads as 0.
        if (EncryptedPlayerPrefs.GetInt(string.Concat(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(64918), pageNumber, tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(64930)), 0) == 1)
        {
            newItem.SetActive(true);
            // Moves the marker between its current local Y and -44 over 0.5 seconds each way,
            // repeating until cancelled.
            LeanTween.moveLocalY(newItem, -44f, 0.5f).setLoopPingPong();
            EncryptedPlayerPrefs.SetInt(string.Concat(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(64918), pageNumber, tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(64930)), 0);
        }

        directionButtonInit = true;
    }

    private void OnDisable()
    {
        // Disabling hides the marker and stops its tween. Since the flag is cleared in Start, the
        // marker does not come back.
        if (newItem != null)
        {
            newItem.SetActive(false);
            if (LeanTween.isTweening(newItem))
            {
                LeanTween.cancel(newItem);
            }
        }
    }

    private void Update()
    {
    }
}
