/*
 * Runs the achievements popup. The show setter either opens it with a bounce from 0.7 to full
 * scale and registers it with the LevelManager's popup container, or unregisters and hides it.
 * While setup is pending, Update waits for LevelManager to finish loading, flags every Achievement
 * for initialization and starts CheckForRewards, which writes HAS_REWARDS and clears gpgs.init.
 * Claiming a reward credits stored cash once per achievement. The Google Play button signs the
 * player in first, or shows the platform achievements UI when already signed in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AchievementsPopup : MonoBehaviour {
    /// <summary>
    /// Cached from the singleton on each enable; show and every click handler read it.
    /// </summary>
    private LevelManager LM;
    public GPGSAuthenticate gpgs;
    public Achievement[]   achievements;
    public bool            opened;
    public UIScrollView    scrollView;
    /// <summary>
    /// Only compared with zero, both when a claim decides whether to clear HAS_REWARDS and in
    /// CheckForRewards.
    /// </summary>
    public int             rewards;
    /// <summary>
    /// False means setup is still pending, so Update keeps polling; opening the popup resets it, so
    /// setup runs again on every opening.
    /// </summary>
    public bool            initAchievementsPopup;

    public bool show {
        set {
	        if (value) {
                gameObject.SetActive(true);
                transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
                // Reset here so Update repeats achievement initialization and CheckForRewards for
                // this opening.
                initAchievementsPopup = false;
                rewards               = 0;
				LM.popupContainer.current = PopupsContainer.PopupType.ACHIEVEMENTS_POPUP;
            } else {
                LM.popupContainer.current = PopupsContainer.PopupType.NONE;
                opened = false;
                gameObject.SetActive(false);
            }
        }
    }

    void OnEnable() {
        LM = LevelManager.Instance;
    }

    void Start() {
    }

    void Update() {
        if (initAchievementsPopup) {
            return;
        }

        // Polled every frame until the LevelManager reports it has loaded; nothing runs before
        // that.
        if (LM.LMLoaded) {
            initAchievementsPopup = true;
            Achievement[] _achievements = achievements;
            for (int ind = 0; ind < _achievements.Length; ind++) {
                Achievement achievement = _achievements[ind];
                achievement.initAchievement = true;
            }
            StartCoroutine(CheckForRewards());
        }
    }

    public void OnAchievementsPopupOpen() {
        show = true;
    }

    public void OnButtonCloseClick() {
        LM.PlaySingleShot(LM.mapLevelData.popupClose);
        show = false;
    }

    public void OnClaimRewardClick() {
        Achievement achievement = UIButton.current.GetComponentInParent<Achievement>();
        // The claim flag is keyed by the achievement's name plus "_REWARD"; any nonzero value
        // means it was already claimed, so repeated clicks add no cash.
        if (EncryptedPlayerPrefs.GetInt(achievement.name + "_REWARD", 0) != 0) {
            return;
        }

        EncryptedPlayerPrefs.SetInt(achievement.name + "_REWARD", 1);
        // Example: stored cash 100 and currentReward 25 give 125, which is saved and animated on
        // the cash label.
        int _cashValue = EncryptedPlayerPrefs.GetInt("cash", 0);
        _cashValue += achievement.currentReward;
        EncryptedPlayerPrefs.SetInt("cash", _cashValue);
        LM.mapUiElms._cashLabel.setNumberTo(_cashValue, 50, string.Empty, false);
        LM.PlaySingleShot(LM.mapLevelData.buttonClick);
        achievement.hasReward       = false;
        achievement.initAchievement = true;

        // While rewards is above zero, HAS_REWARDS stays as it is; otherwise it is cleared and
        // gpgs.init reset.
        if (rewards > 0) {
            return;
        }

        EncryptedPlayerPrefs.SetInt("HAS_REWARDS", 0);
        gpgs.init         = false;
    }

    public void OnGplayClick() {
        if (Social.localUser.authenticated == false) {
            // On success the popup is reopened only when the active scene is Map, then
            // achievements are sent to Google Play.
            Social.localUser.Authenticate(success => {
                        if (!success) {
                            Debug.Log("NULL");
                            return;
                        }
                        if (SceneManager.GetActiveScene().name == "Map") {
                            show = true;
                        }
                        LevelManager.Instance.SendGoogleAchievements();
                        Debug.Log("PROCESSING");
                    }
                );
        } else {
            Social.ShowAchievementsUI();
        }
    }

    public void MoveToAchievement(Achievement achievement) {
        // Moves the scroll panel opposite to the item's local position, shifted 175 up; an item at
        // (0, 300) gives a target of (0, -125).
        Vector3 _pos = (-achievement.transform.localPosition) + new Vector3(0f, 175f);
        SpringPanel.Begin(scrollView.gameObject, _pos, 1000f);
    }

    IEnumerator CheckForRewards() {
        // Waits one second after setup before reading rewards.
        yield return new WaitForSeconds(1f);

        if (0 < rewards) {
            EncryptedPlayerPrefs.SetInt("HAS_REWARDS", 1);
        } else {
            EncryptedPlayerPrefs.SetInt("HAS_REWARDS", 0);
        }

        gpgs.init = false;

        yield return true;
    }
}
