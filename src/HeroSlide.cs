/*
 * Shows one hero's rank, experience progress and health in a map slide, and lets the player spend
 * gold to restore that hero's health. The values come from encrypted player prefs and are loaded
 * and drawn once in Update, until initHeroSlide is cleared again. A restore click writes full
 * health and new gold, then clears this flag and the refresh flags of the hero popup and every
 * HeroButton, so each redraws from the prefs on its next Update. The two bool properties only
 * change visuals and the restore button's clickability.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HeroSlide : MonoBehaviour
{
	#region params
	public SliderPage sliderPage;
	public Hero.Name heroName;
    public int order;
	/// <summary>
	/// Rank, exp, hp and hpRank are cached from prefs in Update and reused by OnHeroHpRestoreClick,
	/// so a restore click prices against the last loaded values.
	/// </summary>
	int rank;
	int exp;
	int hp;
	int hpRank;
	public UISprite bgSprite;
    public UISprite bg2Sprite;
    public UILabel rankLabel;
	public UISprite rankBar;
	public UILabel hpLabel;
	public UISprite hpBar;
	public UILabel restorePriceLabel;
	public UILabel hpRestoreLabel;
    public UILabel timerLabel;
	/// <summary>
	/// While true, Update skips all work; set it to false to force one reload and redraw on the
	/// next frame.
	/// </summary>
	public bool initHeroSlide;
    Color32 lightGold = new Color32(253, 194, 106, 255);
	Color32 darkGold = new Color32(129, 102, 44, 255);
    Color32 disabledGold = new Color32(195, 174, 133, 255);
    bool _restoreButtonState;
    /// <summary>
    /// The setter enables or disables the Collider on the restore label's parent button and greys
    /// it out or restores its colours, so a disabled button stops taking clicks.
    /// </summary>
    bool restoreButtonState
    {
        get
        {
            return _restoreButtonState;
        }
        set
        {
            _restoreButtonState = value;
            if(value)
            {
                hpRestoreLabel.transform.parent.GetComponent<Collider>().enabled = true;
                hpRestoreLabel.transform.parent.GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                hpRestoreLabel.color = darkGold;
                restorePriceLabel.color = lightGold;
            }
            else
            {
                hpRestoreLabel.transform.parent.GetComponent<Collider>().enabled = false;
                hpRestoreLabel.transform.parent.GetComponent<UISprite>().color = Color.grey;
                restorePriceLabel.color = disabledGold;
                hpRestoreLabel.color = disabledGold;
            }
        }
    }
    bool _heroActiveState;
    /// <summary>
    /// True enlarges the slide to 105% and tints its backgrounds green; false restores unit scale
    /// and brown backgrounds.
    /// </summary>
    public bool heroActiveState
    {
        get
        {
            return _heroActiveState;
        }
        set
        {
            _heroActiveState = value;

            if (value)
            {
                transform.localScale = new Vector3(1.05f, 1.05f, 1.05f);
                bgSprite.color = new Color32(57, 174, 0, 255);
                bg2Sprite.color = new Color32(180, 197, 169, 255);
            }
            else
            {
                transform.localScale = Vector3.one;
                bgSprite.color = new Color32(160, 108, 53, 255);
                bg2Sprite.color = new Color32(233, 226, 208, 255);
            }
        }
    }
    #endregion

    #region system methods

    void Start()
    {
    }

    void Update()
    {
        if (initHeroSlide)
        {
            return;
        }

        // Pref keys follow hero-name lowercase, separator, "_" and the field, separator; keep
        // them identical to where they are written.
        rank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + LevelManager.STORY_SEPARATOR + "_rank" + LevelManager.STORY_SEPARATOR + "", 1);
        exp = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + LevelManager.STORY_SEPARATOR + "_exp" + LevelManager.STORY_SEPARATOR + "", 0);
        hp = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + LevelManager.STORY_SEPARATOR + "_hp" + LevelManager.STORY_SEPARATOR + "", 0);
        hpRank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + LevelManager.STORY_SEPARATOR + "_hp_rank" + LevelManager.STORY_SEPARATOR + "", 1);

        float thisRankExp = Hero.GetExperienceByRank(rank);
        // At rank 50 or above the next-rank experience is the current one, and the bar is set to
        // full below, so the span is never divided by zero.
        float nextRankExp = (rank < 50 ? Hero.GetExperienceByRank(rank + 1) : thisRankExp);

        Dictionary<string, float> heroHealthSet = Hero.GetHeroHealth(hpRank, heroName);
        float maxHp = heroHealthSet["hp"];

        rankLabel.text = rank.ToString();
        // Fraction of the way through the current rank, e.g. thisRankExp 100, nextRankExp 200, exp
        // 150 gives 0.5.
        rankBar.fillAmount = rank < 50 ? (exp - thisRankExp) / (nextRankExp - thisRankExp) : 1;
        hpLabel.text = hp.ToString();
        hpBar.fillAmount = hp / maxHp;
        // The price scales with the missing share of health, truncated by the int cast: a full
        // price of 100 with hp 30 of 120 gives 100 × 0.75 = 75.
        int restorePrice = (int)(heroHealthSet["hpRestorePrice"] * (1.0f - (hp / heroHealthSet["hp"])));
        restorePriceLabel.text = restorePrice.ToString();
        // Restore is disabled only when hp equals the maximum exactly; any other value, even one
        // above the maximum, keeps it enabled.
        if (maxHp == hp)
        {
            restoreButtonState = false;
        }
        else
        {
            restoreButtonState = true;
        }

        initHeroSlide = true;
    }

    /// <summary>
    /// Repeats the price calculation from Update using the cached hp and hpRank; with too little
    /// gold it opens the buy-gold message popup instead.
    /// </summary>
    public void OnHeroHpRestoreClick()
    {
        Dictionary<string, float> heroHealthSet = Hero.GetHeroHealth(hpRank, heroName);
        int gold = EncryptedPlayerPrefs.GetInt(LevelManager.GOLD_PP, 0);
        float percent = 1.0f - (hp / heroHealthSet["hp"]);
        int renewPrice = (int)(heroHealthSet["hpRestorePrice"] * percent);
        if (renewPrice <= gold)
        {
            gold -= renewPrice;

            EncryptedPlayerPrefs.SetInt(LevelManager.GOLD_PP, gold);
            LevelManager.Instance.mapUiElms._goldLabel.setNumberTo(gold, 10, string.Empty, false);
            EncryptedPlayerPrefs.SetInt(heroName.ToString().ToLower() + LevelManager.STORY_SEPARATOR + "_hp" + LevelManager.STORY_SEPARATOR + "", (int)heroHealthSet["hp"]);
            timerLabel.text = string.Empty;
            // Clearing these flags makes this slide, the hero popup and the hero buttons reread
            // the new hp and gold on their next Update.
            initHeroSlide = false;            

            LevelManager.Instance.popupContainer.heroPopup.initHeroesParams = false;
            LevelManager.Instance.popupContainer.heroPopup.initHpParams = false;

            HeroButton[] hBtns = FindObjectsOfType<HeroButton>();
            foreach (HeroButton hb in hBtns)
            {
                hb.initHeroButton = false;
            }
        }
        else
        {
            LevelManager.Instance.popupContainer.messagePopup.message.text = Localization.Get("Buy_Gold_Notice");
            LevelManager.Instance.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;

            LevelManager.Instance.popupContainer.messagePopup.show = true;
        }
    }
    #endregion

    #region logic methods
    #endregion

    #region custom methods
    #endregion
}
