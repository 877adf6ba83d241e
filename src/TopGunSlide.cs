/*
 * Shows a comparison between an offered weapon at rank 5 and the weapon the selected hero
 * currently uses, and handles buying that offer for cash. Update does its work only on a frame
 * where startInit is set. It reads the saved hero, fills the range panel (and, for CRASHGIRL, the
 * melee panel), sets price texts and button states from EncryptedPlayerPrefs, repositions the
 * grid, then clears the flag. OnBuyGunClick charges cash, writes purchase flags and sets startInit
 * so the next frame redraws. It reads activeHero, so Update must have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TopGunSlide : MonoBehaviour
{
	public UISprite rangeWeaponPic;

	public UISprite currentRangeWeaponPic;

	public UISprite meleeWeaponPic;

	public UISprite currentMeleeWeaponPic;

	public UILabel rangeRankLabel;

	public UILabel currentRangeRankLabel;

	public UILabel meleeRankLabel;

	public UILabel currentMeleeRankLabel;

	public UILabel rangeDamageLabel;

	public UILabel currentRangeDamageLabel;

	public UILabel meleeDamageLabel;

	public UILabel currentMeleeDamageLabel;

	public UILabel rangeCritLabel;

	public UILabel currentRangeCritLabel;

	public UILabel meleeCritLabel;

	public UILabel currentMeleeCritLabel;

	public UILabel rangeCashPrice;

	public UILabel rangeCashLabel;

	public UILabel meleeCashPrice;

	public UILabel meleeCashLabel;

	public UISprite currentRangeStars;

	public UISprite currentMeleeStars;

	public UILabel availableAtRange;

	public UILabel availableAtMelee;

	/// <summary>
	/// Set by Update from the saved selection; ShowRangeWeapon, ShowRangeOffer and OnBuyGunClick
	/// build their prefs keys from it.
	/// </summary>
	private Hero.Name activeHero;

	/// <summary>
	/// One-shot refresh request: Update redraws once and clears it, and OnBuyGunClick sets it again
	/// after a purchase.
	/// </summary>
	public bool startInit;

	/// <summary>
	/// Used for the price text of an enabled button; darkGreen is used for its label, and
	/// disabledGreen for both when disabled.
	/// </summary>
	private Color32 lightGreen = new Color32(215, 239, 169, byte.MaxValue);

	private Color32 darkGreen = new Color32(44, 215, 39, byte.MaxValue);

	private Color32 disabledGreen = new Color32(137, 152, 107, byte.MaxValue);

	private bool _rangeCashButtonState;

	private bool _meleeCashButtonState;

	/// <summary>
	/// The setter also restyles the button. It toggles the Collider on the price label's parent, so
	/// a disabled button cannot be clicked. That parent must carry both a Collider and a UISprite.
	/// </summary>
	private bool rangeCashButtonState
	{
		get
		{
			return this._rangeCashButtonState;
		}
		set
		{
			this._rangeCashButtonState = value;
			Transform button = this.rangeCashPrice.transform.parent;
			if (value)
			{
				button.GetComponent<Collider>().enabled = true;
				this.rangeCashPrice.color = this.lightGreen;
				button.GetComponent<UISprite>().color = Color.white;
				this.rangeCashLabel.color = this.darkGreen;
			}
			else
			{
				button.GetComponent<Collider>().enabled = false;
				this.rangeCashPrice.color = this.disabledGreen;
				button.GetComponent<UISprite>().color = Color.grey;
				this.rangeCashLabel.color = this.disabledGreen;
			}
		}
	}

	private bool meleeCashButtonState
	{
		get
		{
			return this._meleeCashButtonState;
		}
		set
		{
			this._meleeCashButtonState = value;
			Transform button = this.meleeCashPrice.transform.parent;
			if (value)
			{
				button.GetComponent<Collider>().enabled = true;
				this.meleeCashPrice.color = this.lightGreen;
				button.GetComponent<UISprite>().color = Color.white;
				this.meleeCashLabel.color = this.darkGreen;
			}
			else
			{
				button.GetComponent<Collider>().enabled = false;
				this.meleeCashPrice.color = this.disabledGreen;
				button.GetComponent<UISprite>().color = Color.grey;
				this.meleeCashLabel.color = this.disabledGreen;
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Without the flag nothing runs, so the panel is rebuilt only when a refresh is requested,
		// not every frame.
		if (!this.startInit)
		{
			return;
		}
		string defaultHero = Hero.Name.BOB.ToString().ToLower();
		// The name is stored in lowercase and upper-cased here to match the enum member;
		// Enum.Parse throws if the stored text names no member.
		this.activeHero = (Hero.Name)Enum.Parse(typeof(Hero.Name), EncryptedPlayerPrefs.GetString("SELECTED_HERO", defaultHero).ToUpper());
		// A value of 1 marks the first offer as still unclaimed. It selects the localized price
		// text and a price of 0 in OnBuyGunClick, and is set to 0 after a purchase.
		int showRange = EncryptedPlayerPrefs.GetInt("SHOWWEAPON_RANGE", 1);
		int showMelee = EncryptedPlayerPrefs.GetInt("SHOWWEAPON_MELEE", 1);
		switch (this.activeHero)
		{
		case Hero.Name.BOB:
			// BOB and HUNTER get only a range offer; ShowRangeOffer hides the melee panel for
			// them.
			this.ShowRangeWeapon(Weapon.Name.AK74, "_weapon", Weapon.Name.RIFLE);
			this.ShowRangeOffer(showRange);
			break;
		case Hero.Name.HUNTER:
			this.ShowRangeWeapon(Weapon.Name.AUTOCROSSBOW, "_weapon", Weapon.Name.BOW);
			this.ShowRangeOffer(showRange);
			break;
		case Hero.Name.CRASHGIRL:
		{
			this.ShowRangeWeapon(Weapon.Name.AXE, "_range_weapon", Weapon.Name.KNIFE_RANGE);
			// For CRASHGIRL the range panel's SpringPosition is switched on, if one is present.
			SpringPosition springPosition = this.rangeWeaponPic.transform.parent.GetComponent<SpringPosition>();
			if (springPosition != null)
			{
				springPosition.enabled = true;
			}
			this.meleeWeaponPic.transform.parent.gameObject.SetActive(true);
			string meleeWeapon = Weapon.Name.KATANA.ToString().ToLower();
			this.meleeWeaponPic.spriteName = meleeWeapon;
			// The offered weapon is always shown at rank 5, and its stats are looked up at that
			// rank.
			this.meleeRankLabel.text = string.Format(Localization.Get("0000_"), 5);
			Dictionary<string, float> meleeParameters = Hero.GetWeaponParameters(meleeWeapon, 5);
			this.meleeDamageLabel.text = meleeParameters["damage"].ToString();
			this.meleeCritLabel.text = meleeParameters["crit"].ToString() + "%";
			// Current melee skin comes from "<hero>_melee_weapon" and falls back to the lowercased
			// KNIFE_MELEE name.
			string currentMeleeSkin = EncryptedPlayerPrefs.GetString(this.activeHero.ToString().ToLower() + "_melee_weapon", Weapon.Name.KNIFE_MELEE.ToString().ToLower());
			this.currentMeleeWeaponPic.spriteName = currentMeleeSkin;
			int currentMeleeLevel = EncryptedPlayerPrefs.GetInt(currentMeleeSkin + "_rank", 1);
			this.currentMeleeRankLabel.text = string.Format(Localization.Get("0000_"), currentMeleeLevel);
			// Star fill is rank over 5, so rank 3 gives 0.6 and rank 5 fills fully.
			this.currentMeleeStars.fillAmount = currentMeleeLevel / 5f;
			Dictionary<string, float> currentMeleeParameters = Hero.GetWeaponParameters(currentMeleeSkin, currentMeleeLevel);
			this.currentMeleeDamageLabel.text = currentMeleeParameters["damage"].ToString();
			this.currentMeleeCritLabel.text = currentMeleeParameters["crit"].ToString() + "%";
			if (showRange == 1)
			{
				this.rangeCashPrice.text = Localization.Get("KM_TOPGUN_SLID_PRICE_CASH");
			}
			else
			{
				this.rangeCashPrice.text = "CRASHGIRL_RANGE_PRICE";
			}
			if (showMelee == 1)
			{
				this.meleeCashPrice.text = Localization.Get("KM_TOPGUN_SLID_PRICE_CASH");
			}
			else
			{
				this.meleeCashPrice.text = "MELEE_PRICE";
			}
			// Past level 9 the "available at" notes are hidden for both panels.
			if (LevelManager.Instance.currentLevel > 9)
			{
				this.availableAtRange.transform.parent.gameObject.SetActive(false);
				this.availableAtMelee.transform.parent.gameObject.SetActive(false);
			}
			int preloadRange = EncryptedPlayerPrefs.GetInt(this.activeHero.ToString().ToLower() + "_levelFinish", 0);
			// The button stays enabled until the preload key holds 1, which OnBuyGunClick writes
			// on purchase. The melee button uses the separate "_stats" key.
			this.rangeCashButtonState = preloadRange != 1;
			int preloadMelee = EncryptedPlayerPrefs.GetInt(this.activeHero.ToString().ToLower() + "_stats", 0);
			this.meleeCashButtonState = preloadMelee != 1;
			break;
		}
		}
		// Repositioning after a panel was shown or hidden lets the grid close the gap.
		base.GetComponentInChildren<UIGrid>().Reposition();
		this.startInit = false;
	}

	/// <summary>
	/// Fills the left side with the offer at rank 5. The right side shows the skin saved under hero
	/// name plus skinKey, or defaultSkin if none is saved, at its saved "_rank" value (default 1).
	/// </summary>
	private void ShowRangeWeapon(Weapon.Name weaponName, string skinKey, Weapon.Name defaultSkin)
	{
		string weapon = weaponName.ToString().ToLower();
		this.rangeWeaponPic.spriteName = weapon;
		this.rangeRankLabel.text = string.Format(Localization.Get("0000_"), 5);
		Dictionary<string, float> weaponParameters = Hero.GetWeaponParameters(weapon, 5);
		this.rangeDamageLabel.text = weaponParameters["damage"].ToString();
		this.rangeCritLabel.text = weaponParameters["crit"].ToString() + "%";
		string currentSkin = EncryptedPlayerPrefs.GetString(this.activeHero.ToString().ToLower() + skinKey, defaultSkin.ToString().ToLower());
		this.currentRangeWeaponPic.spriteName = currentSkin;
		int currentLevel = EncryptedPlayerPrefs.GetInt(currentSkin + "_rank", 1);
		this.currentRangeRankLabel.text = string.Format(Localization.Get("0000_"), currentLevel);
		this.currentRangeStars.fillAmount = currentLevel / 5f;
		Dictionary<string, float> currentParameters = Hero.GetWeaponParameters(currentSkin, currentLevel);
		this.currentRangeDamageLabel.text = currentParameters["damage"].ToString();
		this.currentRangeCritLabel.text = currentParameters["crit"].ToString() + "%";
	}

	/// <summary>
	/// Sets up the range-only offer: it hides the melee panel, sets the price text from the
	/// first-offer flag and enables the button unless "_levelFinish" is 1.
	/// </summary>
	private void ShowRangeOffer(int showRange)
	{
		if (LevelManager.Instance.currentLevel > 9)
		{
			this.availableAtRange.transform.parent.gameObject.SetActive(false);
		}
		this.meleeWeaponPic.transform.parent.gameObject.SetActive(false);
		if (showRange == 1)
		{
			this.rangeCashPrice.text = Localization.Get("KM_TOPGUN_SLID_PRICE_CASH");
		}
		else
		{
			this.rangeCashPrice.text = "RANGE_PRICE";
		}
		int preloadRange = EncryptedPlayerPrefs.GetInt(this.activeHero.ToString().ToLower() + "_levelFinish", 0);
		this.rangeCashButtonState = preloadRange != 1;
	}

	public void OnBuyGunClick()
	{
		LevelManager.Instance.PlaySingleShot(LevelManager.Instance.mapLevelData.buttonClick);
		int showRange = EncryptedPlayerPrefs.GetInt("SHOWWEAPON_RANGE", 1);
		int showMelee = EncryptedPlayerPrefs.GetInt("SHOWWEAPON_MELEE", 1);
		// The button is identified by its parent GameObject's name, "RANGE_BUTTON" or
		// "MELEE_BUTTON".
		string buttonName = UIButton.current.transform.parent.gameObject.name;
		// Price is 0 while the first-offer flag is 1. Otherwise it is 30, or for CRASHGIRL 20 for
		// range and 10 for melee; for example, CRASHGIRL melee with showMelee 0 costs 10.
		int price = (showRange == 1) ? 0 : 30;
		string preloadKey = this.activeHero.ToString().ToLower() + "_levelFinish";
		if (this.activeHero == Hero.Name.CRASHGIRL)
		{
			if (buttonName == "RANGE_BUTTON")
			{
				price = (showRange == 1) ? 0 : 20;
			}
			else
			{
				price = (showMelee == 1) ? 0 : 10;
				preloadKey = this.activeHero.ToString().ToLower() + "_stats";
			}
		}
		int cash = EncryptedPlayerPrefs.GetInt("cash", 0);
		// With too little cash a buy-cash popup opens and nothing is written or charged.
		if (cash < price)
		{
			LevelManager.Instance.popupContainer.messagePopup.message.text = Localization.Get("MAP_MESSAGE_BUY_POINTCASH");
			LevelManager.Instance.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;
			LevelManager.Instance.popupContainer.messagePopup.show = true;
			return;
		}
		cash -= price;
		EncryptedPlayerPrefs.SetInt("cash", cash);
		// Updates the map's cash counter to the new balance.
		LevelManager.Instance.mapUiElms._cashLabel.setNumberTo(cash, 10, string.Empty, false);
		// Only the flag matching the clicked button is cleared, so the other offer keeps its own
		// first-offer state.
		if (showRange == 1 && buttonName == "RANGE_BUTTON")
		{
			EncryptedPlayerPrefs.SetInt("SHOWWEAPON_RANGE", 0);
		}
		if (showMelee == 1 && buttonName == "MELEE_BUTTON")
		{
			EncryptedPlayerPrefs.SetInt("SHOWWEAPON_MELEE", 0);
		}
		// Marks this offer bought, so the refresh triggered next disables its button.
		EncryptedPlayerPrefs.SetInt(preloadKey, 1);
		this.startInit = true;
	}
}
