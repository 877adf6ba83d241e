/*
 * Shows one hero's saved state on a selectable button: rank and progress, health, a refill timer,
 * a locked look and a bouncing marker for new gear. SetData stores the entry, sets the hero and
 * clears initHeroButton. The next Update then waits until the LevelManager reports it has loaded,
 * reads the encrypted prefs keyed by the lower-cased hero name, and fills the widgets a single
 * time. Flip and Reset only change the sign of the x scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HeroButton : MonoBehaviour 
{
	/// <summary>
	/// Lower-cased, this prefixes every pref key read below and names the avatar sprite and the
	/// localization key.
	/// </summary>
	public Hero.Name heroName;
	public int availableAt;

	public UISprite avatar;
	public UILabel nameLabel;
	public UILabel hpLabel;
	public UISprite hpBar;
	public UILabel rankLabel;
	public UISprite rankBar;
	public UISprite rankBack;
	public UILabel timerLabel;

	public GameObject newItem;

	private bool _isNew;

	private bool _isAvailable;
	/// <summary>
	/// Setting this also tints every listed widget: white when true, the grey colorOff when false.
	/// The getter only returns the stored flag.
	/// </summary>
	public bool isAvailable {
		get {
			return _isAvailable;
		}
		set {
			_isAvailable = value;

			Color32 colorOff = new Color32(90, 90, 90, 255);
			if (value) {
				rankLabel.color = Color.white;
				rankBar.color = Color.white;
				rankBack.color = Color.white;
				hpBar.color = Color.white;
				hpLabel.color = Color.white;
				nameLabel.color = Color.white;
				avatar.color = Color.white;
			} else {
				rankLabel.color = colorOff;
				rankBar.color = colorOff;
				rankBack.color = colorOff;
				hpBar.color = colorOff;
				hpLabel.color = colorOff;
				nameLabel.color = colorOff;
				avatar.color = colorOff;
			}
		}
	}

	/// <summary>
	/// Update does its work only while this is false. SetData clears it so the next frame redraws
	/// the button once.
	/// </summary>
	public bool initHeroButton = false;

	private LevelManager LM;

	void Awake() {
		LM = LevelManager.Instance;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () 
	{
		// No prefs are read until the LevelManager fetched in Awake reports it has loaded, so the
		// first frames after enabling draw nothing.
		if (LM.LMLoaded == false)
			return;

		if (initHeroButton == true)
			return;

		// Missing prefs default to rank 1, no experience, zero HP and HP rank 1.
		int playerRank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_rank", 1);
		int playerExp = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_exp", 0);
		int playerHP = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_hp", 0);
		int hpRank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_hp_rank", 1);
		float experience = Hero.GetExperienceByRank(playerRank);
		float nextRankExperience;

		// Rank 50 is the cap here. With no higher threshold, the next-rank value is set equal to
		// the current one.
		if (playerRank >= 50)
		{
			nextRankExperience = experience;
		}
		else
		{
			nextRankExperience = Hero.GetExperienceByRank(playerRank + 1);
		}
				
		rankLabel.text = playerRank.ToString();
		// At the cap the bar is full, which also avoids a zero denominator. Otherwise the fill is
		// the progress between thresholds: for thresholds 100 and 250 and 175 experience,
		// (175-100)/(250-100) = 0.5.
		rankBar.fillAmount = playerRank >= 50 ? 1 : (playerExp - experience) / (nextRankExperience - experience);

		Dictionary<string, float> heroParams = Hero.GetHeroHealth(hpRank, heroName);
		float healthMax = heroParams["health"];

		hpLabel.text = playerHP.ToString();
		// healthMax is a float, so this is not integer division: 50 HP of 200 gives 0.25.
		hpBar.fillAmount = playerHP / healthMax;

		// The timer label shows only while health is below the maximum for the hero's HP rank.
		if (playerHP < healthMax)
		{
			timerLabel.gameObject.SetActive(true);
		}
		else
		{
			timerLabel.gameObject.SetActive(false);
		}

		// Lock state comes from the "<hero>Unlocked" pref. New-gear checks below run only for unlocked
		// heroes.
		isAvailable = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "Unlocked", 0) > 0;

		if (isAvailable)
		{
			// Each listed hero's marker is lit when any of its weapons, or the hero itself, has
			// its "New" pref set to 1. Other heroes leave _isNew as it was.
			switch (heroName)
			{
			case Hero.Name.BOB:
				_isNew = EncryptedPlayerPrefs.GetInt(Weapon.Name.RIFLE.ToString().ToLower() + "New", 0) == 1
					|| EncryptedPlayerPrefs.GetInt(Weapon.Name.MOSSBERG.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.SHOTGUN.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.M16.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.AK74.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "New", 0) == 1;
				break;
			case Hero.Name.HUNTER:
				_isNew = EncryptedPlayerPrefs.GetInt(Weapon.Name.BOW.ToString().ToLower() + "New", 0) == 1
					|| EncryptedPlayerPrefs.GetInt(Weapon.Name.ADVANCED_BOW.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.CROSSBOW.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.ADVANCED_CROSSBOW.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.AUTOCROSSBOW.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "New", 0) == 1;
				break;
			case Hero.Name.CRASHGIRL:
				_isNew = EncryptedPlayerPrefs.GetInt(Weapon.Name.KNIFE_MELEE.ToString().ToLower() + "New", 0) == 1
					|| EncryptedPlayerPrefs.GetInt(Weapon.Name.CHAINSAW.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.KATANA.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.KNIFE_RANGE.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.SHURIKEN.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(Weapon.Name.AXE.ToString().ToLower() + "New", 0) == 1
						|| EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "New", 0) == 1;
				break;
			default:
				break;
			}

			if (_isNew)
			{
				newItem.SetActive(true);
				// The marker bobs to local y 40 and back every half second until it is cancelled.
				LeanTween.moveLocalY(newItem, 40, 0.5f).setLoopPingPong();
			}
			else
			{
				newItem.SetActive(false);
				// Only a running tween is cancelled, so a hidden marker stops moving.
				if (LeanTween.isTweening(newItem))
				{
					LeanTween.cancel (newItem);
				}
			}
		}

		initHeroButton = true;
	}

	// The entry this button was last given by SetData.
	public object mData;

	/// <summary>
	/// Keeps the entry and shows the hero it names: avatar and name at once, rank and HP on the
	/// next Update.
	/// </summary>
	public System.Collections.IEnumerator SetData(object entry) {
		mData = entry;
		// The entry must be a string spelled as a Hero.Name member, or Enum.Parse throws.
		heroName = (Hero.Name)Enum.Parse(typeof(Hero.Name), (string)entry);
		avatar.spriteName = heroName.ToString().ToLower();
		nameLabel.text = Localization.Get(heroName.ToString().ToLower());
		initHeroButton = false;
		// The coroutine ends on its first step, so nothing waits between the assignments.
		yield break;
	}

	// Turns the button over: mirrors it.
	public void Flip() {
		// Using the negative absolute value makes Flip repeatable: calling it twice still leaves
		// the button mirrored.
		transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
	}

	// Turns the button back.
	public void Reset() {
		// Restores a positive x without touching y or z, so it undoes Flip and changes nothing on
		// an unflipped button.
		transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
	}
}
