/*
 * Drives the map as a player would, to test what gold and cash buy and what they pay. Returning
 * does a first start, reads the tutorial, writes the purse and any progress prefs, saves them and
 * starts again. Each test then walks a path of buttons from that start with Click. Every click is
 * followed by a half-second wait. Results are checked both in the stored prefs and in the map's
 * labels.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Spending and earning: the mission slider's heroes, bus, wall and top gun pages, the hero popup,
/// the store and its free gold tasks, each reached from the start and clicked as the map wires them.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// Paths are joined by plain concatenation: the section paths end in "/" so child names follow
    /// directly, while Message has none and its callers add "/Go", "/Close" or "/message".
    /// </summary>
    const string Slider = "UI Root/Popups/SliderPopup/";
    const string Heroes = Slider + "ScrollView/HeroesPage/HeroesGrid/";
    const string Bus = Slider + "ScrollView/BusPage/";
    const string WallSlide = Slider + "ScrollView/WallPage/WallSlide/";
    const string TopGun = Slider + "ScrollView/TopGunPage/TopGunSlide/Grid/";
    const string HeroPopup = "UI Root/Popups/HeroPopup/";
    const string Message = "UI Root/Popups/MessagePopup";
    const string Store = "UI Root/Popups/Store/StorePopup/";

    /// <summary>A returning player: the first start, the given purse and saved progress, then a restart.</summary>
    static void Returning(Play play, int gold, int cash, Action progress) {
        // The first start and the tutorial come before any prefs are written, so these values
        // replace whatever that start stored; the second start then loads the map with them.
        Scenes.Start(null);
        play.Do("wait 5");
        play.ReadTutorial();
        EncryptedPlayerPrefs.SetInt("gold", gold);
        EncryptedPlayerPrefs.SetInt("cash", cash);
        // Progress is optional here; tests with nothing to set pass null.
        if (progress != null) progress();
        PlayerPrefs.Save();
        Scenes.Start(null);
        play.Do("wait 5");
    }

    /// <summary>Mission 1's preparation slider, paged forward to the given page (1 heroes ... 4 top gun).</summary>
    internal static void OpenSlider(Play play, int page) {
        play.Do("call MapMissions OnMissionClick from \"UI Root/Map/MapMissions/Mission1\"", "wait 1");
        // Each Next advances one page, so page 2 takes two clicks from the mission's opening view
        // and lands on the bus page.
        for (int i = 0; i < page; i++) Click(play, Slider + "Next");
    }

    /// <summary>Mission 11 reached: past the medkit's mission, the flamethrower's early access can be pressed.</summary>
    static void MedkitReached() {
        // Season level is kept one below the achieved level, the same pairing OpenBob writes as
        // mission - 1 and mission.
        EncryptedPlayerPrefs.SetInt(EPPrefs.SEASON_LEVEL, 10);
        EncryptedPlayerPrefs.SetInt(EPPrefs.ACHIEVED_LEVEL, 11);
    }

    /// <summary>The way to the store without cash: the bus's flamethrower early for cash, then the message's button.</summary>
    static void OpenStore(Play play) {
        Click(play, "UI Root/BusButton");
        Click(play, "UI Root/Popups/BusPopup/FLAMETHROWER/EarlyAccessButton");
        // With no cash the early access can't be paid, and that message is the way into the store;
        // the asserts stop the test here if the path changes.
        Assert.Equal(MessagePopup.MessageType.BUY_CASH, Commands.Find(Message).GetComponent<MessagePopup>().messageType);
        Click(play, Message + "/Go");
        Assert.True(Commands.Find(Store).activeInHierarchy);
    }

    /// <summary>BOB's hero popup for a player who has him and has reached the given mission.</summary>
    static void OpenBob(Play play, int gold, int cash, int mission, Action progress) {
        // Unlike Returning, this calls progress without a null check, so every caller must pass
        // one.
        Returning(play, gold, cash, () => {
            EncryptedPlayerPrefs.SetInt(EPPrefs.SEASON_LEVEL, mission - 1);
            EncryptedPlayerPrefs.SetInt(EPPrefs.ACHIEVED_LEVEL, mission);
            progress();
        });
        Click(play, "UI Root/HeroButtons/BOB");
        play.Do("wait 1.5");
    }

    static void Click(Play play, string path) {
        // The button's Click is invoked directly rather than through a touch, so it runs even when
        // the button's collider is disabled.
        Commands.Find(path).GetComponent<UIButton>().Click();
        play.Do("wait 0.5");
    }

    static string Text(string path) {
        return Commands.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Both the stored amount and the map's label are compared, so a purchase that updates the
    /// prefs but not the label shown fails.
    /// </summary>
    static void AssertPurse(int gold, int cash) {
        Assert.Equal(gold, EncryptedPlayerPrefs.GetInt("gold", 0));
        Assert.Equal(cash, EncryptedPlayerPrefs.GetInt("cash", 0));
        Assert.Equal(gold.ToString(), Text("UI Root/MapUIElements/Gold"));
        Assert.Equal(cash.ToString(), Text("UI Root/MapUIElements/Cash"));
    }

    // ---- the slider's heroes page ---------------------------------------------------------------
    [Fact]
    public void RestoringAHurtHeroOnTheHeroesPageCostsTheShownGoldAndFillsTheirHealth() {
        using (Play play = new Play(null)) {
            Returning(play, 1000, 0, () => {
                // HP rank 2 with 280 health and a restore time two and a half minutes ahead makes
                // BOB hurt and restoring.
                EncryptedPlayerPrefs.SetInt("bob_hp_rank", 2);
                EncryptedPlayerPrefs.SetInt("bob_hp", 280);
                EncryptedPlayerPrefs.SetString("bob_restore_time", DateTime.Now.AddMinutes(2.5).ToString());
            });
            OpenSlider(play, 1);
            Assert.NotEqual(string.Empty, Text(Heroes + "BOB/timerLabel"));
            // The price isn't fixed by the test; it is read from the label, bounded between 90 and
            // 110, then used as the expected charge.
            int price = int.Parse(Text(Heroes + "BOB/RestoreButton/restorePriceLabel"));
            Assert.InRange(price, 90, 110);

            Click(play, Heroes + "BOB/RestoreButton");
            // Restoring fills health to 560, the full amount at HP rank 2, and gold falls by the
            // shown price, e.g. 1000 - 100 = 900.
            Assert.Equal(560, EncryptedPlayerPrefs.GetInt("bob_hp", 0));
            AssertPurse(1000 - price, 0);
            Assert.Equal("560", Text(Heroes + "BOB/hpLabel"));
            Assert.Equal("0", Text(Heroes + "BOB/RestoreButton/restorePriceLabel"));
            Assert.Equal(string.Empty, Text(Heroes + "BOB/timerLabel"));
            play.NoExceptions();
        }
    }

    // ---- the slider's bus page ------------------------------------------------------------------
    [Fact]
    public void AStrikeChargedWithGoldOnTheBusPageStartsFullInTheMission() {
        using (Play play = new Play(null)) {
            Returning(play, 100, 0, () => EncryptedPlayerPrefs.SetString(EPPrefs.ROBOT, "flamethrower"));
            OpenSlider(play, 2);
            // The page opens the strikes that the bus popup opens: here up to the flamethrower.
            Assert.Equal(new[] { "1", "1", "0", "" }, new[] { "MINIGUN", "MEDKIT", "FLAMETHROWER", "ICETHROWER" }.Select(n => Text(Bus + n + "/rankLabelBox/rankLabel")));
            Assert.Equal("10", Text(Bus + "MINIGUN/ChargeButton/chargePriceLabel"));
            Click(play, Bus + "MINIGUN/ChargeButton");
            // The 10-gold charge takes the purse from 100 to 90.
            AssertPurse(90, 0);
            Assert.True(Commands.Find(Bus + "MINIGUN/chargedGo").activeSelf);
            Assert.False(Commands.Find(Bus + "MINIGUN/ChargeButton").activeSelf);

            // From the bus page, three more Next clicks pass the wall and top gun pages and start
            // the mission.
            for (int i = 0; i < 3; i++) Click(play, Slider + "Next");
            play.Do("wait 6");
            Assert.Equal(GameManager.sceneData[SceneItem.GAME], PlayerLoop.ActiveScene);
            PowerStrike minigun = Commands.Find("UI Root/PowerStrikes/" + PowerStrike.MINIGUN_STRIKE).GetComponent<PowerStrike>();
            Assert.Equal(minigun.maxPower, minigun.currentPower);
            Assert.True(minigun.GetComponent<Collider>().enabled);
            // The charge is for one mission.
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("minigun_used", -1));
            play.NoExceptions();
        }
    }

    [Fact]
    public void AStrikeChargedByVideoCostsNoGoldAndShowsCharged() {
        using (Play play = new Play(null)) {
            Returning(play, 100, 0, null);
            OpenSlider(play, 2);
            Click(play, Bus + "MINIGUN/ChargeVideoButton");
            // The video charge records the strike as charged (1) before any mission, and it spends
            // no gold.
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("minigun_used", 0));
            Assert.True(Commands.Find(Bus + "MINIGUN/chargedGo").activeSelf);
            Assert.False(Commands.Find(Bus + "MINIGUN/ChargeButton").activeSelf);
            Assert.False(Commands.Find(Bus + "MINIGUN/ChargeVideoButton").GetComponent<Collider>().enabled);
            AssertPurse(100, 0);
            play.NoExceptions();
        }
    }

    // ---- the slider's wall page -----------------------------------------------------------------
    [Fact]
    public void WallCopiesCostThePriceThenHalfAsMuchAgainThenFiveCash() {
        using (Play play = new Play(null)) {
            // Wall 1 with 300 gold and 5 cash pays for all three copies.
            Returning(play, 300, 5, () => EncryptedPlayerPrefs.SetInt("current_wall", 1));
            OpenSlider(play, 3);
            Assert.Equal("100", Text(WallSlide + "GoldButton/wallGoldPrice"));
            Click(play, WallSlide + "GoldButton");
            AssertPurse(200, 5);
            // The second copy costs half as much again: 100 + 50 = 150, leaving 200 - 150 = 50.
            Assert.Equal("150", Text(WallSlide + "GoldButton/wallGoldPrice"));
            Click(play, WallSlide + "GoldButton");
            AssertPurse(50, 5);
            // After two gold copies the gold button is hidden and the third copy is offered for
            // cash.
            Assert.False(Commands.Find(WallSlide + "GoldButton").activeSelf);
            Assert.True(Commands.Find(WallSlide + "CashButton").activeSelf);

            Click(play, WallSlide + "CashButton");
            AssertPurse(50, 0);
            // The three copies are counted in WALL_COUNT and shown as "3 / 3", with the sold mark
            // on.
            Assert.Equal(3, EncryptedPlayerPrefs.GetInt("WALL_COUNT", 0));
            Assert.Equal("3 / 3", Text(WallSlide + "wallCountBox/wallCount"));
            Assert.True(Commands.Find(WallSlide + "soldGo").activeSelf);
            play.NoExceptions();
        }
    }

    // ---- the slider's top gun page --------------------------------------------------------------
    [Fact]
    public void TheFirstTopGunIsFreeAndTheHeroFightsTheMissionWithIt() {
        using (Play play = new Play(null)) {
            Returning(play, 0, 0, null);
            OpenSlider(play, 4);
            // A new player's heroes page holds BOB alone, at rank 1, and the top gun is his.
            Assert.Equal(new[] { "BOB" }, Commands.Find(Heroes).GetComponent<UIGrid>().GetChildList().Select(t => t.name));
            Assert.Equal("1", Text(Heroes + "BOB/rankLabel"));
            Assert.Equal("ak74", Commands.Find(TopGun + "RANGE_BUTTON/rangeWeaponPic").GetComponent<UISprite>().spriteName);
            Click(play, TopGun + "RANGE_BUTTON/BuyButton");
            AssertPurse(0, 0);
            // The key is read with a default of 1 and must now read 0: the free top gun has been
            // used.
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("SHOWWEAPON_RANGE", 1));
            Assert.False(Commands.Find(TopGun + "RANGE_BUTTON/BuyButton").GetComponent<Collider>().enabled);

            Click(play, Slider + "Next");
            play.Do("wait 6");
            Hero hero = UnityEngine.Object.FindObjectOfType<MainGameSystem>()._hero;
            Assert.Equal(Hero.Name.BOB, hero._name);
            // The hero in the started mission carries the top gun chosen on the slider.
            Assert.Equal("ak74", hero.weaponRange);
            // The top gun is for one mission.
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("bob_levelFinish", -1));
            play.NoExceptions();
        }
    }

    [Fact]
    public void OnceTheFreeTopGunIsUsedTheNextCostsThirtyCash() {
        using (Play play = new Play(null)) {
            // SHOWWEAPON_RANGE at 0 means the free top gun is already used.
            Returning(play, 0, 40, () => EncryptedPlayerPrefs.SetInt("SHOWWEAPON_RANGE", 0));
            OpenSlider(play, 4);
            Click(play, TopGun + "RANGE_BUTTON/BuyButton");
            // The paid top gun costs 30 cash: 40 - 30 = 10, and bob_levelFinish is set to 1 for
            // the coming mission.
            AssertPurse(0, 10);
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("bob_levelFinish", 0));
            play.NoExceptions();
        }
    }

    // ---- short of money on the slider ----------------------------------------------------------
    [Fact]
    public void ShortOfGoldAChargeSpendsNothingAndTheMessageOpensTheGoldStore() {
        using (Play play = new Play(null)) {
            // Five gold is below the minigun's 10-gold charge seen on the bus page.
            Returning(play, 5, 0, () => EncryptedPlayerPrefs.SetInt("minigun_activated", 1));
            OpenSlider(play, 2);
            Click(play, Bus + "MINIGUN/ChargeButton");
            MessagePopup message = Commands.Find(Message).GetComponent<MessagePopup>();
            Assert.True(message.gameObject.activeSelf);
            Assert.Equal(MessagePopup.MessageType.BUY_GOLD, message.messageType);
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("minigun_used", 0));
            AssertPurse(5, 0);

            // Go closes the message and opens the store at position 1.
            Click(play, Message + "/Go");
            Assert.False(message.gameObject.activeSelf);
            Assert.True(Commands.Find(Store).activeInHierarchy);
            Assert.Equal(1, Commands.Find(Store).GetComponent<StorePopup>().storePos);
            play.NoExceptions();
        }
    }

    [Fact]
    public void ShortOfCashTheThirdWallAndAPaidTopGunSpendNothingAndAskForCash() {
        using (Play play = new Play(null)) {
            // WALL_COUNT 2 makes the next copy the third, the one for cash; 4 cash is below its 5
            // and below the top gun's 30.
            Returning(play, 1000, 4, () => {
                EncryptedPlayerPrefs.SetInt("current_wall", 1);
                EncryptedPlayerPrefs.SetInt("WALL_COUNT", 2);
                EncryptedPlayerPrefs.SetInt("SHOWWEAPON_RANGE", 0);
            });
            // The message popup is looked up once and reused for both refusals.
            MessagePopup message = Commands.Find(Message).GetComponent<MessagePopup>();
            OpenSlider(play, 3);
            Click(play, WallSlide + "CashButton");
            Assert.Equal(MessagePopup.MessageType.BUY_CASH, message.messageType);
            Assert.Equal(2, EncryptedPlayerPrefs.GetInt("WALL_COUNT", 0));
            Click(play, Message + "/Close");

            // After Close, one Next moves from the wall page to the top gun page.
            Click(play, Slider + "Next");
            Click(play, TopGun + "RANGE_BUTTON/BuyButton");
            Assert.Equal(MessagePopup.MessageType.BUY_CASH, message.messageType);
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("bob_levelFinish", 0));
            // Neither refusal spends anything: the purse is still 1000 gold and 4 cash.
            AssertPurse(1000, 4);
            play.NoExceptions();
        }
    }

    [Fact]
    public void ANewHeroAtFullHealthHasNothingToRestoreOnTheHeroesPage() {
        using (Play play = new Play(null)) {
            Returning(play, 5000, 0, null);
            OpenSlider(play, 1);
            // At the full 500 health the restore price is 0 and the button's collider is off.
            Assert.Equal("0", Text(Heroes + "BOB/RestoreButton/restorePriceLabel"));
            Assert.False(Commands.Find(Heroes + "BOB/RestoreButton").GetComponent<Collider>().enabled);
            // The click still reaches the handler, so this checks that the handler itself charges
            // nothing.
            Click(play, Heroes + "BOB/RestoreButton");
            Assert.Equal(500, EncryptedPlayerPrefs.GetInt("bob_hp", 0));
            AssertPurse(5000, 0);
            play.NoExceptions();
        }
    }

    // ---- the hero popup -------------------------------------------------------------------------
    [Fact]
    public void InTheHeroPopupTheHeroUnlocksAndEquipsAWeaponRestoresHealthAndRaisesMaxHealth() {
        using (Play play = new Play(null)) {
            // Mission 15, rank 3 and 250 health open BOB's popup with the second weapon unlockable
            // and health to restore.
            OpenBob(play, 1000, 0, 15, () => {
                EncryptedPlayerPrefs.SetInt("bob_rank", 3);
                EncryptedPlayerPrefs.SetInt("bob_hp", 250);
                EncryptedPlayerPrefs.SetString("bob_restore_time", DateTime.Now.AddMinutes(2.5).ToString());
            });
            Click(play, HeroPopup + "ScrollView/WeaponUpgrade2/UpgradeButton");
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("mossberg_rank", 0));
            // Unlocking the mossberg at rank 1 costs 200 gold: 1000 - 200 = 800.
            AssertPurse(800, 0);
            Click(play, HeroPopup + "ScrollView/WeaponUpgrade2/EquipButton");
            Assert.Equal("mossberg", EncryptedPlayerPrefs.GetString("bob_weapon", string.Empty));
            // Equipping the mossberg shows a current damage of 30.
            Assert.Equal("30", Text(HeroPopup + "curDmgLabel"));

            // The restore price is read from the label before the click and subtracted at the end.
            int price = int.Parse(Text(HeroPopup + "RestoreButton/hpRestorePriceLabel"));
            Click(play, HeroPopup + "RestoreButton");
            Assert.Equal(500, EncryptedPlayerPrefs.GetInt("bob_hp", 0));
            Click(play, HeroPopup + "HpUpgradeButton");
            Assert.Equal(2, EncryptedPlayerPrefs.GetInt("bob_hp_rank", 0));
            Assert.Equal("560", Text(HeroPopup + "hpValueLabel"));
            Assert.Equal("560", Text("UI Root/HeroButtons/BOB/hpLabel"));
            // Raising max health costs another 200 and shows 560 both in the popup and on the
            // map's hero button.
            AssertPurse(800 - price - 200, 0);
            play.NoExceptions();
        }
    }

    [Fact]
    public void ANewPlayersBobOpensAtRankOneWhileALockedHeroShowsTheMessage() {
        using (Play play = new Play(null)) {
            Scenes.Start(null);
            play.Do("wait 5");
            play.ReadTutorial();
            Assert.Equal("1", Text("UI Root/HeroButtons/BOB/rankLabel"));
            Click(play, "UI Root/HeroButtons/BOB");
            play.Do("wait 1.5");
            // The popup's scale tells whether it is open: non-zero for BOB, back to zero for a
            // locked hero.
            Assert.NotEqual(Vector3.zero, Commands.Find(HeroPopup).transform.localScale);
            Assert.Equal("1", Text(HeroPopup + "rankLabel"));
            Click(play, HeroPopup + "Close");
            play.Do("wait 1.5");
            Click(play, "UI Root/HeroButtons/HUNTER");
            play.Do("wait 1.5");
            Assert.True(Commands.Find(Message).activeSelf);
            // HUNTER is locked for a new player and opens the message instead of the popup.
            Assert.Equal("hunter joins at mission 70", Text(Message + "/message"));
            Assert.Equal(Vector3.zero, Commands.Find(HeroPopup).transform.localScale);
            play.NoExceptions();
        }
    }

    [Fact]
    public void AWeaponsFifthRankCostsCashNotGold() {
        using (Play play = new Play(null)) {
            OpenBob(play, 5000, 2000, 60, () => EncryptedPlayerPrefs.SetInt("mossberg_rank", 4));
            Click(play, HeroPopup + "ScrollView/WeaponUpgrade2/UpgradeButton");
            Assert.Equal(5, EncryptedPlayerPrefs.GetInt("mossberg_rank", 0));
            // The fifth rank takes 1600 cash (2000 - 1600 = 400) and no gold.
            AssertPurse(5000, 400);
            Assert.True(Commands.Find(HeroPopup + "ScrollView/WeaponUpgrade2/fullyUpgraded").activeSelf);
            play.NoExceptions();
        }
    }

    // ---- the store's purchases ------------------------------------------------------------------
    [Fact]
    public void AStorePurchaseAddsThePackOnlyWhenTheStoreCompletesIt() {
        using (Play play = new Play(null)) {
            Returning(play, 0, 0, MedkitReached);
            OpenStore(play);
            // The click alone completes no purchase: the store reports it cancelled and the purse
            // stays empty.
            Click(play, Store + "ScrollView/CashPage/CASH_100");
            Assert.Equal("Cancelled Purchase!", Text(Message + "/message"));
            AssertPurse(0, 0);
            Click(play, Message + "/Close");

            // The pack is added only when the purchase is completed, after the message has been
            // closed.
            Unibill.Unibiller.CompleteTestPurchase(StorePopup.ProductId(StoreItem.StoreItemType.CASH_100));
            play.Do("wait 1");
            Assert.Equal("Purchase Complete", Text(Message + "/message"));
            // Completing CASH_100 adds 100 cash.
            AssertPurse(0, 100);
            play.NoExceptions();
        }
    }

    [Fact]
    public void RestoringPurchasesGivesBackRemoveAdsAndTheStoreShowsItBought() {
        using (Play play = new Play(null)) {
            Returning(play, 0, 0, MedkitReached);
            OpenStore(play);
            Click(play, Store + "GoldTab");
            // The restore is completed through the same test purchase call, for the autorecover
            // product.
            Click(play, Store + "RestorePurchases");
            Unibill.Unibiller.CompleteTestPurchase(StorePopup.ProductId(StoreItem.StoreItemType.AUTORECOVER));
            play.Do("wait 1");
            Assert.Equal("Restore Complete", Text(Message + "/message"));
            // Restoring sets RemoveAds to 1, and the store marks the item as bought, its checkmark
            // on and its collider off.
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("RemoveAds", 0));
            Assert.True(Commands.Find(Store + "ScrollView/GoldPage/AUTORECOVER/checkGo").activeSelf);
            Assert.False(Commands.Find(Store + "ScrollView/GoldPage/AUTORECOVER").GetComponent<Collider>().enabled);
            play.NoExceptions();
        }
    }

    // ---- the store's free gold tasks ------------------------------------------------------------
    [Fact]
    public void FreeGoldVideosPayForTheMissionReachedAndALikeIsMarkedDone() {
        using (Play play = new Play(null)) {
            Returning(play, 0, 0, () => {
                EncryptedPlayerPrefs.SetInt(EPPrefs.SEASON_LEVEL, 40);
                EncryptedPlayerPrefs.SetInt(EPPrefs.ACHIEVED_LEVEL, 41);
            });
            OpenStore(play);
            // Rewards are taken for mission 41, the mission reached.
            int gold = LevelManager.Instance.GetGoldRewardForVideo(41), cash = LevelManager.Instance.GetZombucksRewardForVideo(41);
            // They must differ from mission 1's gold reward, so a payment that ignored the mission
            // reached would fail here.
            Assert.NotEqual(LevelManager.Instance.GetGoldRewardForVideo(1), gold);
            Click(play, Store + "FreeGoldTab");
            Click(play, Store + "ScrollView/FreeGoldPage/WATCH_VIDEO_GOLD");
            Click(play, Store + "ScrollView/FreeGoldPage/WATCH_VIDEO_CASH");
            // Both videos pay into a purse that starts empty, so it must equal the two rewards
            // exactly.
            AssertPurse(gold, cash);

            const string like = Store + "ScrollView/FreeGoldPage/LIKE_RB";
            Assert.False(Commands.Find(like + "/doneGo").activeSelf);
            Click(play, like);
            // The like is recorded in like_rb, its done mark shows, and its collider is turned
            // off.
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("like_rb", 0));
            Assert.True(Commands.Find(like + "/doneGo").activeSelf);
            Assert.False(Commands.Find(like).GetComponent<Collider>().enabled);
            play.NoExceptions();
        }
    }
}
