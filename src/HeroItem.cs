/*
 * Fills one hero's slot in the end-of-level popup with its rank, the experience gained and its
 * health, once per initHeroItem reset. Update takes the hero's figures from the Hero component or,
 * for a living hero with zero HP, from the encrypted prefs. It then adds the experience earned
 * this level, and on a rank-up it lights levelUpGo and adds a gold bonus to the GameEndPopup
 * totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This script control the game hero item, the item that represents
/// one of the player's heroes.
/// </summary>
public class HeroItem : MonoBehaviour
{
	public GameEndPopup gameEndPopup;

	public Hero.Name heroName;
	public int order;
	public Hero heroParams;
	private int rank;
	private float exp;
	private float hp;
	private int hpRank;

	public UILabel rankLabel;
	public UISprite rankBar;
	public UILabel hpLabel;
	public UISprite hpBar;
	public NumberLabel expLabel;

	public UISprite crossSprite;
	public UISprite avatarSprite;
	public UISprite ringSprite;
	public UISprite plankSprite;
	public UILabel nameLabel;

	public GameObject levelUpGo;

	public int earnedExp;

    public bool initHeroItem = false;

    private bool _heroDeadState = false;

    /// <summary>
    /// Setting true greys the avatar, ring and plank, turns the name black and shows the cross.
    /// Setting false restores white sprites and the brown name colour and hides the cross.
    /// </summary>
    private bool heroDeadState {
        get { return _heroDeadState; }
        set {
            if (value) {
                nameLabel.color = Color.black;
                avatarSprite.color = new Color32(88, 88, 88, 255);
                ringSprite.color = new Color32(88, 88, 88, 255);
                plankSprite.color = new Color32(88,88,88,255);
                crossSprite.gameObject.SetActive(true);
            } else {
                avatarSprite.color = Color.white;
                ringSprite.color = Color.white;
                plankSprite.color = Color.white;
                crossSprite.gameObject.SetActive(false);
                nameLabel.color = new Color32(104, 50, 12, 255);
            }        
        }
    }


	void Start()
	{

	}

	void Update()
	{
        if (initHeroItem == true) {
            return;
        }
        // A living hero with zero HP falls back to the saved prefs. Any other hero uses its Hero
        // component's values, so a dead hero keeps its zero.
        if (heroParams._hp == 0 && !heroParams.isDead) {
            rank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_rank", 1);
            exp = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_exp", 0);
            hp = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_hp", 0);
            hpRank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_hp_rank", 1);
        } else {
            rank = heroParams._rank;
            exp = heroParams._exp;
            hp = heroParams._hp;
            hpRank = heroParams._hpRank;
        }

		float experience;

        if (rank >= 50) {
            experience = Hero.GetExperienceByRank(rank);
        } else {
            experience = Hero.GetExperienceByRank(rank);
        }

		float nextRankExperience;

        if (rank >= 50) {
            nextRankExperience = experience;
		} else {
			nextRankExperience = Hero.GetExperienceByRank(rank + 1);
		}

		Dictionary<string, float> healthParams = Hero.GetHeroHealth(hpRank, heroName);
		float healthMax = healthParams["health"];

		heroDeadState = heroParams.isDead;

		float expToAdd;

        // A won level grants all of currentExp, otherwise a tenth: 250 becomes 25. earnedExp keeps
        // the truncated whole number.
        if (gameEndPopup.mgs.isLevelWon) {
            expToAdd = heroParams.currentExp;
        } else {
            expToAdd = heroParams.currentExp * 10 / 100;
        }
        exp += expToAdd;
		earnedExp = (int)expToAdd;

		rankLabel.text = rank.ToString();

		float percentValue;

		// The rank is recomputed from the total that includes this level's gain, so comparing it
		// with the stored rank detects a level-up.
		int currentRank = Hero.GetRankByExperience(exp);

		if (currentRank > rank)
		{
			levelUpGo.SetActive(true);
			rankLabel.text = currentRank.ToString();
			// The bar shows the progress within the new rank.
			experience = Hero.GetExperienceByRank(currentRank);
			nextRankExperience = Hero.GetExperienceByRank(currentRank + 1);
			// The bonus is 100 gold per new rank number, so reaching rank 4 adds 400 to both
			// totals. The init flag keeps it from being added again.
			gameEndPopup.totalGoldResult += currentRank * 100;
			gameEndPopup.levelUpResult += currentRank * 100;
		}
		else
		{
			levelUpGo.SetActive(false);
		}

		percentValue = (exp - experience) / (nextRankExperience - experience);
		// A ratio above 1 is brought down by one, so 1.3 shows as 0.3.
		percentValue = percentValue > 1 ? percentValue - 1 : percentValue;
		// A rank of 50 or more shows a full bar.
		rankBar.fillAmount = currentRank < 50 ? percentValue : 1;

		hpLabel.text = hp.ToString();
		// This is float division: 50 of 200 gives 0.25.
		hpBar.fillAmount = hp / healthMax;

		// Set last, so the popup values and bars are computed only once for each item.
		initHeroItem = true;
	}
}
