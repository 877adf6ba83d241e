/*
 * Shows a scale-in Yes/No dialog and reports the player's choice through the confirm delegate. No
 * reports and hides, while Yes only reports, leaving the popup open.
 */
using UnityEngine;

public class ConfirmPopup : MonoBehaviour {
    /// <summary>
    /// Invoked directly on each button click, so it must be assigned before the dialog is used.
    /// </summary>
    public Confirmed confirm;
    public UILabel   messageLabel;
    private LevelManager LM;
    private MainGameSystem mgs;
    public bool      show {
        set {
	        if (value) {
                gameObject.SetActive(true);
                transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
            } else {
                gameObject.SetActive(false);
            }
        }
    }

    void Awake() {
        LM = LevelManager.Instance;
    }

    void Start() {
        // Looked up once at start.
        mgs = FindObjectOfType<MainGameSystem>();
    }

    void Update() {
    }

    public void OnButtonNoClick() {
        // Uses the map's click sound when mapLevelData exists and otherwise the level's, so the
        // dialog works in both kinds of scene.
        AudioClip clickSound = (LM.mapLevelData != null) ? LM.mapLevelData.buttonClick : LM.levelData.buttonClick;
        LM.PlaySingleShot(clickSound);
        confirm(Answer.NO);
        show = false;
    }

    public void OnButtonYesClick() {
        AudioClip clickSound = (LM.mapLevelData != null) ? LM.mapLevelData.buttonClick : LM.levelData.buttonClick;
        LM.PlaySingleShot(clickSound);
        // The popup stays open after Yes.
        confirm(Answer.YES);
    }

    public enum Answer
    {
        YES,
        NO
    }

public delegate void Confirmed(Answer answer);
}
