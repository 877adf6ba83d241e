/*
 * Drives one power-strike slide on a bus upgrade page: it shows the strike's saved rank, its gold
 * price or charged state, the video-charge button, and a locked "opens at mission" label.
 * Refreshing is one-shot: whenever startInit is set, the next Update reads the saved keys for this
 * strike, fills the labels, the info popup and the bus weapon model, then clears the flag. The
 * charge buttons change the saved "_used" key, either by paying gold or by showing a rewarded
 * video whose result goes to busPage. They then set startInit again so the slide redraws from the
 * new saved state.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class PowerStrikeSlide : MonoBehaviour
{
    /// <summary>
    /// Page that owns this slide; it supplies isVideoAvailable, the bus model whose weapon objects
    /// are shown or hidden, currentPower, and the Unity Ads result handler.
    /// </summary>
    public SliderPage busPage;

    /// <summary>
    /// Picks the switch case in Update and, lower-cased, builds the saved "_activated" and "_used"
    /// keys read by the button handlers.
    /// </summary>
    public PowerStrike.Name _name;

    public UILabel chargePriceLabel;

    public UILabel opensAtMissionLabel;

    /// <summary>
    /// Marker shown once the strike is charged; no code here hides it again.
    /// </summary>
    public GameObject chargedGo;

    public GameObject chargeVideoGo;

    public UILabel rankLabel;

    private int _rank;

    /// <summary>
    /// Backing field for chargeVideoButtonState; it is only written, and no code here reads it.
    /// </summary>
    private bool _chargeVideoButtonState;

    public GameObject infoPopup;

    private Color32 lightGold;

    private Color32 darkGold;

    private Color32 disabledGold;

    /// <summary>
    /// Request flag for a redraw: Update does nothing while it is false and resets it after one
    /// pass, so callers set it after changing the saved keys.
    /// </summary>
    public bool startInit;

    /// <summary>
    /// Setting this property restyles the video-charge button: its collider, its localized label,
    /// and the tint of each child sprite whose GameObject is named "icon".
    /// </summary>
    private bool chargeVideoButtonState
    {
        get
        {
            return this._chargeVideoButtonState;
        }
        set
        {
            // Enabled state: the collider takes clicks again and the icon turns blue.
            if (value)
            {
                this.chargeVideoGo.GetComponent<Collider>().enabled = true;
                this.chargeVideoGo.GetComponentInChildren<UILabel>().text = Localization.Get("CHARGE_SELECTED");
                UISprite[] spritesOn = this.chargeVideoGo.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < spritesOn.Length; i++)
                {
                    UISprite sprite = spritesOn[i];
                    // Only sprites named "icon" are tinted, so the background and other sprites
                    // keep their colours.
                    if (sprite.gameObject.name == "icon")
                    {
                        sprite.color = new Color32(87, 144, 244, byte.MaxValue);
                    }
                }
                return;
            }
            // Disabled state: the collider is off, so OnButtonChargeVideoClick cannot fire from
            // this button, and the icon turns grey.
            this.chargeVideoGo.GetComponent<Collider>().enabled = false;
            this.chargeVideoGo.GetComponentInChildren<UILabel>().text = Localization.Get("OPEN_BY_VIDEO");
            UISprite[] spritesOff = this.chargeVideoGo.GetComponentsInChildren<UISprite>();
            for (int j = 0; j < spritesOff.Length; j++)
            {
                UISprite sprite = spritesOff[j];
                if (sprite.gameObject.name == "icon")
                {
                    sprite.color = Color.grey;
                }
            }
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Runs every frame but does its work only on frames where startInit is set, so the saved-data
    /// reads and GetComponent calls are not repeated each frame.
    /// </summary>
    private void Update()
    {
        if (!this.startInit)
        {
            return;
        }
        // The strikes open in turn up to the last one announced, as the bus popup shows them: the
        // minigun and medkit stand for bus2, the flamethrower bus3, the icethrower bus4, the launcher bus5.
        string busName = "bus" + (2 + System.Array.IndexOf(new string[] { "minigun", "flamethrower", "icethrower", "launcher" }, EncryptedPlayerPrefs.GetString(EPPrefs.ROBOT, "minigun")));
        // If the saved robot string is not in the array, IndexOf returns -1 and busName becomes
        // "bus1", which passes no unlock test, so only the minigun slide shows as open; the
        // default "minigun" gives "bus2".
        PowerStrikeCollection.Rank rankById;
        switch (this._name)
        {
            // Each open branch reads the rank and used flag, passes the strike and rank to the
            // info popup, then shows the charged marker or the price. Each locked branch shows the
            // first rank's opening mission instead.
            case PowerStrike.Name.MEDKIT:
                {
                    if (busName == "bus2" || busName == "bus3" || busName == "bus4" || busName == "bus5")
                    {
                        // Rank 0 is the default when the key was never saved; the label then shows
                        // 0, and OnButtonChargeClick refuses to charge at that rank.
                        int rank = EncryptedPlayerPrefs.GetInt("medkit_activated", 0);
                        bool used = EncryptedPlayerPrefs.GetInt("medkit_used", 0) == 1;
                        this.rankLabel.text = rank.ToString();
                        this.rankLabel.transform.parent.gameObject.SetActive(true);
                        // The rank record supplies BuyForMission, the gold price that
                        // OnButtonChargeClick compares with the saved gold.
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(rank);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        this.infoPopup.GetComponent<PowerInfoPopup>()._rank = rank;
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        this.chargeVideoGo.SetActive(true);
                        // Used means already charged: the price is hidden and the video button is
                        // disabled, so the strike cannot be charged twice.
                        if (used)
                        {
                            this.chargedGo.SetActive(true);
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(false);
                            this.chargeVideoButtonState = false;
                        }
                        else
                        {
                            this.chargePriceLabel.text = rankById.BuyForMission.ToString();
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(true);
                            // The video button is enabled only if busPage reports a video as
                            // ready, so it may be disabled while the price is still shown.
                            if (this.busPage.isVideoAvailable)
                            {
                                this.chargeVideoButtonState = true;
                            }
                            else
                            {
                                this.chargeVideoButtonState = false;
                            }
                        }
                        // The opening-mission label is hidden on every open branch and shown again
                        // only by the medkit locked branch.
                        this.opensAtMissionLabel.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Locked strikes have no saved rank yet, so rank 1 is used to read
                        // OpenAtMission, the mission at which the strike unlocks.
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(1);
                        // The mission number fills the placeholder in the localized
                        // "OPENED_AT_MISSION" format string.
                        this.opensAtMissionLabel.text = string.Format(Localization.Get("OPENED_AT_MISSION"), rankById.OpenAtMission);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        // The popup gets the strike but no _rank here, so it keeps whatever rank
                        // it was given before.
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        this.chargeVideoButtonState = false;
                        this.busPage._bus.launcher.gameObject.SetActive(false);
                        this.opensAtMissionLabel.transform.parent.gameObject.SetActive(true);
                    }
                    break;
                }
            // Minigun has no unlock test and is always treated as open; unlike the other cases it
            // does not activate the rank label's parent or chargeVideoGo, so those keep their
            // scene state.
            case PowerStrike.Name.MINIGUN:
                {
                    // Keys here are written out in full, while the button handlers build them from
                    // _name, so both spellings must match.
                    int rank = EncryptedPlayerPrefs.GetInt("minigun_activated", 0);
                    bool used = EncryptedPlayerPrefs.GetInt("minigun_used", 0) == 1;
                    this.rankLabel.text = rank.ToString();
                    rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(rank);
                    this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                    this.infoPopup.GetComponent<PowerInfoPopup>()._rank = rank;
                    this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                    if (used)
                    {
                        this.chargedGo.SetActive(true);
                        this.chargePriceLabel.transform.parent.gameObject.SetActive(false);
                        this.chargeVideoButtonState = false;
                    }
                    else
                    {
                        this.chargePriceLabel.text = rankById.BuyForMission.ToString();
                        this.chargePriceLabel.transform.parent.gameObject.SetActive(true);
                        if (this.busPage.isVideoAvailable)
                        {
                            this.chargeVideoButtonState = true;
                        }
                        else
                        {
                            this.chargeVideoButtonState = false;
                        }
                    }
                    break;
                }
            // Flamethrower opens from "bus3"; its branches also show or hide the flamethrower
            // model on the page's bus.
            case PowerStrike.Name.FLAMETHROWER:
                {
                    if (busName == "bus3" || busName == "bus4" || busName == "bus5")
                    {
                        int rank = EncryptedPlayerPrefs.GetInt("flamethrower_activated", 0);
                        bool used = EncryptedPlayerPrefs.GetInt("flamethrower_used", 0) == 1;
                        this.rankLabel.text = rank.ToString();
                        this.rankLabel.transform.parent.gameObject.SetActive(true);
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(rank);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        this.infoPopup.GetComponent<PowerInfoPopup>()._rank = rank;
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        this.chargeVideoGo.SetActive(true);
                        if (used)
                        {
                            this.chargedGo.SetActive(true);
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(false);
                            this.chargeVideoButtonState = false;
                        }
                        else
                        {
                            this.chargePriceLabel.text = rankById.BuyForMission.ToString();
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(true);
                            if (this.busPage.isVideoAvailable)
                            {
                                this.chargeVideoButtonState = true;
                            }
                            else
                            {
                                this.chargeVideoButtonState = false;
                            }
                        }
                        this.busPage._bus.flamethrower.gameObject.SetActive(true);
                        this.opensAtMissionLabel.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        // The locked branches for the flamethrower, icethrower and launcher do not
                        // set chargeVideoButtonState or show the opening-mission label's parent,
                        // so those keep their earlier state.
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(1);
                        this.opensAtMissionLabel.text = string.Format(Localization.Get("OPENED_AT_MISSION"), rankById.OpenAtMission);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        this.busPage._bus.flamethrower.gameObject.SetActive(false);
                    }
                    break;
                }
            case PowerStrike.Name.ICETHROWER:
                {
                    // Icethrower opens from "bus4".
                    if (busName == "bus4" || busName == "bus5")
                    {
                        int rank = EncryptedPlayerPrefs.GetInt("icethrower_activated", 0);
                        bool used = EncryptedPlayerPrefs.GetInt("icethrower_used", 0) == 1;
                        this.rankLabel.text = rank.ToString();
                        this.rankLabel.transform.parent.gameObject.SetActive(true);
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(rank);
                        this.chargeVideoGo.SetActive(true);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        this.infoPopup.GetComponent<PowerInfoPopup>()._rank = rank;
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        if (used)
                        {
                            this.chargedGo.SetActive(true);
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(false);
                            this.chargeVideoButtonState = false;
                        }
                        else
                        {
                            this.chargePriceLabel.text = rankById.BuyForMission.ToString();
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(true);
                            if (this.busPage.isVideoAvailable)
                            {
                                this.chargeVideoButtonState = true;
                            }
                            else
                            {
                                this.chargeVideoButtonState = false;
                            }
                        }
                        this.busPage._bus.icethrower.gameObject.SetActive(true);
                        this.opensAtMissionLabel.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(1);
                        this.opensAtMissionLabel.text = string.Format(Localization.Get("OPENED_AT_MISSION"), rankById.OpenAtMission);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        this.busPage._bus.icethrower.gameObject.SetActive(false);
                    }
                    break;
                }
            case PowerStrike.Name.LAUNCHER:
                {
                    // Launcher opens only on "bus5", the last value the lookup can produce.
                    if (busName == "bus5")
                    {
                        int rank = EncryptedPlayerPrefs.GetInt("launcher_activated", 0);
                        bool used = EncryptedPlayerPrefs.GetInt("launcher_used", 0) == 1;
                        this.rankLabel.text = rank.ToString();
                        this.rankLabel.transform.parent.gameObject.SetActive(true);
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(rank);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        this.infoPopup.GetComponent<PowerInfoPopup>()._rank = rank;
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        this.chargeVideoGo.SetActive(true);
                        if (used)
                        {
                            this.chargedGo.SetActive(true);
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(false);
                            this.chargeVideoButtonState = false;
                        }
                        else
                        {
                            this.chargePriceLabel.text = rankById.BuyForMission.ToString();
                            this.chargePriceLabel.transform.parent.gameObject.SetActive(true);
                            if (this.busPage.isVideoAvailable)
                            {
                                this.chargeVideoButtonState = true;
                            }
                            else
                            {
                                this.chargeVideoButtonState = false;
                            }
                        }
                        this.busPage._bus.launcher.gameObject.SetActive(true);
                        this.opensAtMissionLabel.transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(1);
                        this.opensAtMissionLabel.text = string.Format(Localization.Get("OPENED_AT_MISSION"), rankById.OpenAtMission);
                        this.infoPopup.GetComponent<PowerInfoPopup>().powerStrike = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString());
                        this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
                        this.busPage._bus.launcher.gameObject.SetActive(false);
                    }
                    break;
                }
        }
        // Cleared after the switch, so one request gives exactly one redraw; setting the flag
        // again inside the pass would be lost.
        this.startInit = false;
    }

    /// <summary>
    /// Charges the strike with gold, provided it is not charged yet, has a rank above 0 and its
    /// price is affordable. Otherwise the player is told there is not enough gold, or nothing
    /// happens.
    /// </summary>
    public void OnButtonChargeClick()
    {
        LevelManager.Instance.PlaySingleShot(LevelManager.Instance.mapLevelData.buttonClick);
        // The rank is read from the lower-cased name plus "_activated", so an enum member such as
        // FLAMETHROWER reads "flamethrower_activated"; renaming an enum member changes which saved key
        // is read.
        int rank = EncryptedPlayerPrefs.GetInt(this._name.ToString().ToLower() + "_activated", 0);
        // Already charged: returns before any gold is read or spent.
        if (EncryptedPlayerPrefs.GetInt(this._name.ToString().ToLower() + "_used", 0) == 1)
        {
            return;
        }
        // Rank 0 has not been activated, so there is no rank record to price.
        if (rank == 0)
        {
            return;
        }
        PowerStrikeCollection.Rank rankById = LevelManager.Instance.psCollection.GetPowerStrikeByName(this._name.ToString()).GetRankById(rank);
        int gold = EncryptedPlayerPrefs.GetInt("gold", 0);
        // Equal amounts are allowed: gold 120 with a price of 120 leaves 0.
        if (rankById.BuyForMission <= gold)
        {
            // Example: gold 500 and BuyForMission 120 save 380, and the map gold label is set to
            // 380.
            gold -= (int)rankById.BuyForMission;
            EncryptedPlayerPrefs.SetInt("gold", gold);
            LevelManager.Instance.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
            // The used flag is saved after the gold, then both this slide and the info popup are
            // asked to redraw, so the price is replaced by the charged marker on the next frame.
            EncryptedPlayerPrefs.SetInt(this._name.ToString().ToLower() + "_used", 1);
            this.startInit = true;
            this.infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
        }
        else
        {
            // The shared message popup is filled and typed as BUY_GOLD before show is set, so it
            // opens with the right text and purpose.
            LevelManager.Instance.popupContainer.messagePopup.message.text = Localization.Get("NOT_ENOUGH_GOLD");
            LevelManager.Instance.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;
            LevelManager.Instance.popupContainer.messagePopup.show = true;
        }
    }

    /// <summary>
    /// Opens the info popup in front of the slider: it is moved under the shared slider popup
    /// container, shrunk to 0.7, then tweened to full size in 0.3 seconds with a bouncing ease.
    /// </summary>
    public void OnButtonInfoClick()
    {
        LevelManager.Instance.PlaySingleShot(LevelManager.Instance.mapLevelData.buttonClick);
        // Reparenting takes the popup out from under this slide, so it is drawn with the popup
        // container rather than inside the slide; OnInfoPopupCloseClick moves it back.
        this.infoPopup.transform.parent = LevelManager.Instance.popupContainer.sliderPopup.transform;
        this.infoPopup.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        this.infoPopup.SetActive(true);
        LeanTween.scale(this.infoPopup, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
    }

    /// <summary>
    /// Starts a rewarded video to charge the strike. The ADCAdManager zone "Video" is tried first
    /// and Unity Ads "rewardedVideo" second; if neither is ready, only the click sound plays.
    /// </summary>
    public void OnButtonChargeVideoClick()
    {
        LevelManager.Instance.PlaySingleShot(LevelManager.Instance.mapLevelData.buttonClick);
        // Already charged strikes do not start a video.
        if (EncryptedPlayerPrefs.GetInt(this._name.ToString().ToLower() + "_used", 0) == 1)
        {
            return;
        }
        // Recorded before any ad is shown, so busPage's result handling knows which strike the
        // reward is for.
        this.busPage.currentPower = this._name;
        // Returns right after showing this ad, so at most one video starts per click.
        if (ADCAdManager.IsVideoAvailableByZoneKey("Video"))
        {
            ADCAdManager.ShowVideoAdByZoneKey("Video", false, false);
            return;
        }
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // The Unity Ads result goes to busPage.OnUnityAdsResult, not to this slide, so the
            // reward is granted from the page.
            Advertisement.Show("rewardedVideo", new ShowOptions
            {
                resultCallback = busPage.OnUnityAdsResult
            });
        }
    }

    /// <summary>
    /// Closes the info popup and puts it back under this slide's transform, undoing the reparenting
    /// done by OnButtonInfoClick.
    /// </summary>
    public void OnInfoPopupCloseClick()
    {
        LevelManager.Instance.PlaySingleShot(LevelManager.Instance.mapLevelData.popupClose);
        this.infoPopup.SetActive(false);
        this.infoPopup.transform.parent = base.transform;
    }
}
