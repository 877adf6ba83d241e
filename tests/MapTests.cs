/*
 * Each test reaches the map through Map, which starts the game once, reads the tutorial, writes
 * the given key and value pairs with EncryptedPlayerPrefs, saves them and starts again, so the map
 * loads with that progress. Won builds those pairs for a last won mission, setting ACHIEVED_LEVEL
 * one past it and appending any extra pairs. Find, Click, Text and Shown resolve paths under "UI
 * Root/"; Click taps through the UIButton component and then waits half a second for popups to
 * settle. The tests check stored prefs as well as what is on screen, and each ends with
 * play.NoExceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The world map as a player reaches it: progress on the path, survival, the bus,
/// the wall, achievements, records, the tutorial pages and the back key.</summary>
public class MapTests
{
    /// <summary>Starts once, saves the given progress (key, value pairs) and starts again on the map.</summary>
    static void Map(Play play, params object[] saved) {
        Scenes.Start(null);
        play.Do("wait 5");
        play.ReadTutorial();
        // Reads the pairs two at a time. A string value is stored with SetString and anything else
        // is unboxed as an int, so a value of any other type makes the cast throw.
        for (int i = 0; i < saved.Length; i += 2) {
            if (saved[i + 1] is string) EncryptedPlayerPrefs.SetString((string)saved[i], (string)saved[i + 1]);
            else EncryptedPlayerPrefs.SetInt((string)saved[i], (int)saved[i + 1]);
        }
        // Saving before the second start lets the written values outlast the restart.
        PlayerPrefs.Save();
        Scenes.Start(null);
        play.Do("wait 5");
    }

    /// <summary>A player whose last won mission is the given one, the pointer already standing past it.</summary>
    static object[] Won(int mission, params object[] more) {
        // Example: Won(12, "cash", 100, "gold", 700) gives eight entries: SEASON_LEVEL 12,
        // ACHIEVED_LEVEL 13, cash 100, gold 700.
        object[] saved = new object[4 + more.Length];
        saved[0] = EPPrefs.SEASON_LEVEL; saved[1] = mission;
        saved[2] = EPPrefs.ACHIEVED_LEVEL; saved[3] = mission + 1;
        more.CopyTo(saved, 4);
        return saved;
    }

    static GameObject Find(string path) { return Commands.Find("UI Root/" + path); }

    static void Click(Play play, string path) {
        Find(path).GetComponent<UIButton>().Click();
        play.Do("wait 0.5");
    }

    static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }

    /// <summary>
    /// Uses activeInHierarchy, so an object counts as hidden whenever any of its parents is
    /// inactive.
    /// </summary>
    static bool Shown(string path) { return Find(path).activeInHierarchy; }

    static MessagePopup Message() { return LevelManager.Instance.popupContainer.messagePopup; }

    // ---- a won mission: the pointer and the announcements ---------------------------------------

    [Fact]
    public void AWonMissionWalksThePointerOnAndTheStrikeOpenedThereJumpsToTheBus() {
        using (Play play = new Play(null)) {
            // Mission 24 won: the game saved it as the season level while the pointer stood on it.
            Map(play, EPPrefs.SEASON_LEVEL, 24, EPPrefs.ACHIEVED_LEVEL, 24);
            // The saved ACHIEVED_LEVEL was 24. Finding the pointer on Mission25 and reading 25
            // back shows the map walked it on and stored the step.
            Assert.NotNull(Find("Map/MapMissions/Mission25/MyPointer"));
            Assert.True(Find("Map/MapMissions/Mission25").GetComponent<UISprite>().enabled);
            Assert.False(Find("Map/MapMissions/Mission26").GetComponent<UISprite>().enabled);
            Assert.Equal(25, EncryptedPlayerPrefs.GetInt(EPPrefs.ACHIEVED_LEVEL, 0));
            Assert.True(Shown("Popups/MessagePopup"));
            // The flamethrower announcement both shows the flamethrower sprite and stores
            // flamethrower as the ROBOT.
            Assert.Equal("flamethrower_full", Message().sprite.spriteName);
            Assert.Equal("flamethrower", EncryptedPlayerPrefs.GetString(EPPrefs.ROBOT, ""));

            Click(play, "Popups/MessagePopup/Go");
            Assert.False(Shown("Popups/MessagePopup"));
            Assert.True(Shown("Popups/BusPopup"));
            Assert.True(Shown("Popups/BusPopup/BusSprite/flamethrower"));
            // The early access button stays hidden because the strike is already opened.
            Assert.False(Shown("Popups/BusPopup/FLAMETHROWER/EarlyAccessButton"));
            play.NoExceptions();
        }
    }

    [Fact]
    public void EachKindOfAnnouncementJumpsToItsOwnScreen() {
        using (Play play = new Play(null)) {
            // The first wall opens at mission 5.
            Map(play, EPPrefs.SEASON_LEVEL, 4, EPPrefs.ACHIEVED_LEVEL, 4);
            Assert.Equal(MessagePopup.MessageType.WALL_NEW, Message().messageType);
            Click(play, "Popups/MessagePopup/Go");
            Assert.True(Shown("Popups/WallPopup"));
            Assert.True(Shown("Popups/WallPopup/WallButtons/Wall1/selected"));

            // The rifle's second rank opens at mission 6 and leads to its owner.
            Map(play, EPPrefs.SEASON_LEVEL, 5, EPPrefs.ACHIEVED_LEVEL, 5);
            Assert.Equal("rifle", Message().sprite.spriteName);
            Click(play, "Popups/MessagePopup/Go");
            play.Do("wait 1");
            Assert.Equal(Hero.Name.BOB, LevelManager.Instance.popupContainer.heroPopup.heroName);
            Assert.Equal(PopupsContainer.PopupType.HERO_POPUP, LevelManager.Instance.popupContainer.current);

            // Survival opens at mission 110 and the jump shows its button.
            Map(play, EPPrefs.SEASON_LEVEL, 109, EPPrefs.ACHIEVED_LEVEL, 109);
            Assert.Equal(MessagePopup.MessageType.SURVIVAL_OPEN, Message().messageType);
            // The survival pointer appears only after Go is tapped.
            Assert.False(Shown("Map/Survival/SurvivalPointer"));
            Click(play, "Popups/MessagePopup/Go");
            Assert.True(Shown("Map/Survival/SurvivalPointer"));
            play.NoExceptions();
        }
    }

    [Fact]
    public void ThePointerWalksOnlyOnceToANewMissionAndStaysOnTheLast() {
        using (Play play = new Play(null)) {
            Map(play, EPPrefs.SEASON_LEVEL, 24, EPPrefs.ACHIEVED_LEVEL, 24);
            // Closing the announcement and restarting must not bring it back, and the pointer
            // stays on Mission25 without the map staying busy.
            Click(play, "Popups/MessagePopup/Close");
            PlayerPrefs.Save();
            Scenes.Start(null);
            play.Do("wait 5");
            Assert.False(Shown("Popups/MessagePopup"));
            Assert.NotNull(Find("Map/MapMissions/Mission25/MyPointer"));
            Assert.False(LevelManager.Instance.isMapBusy);

            // Mission 260 counts as the last one: no announcement appears and ACHIEVED_LEVEL stays
            // at 260 instead of moving one past it.
            Map(play, EPPrefs.SEASON_LEVEL, 260, EPPrefs.ACHIEVED_LEVEL, 260);
            Assert.False(Shown("Popups/MessagePopup"));
            Assert.NotNull(Find("Map/MapMissions/Mission260/MyPointer"));
            Assert.Equal(260, EncryptedPlayerPrefs.GetInt(EPPrefs.ACHIEVED_LEVEL, 0));
            play.NoExceptions();
        }
    }

    [Fact]
    public void TheMapsNoticesAndLabelsCarryTheirNumbersAndNames() {
        using (Play play = new Play(null)) {
            Map(play, EPPrefs.SEASON_LEVEL, 24, EPPrefs.ACHIEVED_LEVEL, 24, EPPrefs.SURVIVAL_RECORD, 7);
            Assert.Contains("flamethrower", Message().message.text);
            // The saved SURVIVAL_RECORD of 7 appears in the wave record label.
            Assert.Contains("7", Text("Map/Survival/waveRecord"));
            Click(play, "Popups/MessagePopup/Close");
            Click(play, "Map/Survival");
            // With the survival button tapped before mission 110, the message names 110.
            Assert.Contains("110", Message().message.text);
            Click(play, "Popups/MessagePopup/Close");
            Click(play, "HeroButtons/BOB");
            play.Do("wait 1.5");
            Assert.Contains("1", Text("Popups/HeroPopup/ScrollView/WeaponUpgrade1/rankLabelBox/rankLabel"));
            play.NoExceptions();
        }
    }

    // ---- taps on the mission path and the slider ------------------------------------------------

    [Fact]
    public void ANewPlayersUnreachedMissionAndUnopenedSliderTakeNoTapWhileMissionOneOpensItsSlider() {
        using (Play play = new Play(null)) {
            Map(play);
            // Both a UIButton tap and the call command reach Mission50. The command logs why it is
            // refused into play.Output, which the next assertion reads.
            Click(play, "Map/MapMissions/Mission50");
            play.Do("call MapMissions OnMissionClick from \"UI Root/Map/MapMissions/Mission50\"", "wait 0.5");
            Assert.Contains("Mission50 takes no tap: its widget is not drawn", play.Output.ToString());
            Assert.False(Shown("Popups/SliderPopup"));
            string next = "call SliderPopup OnSliderButtonClick from \"UI Root/Popups/SliderPopup/Next\"";
            play.Do(next, "wait 0.5");
            Assert.Contains("SliderPopup/Next takes no tap: it is not on the screen", play.Output.ToString());
            Click(play, "Map/MapMissions/Mission1");
            Assert.True(Shown("Popups/SliderPopup"));
            // Tapping Mission1 opens the slider and sets currentLevel to 1; a single Next tap then
            // moves slideNumber from 2 to 3.
            Assert.Equal(1, LevelManager.Instance.currentLevel);
            play.Do("wait 0.5");
            SliderButton nextButton = Find("Popups/SliderPopup/Next").GetComponent<SliderButton>();
            Assert.Equal(2, nextButton.slideNumber);
            play.Do(next, "wait 0.5");
            Assert.Equal(3, nextButton.slideNumber);
            play.NoExceptions();
        }
    }

    // ---- the survival button --------------------------------------------------------------------

    [Fact]
    public void SurvivalIsLockedBeforeMission110() {
        using (Play play = new Play(null)) {
            Map(play);
            Click(play, "Map/Survival");
            Assert.True(Shown("Popups/MessagePopup"));
            // The message must equal the localized NOT_AVAILABLE text formatted with 110.
            Assert.Equal(string.Format(Localization.Get(LTypes.NOT_AVAILABLE), 110), Message().message.text);
            Assert.False(Shown("Popups/SliderPopup"));
            Assert.False(Shown("Popups/LoadingPopup"));
            play.NoExceptions();
        }
    }

    [Fact]
    public void SurvivalOpensForPreparationOnceMission110IsReached() {
        using (Play play = new Play(null)) {
            // Won(109) stores ACHIEVED_LEVEL 110, which unlocks survival.
            Map(play, Won(109));
            Click(play, "Map/Survival");
            Assert.False(Shown("Popups/MessagePopup"));
            Assert.True(Shown("Popups/SliderPopup"));
            // Survival prepares with currentLevel 0 and the SURVIVAL play mode.
            Assert.Equal(0, LevelManager.Instance.currentLevel);
            Assert.Equal(MainGameSystem.PlayMode.SURVIVAL, LevelManager.Instance.missionPlayMode);
            play.NoExceptions();
        }
    }

    // ---- the bus popup's strike upgrades --------------------------------------------------------

    const string Bus = "Popups/BusPopup/";

    [Fact]
    public void ANewPlayerUpgradesTheMinigunAndTheMedkitForGold() {
        using (Play play = new Play(null)) {
            // The 600 gold is spent in full on the two rank-2 upgrades, which leaves 0.
            Map(play, "gold", 600);
            Click(play, "BusButton");
            Click(play, Bus + "MINIGUN/UpgradeButton");
            Click(play, Bus + "MEDKIT/UpgradeButton");
            Assert.Equal("2", Text(Bus + "MINIGUN/rankBox/rank"));
            Assert.Equal("2", Text(Bus + "MEDKIT/rankBox/rank"));
            // The label shows this key text exactly as the test compares it.
            Assert.Equal("POPUP_INVULNARABLE_NO", Text(Bus + "MEDKIT/parameter2Box/parameter2"));
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("gold", -1));
            play.NoExceptions();
        }
    }

    [Fact]
    public void AStrikeUpgradesForGoldUntilTheGoldRunsShort() {
        using (Play play = new Play(null)) {
            // Won(12) stores ACHIEVED_LEVEL 13. Early access opens the flamethrower at rank 1, and
            // the 600 gold upgrade leaves 700 - 600 = 100 gold.
            Map(play, Won(12, "cash", 100, "gold", 700));
            Click(play, "BusButton");
            Click(play, Bus + "FLAMETHROWER/EarlyAccessButton");
            Assert.Equal("1", Text(Bus + "FLAMETHROWER/rankBox/rank"));
            Assert.Equal("600", Text(Bus + "FLAMETHROWER/UpgradeButton/upgradePrice"));

            Click(play, Bus + "FLAMETHROWER/UpgradeButton");
            Assert.Equal("2", Text(Bus + "FLAMETHROWER/rankBox/rank"));
            Assert.Equal("40", Text(Bus + "FLAMETHROWER/parameter1Box/parameter1"));
            Assert.Equal("100", Text("MapUIElements/Gold"));
            Assert.Equal(100, EncryptedPlayerPrefs.GetInt("gold", -1));

            // Rank 3 costs 900 gold.
            Click(play, Bus + "FLAMETHROWER/UpgradeButton");
            // With only 100 gold, the rank-3 upgrade opens a BUY_GOLD message and leaves both the
            // rank and the gold unchanged.
            Assert.True(Shown("Popups/MessagePopup"));
            Assert.Equal(MessagePopup.MessageType.BUY_GOLD, Message().messageType);
            Assert.Equal(2, EncryptedPlayerPrefs.GetInt("flamethrower_activated", -1));
            Assert.Equal(100, EncryptedPlayerPrefs.GetInt("gold", -1));
            play.NoExceptions();
        }
    }

    [Fact]
    public void TheLastStrikeRankCostsCashTheTopRankOffersNoUpgradeAndEarlyAccessNeedsCash() {
        using (Play play = new Play(null)) {
            // The flamethrower starts at rank 4 and the medkit at rank 5; 30 cash is too little
            // for the cash-priced upgrade.
            Map(play, Won(50, "cash", 30, "gold", 100000, EPPrefs.ROBOT, "flamethrower",
                "flamethrower_activated", 4, "medkit_activated", 5));
            Click(play, "BusButton");

            Click(play, Bus + "FLAMETHROWER/UpgradeButton");
            // The rank-5 upgrade asks for cash, so the 100000 gold does not help: BUY_CASH appears
            // and the rank stays at 4.
            Assert.Equal(MessagePopup.MessageType.BUY_CASH, Message().messageType);
            Assert.Equal(4, EncryptedPlayerPrefs.GetInt("flamethrower_activated", -1));
            Click(play, "Popups/MessagePopup/Close");

            // At the top rank no upgrade is offered.
            Assert.False(Shown(Bus + "MEDKIT/UpgradeButton"));
            Assert.Equal("POPUP_INVULNARABLE_YES", Text(Bus + "MEDKIT/parameter2Box/parameter2"));

            // The icethrower's early access costs 80 cash.
            Click(play, Bus + "ICETHROWER/EarlyAccessButton");
            // The early access needs 80 cash against 30 held, so nothing is bought and ROBOT, cash
            // and gold all keep their values.
            Assert.Equal(MessagePopup.MessageType.BUY_CASH, Message().messageType);
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("icethrower_activated", 0));
            Assert.Equal("flamethrower", EncryptedPlayerPrefs.GetString(EPPrefs.ROBOT, ""));
            Assert.Equal(30, EncryptedPlayerPrefs.GetInt("cash", -1));
            Assert.Equal(100000, EncryptedPlayerPrefs.GetInt("gold", -1));
            play.NoExceptions();
        }
    }

    // ---- the wall popup -------------------------------------------------------------------------

    const string Walls = "Popups/WallPopup/ScrollView/";

    [Fact]
    public void TheNextWallIsBoughtForGoldOnceItsMissionIsReached() {
        using (Play play = new Play(null)) {
            // Won(4) stores ACHIEVED_LEVEL 5, which reaches wall 1. Buying it for 4000 leaves 5000
            // - 4000 = 1000 gold and sets CURRENTWALLRANK to 1.
            Map(play, Won(4, "gold", 5000));
            Click(play, "WallButton");
            Assert.Equal("4000", Text(Walls + "Wall1/UpgradeButton/upgradePrice"));
            Click(play, Walls + "Wall1/UpgradeButton");
            Assert.Equal("1000", Text("MapUIElements/Gold"));
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt(OptionsMenu.Key.CURRENTWALLRANK, 0));
            Assert.True(Shown(Walls + "Wall1/inUseBox"));
            Assert.False(Shown(Walls + "Wall1/UpgradeButton"));
            // Wall 2 waits for mission 18: no gold button, only early access.
            Assert.False(Shown(Walls + "Wall2/UpgradeButton"));
            Assert.True(Shown(Walls + "Wall2/opensAtMissionBox"));
            play.NoExceptions();
        }
    }

    [Fact]
    public void OnlyTheWallAfterTheOneInUseCanBeBoughtAndEarlyAccessNeedsCash() {
        using (Play play = new Play(null)) {
            // Walls 1 to 3 open by mission 38; the player has wall 1.
            Map(play, Won(45, "gold", 100000, "cash", 50, OptionsMenu.Key.CURRENTWALLRANK, 1));
            Click(play, "WallButton");
            Assert.True(Shown(Walls + "Wall2/UpgradeButton"));
            // Wall 3's button is shown but its collider is off, so only the wall right after the
            // one in use takes a tap.
            Assert.True(Find(Walls + "Wall2/UpgradeButton").GetComponent<Collider>().enabled);
            Assert.True(Shown(Walls + "Wall3/UpgradeButton"));
            Assert.False(Find(Walls + "Wall3/UpgradeButton").GetComponent<Collider>().enabled);

            // Wall 4 opens at mission 68; after wall 3 its early access costs 182 cash.
            Click(play, Walls + "Wall2/UpgradeButton");
            // Walls 2 and 3 are bought for gold in order, which raises CURRENTWALLRANK to 3 and
            // turns on wall 4's early access.
            Click(play, Walls + "Wall3/UpgradeButton");
            Assert.Equal(3, EncryptedPlayerPrefs.GetInt(OptionsMenu.Key.CURRENTWALLRANK, 0));
            Assert.True(Find(Walls + "Wall4/EarlyAccessButton").GetComponent<Collider>().enabled);
            Click(play, Walls + "Wall4/EarlyAccessButton");
            // With 50 cash against the 182 needed, BUY_CASH appears, and both the wall rank and
            // the cash stay as they were.
            Assert.Equal(MessagePopup.MessageType.BUY_CASH, Message().messageType);
            Assert.Equal(3, EncryptedPlayerPrefs.GetInt(OptionsMenu.Key.CURRENTWALLRANK, 0));
            Assert.Equal(50, EncryptedPlayerPrefs.GetInt("cash", -1));
            play.NoExceptions();
        }
    }

    // ---- the achievements popup -----------------------------------------------------------------

    [Fact]
    public void EveryAchievementRowIsTitledAndAClaimedRewardAddsItsCashOnce() {
        using (Play play = new Play(null)) {
            // The first flamethrower upgrade earns the fireman achievement (5 cash).
            Map(play, "cash", 10, GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString(), 1);
            Click(play, "AchievementsButton");
            play.Do("wait 1");
            // Each achievement row has a non-empty title.
            Assert.All(LevelManager.Instance.popupContainer.achievementsPopup.achievements, a => Assert.NotEqual("", a.title.text));
            Assert.Equal("0/1", Text("Popups/AchievementsPopup/ScrollView/BUILDER/goal"));
            const string row = "Popups/AchievementsPopup/ScrollView/FIREMAN/";
            Assert.True(Shown(row + "rewardAvailable"));
            Assert.True(Find(row + "ClaimButton").GetComponent<Collider>().enabled);
            // A claim before its goal takes no tap.
            const string killer = "Popups/AchievementsPopup/ScrollView/ZOMBIE_KILLER/";
            Click(play, killer + "ClaimButton");
            // The unmet ZOMBIE_KILLER claim stores no reward key, so the default of -1 comes back.
            Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("ACHIEVEMENT_ZOMBIE_KILLER_REWARD", -1));

            Click(play, row + "ClaimButton");
            play.Do("wait 1");
            Assert.Equal("15", Text("MapUIElements/Cash"));
            Assert.False(Shown(row + "rewardAvailable"));
            Assert.False(Shown(row + "ClaimButton/reward"));
            Assert.False(Find(row + "ClaimButton").GetComponent<Collider>().enabled);

            // This tap goes straight to the UIButton, past the disabled collider, yet cash stays
            // at 15, so the reward is paid only once.
            Find(row + "ClaimButton").GetComponent<UIButton>().Click();
            play.Do("wait 1");
            Assert.Equal(15, EncryptedPlayerPrefs.GetInt("cash", -1));

            // A hundred kills, counted at the next start, reach its goal: the claim pays 5 once.
            EncryptedPlayerPrefs.SetInt("bob_kills", 100);
            // The kill count is set together with the recheck flag, and a restart follows so the
            // achievements read them again.
            EncryptedPlayerPrefs.SetInt("achievements_recheck", 1);
            PlayerPrefs.Save();
            Scenes.Start(null);
            play.Do("wait 5");
            Click(play, "AchievementsButton");
            play.Do("wait 1");
            Click(play, killer + "ClaimButton");
            // Two claim taps still give only 15 + 5 = 20 cash.
            Click(play, killer + "ClaimButton");
            Assert.Equal(20, EncryptedPlayerPrefs.GetInt("cash", -1));
            play.NoExceptions();
        }
    }

    // ---- the records popup ----------------------------------------------------------------------

    [Fact]
    public void OfflineRecordsShowOneYouRowWithTheLocalRecordOnEachTab() {
        using (Play play = new Play(null)) {
            // Won(12) stores season level 12 and ACHIEVED_LEVEL 13, and the lone "You" row is
            // expected to show 12.
            Map(play, Won(12, "recordsblocksnumber", 17));
            Click(play, "RecordsButton");
            Assert.True(Shown("Popups/RecordsPopup/FbConnect"));
            Assert.False(Shown("Popups/RecordsPopup/Invite"));
            Transform missions = Find("Popups/RecordsPopup/MissionRecords/Grid").transform;
            Assert.Equal(1, missions.childCount);
            Assert.Equal("You", missions.GetChild(0).GetComponent<PlayerItem>().nameLabel.text);
            Assert.Equal("12", missions.GetChild(0).GetComponent<PlayerItem>().scoreLabel.text);

            // Tapping the chain tab a second time still leaves the chain records showing and the
            // mission records hidden.
            Click(play, "Popups/RecordsPopup/ChainTab");
            Click(play, "Popups/RecordsPopup/ChainTab");
            Assert.False(Shown("Popups/RecordsPopup/MissionRecords"));
            Transform chain = Find("Popups/RecordsPopup/ChainRecords/Grid").transform;
            Assert.Equal(1, chain.childCount);
            Assert.Equal("17", chain.GetChild(0).GetComponent<PlayerItem>().scoreLabel.text);
            play.NoExceptions();
        }
    }

    [Fact]
    public void FriendsRecordsReadPlacesOneTwoThreeByScoreAndALateAvatarReachesTheFriendOnEachTab() {
        using (Play play = new Play(null)) {
            Map(play);
            // Friends' records kept from an earlier connection.
            foreach (string[] f in new[] { new[] { "1", "Ann", "5" }, new[] { "2", "Ben", "12" }, new[] { "3", "Cid", "8" } }) {
                LevelManager.Instance.fbUsersData[f[0]] = new FbUser { fbId = f[0], fbName = f[1], lastLevelPointer = int.Parse(f[2]) };
            }
            Click(play, "RecordsButton");
            Transform rows = Find("Popups/RecordsPopup/MissionRecords/Grid").transform;
            for (int i = 0; i < 3; i++) {
                PlayerItem row = rows.GetChild(i).GetComponent<PlayerItem>();
                Assert.Equal(new[] { "Ben", "Cid", "Ann" }[i], row.nameLabel.text);
                Assert.Equal((i + 1).ToString(), row.placeLabel.text);
            }
            // Ann's avatar, still on its way when a second tab is built, reaches her row on both.
            Click(play, "Popups/RecordsPopup/ChainTab");
            Transform chain = Find("Popups/RecordsPopup/ChainRecords/Grid").transform;
            Assert.Equal(3, chain.childCount);
            // The texture is set only after both grids are built. Assert.Same then checks that
            // Ann's row in each grid shows this very instance.
            Texture2D avatar = new Texture2D(1, 1);
            LevelManager.Instance.fbUsersData["1"].fbTexture = avatar;
            play.Do("wait 0.1");
            foreach (Transform grid in new[] { rows, chain }) {
                Assert.Same(avatar, grid.GetComponentsInChildren<PlayerItem>().Single(r => r.nameLabel.text == "Ann").avatarTex.mainTexture);
            }
            play.NoExceptions();
        }
    }

    // ---- the tutorial ---------------------------------------------------------------------------

    [Fact]
    public void ANewPlayersMapOpensTheTutorialOnceAndItsStartLeadsToThePromo() {
        using (Play play = new Play(null)) {
            // This test skips Map and ReadTutorial, so the player is new and the tutorial opens by
            // itself.
            Scenes.Start(null);
            play.Do("wait 5");
            const string tut = "Popups/TutorialPopup/";
            Assert.True(Shown(tut));
            Assert.False(Shown(tut + "Close"));
            Assert.False(Shown("Popups/FacebookConnectPopup"));
            Transform view = Find(tut + "ScrollView").transform;
            Click(play, tut + "Next");
            Click(play, tut + "Next");
            Click(play, tut + "Prev");
            play.Do("wait 1");
            // Next, Next, Prev ends on page 2, so the scroll view sits at minus Page2's x, within
            // one unit.
            Assert.Equal(-Find(tut + "ScrollView/Page2").transform.localPosition.x, view.localPosition.x, 1);
            for (int i = 0; i < 3; i++) Click(play, tut + "Next");
            // Three more Next taps reach the last page, whose button reads START. Its tap closes
            // the tutorial and opens the Facebook connect popup.
            Assert.Equal("START", Text(tut + "Next/Label"));
            Click(play, tut + "Next");
            Assert.False(Shown(tut));
            Assert.True(Shown("Popups/FacebookConnectPopup"));
            Assert.False(LevelManager.Instance.isMapBusy);

            PlayerPrefs.Save();
            // After a restart the tutorial stays closed and the map is not busy.
            Scenes.Start(null);
            play.Do("wait 5");
            Assert.False(Shown(tut));
            Assert.False(LevelManager.Instance.isMapBusy);
            play.NoExceptions();
        }
    }

    // ---- hero buttons ---------------------------------------------------------------------------

    [Fact]
    public void TheHeroButtonsHoldTheDataFilesEntriesTurnOverInTurnAndStillOpenTheirHero() {
        using (Play play = new Play(null)) {
            Map(play);
            // Once filled, the three buttons turn over one by one and come back.
            Scenes.Start(null);
            // Over 150 frames this keeps the largest number of hero buttons turned over at the
            // same moment, shown by a negative x scale. It must reach 3, and none may still be
            // turned at the end.
            int turned = 0;
            for (int frame = 0; frame < 150; frame++) {
                PlayerLoop.Frame();
                turned = Mathf.Max(turned, Object.FindObjectsOfType<HeroButton>().Count(b => b.transform.localScale.x < 0));
            }
            Assert.Equal(3, turned);
            Assert.DoesNotContain(Object.FindObjectsOfType<HeroButton>(), b => b.transform.localScale.x < 0);
            Assert.NotNull(Commands.Find("MapHeroes").GetComponent<MapHeroes.LevelManager>());
            Assert.Equal("BOB", Find("HeroButtons/BOB").GetComponent<HeroButton>().mData);
            Assert.Equal("HUNTER", Find("HeroButtons/HUNTER").GetComponent<HeroButton>().mData);
            Assert.Equal("CRASHGIRL", Find("HeroButtons/CRASHGIRL").GetComponent<HeroButton>().mData);
            // The name label holds the lower-case text, while mData holds the upper-case hero
            // name.
            Assert.Equal("hunter", Text("HeroButtons/HUNTER/nameLabel"));

            Click(play, "HeroButtons/BOB");
            Assert.True(Shown("Popups/HeroPopup"));
            Assert.Equal(Hero.Name.BOB, Find("Popups/HeroPopup").GetComponent<HeroPopup>().heroName);
            play.NoExceptions();
        }
    }

    // ---- the back key, dragging and pinching ----------------------------------------------------

    [Fact]
    public void EscapeOnTheMapQuits() {
        using (Play play = new Play(null)) {
            Map(play);
            // On the map, Escape requests a quit.
            play.Do("key Escape");
            Assert.True(PlayerLoop.QuitRequested);
            play.NoExceptions();
        }
    }

    [Fact]
    public void DraggingTheMapMovesItsCameraByTheDragAndSpringsBackWithinTheMap() {
        using (Play play = new Play(null)) {
            Map(play);
            Transform cam = Object.FindObjectOfType<UIDraggableCamera>().transform;
            Vector3 start = cam.localPosition;
            // The finger moves -100, -150 and the camera moves +100, +150, checked to three
            // decimal places.
            play.Do("drag 700 400 600 250", "wait 1");
            Assert.Equal(start.x + 100f, cam.localPosition.x, 3);
            Assert.Equal(start.y + 150f, cam.localPosition.y, 3);
            // Far past the first mission on the left: let go, the camera comes back to the map's edge.
            play.Do("drag 100 400 1100 400", "wait 2");
            Assert.InRange(cam.localPosition.x, -Find("Map/MapMissions/Mission1").GetComponent<UIWidget>().width / 2f, 0f);
            Assert.Equal(start.y + 150f, cam.localPosition.y, 3);
            play.NoExceptions();
        }
    }

    [Fact]
    public void PinchingApartZoomsTheMapInToItsLimitAndTogetherZoomsOut() {
        using (Play play = new Play(null)) {
            Map(play);
            UIViewport view = Object.FindObjectOfType<UIViewport>();
            // One pinch apart brings fullSize to 0.9. Ten more stop somewhere between 0.35 and
            // 0.5, and one pinch together raises it by 0.1.
            play.Do("pinch 100");
            Assert.Equal(0.9f, view.fullSize, 3);
            for (int i = 0; i < 10; i++) play.Do("pinch 100");
            float nearest = view.fullSize;
            Assert.InRange(nearest, 0.35f, 0.5f);
            play.Do("pinch -100");
            Assert.Equal(nearest + 0.1f, view.fullSize, 3);
            play.NoExceptions();
        }
    }

    [Fact]
    public void EscapeInAMissionPausesInsteadOfQuitting() {
        using (Play play = new Play(null)) {
            JourneyTests.EnterMissionOne(play);
            // Inside a mission, Escape opens the pause popup and no quit is requested.
            play.Do("key Escape", "wait 0.5");
            Assert.False(PlayerLoop.QuitRequested);
            Assert.Equal(PopupsContainer.PopupType.PAUSE_POPUP, LevelManager.Instance.popupContainer.current);
            play.NoExceptions();
        }
    }
}
