/*
 * Drives a hero detail popup on the map screen and keeps three heroes' hit points regenerating
 * against the real clock. Click handlers pick a hero, spend gold or cash held in
 * EncryptedPlayerPrefs, write new ranks, weapons or hp, and then clear one of the init flags.
 * Update notices the cleared flag on the next frame and rebuilds that part of the popup from the
 * stored values. Opening a page goes through a loading popup, then InitHeroPopup after 0.25 s,
 * then ShowPopup 0.75 s after Update runs the reset stage. Health recovery compares each hero's
 * stored restore time with DateTime.Now, writes the recovered hp back, and flags hero buttons and
 * slider pages to redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HeroPopup : MonoBehaviour
{

    /// <summary>
    /// The hero whose page is open, or Hero.Name.NONE after the close button. RecoverHeroHealth
    /// checks it to decide whether the open page's timer label and hp section need refreshing.
    /// </summary>
    public Hero.Name heroName;
    public LevelManager LM;
    /// <summary>
    /// Records, per hero, whether RecoverHeroHealth has done its first immediate write since this
    /// component was created. Only these three heroes are keys, so indexing it with any other name
    /// would throw KeyNotFoundException.
    /// </summary>
    private Dictionary<Hero.Name, bool> recoverStarted = new Dictionary<Hero.Name, bool> { { Hero.Name.BOB, false }, { Hero.Name.HUNTER, false }, { Hero.Name.CRASHGIRL, false } };
    /// <summary>
    /// Cached copies of one hero's stored hp rank, hp, restore time string and health table, filled
    /// by the HP RESTORE stage of Update. The Timer field holds the whole-second Time.time of that
    /// hero's last periodic write in RecoverHeroHealth and starts at 0. The HUNTER and CRASHGIRL
    /// groups below follow the same layout.
    /// </summary>
    private int bobHpRank;
    private int bobHp;
    private int bobTimer;
    private string bobHpRestoreTime;
    private Dictionary<string, float> bobHpParams;
    private int hunterHpRank;
    private int hunterHp;
    private int hunterTimer;
    private string hunterHpRestoreTime;
    private Dictionary<string, float> hunterHpParams;
    private int crashgirlHpRank;
    private int crashgirlHp;
    private int crashgirlTimer;
    private string crashgirlHpRestoreTime;
    private Dictionary<string, float> crashgirlHpParams;
    /// <summary>
    /// True when the value stored under "RemoveAds" is 1. In that case the first recovery pass for
    /// each hero writes the full max hp, whatever time has passed.
    /// </summary>
    private bool unlimitedHp;

    #region HERO PARAMETERS
    public UIScrollView scrollView;
    public List<WeaponUpgrade> weapons = new List<WeaponUpgrade>();
    public List<WeaponButton> weaponButtons = new List<WeaponButton>();
    public UILabel nameLabel;
    public UISprite avatar, avatarWeapons;
    public UILabel hpLabel;
    public UISprite hpBar;
    public UILabel rankLabel;
    public UISprite rankBar;
    public UILabel hpNextValueLabel;
    public UILabel hpRankLabel;
    public UILabel hpValueLabel;
    public UILabel killsLabel;
    public UILabel curDmgLabel;
    public UILabel curCritLabel;
    public UILabel aboutHeroLabel;
    public UILabel upgradeHpPriceLabel;
    public UILabel hpRestoreLabel;
    public UILabel hpRestorePriceLabel;
    public UILabel availableAt;
    public GameObject newHpRankItem;
    public UILabel timerLabel;
    //Slider timers
    public UILabel bobTimerLabel, hunterTimerLabel, crashgirlTimerLabel;
    public UILabel bobSlideTimerLabel, hunterSlideTimerLabel, crashgirlSlideTimerLabel;

    /// <summary>
    /// Account rank of the current hero, read from "&lt;hero&gt;_rank" (default 1) when a page is
    /// opened. It drives the experience bar and caps the hp rank that can be bought: the hp upgrade
    /// is offered only while rank is above hpRank.
    /// </summary>
    public int rank;
    public int hpRank;
    public int exp;
    public int hp;
    public int kills;
    /// <summary>
    /// Set by the handlers. It is cleared when a page opens from a hero button, set to the weapon
    /// just upgraded or equipped, or set to the weapon passed to InvokeHeroPageClick.
    /// </summary>
    public string lastViewedWeapon;
    /// <summary>
    /// True only when the page was opened through OnHeroPageClick. Upgrades, equips and
    /// InvokeHeroPageClick set it to false.
    /// </summary>
    public bool doSpring;
    #endregion

    /// <summary>
    /// Staged init flags. While initHeroUpgrade is false, Update redraws the rank and weapon
    /// section. The hp section runs only after that stage has set initHeroUpgrade to true and while
    /// initHpParams is false. The restore data for all three heroes reloads while initHeroesParams
    /// is false. Each stage sets its flag back to true, so its work runs once per reset.
    /// </summary>
    private bool initHeroUpgrade;
    public bool initHeroesParams;
    public bool initHpParams;
    /// <summary>
    /// Set when a page is requested. Once the weapon stage runs with it set, Update schedules
    /// ShowPopup, which clears it; closing the page clears it too.
    /// </summary>
    private bool showPopup;

    #region COLORS
    /// <summary>
    /// disabledGold and disabledGreen hold the same grey value.
    /// </summary>
    private Color32 //hp & price
        lightGold = new Color32(255, 230, 60, 255), darkGold = new Color32(243, 155, 18, 255), disabledGold = new Color32(147, 150, 155, 255),
        lightGreen = new Color32(35, 255, 65, 255), darkGreen = new Color32(62, 200, 32, 255), disabledGreen = new Color32(147, 150, 155, 255);
    #endregion

    /// <summary>
    /// The restore button is the parent object of hpRestoreLabel. Turning its Collider off stops it
    /// from receiving clicks, and the sprite and both labels turn grey to match. Setting it to true
    /// restores white and gold.
    /// </summary>
    private bool restoreButtonState
    {
        get
        {
            return _restoreButtonState;
        }
        set
        {
            _restoreButtonState = value;

            switch(value)
            {
                case true:
                    hpRestoreLabel.transform.parent.GetComponent<Collider>().enabled = true;

                    hpRestoreLabel.transform.parent.GetComponent<UISprite>().color = Color.white;

                    hpRestoreLabel.color = darkGold;
                                    
                    hpRestorePriceLabel.color = lightGold;
                break;

                case false:
                    hpRestoreLabel.transform.parent.GetComponent<Collider>().enabled = false;

                    hpRestoreLabel.transform.parent.GetComponent<UISprite>().color = Color.grey;

                    hpRestoreLabel.color = disabledGold;
                                    
                    hpRestorePriceLabel.color = disabledGold;
                break;
            }
        }
    }

    private bool _restoreButtonState;

    /// <summary>
    /// Write-only switch for the popup. Showing activates the children, bounces the scale in, marks
    /// the popup as current in the container and clears the hero's "new" marker. Hiding reverses
    /// the visibility and stops the hp rank marker.
    /// </summary>
    public bool show
    {
        set
        {
            switch(value)
            {
                case true:
                    NGUITools.SetActiveChildren(base.gameObject, true);

                    // Starts at 0.7 scale and tweens to full size over 0.3 s with a bounce ease.
                    base.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

                    LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);

                    LM.popupContainer.current = PopupsContainer.PopupType.HERO_POPUP;

                    // Every HeroButton in the scene for this hero hides its newItem marker, so the
                    // marker clears once the page has been seen.
                    HeroButton[] hbs = FindObjectsOfType<HeroButton>();

                    foreach(HeroButton hb in hbs)
                    {
                        if(hb.heroName == heroName)
                            hb.newItem.SetActive(false);
                    }
                break;

                case false:
                    NGUITools.SetActiveChildren(base.gameObject, false);

                    // A zero scale hides the root object as well as the children deactivated
                    // above.
                    base.transform.localScale = new Vector3(0f, 0f, 0f);

                    LM.popupContainer.current = PopupsContainer.PopupType.NONE;

                    if(newHpRankItem != null)
                    {
                        newHpRankItem.SetActive(false);

                        // Stops the looping ping-pong that Update starts on this marker, so it
                        // does not keep moving while the popup is hidden.
                        if(LeanTween.isTweening(newHpRankItem))
                            LeanTween.cancel(newHpRankItem);
                    }
                break;
            }
        }
    }

    void Awake()
    {
        LM = LevelManager.Instance;
    }

	void Start()
    {
    }
	
    #region FRAMEWORKS
	/// <summary>
	/// Runs three flag-gated stages: rank and weapons, then hp for the open hero, then the restore
	/// data for all heroes. Then, every frame, it calls RecoverHeroHealth for each hero whose
	/// cached hp is below its max.
	/// </summary>
	void Update()
    {
        if(LM.LMLoaded && !initHeroUpgrade)
        {
            if(showPopup)
            {
                // This block runs once per reset because initHeroUpgrade is set at its end, so
                // ShowPopup is scheduled only once. The 0.75 s delay runs on top of the 0.25 s
                // InitHeroPopup delay.
                Invoke("ShowPopup", 0.75f);
            }

            // Experience and kills are stored per hero under lower-case "<hero>_exp" and
            // "<hero>_kills", defaulting to 0.
            exp = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_exp", 0);

            kills = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_kills", 0);

            #region UPGRADE RANK AND WEAPONS
            Dictionary<string, float> meleeWeaponParams = new Dictionary<string, float>();

            string rangeWeapon;

            // CRASHGIRL keeps separate range and melee weapon keys. Every other hero keeps one
            // weapon under "<hero>_weapon". In both cases the default is the rifle's lower-case
            // name.
            if(heroName == Hero.Name.CRASHGIRL)
                rangeWeapon = EncryptedPlayerPrefs.GetString(heroName.ToString().ToLower() + "_range_weapon", Weapon.Name.RIFLE.ToString().ToLower());
            else
                rangeWeapon = EncryptedPlayerPrefs.GetString(heroName.ToString().ToLower() + "_weapon", Weapon.Name.RIFLE.ToString().ToLower());

            // Weapon ranks are keyed by the weapon name alone. Heroes that store the same weapon
            // name therefore read and write the same rank.
            int rangeWeaponRank = EncryptedPlayerPrefs.GetInt(rangeWeapon + "_rank", 0);

            Dictionary<string, float> rangeWeaponParams = Hero.GetWeaponParameters(rangeWeapon, rangeWeaponRank);

            string meleeWeapon = string.Empty;

            // meleeWeaponRank stays 0 for every hero except CRASHGIRL, so the "(+" parts below
            // appear only when her melee weapon has rank above 0.
            int meleeWeaponRank = 0;

            if(heroName == Hero.Name.CRASHGIRL)
            {
                meleeWeapon = EncryptedPlayerPrefs.GetString(heroName.ToString().ToLower() + "_melee_weapon", Weapon.Name.KNIFE_RANGE.ToString().ToLower());

                meleeWeaponRank = EncryptedPlayerPrefs.GetInt(meleeWeapon + "_rank", 0);

                meleeWeaponParams = Hero.GetWeaponParameters(meleeWeapon, meleeWeaponRank);
            }

                #region HERO RANK
                // At rank 50 or above, the next threshold equals the previous one. The fill below
                // would then divide by zero, so it is forced to 1 instead.
                float rankPrevExp = Hero.GetExperienceByRank(rank),
                      rankNextExp = rank >= 50 ? rankPrevExp : Hero.GetExperienceByRank(rank + 1);
                #endregion

            #region WEAPON BUTTONS
                // Each button is reset, with tick and selection hidden, and given both current
                // weapon names before startInit asks it to redraw. Buttons 4 and 5 appear only for
                // heroes other than CRASHGIRL, and buttons from 6 up only for CRASHGIRL. Numbers 1
                // to 3 keep their current active state.
                foreach(WeaponButton wb in weaponButtons)
                {
                    wb.tick.SetActive(false);

                    wb.selected.SetActive(false);

                    wb.heroName = heroName;

                    wb.weapon1Name = rangeWeapon;

                    wb.weapon2Name = meleeWeapon;

                    if(wb.weaponNumber >= 6)
                    {
                        if(heroName == Hero.Name.CRASHGIRL)
                            wb.gameObject.SetActive(true);
                        else
                            wb.gameObject.SetActive(false);
                    }

                    if(wb.weaponNumber == 4 || wb.weaponNumber == 5)
                    {
                        if(heroName == Hero.Name.CRASHGIRL)
                            wb.gameObject.SetActive(false);
                        else
                            wb.gameObject.SetActive(true);
                    }

                    wb.startInit = true;
                }
            #endregion

                // The upgrade cards follow the same visibility rules as the buttons, so buttons
                // and cards stay paired. OnWeaponSelectClick relies on that pairing when it
                // indexes this list by weaponNumber - 1.
                foreach(WeaponUpgrade wp in weapons)
                {
                    if(wp.weaponNumber >= 6)
                    {
                        if(heroName == Hero.Name.CRASHGIRL)
                            wp.gameObject.SetActive(true);
                        else
                            wp.gameObject.SetActive(false);
                    }

                    if(wp.weaponNumber == 4 || wp.weaponNumber == 5)
                    {
                        if(heroName == Hero.Name.CRASHGIRL)
                            wp.gameObject.SetActive(false);
                        else
                            wp.gameObject.SetActive(true);
                    }

                    wp.startInit = true;
                }

                nameLabel.text = Localization.Get(heroName.ToString().ToLower());

                avatar.spriteName = heroName.ToString().ToLower();

                avatarWeapons.spriteName = heroName.ToString().ToLower() + "_weapons";

                rankLabel.text = rank.ToString();

                // Fill is progress within the current rank. For example, with thresholds of 1000
                // and 1500 and exp of 1200, the fill is 200 / 500 = 0.4.
                rankBar.fillAmount = rank >= 50 ? 1 : ((float) exp - rankPrevExp) / (rankNextExp - rankPrevExp);

                // The rank check also guards the lookup. For other heroes meleeWeaponParams is
                // still the empty dictionary created above, and indexing it would throw.
                curDmgLabel.text = rangeWeaponParams["damage"] + (meleeWeaponRank > 0 ? "(+" + meleeWeaponParams["damage"] + ")" : string.Empty);

                curCritLabel.text = rangeWeaponParams["crit"] + (meleeWeaponRank > 0 ? "(+" + meleeWeaponParams["crit"] + ")" : string.Empty);
            #endregion

            killsLabel.text = kills.ToString();

            aboutHeroLabel.text = Localization.Get(heroName.ToString().ToLower() + "_description");

            timerLabel.text = "available_in";

            // A stored 1 shows the new hp rank marker bouncing 100 units on a loop. The flag is
            // written back to 0 at once, so the marker appears only on the first page build after
            // the flag was set.
            if(EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_ru_slide", 0) == 1)
            {
                newHpRankItem.SetActive(true);

                LeanTween.moveLocalY(newHpRankItem, -100f, 0.5f).setLoopPingPong();

                EncryptedPlayerPrefs.SetInt(heroName.ToString().ToLower() + "_ru_slide", 0);
            }

            initHeroUpgrade = true;
        }

        #region UPGRADE HP MAX --- NAME, RANK, HP, KILLS, AVATAR
        // Reads current hp (default 0) and hp rank (default 1) for the open hero. It then fills
        // the bar, the next-rank gain, the restore price and the upgrade row.
        if(initHeroUpgrade && !initHpParams)
        {
            hp = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_hp", 0);

            hpRank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_hp_rank", 1);

            Dictionary<string, float> hpParams = Hero.GetHeroHealth(hpRank, heroName);

            Dictionary<string, float> nextHp = new Dictionary<string, float>();

            #region BUY NEXT HP RANK PRICE
            // Rank 50 is the hp cap. At the cap nextHp stays empty and restoreHpLeft becomes 0, so
            // no "+N" appears.
            if(hpRank < 50)
            {
                nextHp = Hero.GetHeroHealth(hpRank + 1, heroName);
            }
            #endregion

            float hpMax = hpParams["hp"];

            // This is the max hp gained by the next rank. For example, a max of 200 at the current
            // rank and 240 at the next shows "+40".
            float restoreHpLeft = hpRank < 50 ? nextHp["hp"] - hpMax : 0;

            hpLabel.text = hp.ToString();

            hpBar.fillAmount = (float) hp / hpMax;

            hpNextValueLabel.text = restoreHpLeft > 0 ? "+" + restoreHpLeft : string.Empty;
            hpRankLabel.text = hpRank.ToString();
            hpValueLabel.text = hpMax.ToString();

            #region CALCULATE RESTORE HP PRICE
            // The price scales with the missing fraction of hp. With a restore_price of 100, hp 50
            // and a max of 200, barValue is 0.75 and the price is 75. The int cast drops any
            // fraction.
            float barValue = 1 - (float) hp / hpMax;

            int restorePrice = (int) (hpParams["restore_price"] * barValue);

            hpRestorePriceLabel.text = restorePrice.ToString();

            #region RESTORE HP
            // The int hp is compared with the float max. The button is disabled only when hp
            // equals the max exactly.
            if(hp == hpMax)
            {
                restoreButtonState = false;
            }
            else
            {
                restoreButtonState = true;
            }
            #endregion
            #endregion

            #region BUY UPGRADE
            // The price row appears only when the account rank is above the hp rank. Otherwise the
            // row shows the required account rank (rank + 1), or the restore description once the
            // rank reaches 50.
            if(rank > hpRank)
            {
                upgradeHpPriceLabel.text = nextHp["price"].ToString();

                upgradeHpPriceLabel.transform.parent.gameObject.SetActive(true);

                availableAt.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                if(rank < 50)
                {
                    availableAt.text = string.Format(Localization.Get("account_hp_required"), rank + 1);
                }
                else
                {
                    availableAt.text = Localization.Get("restore_description");
                }

                availableAt.transform.parent.gameObject.SetActive(true);

                upgradeHpPriceLabel.transform.parent.gameObject.SetActive(false);
            }
            #endregion

            initHpParams = true;
        }
        #endregion

        #region HP RESTORE
        // Reloads the three heroes' stored hp rank, hp, restore time and health tables. A missing
        // restore time defaults to the current time, which the recovery math treats as fully
        // recovered: secondsLeft is about 0, so barValue is about 1.
        if(LM.LMLoaded && !initHeroesParams)
        {
            bobHpRank = EncryptedPlayerPrefs.GetInt("bob_hp_rank", 1);

            bobHp = EncryptedPlayerPrefs.GetInt("bob_hp", 0);

            bobHpRestoreTime = EncryptedPlayerPrefs.GetString("bob_restore_time", DateTime.Now.ToString());

            bobHpParams = Hero.GetHeroHealth(bobHpRank, Hero.Name.BOB);

            hunterHpRank = EncryptedPlayerPrefs.GetInt("hunter_hp_rank", 1);

            hunterHp = EncryptedPlayerPrefs.GetInt("hunter_hp", 0);

            hunterHpRestoreTime = EncryptedPlayerPrefs.GetString("hunter_restore_time", DateTime.Now.ToString());

            hunterHpParams = Hero.GetHeroHealth(hunterHpRank, Hero.Name.HUNTER);

            crashgirlHpRank = EncryptedPlayerPrefs.GetInt("crashgirl_hp_rank", 1);

            crashgirlHp = EncryptedPlayerPrefs.GetInt("crashgirl_hp", 0);

            crashgirlHpRestoreTime = EncryptedPlayerPrefs.GetString("crashgirl_restore_time", DateTime.Now.ToString());

            crashgirlHpParams = Hero.GetHeroHealth(crashgirlHpRank, Hero.Name.CRASHGIRL);

            unlimitedHp = EncryptedPlayerPrefs.GetInt("RemoveAds", 0) == 1;

            initHeroesParams = true;
        }

        // Each write in RecoverHeroHealth clears initHeroesParams. The next frame reloads the
        // cached hp, so these comparisons use the fresh value. Recovery stops being called once hp
        // reaches the max.
        if(initHeroesParams)
        {
            if(bobHp < bobHpParams["hp"])
            {
                RecoverHeroHealth(Hero.Name.BOB);
            }

            if(hunterHp < hunterHpParams["hp"])
            {
                RecoverHeroHealth(Hero.Name.HUNTER);
            }

            if(crashgirlHp < crashgirlHpParams["hp"])
            {
                RecoverHeroHealth(Hero.Name.CRASHGIRL);
            }
        }
        #endregion
    }
    #endregion

    #region CONTROLS

    /// <summary>
    /// Ignored while the map is busy. A locked hero only gets a message built from the hero's name
    /// and the button's availableAt value. Otherwise the loading popup shows, and InitHeroPopup
    /// runs 0.25 s later so Update rebuilds for the new hero and then schedules ShowPopup. The page
    /// appears about one second after the click.
    /// </summary>
    public void OnHeroPageClick()
    {
        if(LM == null)
        {
            LM = LevelManager.Instance;
        }

        if(LM.isMapBusy)
        {
            return;
        }

        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        // Must run from an NGUI button click. UIButton.current is the clicked button, and it must
        // carry a HeroButton.
        HeroButton hb = UIButton.current.GetComponent<HeroButton>();

        heroName = hb.heroName;

        rank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_rank", 1);

        if(!hb.isAvailable)
        {
            string message = string.Format(Localization.Get("account_lvl_required"), Localization.Get(heroName.ToString().ToLower()), hb.availableAt);

            LM.popupContainer.messagePopup.message.text = message;

            LM.popupContainer.messagePopup.show = true;

            return;
        }

        LM.popupContainer.loadingPopup.show = true;

        showPopup = true;
        
        lastViewedWeapon = string.Empty;

        doSpring = true;

        Invoke("InitHeroPopup", 0.25f);
    }

    /// <summary>
    /// Resetting heroName to NONE stops RecoverHeroHealth from writing timerLabel or clearing
    /// initHpParams for this closed page.
    /// </summary>
    public void OnButtonCloseClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.popupClose);

        show = false;

        showPopup = false;

        heroName = Hero.Name.NONE;
    }

    /// <summary>
    /// Clears the selection on every WeaponButton in the scene, not only those in weaponButtons,
    /// then marks the clicked one. SpringPanel then scrolls the panel to a position offset from the
    /// matching card's local position by a fixed vector, at strength 8.
    /// </summary>
    public void OnWeaponSelectClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.sliderSwipe);

        WeaponButton currentWB = UIButton.current.GetComponent<WeaponButton>();

        Vector3 dir = - weapons[currentWB.weaponNumber - 1].gameObject.transform.localPosition + new Vector3(-235f, -293f, 0f);

        WeaponButton[] WBs = FindObjectsOfType<WeaponButton>();

        foreach(WeaponButton wb in WBs)
        {
            wb.selected.SetActive(false);
        }        

        currentWB.selected.SetActive(true);

        SpringPanel.Begin(scrollView.gameObject, dir, 8f);
    }

    public void OnHeroHpRestoreClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        // Recomputes the price from the hp field with the same formula the page displays. The
        // charged amount therefore matches the shown label as long as the hp section is current.
        Dictionary<string, float> hpParams = Hero.GetHeroHealth(hpRank, heroName);

        int goldAmount = EncryptedPlayerPrefs.GetInt("gold", 0);

        #region RESTORE HP BY CLICK
        float barValue = 1 - (float) hp / (hpParams["hp"]);

        int restorePrice = (int) (hpParams["restore_price"] * barValue);

        // When gold is short, the message popup opens in BUY_GOLD mode and nothing is spent or
        // written.
        if(restorePrice > goldAmount)
        {
            LM.popupContainer.messagePopup.message.text = Localization.Get("upgrade_cash_message");

            LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;

            LM.popupContainer.messagePopup.show = true;

            return;
        }

        int goldRemains = goldAmount - restorePrice;

        EncryptedPlayerPrefs.SetInt("gold", goldRemains);

        LM.mapUiElms._goldLabel.setNumberTo(goldRemains, 10);

        // Restoring always sets stored hp to the full max. The cleared flags below make Update
        // reload both the cached restore data and this page's hp section.
        EncryptedPlayerPrefs.SetInt(heroName.ToString().ToLower() + "_hp", (int) hpParams["hp"]);
        #endregion

        timerLabel.text = "available_in";

        initHeroesParams = false;

        initHpParams = false;

        #region REFRESH HERO BUTTONS
        HeroButton[] hbs = FindObjectsOfType<HeroButton>();

        foreach(HeroButton hb in hbs)
        {
            hb.initHeroButton = false;
        }
        #endregion
    }

    /// <summary>
    /// Returns silently unless the account rank is above the hp rank and the hp rank is below 50. A
    /// purchase writes hp rank + 1 and sets hp to the new rank's max, which also heals the hero
    /// fully.
    /// </summary>
    public void OnHeroHpUpgradeClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        if(rank <= hpRank)
        {
            return;
        }

        if(hpRank >= 50)
        {
            return;
        }

        int nextHpRank = hpRank + 1;

        Dictionary<string, float> nextHp = Hero.GetHeroHealth(nextHpRank, heroName);

        int goldAmount = EncryptedPlayerPrefs.GetInt("gold", 0);

        // The price check uses the next rank's price. When gold is short, the BUY_GOLD message
        // opens and no rank is written.
        if(nextHp["price"] > goldAmount)
        {
            LM.popupContainer.messagePopup.message.text = Localization.Get("upgrade_cash_message");

            LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;

            LM.popupContainer.messagePopup.show = true;

            return;
        }

        #region GOLD COUNTER
        int goldRemains = goldAmount - (int) nextHp["price"];

        EncryptedPlayerPrefs.SetInt("gold", goldRemains);

        LM.mapUiElms._goldLabel.setNumberTo(goldRemains, 10);
        #endregion

        EncryptedPlayerPrefs.SetInt(heroName.ToString().ToLower() + "_hp_rank", nextHpRank);

        EncryptedPlayerPrefs.SetInt(heroName.ToString().ToLower() + "_hp", (int) nextHp["hp"]);

        timerLabel.text = "available_in";

        initHeroesParams = false;
        initHpParams = false;

        #region REFRESH HERO BUTTONS
        HeroButton[] hbs = FindObjectsOfType<HeroButton>();

        foreach(HeroButton hb in hbs)
        {
            hb.initHeroButton = false;
        }
        #endregion

        LM.PlaySingleShot(LM.mapLevelData.weaponUpgrade);
    }

    /// <summary>
    /// Scheduled from Update. Hides the loading popup, shows this one, clears showPopup so it is
    /// not scheduled again, and plays the swipe sound.
    /// </summary>
    private void ShowPopup()
    {
        LM.popupContainer.loadingPopup.show = false;

        show = true;

        showPopup = false;

        LM.PlaySingleShot(LM.mapLevelData.sliderSwipe);
    }

    /// <summary>
    /// Clearing both flags makes the next Update run the weapon stage and then the hp stage for the
    /// newly chosen hero.
    /// </summary>
    private void InitHeroPopup()
    {
        initHeroUpgrade = false;

        initHpParams = false;
    }

    /// <summary>
    /// Rank 5 is the weapon cap, and a weapon at 5 is ignored. The next rank's "recovered" value
    /// must not exceed the stored "achieved_level" (default 1), or the click returns silently. The
    /// step to rank 5 is paid in cash; ranks 1 to 4 are paid in gold. For example, a rank 4 weapon
    /// gives curRank 5 and takes the cash branch.
    /// </summary>
    public void OnWeaponUpgradeClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        WeaponUpgrade wp = UIButton.current.GetComponentInParent<WeaponUpgrade>();

        int curWeaponRank = EncryptedPlayerPrefs.GetInt(wp.weaponName + "_rank", 0);

		int curRank = (curWeaponRank + 1);

        int recoveredWeapons = EncryptedPlayerPrefs.GetInt("achieved_level", 1);

        if(curWeaponRank == 5)
        {
            return;
        }
        
		Dictionary<string, float> wpParams = Hero.GetWeaponParameters(wp.weaponName, curRank);

        if(recoveredWeapons < wpParams["recovered"])
        {
            return;
        }

        int totalCashAvailable = EncryptedPlayerPrefs.GetInt("cash", 0);

        int goldAmount = EncryptedPlayerPrefs.GetInt("gold", 0);
        
        if(curRank >= 5)
        {
            if(wpParams["price"] > totalCashAvailable)
            {
                LM.popupContainer.messagePopup.message.text = Localization.Get("upgrade_cash_message");

                LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;

                LM.popupContainer.messagePopup.show = true;

                return;
            }

            #region CRYSTAL COUNTER
            totalCashAvailable -= (int) wpParams["price"];

            EncryptedPlayerPrefs.SetInt("cash", totalCashAvailable);

            LM.mapUiElms._cashLabel.setNumberTo(totalCashAvailable, 10);
            #endregion

            #region GPGS FIRST GUN
            // The first purchase of any rank 5 weapon, while stored progress is below the first
            // goal value, sets progress to 1, marks "_INC", sets "wp_fifth_shot" and clears init
            // on the scene's GPGSAuthenticate.
            if(EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString(), 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER][0])
            {
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString(), 1);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString() + "_INC", 1);

                EncryptedPlayerPrefs.SetInt("wp_fifth_shot", 1);

                GameObject.FindObjectOfType<GPGSAuthenticate>().init = false;
            }
            #endregion

            #region GPGS GUN EXPERT
            // The counter grows by one on each rank 5 purchase. The flag and init reset happen
            // only when the goal is met and "_OP" is still 0. The counter, "_INC" and "_STEPS" are
            // written either way.
            int gunExpert = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString(), 0) + 1;

            if(gunExpert >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_OP", 0) == 0)
            {
                EncryptedPlayerPrefs.SetInt("wp_fifth_shot", 1);

                GameObject.FindObjectOfType<GPGSAuthenticate>().init = false;
            }

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString(), gunExpert);

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_INC", 1);

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_STEPS", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_STEPS", 0) + 1);
            #endregion
        }
        else
        {
            if(wpParams["price"] > goldAmount)
            {
                LM.popupContainer.messagePopup.message.text = Localization.Get("upgrade_cash_message");

                LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_GOLD;

                LM.popupContainer.messagePopup.show = true;

                return;
            }

            #region GOLD COUNTER
            int goldRemains = goldAmount - (int) wpParams["price"];

            EncryptedPlayerPrefs.SetInt("gold", goldRemains);

            LM.mapUiElms._goldLabel.setNumberTo(goldRemains, 10);
            #endregion

            if(curRank == 1)
            {
                #region GPGS COLLECT ALL WEAPONS
                // The stored counter defaults to 1, so the first rank 1 purchase ever stores 2.
                // Each later first-rank purchase adds one, and reaching the goal while "_OP" is 0
                // raises the same flag and init reset.
                int curCollector = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString(), 1) + 1;

                if(curCollector >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_OP", 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt("wp_fifth_shot", 1);

                    GameObject.FindObjectOfType<GPGSAuthenticate>().init = false;
                }

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString(), curCollector);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_INC", 1);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_STEPS", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_STEPS", 0) + 1);
                #endregion
            }
        }
        
        // Writing the rank and clearing initHeroUpgrade makes the next Update redraw the weapon
        // section. lastViewedWeapon and doSpring = false are set to match.
        EncryptedPlayerPrefs.SetInt(wp.weaponName + "_rank", curRank);

        lastViewedWeapon = wp.weaponName;

        doSpring = false;

        initHeroUpgrade = false;

        LM.PlaySingleShot(LM.mapLevelData.weaponUpgrade);
    }

    /// <summary>
    /// Buys the next rank of the card's weapon, paying its price_gold value out of the cash
    /// balance. It does not read achieved_level or return at rank 5; those checks exist only in
    /// OnWeaponUpgradeClick.
    /// </summary>
    public void OnEarlyAccessClick()
    {
        #region LEVEL UP FOR GOLD

        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        WeaponUpgrade wp = UIButton.current.GetComponentInParent<WeaponUpgrade>();

        int curWeaponRank = EncryptedPlayerPrefs.GetInt(wp.weaponName + "_rank", 0);

        int curRank = (curWeaponRank + 1);

        Dictionary<string, float> wpParams = Hero.GetWeaponParameters(wp.weaponName, curRank);
        
        int totalCashAvailable = EncryptedPlayerPrefs.GetInt("cash", 0);

        // When cash is short, the BUY_CASH message opens and nothing is spent or written.
        if(wpParams["price_gold"] > totalCashAvailable)
        {
            LM.popupContainer.messagePopup.message.text = Localization.Get("upgrade_cash_message");

            LM.popupContainer.messagePopup.messageType = MessagePopup.MessageType.BUY_CASH;

            LM.popupContainer.messagePopup.show = true;

            return;
        }

        #region CRYSTAL COUNTER
        totalCashAvailable -= (int) wpParams["price_gold"];

        EncryptedPlayerPrefs.SetInt("cash", totalCashAvailable);

        LM.mapUiElms._cashLabel.setNumberTo(totalCashAvailable, 10);
        #endregion

        EncryptedPlayerPrefs.SetInt(wp.weaponName + "_rank", curRank);
        
        // Rank 1 counts toward the collector achievement, rank 5 toward the gun lover and gun
        // expert achievements. Ranks 2 to 4 update no achievement.
        if(curRank == 1)
        {
            #region GPGS COLLECT ALL WEAPONS
            int curCollector = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString(), 1) + 1;

            if(curCollector >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_OP", 0) == 0)
            {   
                EncryptedPlayerPrefs.SetInt("wp_fifth_shot", 1);

                GameObject.FindObjectOfType<GPGSAuthenticate>().init = false;
            }

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString(), curCollector);

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_INC", 1);

            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_STEPS", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_STEPS", 0) + 1);
            #endregion
        }
        else
            if(curRank == 5)
            {
                #region GPGS FIRST GUN
                if(EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString(), 0) < GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER][0])
                {
                    EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString(), 1);

                    EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString() + "_INC", 1);

                    EncryptedPlayerPrefs.SetInt("wp_fifth_shot", 1);

                    GameObject.FindObjectOfType<GPGSAuthenticate>().init = false;
                }
                #endregion

                #region GPGS GUN EXPERT
                int gunExpert = EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString(), 0) + 1;

                if(gunExpert >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT][0] && EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_OP", 0) == 0)
                {
                    EncryptedPlayerPrefs.SetInt("wp_fifth_shot", 1);

                    GameObject.FindObjectOfType<GPGSAuthenticate>().init = false;
                }

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString(), gunExpert);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_INC", 1);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_STEPS", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_STEPS", 0) + 1);
                #endregion
            }

        lastViewedWeapon = wp.weaponName;

        doSpring = false;

        initHeroUpgrade = false;

        LM.PlaySingleShot(LM.mapLevelData.weaponUpgrade);
        #endregion
    }

    /// <summary>
    /// A weapon at rank 0 is not owned and cannot be equipped. Equipping costs nothing. Clearing
    /// initHeroUpgrade redraws the weapon section with the new choice.
    /// </summary>
    public void OnEquipButtonClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        WeaponUpgrade wp = UIButton.current.GetComponentInParent<WeaponUpgrade>();
        
        int curWeaponRank = EncryptedPlayerPrefs.GetInt(wp.weaponName + "_rank", 0);

        if(curWeaponRank == 0)
        {
            return;
        }

        if(heroName == Hero.Name.CRASHGIRL)
        {
            // Only these three weapon names go to CRASHGIRL's melee slot. Any other name is
            // written to her range slot.
            if(wp.weaponName == Weapon.Name.KNIFE_MELEE.ToString().ToLower() || wp.weaponName == Weapon.Name.CHAINSAW.ToString().ToLower() || wp.weaponName == Weapon.Name.KATANA.ToString().ToLower())
            {
                EncryptedPlayerPrefs.SetString("crashgirl_melee_weapon", wp.weaponName);
            }
            else
            {
                EncryptedPlayerPrefs.SetString("crashgirl_range_weapon", wp.weaponName);
            }
        }
        else
        {
            EncryptedPlayerPrefs.SetString(heroName.ToString().ToLower() + "_weapon", wp.weaponName);
        }

        lastViewedWeapon = wp.weaponName;
        doSpring = false;
        initHeroUpgrade = false;
    }

    /// <summary>
    /// Opens a hero page from code with a weapon preset in lastViewedWeapon. It uses the same
    /// delays as OnHeroPageClick but skips the availability check and message, and sets doSpring to
    /// false.
    /// </summary>
    public void InvokeHeroPageClick(Hero.Name hero, string weapon)
    {
        if(LM == null)
        {
            LM = LevelManager.Instance;
        }
        
        if(LM.isMapBusy)
        {
            return;
        }

        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        heroName = hero;

        rank = EncryptedPlayerPrefs.GetInt(heroName.ToString().ToLower() + "_rank", 1);

        LM.popupContainer.loadingPopup.show = true;

        showPopup = true;

        lastViewedWeapon = weapon;

        doSpring = false;

        Invoke("InitHeroPopup", 0.25f);
    }
    #endregion

    #region HERO RECOVER TIMER
	/// <summary>
	/// Called every frame for a hero below max hp. The first call per hero writes time-based hp at
	/// once. Later calls update the countdown labels. A second block persists hp every 10 s of game
	/// time, or as soon as the restore time has passed, and after each write it flags buttons, the
	/// open page and slider pages to redraw.
	/// </summary>
	void RecoverHeroHealth(Hero.Name name)
	{
		bool recoverStart = false;

		int heroTimer = 0;

		string prevHpRestoreTime = DateTime.Now.ToString();

		Dictionary<string, float> heroHealth = new Dictionary<string, float>();

		switch(name)
		{
		    case Hero.Name.BOB:
                heroTimer = bobTimer;
			    prevHpRestoreTime = bobHpRestoreTime;
			    heroHealth = bobHpParams;
			    break;

            case Hero.Name.HUNTER:
			    heroTimer = hunterTimer;
			    prevHpRestoreTime = hunterHpRestoreTime;
			    heroHealth = hunterHpParams;
			    break;

            case Hero.Name.CRASHGIRL:
			    heroTimer = crashgirlTimer;
			    prevHpRestoreTime = crashgirlHpRestoreTime;
			    heroHealth = crashgirlHpParams;
			    break;
        }

        // heroTimer advances only in the 10 s block below. Once more than a second has passed
        // since that write, this block therefore runs every frame and keeps the countdown labels
        // current.
        if(Time.time - heroTimer >= 1f)
        {
            DateTime curTimeAsDateTime = DateTime.Now;

            DateTime restoreTimeAsDateTime = DateTime.Parse(prevHpRestoreTime);

            // Positive while the stored restore time is still ahead. For example, a restore time
            // of 12:10:00 at 12:07:55 gives 125 s, which the labels show as "2:05".
            TimeSpan ts = restoreTimeAsDateTime.Subtract(curTimeAsDateTime);

            int secondsLeft = (int) ts.TotalSeconds;

            // recoverStarted starts false for every hero. The first pass for each hero writes
            // hp immediately and returns, so the 10-second persist below is skipped that frame.
            if(!recoverStarted[name])
            {
                #region RESTORE HP BASED ON TIME
                // Recovered hp is the max times the fraction of the restore window already
                // elapsed. With hpRestoreMins 10 (600 s) and 150 s left, barValue is 0.75, so a
                // max of 200 gives 150. A negative secondsLeft pushes barValue above 1, and the
                // Min caps hp at the max.
                float barValue = 1 - (float) secondsLeft / (float) (LM.hpRestoreMins * 60);

                int hpRestoreAmt = (int) (heroHealth["hp"] * barValue);

                if(unlimitedHp)
                    hpRestoreAmt = (int) heroHealth["hp"];

                hpRestoreAmt = (int) Mathf.Min(hpRestoreAmt, heroHealth["hp"]);

                EncryptedPlayerPrefs.SetInt(name.ToString().ToLower() + "_hp", hpRestoreAmt);
                #endregion

                initHeroesParams = false;

                #region REFRESH HERO BUTTONS
                HeroButton[] hbs = FindObjectsOfType<HeroButton>();

                foreach(HeroButton hb in hbs)
                {
                    hb.initHeroButton = false;
                }
                #endregion

                // Any open page is invalidated, not only this hero's, because the check compares
                // only against NONE.
                if(heroName != Hero.Name.NONE)
                    initHpParams = false;

                #region RELOAD SLIDER HEROES PAGE
                // When the slider popup is showing, the HEROES page is found and the slide for
                // this hero is marked to redraw.
                if(LM.popupContainer.current == PopupsContainer.PopupType.SLIDER_POPUP)
                {
                    SliderPage slide = LM.popupContainer.sliderPopup.pages.Find((page) => page.pageType == SliderPopup.SliderPageType.HEROES);

                    foreach(HeroSlide hs in slide.heroeSlides)
                    {
                        if(name == hs.heroName)
                            hs.initHeroSlide = false;
                    }
                }
                #endregion

                recoverStarted[name] = true;

                return;
            }

            // Countdown text goes to three label sets. The main per-hero labels always update. The
            // slide labels update only while the slider popup is current. timerLabel updates only
            // when the open page belongs to this hero.
            if(secondsLeft > 0)
            {
                #region SLIDER PAGE
                if(name == Hero.Name.BOB)
                    bobTimerLabel.text = string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);

                if(name == Hero.Name.HUNTER)
                    hunterTimerLabel.text = string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);

                if(name == Hero.Name.CRASHGIRL)
                    crashgirlTimerLabel.text = string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);

                if(LM.popupContainer.current == PopupsContainer.PopupType.SLIDER_POPUP)
                {
                    switch(name)
                    {
                        case Hero.Name.BOB:
                            bobSlideTimerLabel.text = 
                                string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);
                        break;

                        case Hero.Name.HUNTER:
                            hunterSlideTimerLabel.text = 
                                string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);
                        break;

                        case Hero.Name.CRASHGIRL:
                            crashgirlSlideTimerLabel.text = 
                                string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);
                        break;
                    }
                }
                #endregion

                if(heroName != Hero.Name.NONE && heroName == name)
                {
                    timerLabel.text = 
                        string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);
                }
            }
            else
            {
                // The restore time has passed. recoverStart forces the persist block below in this
                // same frame, so the hero is written at full max.
                recoverStart = true;

                if(heroName != Hero.Name.NONE && heroName == name)
                {
                    timerLabel.text = "available_in";
                }
            }
        }

        // Runs at most once per 10 s of game time per hero, or at once when recovery is complete.
        // It recomputes the remaining time and writes hp by the same elapsed-fraction rule as the
        // first pass, but without the unlimitedHp override.
        if(Time.time - heroTimer >= 10f || recoverStart)
        {
            DateTime curTimeAsDateTime = DateTime.Now;

            DateTime restoreTimeAsDateTime = DateTime.Parse(prevHpRestoreTime);

            TimeSpan ts = restoreTimeAsDateTime.Subtract(curTimeAsDateTime);

            int secondsLeft = (int) ts.TotalSeconds;

            #region RESTORE HP BASED ON TIME
            if(recoverStart)
            {
                EncryptedPlayerPrefs.SetInt(name.ToString().ToLower() + "_hp", (int) heroHealth["hp"]);
            }
            else
            {
                float barValue = 1 - (float) secondsLeft / (float) (LM.hpRestoreMins * 60);

                int hpRestoreAmt = (int) (heroHealth["hp"] * barValue);

                hpRestoreAmt = (int) Mathf.Min(hpRestoreAmt, heroHealth["hp"]);

                EncryptedPlayerPrefs.SetInt(name.ToString().ToLower() + "_hp", hpRestoreAmt);
            }
            #endregion

            // Clearing initHeroesParams makes Update reload the cached hp next frame. Recovery
            // then stops for this hero once the stored hp reaches the max.
            initHeroesParams = false;

            #region REFRESH HERO BUTTONS
            HeroButton[] hbs = FindObjectsOfType<HeroButton>();

            foreach (HeroButton hb in hbs)
            {
                hb.initHeroButton = false;
            }
            #endregion

            if(heroName != Hero.Name.NONE)
                initHpParams = false;

            #region RELOAD SLIDER HEROES PAGE
            if(LM.popupContainer.current == PopupsContainer.PopupType.SLIDER_POPUP)
            {
                SliderPage slide = LM.popupContainer.sliderPopup.pages.Find((page) => page.pageType == SliderPopup.SliderPageType.HEROES);

                foreach(HeroSlide hs in slide.heroeSlides)
                {
                    if(name == hs.heroName)
                        hs.initHeroSlide = false;
                }
            }
            #endregion

            // TIMERS -----------------------------------------------------------------------//
            if(name == Hero.Name.BOB)
            {
                // Stores Time.time truncated to whole seconds. For example, 37.8 stores 37, so the
                // next periodic write comes once Time.time reaches 47.
                bobTimer = (int) Time.time;
            }

            if(name == Hero.Name.HUNTER)
            {
                hunterTimer = (int) Time.time;
            }

            if(name == Hero.Name.CRASHGIRL)
            {
                crashgirlTimer = (int) Time.time;
            }
            // TIMERS -----------------------------------------------------------------------//
        }
	}
    #endregion
}
