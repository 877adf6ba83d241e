/*
 * Drives one upgrade row of the bus screen for the power strike chosen by _name. Setting startInit
 * makes the next Update read saved progress from EncryptedPlayerPrefs and fill labels from the
 * rank table in busPopup.LM.psCollection. That Update also switches between the owned and locked
 * widgets, then clears startInit so the refresh runs once. The click handlers spend gold or cash,
 * write the new rank to the "<name>_activated" key and set startInit again, so the row redraws on
 * the following frame. Unlocks follow the order minigun, medkit, flamethrower, icethrower,
 * launcher, tracked by the single "elementalPowerActual" string.
 */
using UnityEngine;
using System.Xml.Serialization;

public class PowerStrikeUpgrade : MonoBehaviour {

	/// <summary>
	/// Picks the switch case in Update, and its lowercased enum name builds the pref keys in the
	/// click handlers. For example, FLAMETHROWER gives "flamethrower_activated".
	/// </summary>
	public PowerStrike.Name _name;
	public BusPopup busPopup;
	public UILabel earlyAccessLabel;
	public UILabel earlyAccessPrice;
	public UILabel upgradePrice;
	public UILabel upgradeLabel;
	public UILabel opensAtMission;
	public UILabel upgraded;
	public UILabel parameter1;
	public UILabel parameter2;
	/// <summary>
	/// Badge shown once when the "new_upgrade_&lt;power&gt;" flag is 1. OnDisable hides it and
	/// stops its tween.
	/// </summary>
	public GameObject newItem;

	public UILabel rank;
	private int _rank;

	public GameObject infoPopup;

	/// <summary>
	/// One-shot refresh flag: Update returns at once while it is false and resets it after one
	/// pass. The upgrade and early-access handlers set it after a purchase.
	/// </summary>
	public bool startInit = false;

	/// <summary>
	/// lightGreen and darkGreen mark an enabled price and label, and the rank-5 upgrade.
	/// disabledGreen marks a greyed-out early-access button.
	/// </summary>
	private Color32 lightGreen = new Color32 (17, 219, 0, 255);
	private Color32 darkGreen = new Color32 (10, 133, 0, 255);
	private Color32 disabledGreen = new Color32 (105, 137, 96, 255);

	private bool _cashButtonState;
	/// <summary>
	/// The setter disables the collider on the early-access button (the parent of earlyAccessPrice)
	/// so it cannot be clicked, and recolours its sprite and labels. This file only assigns false,
	/// in the locked branches.
	/// </summary>
	private bool cashButtonState {
		get {
			return _cashButtonState;
		}
		set {
			_cashButtonState = value;

			if (value) {

				earlyAccessPrice.transform.parent.GetComponent<Collider> ().enabled = true;

				earlyAccessPrice.color = lightGreen;
				earlyAccessPrice.transform.parent.GetComponent<UISprite> ().color = Color.white;
				earlyAccessLabel.color = darkGreen;

			} else {

				earlyAccessPrice.transform.parent.GetComponent<Collider> ().enabled = false;

				earlyAccessPrice.color = disabledGreen;
				earlyAccessPrice.transform.parent.GetComponent<UISprite> ().color = Color.grey;
				earlyAccessLabel.color = disabledGreen;
			}
		}
	}

	void Start() {
		
	}

	/// <summary>
	/// Cancelling the ping-pong tween stops it running on a hidden object. The new_upgrade flag was
	/// already cleared when the badge appeared, so it stays hidden after re-enabling.
	/// </summary>
	void OnDisable() {
		if (newItem != null) {

			newItem.SetActive(false);

			if (LeanTween.isTweening(newItem)) {

				LeanTween.cancel(newItem);
			}

		}
	}

	/// <summary>
	/// Rebuilds the whole row from saved prefs once per startInit request, so every purchase
	/// handler only needs to save data and raise the flag.
	/// </summary>
	void Update() {

		if (!startInit) {
			return;
		}

		string _elementalPowerActual;
		// The "minigun" default means a fresh profile owns only the first power. Each later case
		// treats itself as owned when this string names it or any power after it.
		_elementalPowerActual = EncryptedPlayerPrefs.GetString("elementalPowerActual", "minigun");

		int _level;
		// The player's reached level, compared in the locked branches against the OpenAtMission of
		// the preceding power.
		_level = EncryptedPlayerPrefs.GetInt("achieved_level", 1);

		int _currentRank;
		PowerStrikeCollection.Rank _rankCurrent;
		PowerStrikeCollection.Rank _rankNext;
		PowerStrikeCollection.Rank _rankBase;

		// Ownership example: with "icethrower" saved, the medkit, flamethrower and icethrower rows
		// take their owned branch and the launcher row takes its locked branch.
		switch (_name) {

		// Minigun has no locked branch and only sets texts and colours. The visibility of its rank
		// and parameter widgets comes from the scene as set up.
		case PowerStrike.Name.MINIGUN:

			_currentRank = EncryptedPlayerPrefs.GetInt("minigun_activated", 0);
			rank.text = _currentRank.ToString ();

			_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank);

			parameter1.text = _rankCurrent.Damage.ToString ();

			infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
			infoPopup.GetComponent<PowerInfoPopup>()._rank = _currentRank;
			infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

			// Rank 5 is the top: the upgrade button is hidden and the upgraded marker is shown
			// instead.
			if (_currentRank >= 5) {

				upgradePrice.transform.parent.gameObject.SetActive(false);
				upgraded.transform.parent.gameObject.SetActive(true);

			} else {

				// Shows the price of the next rank, not the current one.
				_rankNext = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank + 1);

				upgradePrice.text = _rankNext.Price.ToString();

				// The step to rank 5 is styled green because OnButtonUpgradeClick charges cash for
				// it, while ranks 2 to 4 cost gold.
				if (_rankNext.Id == 5) {
					upgradePrice.color = lightGreen;
					upgradeLabel.color = darkGreen;
					upgradePrice.transform.parent.GetComponent<UISprite> ().spriteName = "green_font_bar";
				}
			}

			break;

		case PowerStrike.Name.MEDKIT:

			if (_elementalPowerActual == "minigun" || _elementalPowerActual == "flamethrower" || _elementalPowerActual == "icethrower" || _elementalPowerActual == "launcher") {

				// The flag is reset as soon as the badge appears, so later refreshes do not
				// restart the tween. The tween moves the badge to local Y -107 and back every 0.5
				// s.
				if (EncryptedPlayerPrefs.GetInt ("new_upgrade_medkit", 0) == 1) {

					newItem.SetActive(true);
					EncryptedPlayerPrefs.SetInt("new_upgrade_medkit", 0);
					LeanTween.moveLocalY(newItem, -107f, 0.5f).setLoopPingPong();
				}

				_currentRank = EncryptedPlayerPrefs.GetInt("medkit_activated", 0);

				rank.text = _currentRank.ToString ();	
				rank.transform.parent.gameObject.SetActive(true);

				_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank);

				parameter1.text = _rankCurrent.HealthRestore.ToString();
				// The Invulnarable field is a string, and only the exact value "on" counts as yes.
				parameter2.text = _rankCurrent.Invulnarable == "on" ? Localization.Get("POPUP_INVULNARABLE_YES") : Localization.Get("POPUP_INVULNARABLE_NO");

				parameter1.transform.parent.gameObject.SetActive(true);
				parameter2.transform.parent.gameObject.SetActive(true);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>()._rank = _currentRank;
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

				if (_currentRank >= 5) {

					upgradePrice.transform.parent.gameObject.SetActive(false);
					upgraded.transform.parent.gameObject.SetActive(true);

				} else {

					_rankNext = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank + 1);

					upgradePrice.text = _rankNext.Price.ToString();

					if (_rankNext.Id == 5) {
						upgradePrice.color = lightGreen;
						upgradeLabel.color = darkGreen;
						upgradePrice.transform.parent.GetComponent<UISprite> ().spriteName = "green_font_bar";
					}

					upgradePrice.transform.parent.gameObject.SetActive(true);
				}

				// In the owned state the locked-state widgets (mission text and early-access
				// button) are hidden.
				opensAtMission.transform.parent.gameObject.SetActive(false);
				earlyAccessPrice.transform.parent.gameObject.SetActive(false);

			} else {

				// Locked medkit: shows rank 1 stats and the early-access price. Unlike the later
				// cases, it leaves the early-access button's visibility and enabled state as they
				// are.
				_rankBase = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(1);

				parameter1.text = _rankBase.HealthRestore.ToString();
				parameter2.text = _rankBase.Invulnarable == "on" ? Localization.Get("POPUP_INVULNARABLE_YES") : Localization.Get("POPUP_INVULNARABLE_NO");
				earlyAccessPrice.text = _rankBase.EarlyAccess.ToString();
				// OpenAtMission is passed as the format argument to the localized template.
				opensAtMission.text = string.Format(Localization.Get("RANK_OPEN_AT_MISSION"), _rankBase.OpenAtMission);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;
			}

			break;

		case PowerStrike.Name.FLAMETHROWER:

			if (_elementalPowerActual == "flamethrower" || _elementalPowerActual == "icethrower" || _elementalPowerActual == "launcher") {

				if (EncryptedPlayerPrefs.GetInt ("new_upgrade_flamethrower", 0) == 1) {

					newItem.SetActive(true);
					EncryptedPlayerPrefs.SetInt("new_upgrade_flamethrower", 0);
					LeanTween.moveLocalY(newItem, -107f, 0.5f).setLoopPingPong();
				}

				_currentRank = EncryptedPlayerPrefs.GetInt("flamethrower_activated", 0);

				rank.text = _currentRank.ToString ();	
				rank.transform.parent.gameObject.SetActive(true);

				_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank);

				parameter1.text = _rankCurrent.Damage.ToString ();
				parameter1.transform.parent.gameObject.SetActive(true);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>()._rank = _currentRank;
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

				if (_currentRank >= 5) {

					upgradePrice.transform.parent.gameObject.SetActive(false);
					upgraded.transform.parent.gameObject.SetActive(true);

				} else {

					_rankNext = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank + 1);

					upgradePrice.text = _rankNext.Price.ToString();

					if (_rankNext.Id == 5) {
						upgradePrice.color = lightGreen;
						upgradeLabel.color = darkGreen;
						upgradePrice.transform.parent.GetComponent<UISprite> ().spriteName = "green_font_bar";
					}

					upgradePrice.transform.parent.gameObject.SetActive(true);
				}

				opensAtMission.transform.parent.gameObject.SetActive(false);
				earlyAccessPrice.transform.parent.gameObject.SetActive(false);

				// Owning the power also shows its object on the bus, and the locked branch hides
				// it again.
				busPopup._bus.flamethrower.gameObject.SetActive(true);

			} else {

				_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(1);

				parameter1.text = _rankCurrent.Damage.ToString ();
				earlyAccessPrice.text = _rankCurrent.EarlyAccess.ToString();
				opensAtMission.text = string.Format(Localization.Get("RANK_OPEN_AT_MISSION"), _rankCurrent.OpenAtMission);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

				// The early-access gate uses the preceding power's rank-1 OpenAtMission, here
				// medkit. For example, if that value were 10, level 12 shows the button, while
				// level 8 disables and greys it.
				_rankBase = busPopup.LM.psCollection.GetPowerStrikeByName(PowerStrike.Name.MEDKIT.ToString()).GetRankById(1);

				// The true branch only activates the button and leaves cashButtonState as it was.
				if (_level >= _rankBase.OpenAtMission) {
					earlyAccessPrice.transform.parent.gameObject.SetActive(true);
				} else {
					cashButtonState = false;
				}

				busPopup._bus.flamethrower.gameObject.SetActive(false);
			}

			break;

		case PowerStrike.Name.ICETHROWER:

			if (_elementalPowerActual == "icethrower" || _elementalPowerActual == "launcher") {

				if (EncryptedPlayerPrefs.GetInt ("new_upgrade_icethrower", 0) == 1) {

					newItem.SetActive(true);
					EncryptedPlayerPrefs.SetInt("new_upgrade_icethrower", 0);
					LeanTween.moveLocalY(newItem, -107f, 0.5f).setLoopPingPong();
				}

				_currentRank = EncryptedPlayerPrefs.GetInt("icethrower_activated", 0);

				rank.text = _currentRank.ToString ();	
				rank.transform.parent.gameObject.SetActive(true);

				_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank);

				parameter1.text = _rankCurrent.Damage.ToString ();
				parameter2.text = _rankCurrent.Moves.ToString ();

				parameter1.transform.parent.gameObject.SetActive(true);
				parameter2.transform.parent.gameObject.SetActive(true);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>()._rank = _currentRank;
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

				if (_currentRank >= 5) {

					upgradePrice.transform.parent.gameObject.SetActive(false);
					upgraded.transform.parent.gameObject.SetActive(true);

				} else {

					_rankNext = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank + 1);

					upgradePrice.text = _rankNext.Price.ToString();

					if (_rankNext.Id == 5) {
						upgradePrice.color = lightGreen;
						upgradeLabel.color = darkGreen;
						upgradePrice.transform.parent.GetComponent<UISprite> ().spriteName = "green_font_bar";
					}

					upgradePrice.transform.parent.gameObject.SetActive(true);
				}

				opensAtMission.transform.parent.gameObject.SetActive(false);
				earlyAccessPrice.transform.parent.gameObject.SetActive(false);

				busPopup._bus.icethrower.gameObject.SetActive(true);

			} else {

				_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(1);

				parameter1.text = _rankCurrent.Damage.ToString ();
				parameter2.text = _rankCurrent.Moves.ToString ();
				earlyAccessPrice.text = _rankCurrent.EarlyAccess.ToString();
				opensAtMission.text = string.Format(Localization.Get("RANK_OPEN_AT_MISSION"), _rankCurrent.OpenAtMission);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

				// The gate for icethrower early access is flamethrower's opening mission.
				_rankBase = busPopup.LM.psCollection.GetPowerStrikeByName(PowerStrike.Name.FLAMETHROWER.ToString()).GetRankById(1);

				if (_level >= _rankBase.OpenAtMission) {
					earlyAccessPrice.transform.parent.gameObject.SetActive(true);
				} else {
					cashButtonState = false;
				}

				busPopup._bus.icethrower.gameObject.SetActive(false);
			}

			break;

		case PowerStrike.Name.LAUNCHER:

			if (_elementalPowerActual == "launcher") {

				if (EncryptedPlayerPrefs.GetInt ("new_upgrade_launcher", 0) == 1) {

					newItem.SetActive(true);
					EncryptedPlayerPrefs.SetInt("new_upgrade_launcher", 0);
					LeanTween.moveLocalY(newItem, -107f, 0.5f).setLoopPingPong();
				}

				_currentRank = EncryptedPlayerPrefs.GetInt("launcher_activated", 0);

				rank.text = _currentRank.ToString ();	
				rank.transform.parent.gameObject.SetActive(true);

				_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank);

				parameter1.text = _rankCurrent.Damage.ToString ();
				parameter1.transform.parent.gameObject.SetActive(true);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>()._rank = _currentRank;
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

				if (_currentRank >= 5) {

					upgradePrice.transform.parent.gameObject.SetActive(false);
					upgraded.transform.parent.gameObject.SetActive(true);

				} else {

					_rankNext = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_currentRank + 1);

					upgradePrice.text = _rankNext.Price.ToString();

					if (_rankNext.Id == 5) {
						upgradePrice.color = lightGreen;
						upgradeLabel.color = darkGreen;
						upgradePrice.transform.parent.GetComponent<UISprite> ().spriteName = "green_font_bar";
					}

					upgradePrice.transform.parent.gameObject.SetActive(true);
				}

				opensAtMission.transform.parent.gameObject.SetActive(false);
				earlyAccessPrice.transform.parent.gameObject.SetActive(false);

				busPopup._bus.launcher.gameObject.SetActive(true);

			} else {

				_rankCurrent = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(1);

				parameter1.text = _rankCurrent.Damage.ToString ();
				earlyAccessPrice.text = _rankCurrent.EarlyAccess.ToString();
				opensAtMission.text = string.Format(Localization.Get("RANK_OPEN_AT_MISSION"), _rankCurrent.OpenAtMission);

				infoPopup.GetComponent<PowerInfoPopup>().powerStrike = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString());
				infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

				// The gate for launcher early access is icethrower's opening mission.
				_rankBase = busPopup.LM.psCollection.GetPowerStrikeByName(PowerStrike.Name.ICETHROWER.ToString()).GetRankById(1);

				if (_level >= _rankBase.OpenAtMission) {
					earlyAccessPrice.transform.parent.gameObject.SetActive(true);
				} else {
					cashButtonState = false;
				}

				busPopup._bus.launcher.gameObject.SetActive(false);
			}

			break;

		}

		// Cleared only after the switch finishes, so one request yields one refresh pass.
		startInit = false;
	}

	/// <summary>
	/// Buys the next rank of an owned power. Rank 0 (not owned) and rank 5 (maxed) exit after the
	/// click sound. Ranks 2 to 4 are paid with gold and rank 5 with cash; for example, stored rank
	/// 4 becomes 5 and its Price is checked against cash.
	/// </summary>
	public void OnButtonUpgradeClick() {

		busPopup.LM.PlaySingleShot(busPopup.LM.mapLevelData.buttonClick);

		int _rank;
		// The lowercased enum name matches the literal keys that Update reads, such as
		// "launcher_activated".
		_rank = EncryptedPlayerPrefs.GetInt(_name.ToString().ToLower() + "_activated", 0);

		if (_rank == 0 || _rank == 5) {
			return;
		}

		_rank++;

		PowerStrikeCollection.Rank _rankObj;
		_rankObj = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(_rank);

		int _cash = EncryptedPlayerPrefs.GetInt("cash", 0);
		int _gold = EncryptedPlayerPrefs.GetInt("gold", 0);

		if (_rank >= 5) {

			// When funds are short, only the message popup is raised with a buy-cash type; no
			// balance or rank is written.
			if (_rankObj.Price > _cash) {

				busPopup.LM.popupContainer.messagePopup.message.text = Localization.Get("POPUP_INFO_NOT_ENOUGH_CASH");
				busPopup.LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;
				busPopup.LM.popupContainer.messagePopup.show = true;
				return;

			}

			// Price is cast to int before subtracting. The new balance is saved, then the
			// on-screen cash label is animated to it.
			_cash -= (int)_rankObj.Price;
			EncryptedPlayerPrefs.SetInt("cash", _cash);
			busPopup.LM.mapUiElms._cashLabel.setNumberTo(_cash, 10, string.Empty, false);

			int _rankAchievements;
			// Counts rank-5 purchases across all powers. Reaching goals[...][0] while the
			// "_unaccessed" flag is 0 sets new_player and clears init on the GPGSAuthenticate
			// found in the scene.
			_rankAchievements = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString(), 0) + 1;

			if(_rankAchievements >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + "_unaccessed", 0) == 0) {
				EncryptedPlayerPrefs.SetInt("new_player", 1);
				FindObjectOfType<GPGSAuthenticate>().init = false;
			}

			// Saves the count, raises the unlock-notification flag and bumps a separate
			// "_increment" counter.
			EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString(), _rankAchievements);
			EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + "_achievementUnlockNotyfication", 1);
			EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + "_increment", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + "_increment", 0) + 1);

		} else {

			// Gold path: same shortage handling, but the popup type is BUY_GOLD.
			if (_rankObj.Price > _gold) {

				busPopup.LM.popupContainer.messagePopup.message.text = Localization.Get("POPUP_INFO_NOT_ENOUGH_CASH");
				busPopup.LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;
				busPopup.LM.popupContainer.messagePopup.show = true;
				return;

			}

			_gold -= (int)_rankObj.Price;
			EncryptedPlayerPrefs.SetInt("gold", _gold);
			busPopup.LM.mapUiElms._goldLabel.setNumberTo(_gold, 10, string.Empty, false);

			if (_name == PowerStrike.Name.MINIGUN) {

				// Stores 1 rather than incrementing, so this marks the first gold upgrade of this
				// power while the saved value is below the goal.
				if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString(), 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR][0]) {
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString(), 1);
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString() + "_achievementUnlockNotyfication", 1);
					EncryptedPlayerPrefs.SetInt("new_player", 1);
					FindObjectOfType<GPGSAuthenticate>().init = false;
				}

			} else if (_name == PowerStrike.Name.MEDKIT) {

				if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString(), 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_DOCTOR][0]) {
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString(), 1);
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString() + "_achievementUnlockNotyfication", 1);
					EncryptedPlayerPrefs.SetInt("new_player", 1);
					FindObjectOfType<GPGSAuthenticate>().init = false;
				}

			} else if (_name == PowerStrike.Name.FLAMETHROWER) {

				if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString(), 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_FIREMAN][0]) {
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString(), 1);
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString() + "_achievementUnlockNotyfication", 1);
					EncryptedPlayerPrefs.SetInt("new_player", 1);
					FindObjectOfType<GPGSAuthenticate>().init = false;
				}

			} else if (_name == PowerStrike.Name.ICETHROWER) {

				if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString(), 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_SUBZERO][0]) {
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString(), 1);
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString() + "_achievementUnlockNotyfication", 1);
					EncryptedPlayerPrefs.SetInt("new_player", 1);
					FindObjectOfType<GPGSAuthenticate>().init = false;
				}

			} else if (_name == PowerStrike.Name.LAUNCHER) {

				if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString(), 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN][0]) {
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString(), 1);
					EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString() + "_achievementUnlockNotyfication", 1);
					EncryptedPlayerPrefs.SetInt("new_player", 1);
					FindObjectOfType<GPGSAuthenticate>().init = false;
				}

			}
		}

		// Reached only after payment succeeded, because every shortage path returned before this
		// point.
		EncryptedPlayerPrefs.SetInt(_name.ToString().ToLower() + "_activated", _rank);

		// Requests a redraw of this row on the next Update and flags the info popup for its own
		// refresh.
		startInit = true;
		infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

		busPopup.LM.PlaySingleShot(busPopup.LM.mapLevelData.weaponUpgrade);
	}

	/// <summary>
	/// Buys rank 1 of a locked power for its EarlyAccess cash price and makes it the current
	/// elemental power. Update then treats this power and every earlier one as owned.
	/// </summary>
	public void OnButtonEarlyAccessClick() {

		busPopup.LM.PlaySingleShot(busPopup.LM.mapLevelData.buttonClick);

		PowerStrikeCollection.Rank _rankObj;
		// The early-access price is taken from rank 1 of this power.
		_rankObj = busPopup.LM.psCollection.GetPowerStrikeByName(_name.ToString()).GetRankById(1);

		int cash = EncryptedPlayerPrefs.GetInt("cash", 0);

		if (_rankObj.EarlyAccess > cash) {
			busPopup.LM.popupContainer.messagePopup.message.text = Localization.Get("POPUP_INFO_NOT_ENOUGH_CASH");
			busPopup.LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;
			busPopup.LM.popupContainer.messagePopup.show = true;
			return;
		} else {
			cash -= (int)_rankObj.EarlyAccess;
			EncryptedPlayerPrefs.SetInt("cash", cash);
			busPopup.LM.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);

			// Lowercased to match the literal strings that Update compares against.
			EncryptedPlayerPrefs.SetString("elementalPowerActual", _name.ToString().ToLower());
			// Rank 1 lets OnButtonUpgradeClick proceed, since it refuses rank 0.
			EncryptedPlayerPrefs.SetInt(_name.ToString ().ToLower () + "_activated", 1);

				// Only the three weapon powers have a bus object here; medkit and minigun change
				// nothing in this switch.
				switch(_name) {

				case PowerStrike.Name.LAUNCHER:
					busPopup._bus.launcher.gameObject.SetActive(true);
					break;

				case PowerStrike.Name.ICETHROWER:
					busPopup._bus.icethrower.gameObject.SetActive(true);
					break;

				case PowerStrike.Name.FLAMETHROWER:
					busPopup._bus.flamethrower.gameObject.SetActive(true);
					break;
				}
			
		}

		int goalTotal;
				// The saved count defaults to 1 before adding 1, so a first purchase gives 2. This
				// runs only after a successful purchase, because the shortage branch returned
				// earlier.
				goalTotal = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString(), 1) + 1;

				if (goalTotal >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + "_unaccessed", 0) == 0) {
					EncryptedPlayerPrefs.SetInt("new_player", 1);
					FindObjectOfType<GPGSAuthenticate>().init = false;
				}

				// Same pattern as the perfectionist counter: stored total, notification flag and
				// an incremented "_increment" value.
				EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString(), goalTotal);
				EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + "_achievementUnlockNotyfication", 1);
				EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + "_increment", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + "_increment", 0) + 1);

		// Refreshes the row so it switches from the locked to the owned layout on the next frame.
		startInit = true;
		infoPopup.GetComponent<PowerInfoPopup>().startInit = true;

		busPopup.LM.PlaySingleShot(busPopup.LM.mapLevelData.weaponUpgrade);
	}

	public void OnButtonInfoClick() {

		busPopup.LM.PlaySingleShot(busPopup.LM.mapLevelData.buttonClick);

		// The popup starts at 0.7 scale and bounces up to full size over 0.3 s.
		infoPopup.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
		infoPopup.SetActive(true);
		LeanTween.scale(infoPopup, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
	}

	/// <summary>
	/// Closes instantly with no tween, playing the close sound first.
	/// </summary>
	public void OnInfoPopupCloseClick() {

		busPopup.LM.PlaySingleShot(busPopup.LM.mapLevelData.popupClose);

		infoPopup.SetActive(false);
	}

}
