/*
 * Opens and closes the bus upgrade popup and starts initialization of its PowerStrikeUpgrade
 * entries. Opening scales it in, registers BUS_POPUP with the popup container and hides the
 * newItem marker on each BUS-type PowerupButton found in the scene. Closing resets the container
 * to NONE. Update polls until LevelManager is loaded, then sets startInit on every listed upgrade.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusPopup : MonoBehaviour {
    /// <summary>
    /// Set once setup has run; nothing here clears it, so the upgrades are flagged a single time
    /// per component.
    /// </summary>
    private bool initBusUpgrade;
    public LevelManager       LM;
    public BusSprite          _bus;
    public List<PowerStrikeUpgrade> pStrikes;

    public bool show {
        set {
            if (value) {
                gameObject.SetActive(true);
                transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
                LM.popupContainer.current = PopupsContainer.PopupType.BUS_POPUP;

                // Opening the popup counts as seeing the new bus item, so its marker is turned
                // off.
                PowerupButton[] powerupButtons = FindObjectsOfType<PowerupButton>();

                foreach (PowerupButton powerupButton in powerupButtons) {
                    if (powerupButton.powerupType != PowerupButton.PowerupType.BUS) {
                        continue;
                    }

                    powerupButton.newItem.SetActive(false);
                }
            } else {
                LM.popupContainer.current = PopupsContainer.PopupType.NONE;
                gameObject.SetActive(false);
            }
        }
    }


    void Awake() {
        LM = LevelManager.Instance;
    }

    void Start() {
    }

    void Update() {
        if (initBusUpgrade) {
            return;
        }

        if (LM.LMLoaded) {
            initBusUpgrade = true;
            foreach (PowerStrikeUpgrade strike in pStrikes) {
                strike.startInit = true;
            }
        }
    }


        void OnFinishedBusAnim(string type) {
        }

        void OnStartedBusAnim(string type) {
        }

        void OnEventBusAnim(string type, string state) {
        }

        public void OnBusPageClick() {
            // Awake runs only once the object has been active, so a click before then reloads LM
            // from the singleton.
            if (LM == null) {
                LM = LevelManager.Instance;
            }

            // Clicks are ignored while the map reports it is busy.
            if (LM.isMapBusy) {
                return;
            }

            LM.PlaySingleShot(LM.mapLevelData.buttonClick);
            show = true;
        }

        public void OnBusPageCloseClick() {
            LM.PlaySingleShot(LM.mapLevelData.popupClose);
            show = false;
        }
}
