/*
 * Fills one weapon row of a hero's weapon popup from saved player data whenever startInit is set.
 * On the next Update it turns the slot number into a weapon name for the popup's hero, reads the
 * equipped weapon and the weapon's saved rank from EncryptedPlayerPrefs, and writes stats, stars,
 * prices and button states into the bound labels and sprites. It can also spring the popup's
 * scroll view so this row comes into place. At rank five or more it shows the fully upgraded view;
 * below that it offers a normal upgrade or an early-access one, depending on the player's level.
 * Passes that reach a final return clear startInit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WeaponUpgrade : MonoBehaviour {
	public HeroPopup heroPopup;
	public int rank;
	/// <summary>
	/// Slot index that Update maps to weaponName. The cases cover 1 to 8 for CRASHGIRL and 1 to 5
	/// for BOB and HUNTER; any other value keeps the previous weaponName.
	/// </summary>
	public int weaponNumber;
	public string weaponName;

	public UILabel nameLabel;
	public UILabel damageLabel;
	public UILabel critLabel;
	public UISprite weaponAvatar;
	public UILabel rankLabel;
	public UILabel nextRankLabel;
	public UILabel damagePlusLabel;
	public UILabel critPlusLabel;
	public UISprite starsCurrent;
	public UISprite starsNext;
	public UILabel availableAtLabel;
	public UILabel earlyAccessLabel;
	public UILabel earlyAccessPrice;
	public UILabel upgradeLabel;
	public UILabel upgradePrice;
	public GameObject fullyUpgraded;

	public GameObject equipButton;
	public GameObject equipped;

	/// <summary>
	/// Refresh request flag; while it is false, Update returns at once.
	/// </summary>
	public bool startInit;

	/// <summary>
	/// Gold colours style the normal upgrade button at every rank except four. The green set is
	/// used at rank four and by the early-access button.
	/// </summary>
	Color32 lightGold = new Color32(255,242,130,255);
	Color32 darkGold = new Color32(98,48,0,255);
	Color32 disabledGold = new Color32(150,100,0,255);

	Color32 lightGreen = new Color32(130,255,130,255);
	Color32 darkGreen = new Color32(0,94,0,255);
	Color32 disabledGreen = new Color32(0,175,0,255);

	bool _cashButtonState;
	/// <summary>
	/// Setting this enables or disables the early-access button's collider, so it takes or ignores
	/// clicks, and tints its price, label and background to match.
	/// </summary>
	bool cashButtonState {
		get { return _cashButtonState; }
		set {
			_cashButtonState = value;
			if(value) {
				earlyAccessPrice.transform.parent.GetComponent<Collider>().enabled = true;

				earlyAccessPrice.color = lightGreen;
				earlyAccessPrice.transform.parent.GetComponent<UISprite>().color = Color.white;

				earlyAccessLabel.color = darkGreen;
			} else {
				earlyAccessPrice.transform.parent.GetComponent<Collider>().enabled = false;

				earlyAccessPrice.color = disabledGreen;
				earlyAccessPrice.transform.parent.GetComponent<UISprite>().color = Color.grey;

				earlyAccessLabel.color = disabledGreen;
			}
		}
	}

	void Start () {}

	void Update () {
		if(!startInit) {
			return;
		}

		int playerLevel = EncryptedPlayerPrefs.GetInt("achieved_level", 1);

		// For CRASHGIRL, slots 4 and 5 return before startInit is cleared, so Update runs this
		// pass again on every frame.
		if(heroPopup.heroName == Hero.Name.CRASHGIRL) {
			switch(weaponNumber) {
			case 1:
				weaponName = Weapon.Name.KNIFE_MELEE.ToString().ToLower();
				break;
			case 2:
				weaponName = Weapon.Name.CHAINSAW.ToString().ToLower();
				break;
			case 3:
				weaponName = Weapon.Name.KATANA.ToString().ToLower();
				break;
			case 4:
				return;
			case 5:
				return;
			case 6:
				weaponName = Weapon.Name.KNIFE_RANGE.ToString().ToLower();
				break;
			case 7:
				weaponName = Weapon.Name.SHURIKEN.ToString().ToLower();
				break;
			case 8:
				weaponName = Weapon.Name.AXE.ToString().ToLower();
				break;
			}
		}
		if(heroPopup.heroName == Hero.Name.BOB) {
			switch(weaponNumber) {
			case 1:
				weaponName = Weapon.Name.RIFLE.ToString().ToLower();
				break;
			case 2:
				weaponName = Weapon.Name.MOSSBERG.ToString().ToLower();
				break;
			case 3:
				weaponName = Weapon.Name.SHOTGUN.ToString().ToLower();
				break;
			case 4:
				weaponName = Weapon.Name.M16.ToString().ToLower();
				break;
			case 5:
				weaponName = Weapon.Name.AK74.ToString().ToLower();
				break;
			}
		}
		if(heroPopup.heroName == Hero.Name.HUNTER) {
			switch(weaponNumber) {
			case 1:
				weaponName = Weapon.Name.BOW.ToString().ToLower();
				break;
			case 2:
				weaponName = Weapon.Name.ADVANCED_BOW.ToString().ToLower();
				break;
			case 3:
				weaponName = Weapon.Name.CROSSBOW.ToString().ToLower();
				break;
			case 4:
				weaponName = Weapon.Name.ADVANCED_CROSSBOW.ToString().ToLower();
				break;
			case 5:
				weaponName = Weapon.Name.AUTOCROSSBOW.ToString().ToLower();
				break;
			}
		}

		string equippedWeapon;
		if(heroPopup.heroName == Hero.Name.CRASHGIRL) {
			// This hero's equipped melee weapon is stored under its own melee key. The default is
			// the same for both.
			equippedWeapon = EncryptedPlayerPrefs.GetString(heroPopup.heroName.ToString().ToLower() + "_melee_weapon", Weapon.Name.RIFLE.ToString().ToLower());
		} else {
			equippedWeapon = EncryptedPlayerPrefs.GetString(heroPopup.heroName.ToString().ToLower() + "_weapon", Weapon.Name.RIFLE.ToString().ToLower());
		}

		// An equipped row springs into view when the popup sets doSpring or this is the last
		// weapon viewed; other rows only in the second case. The target is the negated local
		// position plus a fixed offset, moved with strength 50.
		if(equippedWeapon == weaponName) {
			if(heroPopup.doSpring || heroPopup.lastViewedWeapon == weaponName) {
				Vector3 position = -transform.localPosition + new Vector3(-235, -293, 0);
				SpringPanel.Begin(heroPopup.scrollView.gameObject, position, 50f);
			}
			equipButton.SetActive(false);
			equipped.SetActive(true);
		} else {
			equipButton.SetActive(true);
			equipped.SetActive(false);
			if(heroPopup.lastViewedWeapon == weaponName) {
				Vector3 position = -transform.localPosition + new Vector3(-235, -293, 0);
				SpringPanel.Begin(heroPopup.scrollView.gameObject, position, 50f);
			}
		}

		// cashbutton
		if(heroPopup.heroName == Hero.Name.CRASHGIRL) {
			// For CRASHGIRL, any weapon other than the three melee ones takes its equip state from
			// the range-weapon key instead, which defaults to the ranged knife. Melee rows keep
			// the state set above.
			string equippedRangeWeapon = EncryptedPlayerPrefs.GetString(heroPopup.heroName.ToString().ToLower() + "_range_weapon", Weapon.Name.KNIFE_RANGE.ToString().ToLower());
			if(weaponName != Weapon.Name.KNIFE_MELEE.ToString().ToLower()
				&& weaponName != Weapon.Name.CHAINSAW.ToString().ToLower()
				&& weaponName != Weapon.Name.KATANA.ToString().ToLower()) {
				if(equippedRangeWeapon == weaponName) {
					equipButton.SetActive(false);
					equipped.SetActive(true);
				} else {
					equipButton.SetActive(true);
					equipped.SetActive(false);
				}
			}
		}

		// A missing key gives rank 0, which this method treats as locked.
		int rank = EncryptedPlayerPrefs.GetInt(weaponName + "_rank", 0);

		Dictionary<string,float> currDict = Hero.GetWeaponParameters(weaponName, rank);
		nameLabel.text = Localization.Get(weaponName);
		weaponAvatar.spriteName = weaponName;
		damageLabel.text = currDict["damage"].ToString();
		critLabel.text = currDict["critChance"] + "%";

		if(rank <= 0) {
			rankLabel.text = string.Format(Localization.Get("general_rank"), Localization.Get("general_locked"));
		} else {
			rankLabel.text = string.Format(Localization.Get("general_rank"), rank);
		}
		// The next-rank row is turned on here and hidden again below once the weapon reaches rank
		// five.
		nextRankLabel.transform.parent.gameObject.SetActive(true);
		nextRankLabel.text = string.Format(Localization.Get("general_rank"), rank + 1);

		// Stars fill in fifths. For example, rank 3 gives 0.6 for the current stars and 0.8 for
		// the next.
		starsCurrent.fillAmount = rank <= 0 ? 0 : rank / 5f;
		starsNext.fillAmount = (rank + 1) / 5f;

		// At rank five or more there is nothing to upgrade, so the upgrade, early-access and level
		// rows are hidden and the pass ends here.
		if(rank >= 5) {
			damagePlusLabel.transform.parent.gameObject.SetActive(false);
			upgradeLabel.transform.parent.gameObject.SetActive(false);
			earlyAccessLabel.transform.parent.gameObject.SetActive(false);
			availableAtLabel.transform.parent.gameObject.SetActive(false);
			nextRankLabel.transform.parent.gameObject.SetActive(false);
			fullyUpgraded.SetActive(true);
			starsNext.transform.parent.gameObject.SetActive(false);
			startInit = false;
			return;
		}

		damagePlusLabel.transform.parent.gameObject.SetActive(true);

		// Parameters for rank + 1 supply the preview stats, both prices and the required player
		// level.
		Dictionary<string,float> nextDict = Hero.GetWeaponParameters(weaponName, rank + 1);

		fullyUpgraded.SetActive(false);
		starsNext.transform.parent.gameObject.SetActive(true);

		// At rank 0, both equip controls are hidden, overriding the states set above, and the
		// stats are replaced with placeholder text.
		if(rank == 0) {
			equipButton.SetActive(false);
			equipped.SetActive(false);
			upgradeLabel.text = Localization.Get("general_unlock");
			damageLabel.text = "general_locked";
			critLabel.text = "-";
		} else {
			upgradeLabel.text = Localization.Get("general_upgrade");
		}

		// Rank 4 means the next upgrade reaches the top rank, so that button uses the green sprite
		// and colours.
		if(rank == 4) {
			upgradePrice.color = lightGreen;
			upgradeLabel.color = darkGreen;
			upgradePrice.transform.parent.GetComponent<UISprite>().spriteName = "upgrade_btn_green";
		} else {
			upgradePrice.color = lightGold;
			upgradeLabel.color = darkGold;
			upgradePrice.transform.parent.GetComponent<UISprite>().spriteName = "upgrade_btn_blue";
		}

		// Compares the player's level with the level the next rank requires. For example, at level
		// 12 with 15 required, the early-access offer is shown.
		if(playerLevel >= nextDict["playerLevel"]) {	// NORMAL UPGRADE
			availableAtLabel.transform.parent.gameObject.SetActive(false);
			damagePlusLabel.text = nextDict["damage"].ToString();
			critPlusLabel.text = nextDict["critChance"] + "%";
			upgradeLabel.transform.parent.gameObject.SetActive(true);
			upgradePrice.text = nextDict["points"].ToString();
			earlyAccessLabel.transform.parent.gameObject.SetActive(false);
		} else {						// EARLY ACCESS UPGRADE
			availableAtLabel.transform.parent.gameObject.SetActive(true);
			availableAtLabel.text = string.Format(Localization.Get("weapon_unlocks_at"), nextDict["playerLevel"]);
			damagePlusLabel.text = nextDict["damage"].ToString();
			critPlusLabel.text = nextDict["critChance"] + "%";
			upgradeLabel.transform.parent.gameObject.SetActive(false);
			earlyAccessLabel.transform.parent.gameObject.SetActive(true);
			earlyAccessPrice.text = nextDict["commandPoints"].ToString();

			// The early-access button is only clickable within ten levels of the requirement. At
			// level 12, a requirement of 15 gives a gap of 3 and enables it; 25 gives 13 and
			// disables it.
			cashButtonState = nextDict["playerLevel"] - playerLevel <= 10f;
		}

		// Cleared so the row is rebuilt only when startInit is set again.
		startInit = false;
	}
}
