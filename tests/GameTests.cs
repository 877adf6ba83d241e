/*
 * Drives the game scene through the Play harness, with real drags, clicks, key presses and waits,
 * then asserts on the board, HUD labels, saved values and the active scene. Most tests start the
 * game, seed progress in EncryptedPlayerPrefs, restart so the seed is loaded, and enter a mission
 * from the map. The board helpers work on a copy of the tile colours: a swap is tried on the copy
 * and undone, and real blocks are changed only to paint a known run of four. Swap then plays
 * frames until the board takes moves again, and PlayUntil repeats this toward a condition. Every
 * test ends with NoExceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Colour = MainGameSystem.CommonBlock;
using Object = UnityEngine.Object;

/// <summary>The game scene: the board, survival, the bus strikes, the pause popup and the mission's result.</summary>
public class GameTests
{
    // ---- helpers -------------------------------------------------------------------------------

    /// <summary>A mission that the saved progress has reached, entered from the map after a restart.</summary>
    static MainGameSystem EnterMission(Play play, int mission, Action seed = null) {
        Scenes.Start(null);
        play.Do("wait 5");
        play.ReadTutorial();
        // The seed for mission m is SEASON_LEVEL m-1 and ACHIEVED_LEVEL m. For mission 6 that is 5
        // and 6, and winning that mission later raises SEASON_LEVEL to 6.
        EncryptedPlayerPrefs.SetInt(EPPrefs.SEASON_LEVEL, mission - 1);
        EncryptedPlayerPrefs.SetInt(EPPrefs.ACHIEVED_LEVEL, mission);
        // The caller's seed runs between the two starts and ahead of Save, so it is stored before
        // the game loads again.
        if (seed != null) seed();
        PlayerPrefs.Save();
        Scenes.Start(null);
        play.Do("wait 5");
        return JourneyTests.FromMap(play, mission);
    }

    static Colour[,] Colours(Block[,] tiles) {
        // The copy has the board's dimensions and holds NONE for an empty cell, so swaps can be
        // tried without touching a Block.
        Colour[,] c = new Colour[tiles.GetLength(0), tiles.GetLength(1)];
        for (int x = 0; x < c.GetLength(0); x++) for (int y = 0; y < c.GetLength(1); y++) c[x, y] = tiles[x, y] == null ? Colour.NONE : tiles[x, y]._type;
        return c;
    }

    static bool Inside(Colour[,] c, int x, int y) { return x >= 0 && y >= 0 && x < c.GetLength(0) && y < c.GetLength(1); }

    /// <summary>The longest run of one colour through a cell, across or down.</summary>
    static int RunAt(Colour[,] c, int x, int y) {
        // For each direction, across and down, the cell counts itself plus the equal cells on both
        // sides. For a row ORANGE ORANGE [ORANGE] RED that gives 3 across.
        int best = 0;
        foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } }) {
            int n = 1;
            // k steps outward while the next cell is on the board and has this cell's colour. The
            // loop below walks the opposite way.
            for (int k = 1; Inside(c, x + d[0] * k, y + d[1] * k) && c[x + d[0] * k, y + d[1] * k] == c[x, y]; k++) n++;
            for (int k = 1; Inside(c, x - d[0] * k, y - d[1] * k) && c[x - d[0] * k, y - d[1] * k] == c[x, y]; k++) n++;
            best = Mathf.Max(best, n);
        }
        // An empty cell gives 0, however many empty cells surround it.
        return c[x, y] == Colour.NONE ? 0 : best;
    }

    static int RunCells(Colour[,] c) {
        int n = 0;
        // This counts cells on runs, not runs. A single run of four gives 4, and two crossing runs
        // of three sharing a cell give 5.
        for (int x = 0; x < c.GetLength(0); x++) for (int y = 0; y < c.GetLength(1); y++) if (RunAt(c, x, y) >= 3) n++;
        return n;
    }

    static bool Plain(Block b) {
        // A null cell, a special block or a closed block is not plain, so the helpers never swap
        // or paint one.
        return b != null && b._specialType == MainGameSystem.SpecialBlock.NONE && b._closedType == MainGameSystem.ClosedBlock.NONE;
    }

    /// <summary>Neighbours whose swap makes a run of three (matching) or makes none.</summary>
    static Block[] FindSwap(MainGameSystem game, bool matching) {
        Block[,] t = game._tiles;
        Colour[,] c = Colours(t);
        // Cells are scanned x by x, then y by y, and each is paired with its neighbour at x+1 and
        // at y+1, so every adjacent pair is tried once.
        for (int x = 0; x < c.GetLength(0); x++) for (int y = 0; y < c.GetLength(1); y++) foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } }) {
            int x2 = x + d[0], y2 = y + d[1];
            // Equal colours are skipped, since swapping them changes nothing.
            if (!Inside(c, x2, y2) || !Plain(t[x, y]) || !Plain(t[x2, y2]) || c[x, y] == c[x2, y2]) continue;
            // The swap is made on the copy, and both moved cells are measured, since either can
            // complete a run.
            Colour keep = c[x, y]; c[x, y] = c[x2, y2]; c[x2, y2] = keep;
            bool makes = RunAt(c, x, y) >= 3 || RunAt(c, x2, y2) >= 3;
            // The copy is swapped back before the next pair, so it keeps matching the board.
            c[x2, y2] = c[x, y]; c[x, y] = keep;
            // The first pair with the wanted outcome is returned, so the same board always gives
            // the same pair.
            if (makes == matching) return new[] { t[x, y], t[x2, y2] };
        }
        // Thrown when no plain pair fits, for example when matching is true and no swap on the
        // board makes a run.
        throw new InvalidOperationException("no such swap on the board");
    }

    /// <summary>Colours blocks 1, 2 and 4 of four in a column and the one beside the third, so
    /// that swapping the third with that neighbour makes a run of exactly four, and nothing else.</summary>
    static Block[] PaintRunOfFour(MainGameSystem game, Colour colour) {
        Block[,] t = game._tiles;
        // The candidates are a column of four cells from row y up and a neighbour on either side
        // of the third cell.
        for (int x = 0; x < t.GetLength(0); x++) for (int y = 0; y + 3 < t.GetLength(1); y++) foreach (int side in new[] { 1, -1 }) {
            // The copy is rebuilt for each candidate because the tries below write into it.
            Colour[,] c = Colours(t);
            // The third cell must not already have the colour, or painting the other three would
            // make a run of four before any swap. Its neighbour must exist and be plain.
            if (!Inside(c, x + side, y + 2) || c[x, y + 2] == colour || !Plain(t[x + side, y + 2])) continue;
            // All four column cells must be plain too.
            if (Enumerable.Range(y, 4).Any(row => !Plain(t[x, row]))) continue;
            c[x, y] = c[x, y + 1] = c[x, y + 3] = c[x + side, y + 2] = colour;
            // A painting that already makes a run of three anywhere is rejected, so the board
            // holds no run before the test's swap.
            if (RunCells(c) > 0) continue;
            // The swap is tried on the copy: the neighbour takes the third cell's old colour and
            // the third cell takes the colour.
            c[x + side, y + 2] = c[x, y + 2]; c[x, y + 2] = colour;
            // Exactly 4 run cells, with the bottom cell on a run of 4, means the swap makes this
            // column's run and nothing else. If the neighbour's new colour joined a row elsewhere,
            // the count would exceed 4 and the candidate would be skipped.
            if (RunCells(c) != 4 || RunAt(c, x, y) != 4) continue;
            // Only now are real blocks recoloured. The third cell keeps its own colour until the
            // swap.
            foreach (Block b in new[] { t[x, y], t[x, y + 1], t[x, y + 3], t[x + side, y + 2] }) b._type = colour;
            // The neighbour comes first, so Swap drags it onto the third cell.
            return new[] { t[x + side, y + 2], t[x, y + 2] };
        }
        throw new InvalidOperationException("no column to paint");
    }

    static string Screen(Block b) {
        // The world position is projected to whole screen pixels, in the form the drag command
        // takes.
        Vector3 p = Camera.main.WorldToScreenPoint(b.transform.position);
        return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
    }

    /// <summary>Drags one block onto the other, then plays on until the board takes a move again or the mission ends.</summary>
    static void Swap(Play play, MainGameSystem game, Block[] pair) {
        play.Do("drag " + Screen(pair[0]) + " " + Screen(pair[1]));
        // After the drag, up to 600 frames are stepped. Stepping stops as soon as the game is back
        // in GAME_PLAYING or has ended. If neither happens, the loop still stops and the caller's
        // asserts decide.
        for (int i = 0; i < 600 && !game._gameEnd && game._gameState != MainGameSystem.GameState.GAME_PLAYING; i++) PlayerLoop.Frame();
    }

    /// <summary>Real swaps, matching or not, until the condition holds (or 40 moves are made).</summary>
    static void PlayUntil(Play play, MainGameSystem game, bool matching, Func<bool> done) {
        // done is checked before each move, so a condition that already holds costs no move. After
        // 40 moves the assert below fails with its message.
        for (int n = 0; n < 40 && !done(); n++) Swap(play, game, FindSwap(game, matching));
        Assert.True(done(), "the moves did not get there");
    }

    /// <summary>
    /// Strike buttons sit under UI Root/PowerStrikes, named by PowerStrike's constants.
    /// </summary>
    static PowerStrike Strike(string name) { return Commands.Find("UI Root/PowerStrikes/" + name).GetComponent<PowerStrike>(); }

    /// <summary>A tap on a strike button: it takes one only while its collider is on.</summary>
    static void Tap(PowerStrike strike) {
        strike.GetComponent<UIButton>().Click();
        // One frame after the click lets the strike's handlers run before the test reads its
        // state.
        PlayerLoop.Frame();
    }

    static string Text(string path) { return Commands.Find(path).GetComponent<UILabel>().text; }

    static void Click(Play play, string path) {
        Commands.Find(path).GetComponent<UIButton>().Click();
        // Each click is followed by half a second of play, so popups can open or close first.
        play.Do("wait 0.5");
    }

    /// <summary>
    /// The paths end in a slash so a child's name can be appended, as in EndPopup + "Won".
    /// </summary>
    const string EndPopup = "UI Root/Popups/GameEndPopup/";
    const string Message = "UI Root/Popups/MessagePopup/";

    /// <summary>
    /// Alpha is forced to 1, so the label compares with the opaque Color.yellow, red and white
    /// whatever its fade.
    /// </summary>
    static Color Tint(UILabel label) { Color c = label.color; c.a = 1f; return c; }

    // ---- the board: matches, special blocks and gauges -----------------------------------------

    [Fact]
    public void ARunOfFourLeavesALineBlockAndItsColourFillsOnlyItsOpenStrikeGauge() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play);
            PowerStrike minigun = Strike(PowerStrike.MINIGUN_STRIKE), fire = Strike(PowerStrike.FIRE_STRIKE);
            // The painted swap makes a vertical run of four in orange.
            Swap(play, game, PaintRunOfFour(game, Colour.ORANGE));

            // Single throws unless exactly one non-plain block is on the board, so the run left
            // one special block.
            Block line = game._tiles.Cast<Block>().Single(b => !Plain(b));
            Assert.Equal(MainGameSystem.SpecialBlock.MATCHED_4_VER, line._specialType);
            Assert.Equal(Colour.ORANGE, line._type);
            Assert.Equal("Blockorange_light_ver", line.GetComponent<UISprite>().spriteName);
            // Orange feeds the minigun; red would feed the flamethrower, which is still locked.
            Assert.InRange(minigun.currentPower, 4f, minigun.maxPower);
            // The bar shows current over maximum power; for example, 10 of 40 fills a quarter.
            Assert.Equal(minigun.currentPower / minigun.maxPower, minigun.bar.fillAmount);
            Swap(play, game, PaintRunOfFour(game, Colour.RED));
            Assert.Equal(0f, fire.currentPower);
            // Rows lie a tile and its margin apart, as columns do.
            Assert.Equal(game._tileSize.y + game._tilesMargin.y, game.tilePos(0, 0).y - game.tilePos(0, 1).y, 3);
            play.NoExceptions();
        }
    }

    [Fact]
    public void ALineBlockSwappedWithAFiveMatchBlockOnItsLineFiresTheFiveMatchBlockOnce() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play);
            Swap(play, game, PaintRunOfFour(game, Colour.ORANGE));
            Block line = game._tiles.Cast<Block>().Single(b => !Plain(b));
            int x = (int)line._posInBoard.x, y = (int)line._posInBoard.y;
            // This is the block next to the line block in its column: below it, or above it when
            // the line block is in row 0. For a vertical line block, that cell is on its line.
            Block five = game._tiles[x, y > 0 ? y - 1 : y + 1];
            // Only the special type is changed, so the block keeps its colour.
            five._specialType = MainGameSystem.SpecialBlock.MATCHED_5;
            string bullsEye = GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE.ToString();
            // The counter is read before the swap, so the assert checks a rise of exactly one,
            // whatever earlier play left.
            int fired = EncryptedPlayerPrefs.GetInt(bullsEye, 0);
            Swap(play, game, new[] { line, five });
            Assert.Equal(fired + 1, EncryptedPlayerPrefs.GetInt(bullsEye, 0));
            play.NoExceptions();
        }
    }

    [Fact]
    public void MissionSixIsANormalMissionWonAsAStoryMissionIs() {
        using (Play play = new Play(null)) {
            MainGameSystem game = EnterMission(play, 6);
            Assert.Equal(MainGameSystem.PlayMode.NORMAL, game.playMode);
            // Matching swaps only, and the mission must end within PlayUntil's 40 moves.
            PlayUntil(play, game, true, () => game._gameEnd);
            play.Do("wait 3");
            Assert.True(Commands.Find(EndPopup + "Won").activeSelf);
            // The win raises SEASON_LEVEL from the seeded 5 to 6.
            Assert.Equal(6, EncryptedPlayerPrefs.GetInt(EPPrefs.SEASON_LEVEL, 0));
            play.NoExceptions();
        }
    }

    // ---- the time and move limits --------------------------------------------------------------

    [Fact]
    public void TheClockWaitsForItsFirstMessageTurnsYellowAndRedTakesTheMedkitsTimeAndAtZeroTheMissionIsLost() {
        using (Play play = new Play(null)) {
            MainGameSystem game = EnterMission(play, 259, () => {
                EncryptedPlayerPrefs.SetString(EPPrefs.ROBOT, LTypes.ROBOT_LEVEL_MAX);
                EncryptedPlayerPrefs.SetInt(Config.PS_MEDKIT_AUTO, 1);
            });
            UILabel tablet = LevelManager.Instance.uiElms._tabletLabel;
            Assert.Equal(MainGameSystem.PlayMode.TIME_LIMIT, game.playMode);
            play.Do("wait 2");
            Assert.True(Commands.Find(Message).activeSelf);
            // The label reads minutes, seconds and tenths. After 2 s with the message open it
            // still shows the full 1:30:0, so the clock has not started.
            Assert.Equal("1:30:0", tablet.text);
            Click(play, Message + "Close");
            // The close costs Click's half second: 90.0 - 0.5 = 89.5.
            Assert.Equal("1:29:5", tablet.text);
            play.Do("wait 80");
            // 89.5 - 80 = 9.5 s left, and the label is now yellow.
            Assert.Equal("0:9:5", tablet.text);
            Assert.Equal(Color.yellow, Tint(tablet));
            Tap(Strike(PowerStrike.MEDKIT_STRIKE));
            play.Do("wait 2");
            // Without the medkit the clock would read about 9.5 - 2 = 7.5 s. It reads 22.4, so the
            // medkit added time and the label is white again.
            Assert.Equal("0:22:4", tablet.text);
            Assert.Equal(Color.white, Tint(tablet));
            play.Do("wait 18");
            Assert.Equal("0:4:4", tablet.text);
            // 22.4 - 18 = 4.4 s, and the label turns red. Ten more seconds run the clock out.
            Assert.Equal(Color.red, Tint(tablet));
            play.Do("wait 10");
            Assert.True(Commands.Find(EndPopup + "Lost").activeSelf);

            Click(play, EndPopup + "ContinueButton");
            play.Do("wait 8");
            JourneyTests.FromMap(play, 259);
            // Entering the same mission again shows no first message, so it appears only on the
            // first entry.
            Assert.False(Commands.Find(Message).activeSelf);
            play.NoExceptions();
        }
    }

    [Fact]
    public void EachMoveTakesOneOfTwentyTwoButADragUnderTheFirstMessageNoneAndAtZeroTheMissionIsLost() {
        using (Play play = new Play(null)) {
            MainGameSystem game = EnterMission(play, 260);
            UILabel tablet = LevelManager.Instance.uiElms._tabletLabel;
            Assert.Equal(MainGameSystem.PlayMode.MOVE_LIMIT, game.playMode);
            // A drag made while the first message is still open takes no move: the count stays at
            // 22.
            Swap(play, game, FindSwap(game, false));
            play.Do("wait 1");
            Assert.Equal("22", tablet.text);
            Click(play, Message + "Close");
            // With the message closed, even a drag that makes no match takes a move.
            Swap(play, game, FindSwap(game, false));
            play.Do("wait 0.1");
            Assert.Equal("21", tablet.text);
            // Non-matching swaps use up the remaining 21 moves, fewer than PlayUntil's limit of
            // 40.
            PlayUntil(play, game, false, () => game._gameEnd);
            play.Do("wait 3");
            Assert.Equal("0", tablet.text);
            Assert.True(Commands.Find(EndPopup + "Lost").activeSelf);
            play.NoExceptions();
        }
    }

    // ---- survival ------------------------------------------------------------------------------

    [Fact]
    public void SurvivalOpensAtLevel110AndSendsStrongerWavesKeepingTheWaveRecord() {
        using (Play play = new Play(null)) {
            Scenes.Start(null);
            play.Do("wait 5");
            play.ReadTutorial();
            // 110 is reached and 109 is beaten, the level the test name gives for opening
            // survival.
            EncryptedPlayerPrefs.SetInt(EPPrefs.SEASON_LEVEL, 109);
            EncryptedPlayerPrefs.SetInt(EPPrefs.ACHIEVED_LEVEL, 110);
            PlayerPrefs.Save();
            Scenes.Start(null);
            play.Do("wait 5", "call MapMissions OnMissionClick from \"UI Root/Map/Survival\"", "wait 1");
            // Five Next clicks page through the slider popup before the survival mission loads.
            for (int i = 0; i < 5; i++) play.Do("call SliderPopup OnSliderButtonClick from \"UI Root/Popups/SliderPopup/Next\"", "wait 0.5");
            play.Do("wait 6");
            MainGameSystem game = Object.FindObjectOfType<MainGameSystem>();
            Assert.Equal(MainGameSystem.PlayMode.SURVIVAL, game.playMode);
            Assert.Equal("1", Text("UI Root/HUD/Stage"));

            // Reaching stage 4 means three waves are done, and the saved record is 3, not 4.
            PlayUntil(play, game, true, () => game._currentStage == 4);
            Assert.Equal("4", Text("UI Root/HUD/Stage"));
            Assert.Equal(3, EncryptedPlayerPrefs.GetInt(EPPrefs.SURVIVAL_RECORD, 0));
            // Every third wave the monster is a rank stronger; only three monster objects are kept.
            Assert.Equal(2, game._monster._rank);
            Assert.Equal(3, PlayerLoop.InTree<Monster>(null, true).Count());
            play.NoExceptions();
        }
    }

    // ---- the bus strikes and the wall copies ---------------------------------------------------

    [Fact]
    public void AChargedMinigunSendsTheBusInToShootTheMonsterOnceAndBackHome() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play, () => EncryptedPlayerPrefs.SetInt(Config.PS_MINIGUN_AUTO, 1));
            PowerStrike minigun = Strike(PowerStrike.MINIGUN_STRIKE);
            // The auto flag charges the minigun to full and is reset to 0 on entry, so it charges
            // only once.
            Assert.Equal(minigun.maxPower, minigun.currentPower);
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt(Config.PS_MINIGUN_AUTO, -1));
            float hp = game._monster._hp;
            Vector3 home = game._bus.transform.localPosition;

            Tap(minigun);
            // It is tapped twice, but only one 20-point hit is asserted, so the second tap fires
            // no extra shot.
            Tap(minigun);
            play.Do("wait 0.6");
            // 0.6 s in, the bus stands at a fixed offset from the hero spawn point.
            Assert.Equal(LevelManager.Instance.uiElms._heroSpawnPoint.localPosition + new Vector3(-220f, -72f, -3f), game._bus.transform.localPosition);
            play.Do("wait 4");
            Assert.Equal(hp - 20f, game._monster._hp);
            // The HP label shows the whole part of the monster's health.
            Assert.Equal(((int)(hp - 20f)).ToString(), Text("UI Root/HUD/MonsterBar/HPLabel"));
            Assert.Equal(home, game._bus.transform.localPosition);
            Assert.Equal(0f, minigun.currentPower);
            Assert.Equal(MainGameSystem.GameState.GAME_PLAYING, game._gameState);
            play.NoExceptions();
        }
    }

    [Fact]
    public void ANewPlayersMedkitChargedByVideoOnTheSliderStandsFullInMissionOneAndHealsTheHeroOnce() {
        using (Play play = new Play(null)) {
            Scenes.Start(null);
            play.Do("wait 5");
            play.ReadTutorial();
            ShopTests.OpenSlider(play, 2);
            // Charging by video leaves the medkit full in the mission and its auto flag at 0
            // afterwards.
            Click(play, "UI Root/Popups/SliderPopup/ScrollView/BusPage/MEDKIT/ChargeVideoButton");
            for (int i = 0; i < 3; i++) Click(play, "UI Root/Popups/SliderPopup/Next");
            play.Do("wait 6");
            MainGameSystem game = Object.FindObjectOfType<MainGameSystem>();
            PowerStrike medkit = Strike(PowerStrike.MEDKIT_STRIKE);
            Assert.Equal(medkit.maxPower, medkit.currentPower);
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt(Config.PS_MEDKIT_AUTO, -1));
            // A new player has neither the flamethrower nor the launcher.
            Assert.False(Strike(PowerStrike.FIRE_STRIKE).available || Strike(PowerStrike.LAUNCHER_STRIKE).available);

            // Non-matching swaps are played until the hero has lost some health, so the heal has
            // room to show.
            PlayUntil(play, game, false, () => game._hero._hp < game._hero._maxhp);
            float hp = game._hero._hp;
            Tap(medkit);
            play.Do("wait 4");
            // The heal is capped at the maximum. For example, hp 180 of 200 with a 50-point heal
            // gives 200, not 230.
            Assert.Equal(Mathf.Min(game._hero._maxhp, hp + game._bus._medkitHealPoint), game._hero._hp);
            Assert.Equal(0f, medkit.currentPower);
            play.NoExceptions();
        }
    }

    [Fact]
    public void TheLastOpenedStrikeOpensThoseBeforeItAndTheMedkitHealsTheHero() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play, () => {
                EncryptedPlayerPrefs.SetString(EPPrefs.ROBOT, "icethrower");
                EncryptedPlayerPrefs.SetInt(Config.PS_MEDKIT_AUTO, 1);
                EncryptedPlayerPrefs.SetInt("bob_hp", 100);
            });
            string[] names = { PowerStrike.MINIGUN_STRIKE, PowerStrike.MEDKIT_STRIKE, PowerStrike.FIRE_STRIKE, PowerStrike.ICE_STRIKE, PowerStrike.LAUNCHER_STRIKE };
            // With the icethrower as robot, the four strikes up to it are open and the launcher is
            // not.
            Assert.Equal(new[] { true, true, true, true, false }, names.Select(n => Strike(n).available));
            // A locked strike shows this sprite as its empty bar.
            Assert.Equal("damageBar_Inverted_white_full", Strike(PowerStrike.LAUNCHER_STRIKE).emptyBar.spriteName);
            Assert.Equal(100f, game._hero._hp);
            // A locked strike and an empty one take no tap.
            Tap(Strike(PowerStrike.LAUNCHER_STRIKE));
            Tap(Strike(PowerStrike.FIRE_STRIKE));
            // Neither tap started a strike, so the board is still playing.
            Assert.Equal(MainGameSystem.GameState.GAME_PLAYING, game._gameState);

            Tap(Strike(PowerStrike.MEDKIT_STRIKE));
            play.Do("wait 4");
            // The seeded 100 plus the heal gives 175, and the HUD label shows the same value.
            Assert.Equal(175f, game._hero._hp);
            Assert.Equal("175", Text("UI Root/HUD/HeroBar/HPLabel"));
            play.NoExceptions();
        }
    }

    [Fact]
    public void TheFireIceAndLauncherButtonsEachFireTheirOwnStrike() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play, () => {
                EncryptedPlayerPrefs.SetString(EPPrefs.ROBOT, "launcher");
                EncryptedPlayerPrefs.SetInt(Config.PS_FLAMETHROWER_AUTO, 1);
                EncryptedPlayerPrefs.SetInt(Config.PS_ICETHROWER_AUTO, 1);
                EncryptedPlayerPrefs.SetInt(Config.PS_LAUNCHER_AUTO, 1);
            });
            // Each button constant is paired with the strike's name in the power-strike table.
            foreach (string[] strike in new[] { new[] { PowerStrike.FIRE_STRIKE, "FLAMETHROWER" }, new[] { PowerStrike.ICE_STRIKE, "ICETHROWER" }, new[] { PowerStrike.LAUNCHER_STRIKE, "LAUNCHER" } }) {
                float hp = game._monster._hp;
                Tap(Strike(strike[0]));
                play.Do("wait 5");
                // The expected damage is read from the table at rank 0, so the test holds whatever
                // values the table carries.
                Assert.Equal(hp - LevelManager.Instance.psCollection.GetPowerStrikeByName(strike[1]).GetRankById(0).Damage, game._monster._hp);
            }
            play.NoExceptions();
        }
    }

    [Fact]
    public void ARankOneIcethrowerPutsTheMonstersNextHitOffByOneMove() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play, () => {
                EncryptedPlayerPrefs.SetString(EPPrefs.ROBOT, "icethrower");
                EncryptedPlayerPrefs.SetInt("icethrower_activated", 1);
                EncryptedPlayerPrefs.SetInt(Config.PS_ICETHROWER_AUTO, 1);
            });
            int turn = game._monster._turn;
            Tap(Strike(PowerStrike.ICE_STRIKE));
            play.Do("wait 5");
            Assert.True(game._monster.isFrozen);
            // The freeze moves the monster's turn counter on by one, for example from 3 to 4.
            Assert.Equal(turn + 1, game._monster._turn);
            play.NoExceptions();
        }
    }

    [Fact]
    public void TwoWallCopiesBoughtForAMissionStandAgainAtFullHealthThenTheWallFallsAndTheNextPageSellsAgain() {
        using (Play play = new Play(null)) {
            Scenes.Start(null);
            play.Do("wait 5");
            play.ReadTutorial();
            EncryptedPlayerPrefs.SetInt("current_wall", 1);
            EncryptedPlayerPrefs.SetInt("gold", 300);
            const string slider = "UI Root/Popups/SliderPopup/";
            // OpenSlider's third page is the wall page.
            ShopTests.OpenSlider(play, 3);
            Click(play, slider + "ScrollView/WallPage/WallSlide/GoldButton");
            // Two gold purchases give two wall copies for the mission.
            Click(play, slider + "ScrollView/WallPage/WallSlide/GoldButton");
            for (int i = 0; i < 2; i++) Click(play, slider + "Next");
            play.Do("wait 6");
            MainGameSystem game = Object.FindObjectOfType<MainGameSystem>();
            Wall wall = Object.FindObjectOfType<Wall>();
            // A wall of two hits (20 each) keeps the test short.
            wall._hp = wall._maxHp = 40f;
            // Only the fields were changed, so the label is set by hand to match.
            wall.hpLabel.text = "40";
            System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string> { "40" };
            // Non-matching swaps are played until the wall's sprite goes off, at most 40 moves.
            for (int n = 0; n < 40 && wall.currentSprite.enabled; n++) {
                Swap(play, game, FindSwap(game, false));
                // Only a change of text is recorded, so frames that repeat the same value add
                // nothing.
                if (seen[seen.Count - 1] != wall.hpLabel.text) seen.Add(wall.hpLabel.text);
            }
            // Each of the 20-point drops is seen. Twice the wall stands again at 40 instead of
            // showing 0; the third time it reaches 0 and falls.
            Assert.Equal(new[] { "40", "20", "40", "20", "40", "20", "0" }, seen);

            play.Do("key Escape", "wait 0.5", "call PausePopup OnExitButtonClick", "wait 0.5", "call ConfirmPopup OnButtonYesClick", "wait 5");
            ShopTests.OpenSlider(play, 3);
            // Both copies were used up in the mission, so the counter reads 0 / 3 and the gold
            // button is offered again.
            Assert.Equal("0 / 3", Text(slider + "ScrollView/WallPage/WallSlide/wallCountBox/wallCount"));
            Assert.True(Commands.Find(slider + "ScrollView/WallPage/WallSlide/GoldButton").activeSelf);
            play.NoExceptions();
        }
    }

    // ---- pausing and quitting a mission --------------------------------------------------------

    [Fact]
    public void EscapePausesTheBoardAndTheVolumeSlidersSaveRoundedValues() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play);
            PopupsContainer popups = LevelManager.Instance.popupContainer;
            play.Do("key Escape", "wait 0.5");
            Assert.True(popups.pausePopup.gameObject.activeSelf);
            Assert.Equal(PopupsContainer.PopupType.PAUSE_POPUP, popups.current);

            // The board under the popup takes no move.
            Block[] pair = FindSwap(game, true);
            Vector2 at = pair[0]._posInBoard;
            play.Do("drag " + Screen(pair[0]) + " " + Screen(pair[1]), "wait 1");
            // The same block still sits in its cell, so the drag under the popup moved nothing.
            Assert.Same(pair[0], game._tiles[(int)at.x, (int)at.y]);
            popups.pausePopup.musicSlider.value = 0.32f;
            popups.pausePopup.sfxSlider.value = 0.66f;
            // The volumes are saved rounded to one decimal: 0.32 becomes 0.3 and 0.66 becomes 0.7.
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("music_value", 1f));
            Assert.Equal(0.7f, PlayerPrefs.GetFloat("sfx_value", 1f));
            // Music goes to the AudioManager's source and sound effects to the hero's.
            Assert.Equal(0.3f, AudioManager.Instance.audio.volume);
            Assert.Equal(0.7f, game._hero.audio.volume);

            play.Do("call PausePopup OnButtonCloseClick", "wait 0.5");
            Assert.False(popups.pausePopup.gameObject.activeSelf);
            Assert.Equal(PopupsContainer.PopupType.NONE, popups.current);
            play.NoExceptions();
        }
    }

    [Fact]
    public void QuittingAMissionAsksFirstThenKeepsATenthOfTheExperienceAndReturnsToTheMap() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play);
            PopupsContainer popups = LevelManager.Instance.popupContainer;
            PlayUntil(play, game, true, () => game._currentStage == 2);
            play.Do("key Escape", "wait 0.5", "call PausePopup OnExitButtonClick", "wait 0.5");
            // The confirm popup replaces the pause popup.
            Assert.True(popups.confirmPopup.gameObject.activeSelf);
            Assert.False(popups.pausePopup.gameObject.activeSelf);
            Assert.Equal("UI_Message_AreYouSureYouWanToRestart", popups.confirmPopup.messageLabel.text);
            play.Do("call ConfirmPopup OnButtonNoClick", "wait 0.5");
            Assert.False(popups.confirmPopup.gameObject.activeSelf);
            // Answering No keeps the game scene loaded.
            Assert.Equal(GameManager.sceneData[SceneItem.GAME], PlayerLoop.ActiveScene);

            play.Do("key Escape", "wait 0.5", "call PausePopup OnExitButtonClick", "wait 0.5", "call ConfirmPopup OnButtonYesClick", "wait 5");
            Assert.Equal(GameManager.sceneData[SceneItem.WORLD_MAP], PlayerLoop.ActiveScene);
            // 13 is the same experience the lost-mission test expects after the same first stage.
            Assert.Equal(13, EncryptedPlayerPrefs.GetInt("bob_exp", 0));
            // Quitting does not count the mission as done: SEASON_LEVEL stays 0.
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt(EPPrefs.SEASON_LEVEL, 0));
            play.NoExceptions();
        }
    }

    [Fact]
    public void AHeroHurtInAMissionComesBackToTheMapHurtAndHealsOverTime() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play, () => EncryptedPlayerPrefs.SetInt("bob_hp", 100));
            play.Do("key Escape", "wait 0.5", "call PausePopup OnExitButtonClick", "wait 0.5", "call ConfirmPopup OnButtonYesClick", "wait 5");
            Assert.Equal(GameManager.sceneData[SceneItem.WORLD_MAP], PlayerLoop.ActiveScene);
            // Health is checked as a range because some healing may already have happened. It
            // starts at the seeded 100 and may not pass 200.
            Assert.InRange(EncryptedPlayerPrefs.GetInt("bob_hp", 0), 100, 200);
            // A restore time later than now means healing is still pending.
            Assert.True(System.DateTime.Parse(EncryptedPlayerPrefs.GetString("bob_restore_time", "")) > System.DateTime.Now);
            play.NoExceptions();
        }
    }

    // ---- the mission's result ------------------------------------------------------------------

    [Fact]
    public void WinningMissionOneShowsBobsExperienceAndLevelUpAndContinueKeepsThemAndOpensMissionTwo() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play);
            int gold = EncryptedPlayerPrefs.GetInt("gold", 0);
            // The hero slots are sorted by their order field; only the first is filled, with Bob.
            Assert.Equal(new[] { HeroQueue.State.NORMAL, HeroQueue.State.NONE, HeroQueue.State.NONE },
                Object.FindObjectsOfType<HeroQueue>().OrderBy(q => q.order).Select(q => q.state));
            PlayUntil(play, game, true, () => game._gameEnd);
            // Escape while the result popup is shown leaves that popup current.
            play.Do("wait 3", "key Escape", "wait 0.5");
            Assert.True(Commands.Find(EndPopup + "Won").activeSelf);
            Assert.False(Commands.Find(EndPopup + "Lost").activeSelf);
            Assert.Equal(PopupsContainer.PopupType.GAME_END_POPUP, LevelManager.Instance.popupContainer.current);
            Assert.Equal("270", Text(EndPopup + "Heroes/BOB/Experience"));
            Assert.True(Commands.Find(EndPopup + "Heroes/BOB/LevelUp").activeSelf);
            Assert.False(Commands.Find(EndPopup + "Heroes/HUNTER").activeSelf);
            Assert.Equal("200", Text(EndPopup + "Gold"));

            Click(play, EndPopup + "ContinueButton");
            play.Do("wait 8");
            Assert.Equal(GameManager.sceneData[SceneItem.WORLD_MAP], PlayerLoop.ActiveScene);
            Assert.Equal(270, EncryptedPlayerPrefs.GetInt("bob_exp", 0));
            // Continue saves the 270 experience and raises bob_rank to 2. The hero popup's weapon
            // rank label shows that 2 below.
            Assert.Equal(2, EncryptedPlayerPrefs.GetInt("bob_rank", 0));
            // The map's gold label shows the gold read before the mission plus the 200 won.
            Assert.Equal((gold + 200).ToString(), Text("UI Root/MapUIElements/Gold"));
            Assert.Equal(2, EncryptedPlayerPrefs.GetInt(EPPrefs.ACHIEVED_LEVEL, 0));
            // Mission 2's map sprite is enabled once ACHIEVED_LEVEL is 2.
            Assert.True(Commands.Find("UI Root/Map/MapMissions/Mission2").GetComponent<UISprite>().enabled);
            Click(play, "UI Root/HeroButtons/BOB");
            play.Do("wait 1.5");
            Assert.Equal("2", Text("UI Root/Popups/HeroPopup/WeaponButtons/Weapon1/rankLabel"));
            play.NoExceptions();
        }
    }

    [Fact]
    public void AWonTenthMissionRaisesTheSurvivorCountToItsGoalReportsItToGooglePlayAndItsRewardIsClaimed() {
        using (Play play = new Play(null)) {
            MainGameSystem game = EnterMission(play, 10);
            PlayUntil(play, game, true, () => game._gameEnd);
            play.Do("wait 3");
            Click(play, EndPopup + "ContinueButton");
            play.Do("wait 8");
            // The achievements are counted when the game starts.
            System.IO.StringWriter log = new System.IO.StringWriter();
            System.IO.TextWriter console = Console.Out;
            // Console output is captured during the restart. The finally restores it even if the
            // start throws, so later output is not lost.
            Console.SetOut(log);
            try {
                Scenes.Start(null);
                play.Do("wait 5");
            } finally {
                Console.SetOut(console);
            }
            // Ten missions give the achievement 10 steps.
            Assert.Contains("Google Play Games: achievement ACHIEVEMENT_ID_10 at 10 steps", log.ToString());
            const string row = "UI Root/Popups/AchievementsPopup/ScrollView/SURVIVOR/";
            Click(play, "UI Root/AchievementsButton");
            play.Do("wait 1");
            Assert.Equal("10/100", Text(row + "goal"));
            int cash = EncryptedPlayerPrefs.GetInt("cash", 0);
            Click(play, row + "ClaimButton");
            // Claiming the reward adds 5 cash.
            Assert.Equal(cash + 5, EncryptedPlayerPrefs.GetInt("cash", 0));
            play.NoExceptions();
        }
    }

    [Fact]
    public void ALostMissionGivesATenthOfTheExperienceAndOpensNothing() {
        using (Play play = new Play(null)) {
            MainGameSystem game = JourneyTests.EnterMissionOne(play, () => {
                // Bob starts at 10 hp and the other two heroes at 0, so the non-matching swaps
                // below can end the mission in a loss.
                EncryptedPlayerPrefs.SetInt("bob_hp", 10);
                EncryptedPlayerPrefs.SetInt("hunter_hp", 0);
                EncryptedPlayerPrefs.SetInt("crashgirl_hp", 0);
            });
            // One stage is won first, so some experience is earned before the loss.
            PlayUntil(play, game, true, () => game._currentStage == 2);
            PlayUntil(play, game, false, () => game._gameEnd);
            play.Do("wait 3");
            Assert.True(Commands.Find(EndPopup + "Lost").activeSelf);
            Assert.Equal("13", Text(EndPopup + "Heroes/BOB/Experience"));
            // Bob's result row is crossed out and shows no level-up.
            Assert.True(Commands.Find(EndPopup + "Heroes/BOB/Cross").activeSelf);
            Assert.False(Commands.Find(EndPopup + "Heroes/BOB/LevelUp").activeSelf);

            Click(play, EndPopup + "ContinueButton");
            play.Do("wait 8");
            Assert.Equal(13, EncryptedPlayerPrefs.GetInt("bob_exp", 0));
            // ACHIEVED_LEVEL stays at 1, so no new mission opens.
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt(EPPrefs.ACHIEVED_LEVEL, 0));
            play.NoExceptions();
        }
    }
}
