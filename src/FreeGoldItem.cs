/*
 * Shows one free-gold reward entry as either claimable or completed, based on a saved flag that is
 * read on the first Update and not again until initGoldItem is cleared.
 */
using System;
using System.Diagnostics;

using UnityEngine;

using Debug = UnityEngine.Debug;
using Enum = System.Enum;
using Time = UnityEngine.Time;

public class FreeGoldItem : MonoBehaviour {
    public ItemType itemType;
    public UILabel desc;
    public GameObject awardGo, doneGo;
    public bool initGoldItem = false;
    public enum ItemType { WATCH_VIDEO_CASH, WATCH_VIDEO_GOLD, LIKE_RB, LIKE_RIP, FOLLOW_RB, FOLLOW_RIP }

    void Update() {
        if (initGoldItem) return;
        // The key is the enum name in lower case, so LIKE_RB reads "like_rb"; only a stored 1
        // counts as done.
        bool done = EncryptedPlayerPrefs.GetInt(itemType.ToString().ToLower(), 0) == 1;
        if (done) {
            // Disabling the collider stops a finished item from being tapped again.
            GetComponent<Collider>().enabled = false;
            awardGo.SetActive(false);
            doneGo.SetActive(true);
            desc.text = Localization.Get("");
        } else {
            GetComponent<Collider>().enabled = true;
            if (itemType == ItemType.WATCH_VIDEO_CASH) {
                desc.text = Localization.Get("");
            } else {
                desc.text = Localization.Get("");
            }
        }
        initGoldItem = true;
    }
}
