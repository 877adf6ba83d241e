/*
 * Shows the conversation stored under dialogId one line at a time, with the speaker's portrait on
 * the left, on the right, or not at all. Setting show to true resets progress and schedules a
 * named method half a second later. The next Update loads the dialog from LevelManager once and
 * shows its first line. OnScreenTouch then steps through the remaining lines. After the last line
 * it writes progress and reward values to EncryptedPlayerPrefs, reopens the loading and slider
 * popups, and hides itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogPopup : MonoBehaviour
{
    public int dialogId;

    public Texture bobTexture;

    public Texture hunterTexture;

    public Texture benTexture;

    public Texture crashgirlTexture;

    public Texture professorTexture;

    public Texture professorZTexture;

    /// <summary>
    /// Filled in Awake from the six texture fields. An actor with no entry makes TryGetValue return
    /// a null texture.
    /// </summary>
    public Dictionary<DialogCollection.Actor, Texture> textures = new Dictionary<DialogCollection.Actor, Texture>();

    public UITexture actorLeftSprite;

    public UITexture actorRightSprite;

    public UILabel actorText;

    private bool initDialogPopup;

    private DialogCollection.DialogContainer dialog;

    private int dialogNumber;

    /// <summary>
    /// Count of lines in the loaded dialog. OnScreenTouch compares dialogNumber against it to find
    /// the end.
    /// </summary>
    private int dialogTotal;


    private void Awake()
    {
        // Each actor is added once. Dictionary.Add would throw if the same key were added twice.
        textures.Add(DialogCollection.Actor.BOB, bobTexture);
        textures.Add(DialogCollection.Actor.HUNTER, hunterTexture);
        textures.Add(DialogCollection.Actor.CRASHGIRL, crashgirlTexture);
        textures.Add(DialogCollection.Actor.BEN, benTexture);
        textures.Add(DialogCollection.Actor.PROFESSOR, professorTexture);
        textures.Add(DialogCollection.Actor.PROFESSOR_Z, professorZTexture);
    }


    private void Start()
    {
    }


    public bool show
    {
        set
        {
            // Hiding only deactivates the object. dialogNumber and initDialogPopup keep their
            // values until the next show = true.
            if (!value)
            {
                base.gameObject.SetActive(false);
                return;
            }

            // Clearing this flag makes the next Update reload the dialog for the current dialogId,
            // so dialogId must be set before show is assigned.
            initDialogPopup = false;
            dialogNumber = 1;
            // MonoBehaviour.Invoke calls a method of this component by name after 0.5 seconds.
            base.Invoke(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(65524), 0.5f);
        }
    }


    private void Update()
    {
        // Update does its work only on the first frame after a reset. Later frames return here.
        if (initDialogPopup)
        {
            return;
        }

        dialog = LevelManager.Instance.dCollection.GetDialogById(dialogId);
        // An empty Dialogs array makes the Dialogs[0] access below throw IndexOutOfRangeException.
        dialogTotal = dialog.Dialogs.Length;

        Texture texture;
        textures.TryGetValue(dialog.Dialogs[0].Speaker, out texture);

        // Side is compared with two strings. One selects the left portrait, the other the right,
        // and any other value hides both so only the text shows.
        if (dialog.Dialogs[0].Side == tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(65546))
        {
            actorLeftSprite.gameObject.SetActive(true);
            actorRightSprite.gameObject.SetActive(false);
            actorLeftSprite.mainTexture = texture;
            // MakePixelPerfect resizes the widget to match the newly assigned texture.
            actorLeftSprite.MakePixelPerfect();
        }
        else if (dialog.Dialogs[0].Side == tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(65558))
        {
            actorRightSprite.gameObject.SetActive(true);
            actorLeftSprite.gameObject.SetActive(false);
            // The right portrait is mirrored horizontally every time it is used.
            actorRightSprite.flip = UIBasicSprite.Flip.Horizontally;
            actorRightSprite.mainTexture = texture;
            actorRightSprite.MakePixelPerfect();
        }
        else
        {
            actorRightSprite.gameObject.SetActive(false);
            actorLeftSprite.gameObject.SetActive(false);
        }

        actorText.text = dialog.Dialogs[0].Speach;
        initDialogPopup = true;
    }


    private void ShowPopup()
    {
        // The loading popup is hidden before this popup becomes visible.
        LevelManager.Instance.popupContainer.loadingPopup.show = false;
        base.gameObject.SetActive(true);
    }


    public void OnScreenTouch()
    {
        LevelManager.Instance.PlaySingleShot(LevelManager.Instance.mapLevelData.sliderSwipe);

        // Example with three lines: Update shows index 0 and dialogNumber is 1. Two touches show
        // indexes 1 and 2, raising dialogNumber to 3. The next touch equals dialogTotal and falls
        // through to the end-of-dialog steps.
        if (dialogNumber != dialogTotal)
        {
            Texture texture;
            textures.TryGetValue(dialog.Dialogs[dialogNumber].Speaker, out texture);

            if (dialog.Dialogs[dialogNumber].Side == tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(65546))
            {
                actorLeftSprite.gameObject.SetActive(true);
                actorRightSprite.gameObject.SetActive(false);
                actorLeftSprite.mainTexture = texture;
                actorLeftSprite.MakePixelPerfect();
            }
            else if (dialog.Dialogs[dialogNumber].Side == tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(65558))
            {
                actorRightSprite.gameObject.SetActive(true);
                actorLeftSprite.gameObject.SetActive(false);
                actorRightSprite.flip = UIBasicSprite.Flip.Horizontally;
                actorRightSprite.mainTexture = texture;
                actorRightSprite.MakePixelPerfect();
            }
            else
            {
                actorRightSprite.gameObject.SetActive(false);
                actorLeftSprite.gameObject.SetActive(false);
            }

            actorText.text = dialog.Dialogs[dialogNumber].Speach;
            dialogNumber++;
            return;
        }

        // Dialog 777 only stores its completion flag and closes. It skips the popup reopening done
        // for other ids.
        if (dialogId == 777)
        {
            EncryptedPlayerPrefs.SetInt(string.Concat(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(64826), dialogId), 1);
            show = false;
            return;
        }

        // Dialogs 70 and 121 grant rewards only when a stored value, read with default 1, equals
        // the dialog's own id. The HeroButton refresh below runs for both ids either way.
        if (dialogId == 70 || dialogId == 121)
        {
            string collectionerKey = GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString();

            if (dialogId == 70 && EncryptedPlayerPrefs.GetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56534), 1) == 70)
            {
                EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(59678), 2);

                // The counter is read with default 1 and rises by 1 here. It triggers a stored
                // flag and resets GPGSAuthenticate.init only when it reaches the first goal while
                // the second flag is still 0.
                int collectioner = EncryptedPlayerPrefs.GetInt(collectionerKey, 1) + 1;
                if (collectioner >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER][0]
                    && EncryptedPlayerPrefs.GetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(53624), 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56980), 1);
                    UnityEngine.Object.FindObjectOfType<GPGSAuthenticate>().init = false;
                }

                EncryptedPlayerPrefs.SetInt(collectionerKey, collectioner);
                EncryptedPlayerPrefs.SetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60336), 1);
                // A second counter, read with default 0, grows by the same step as collectioner: 1
                // here and 2 in the branch for dialog 121.
                EncryptedPlayerPrefs.SetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60716), EncryptedPlayerPrefs.GetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60716), 0) + 1);

                string heyHunterKey = GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER.ToString();
                // Set to 1 only while below its first goal, so a value already at or past the goal
                // is left alone.
                if (EncryptedPlayerPrefs.GetInt(heyHunterKey, 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER][0])
                {
                    EncryptedPlayerPrefs.SetInt(heyHunterKey, 1);
                    EncryptedPlayerPrefs.SetInt(heyHunterKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60336), 1);
                    EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56980), 1);
                    UnityEngine.Object.FindObjectOfType<GPGSAuthenticate>().init = false;
                }
            }
            else if (dialogId == 121 && EncryptedPlayerPrefs.GetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56534), 1) == 121)
            {
                EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(59804), 3);

                // Dialog 121 adds 2 instead of 1. For example, a stored 3 becomes 5, and an unset
                // key gives 1 + 2 = 3.
                int collectioner = EncryptedPlayerPrefs.GetInt(collectionerKey, 1) + 2;
                if (collectioner >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER][0]
                    && EncryptedPlayerPrefs.GetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(53624), 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56980), 1);
                    UnityEngine.Object.FindObjectOfType<GPGSAuthenticate>().init = false;
                }

                EncryptedPlayerPrefs.SetInt(collectionerKey, collectioner);
                EncryptedPlayerPrefs.SetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60336), 1);
                EncryptedPlayerPrefs.SetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60716), EncryptedPlayerPrefs.GetInt(collectionerKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60716), 0) + 2);

                string jadeKey = GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE.ToString();
                // The same pattern as the achievement handled in the branch for dialog 70, applied
                // to a different achievement key.
                if (EncryptedPlayerPrefs.GetInt(jadeKey, 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE][0])
                {
                    EncryptedPlayerPrefs.SetInt(jadeKey, 1);
                    EncryptedPlayerPrefs.SetInt(jadeKey + tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(60336), 1);
                    EncryptedPlayerPrefs.SetInt(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(56980), 1);
                    UnityEngine.Object.FindObjectOfType<GPGSAuthenticate>().init = false;
                }
            }

            // Every HeroButton in the scene is marked for re-initialization so it can reflect the
            // updated values.
            HeroButton[] heroButtons = UnityEngine.Object.FindObjectsOfType<HeroButton>();
            for (int k = 0; k < heroButtons.Length; k++)
            {
                heroButtons[k].initHeroButton = false;
            }
        }

        LevelManager.Instance.popupContainer.loadingPopup.show = true;
        LevelManager.Instance.popupContainer.sliderPopup.show = true;
        LevelManager.Instance.popupContainer.sliderPopup.showPopup = true;
        // Clearing initSliderPopup lets the slider popup rebuild its contents when it reappears.
        LevelManager.Instance.popupContainer.sliderPopup.initSliderPopup = false;
        // The completion key is a fixed prefix followed by the id. For example, id 70 appends
        // "70", the same scheme used in the 777 branch.
        EncryptedPlayerPrefs.SetInt(string.Concat(tEmJcLITC8aeWAqhPA.GOZuFrNRq1XKEntOOO.RKjsGMCY9(64826), dialogId), 1);
        show = false;
    }
}
