/*
 * Drives the game from its first scene through the map into mission 1, checking the stored purse,
 * the hero line-up order and a first match on the board. Each test opens a Play session in a using
 * block, starts scenes with Scenes.Start, advances time with play.Do("wait ..."), and ends with
 * play.NoExceptions. EnterMissionOne starts the map, reads the tutorial and runs an optional seed
 * action, then hands over to FromMap. FromMap taps a mission, steps through its slider and returns
 * the MainGameSystem of the game scene. MapTests also reuses EnterMissionOne.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class JourneyTests
{
    [Fact]
    public void TheStartReachesTheMapWithLevelManagerLoadedAndTheStoredPurse() {
        using (Play play = new Play(null)) {
            Scenes.Start(null);
            play.Do("wait 5");
            // Written after the first start and saved before the second, so the second start must
            // read cash and gold back from storage to show them.
            EncryptedPlayerPrefs.SetInt("cash", 1234);
            EncryptedPlayerPrefs.SetInt("gold", 5678);
            PlayerPrefs.Save();

            Scenes.Start(null);
            play.Do("wait 5");
            Assert.Equal("MainSceneV", PlayerLoop.ActiveScene);
            Assert.True(LevelManager.Instance.LMLoaded);
            Assert.Equal("1234", Commands.Find("UI Root/MapUIElements/Cash").GetComponent<UILabel>().text);
            Assert.Equal("5678", Commands.Find("UI Root/MapUIElements/Gold").GetComponent<UILabel>().text);
            play.NoExceptions();
        }
    }

    /// <summary>Mission 1 from the map, the way its buttons are wired, up to the game scene, with
    /// saved progress given on the map first (after the map has looked at the heroes' health).</summary>
    internal static MainGameSystem EnterMissionOne(Play play, Action seed = null) {
        Scenes.Start(null);
        play.Do("wait 5");
        play.ReadTutorial();
        // The seed runs after the tutorial and before the mission tap, so anything it stores is
        // already in place when the mission opens.
        if (seed != null) seed();
        return FromMap(play, 1);
    }

    /// <summary>A mission the map has open, through its preparation slider, up to the game scene.</summary>
    internal static MainGameSystem FromMap(Play play, int mission) {
        play.Do("call MapMissions OnMissionClick from \"UI Root/Map/MapMissions/Mission" + mission + "\"", "wait 1");
        // Five Next taps step through every slide; the line-up test makes the same five taps, one
        // before its drag and four after.
        for (int i = 0; i < 5; i++) play.Do("call SliderPopup OnSliderButtonClick from \"UI Root/Popups/SliderPopup/Next\"", "wait 0.5");
        play.Do("wait 6");
        // Confirms the active scene is the one GameManager lists as GAME before looking for
        // MainGameSystem in it.
        Assert.Equal(GameManager.sceneData[SceneItem.GAME], PlayerLoop.ActiveScene);
        return Object.FindObjectOfType<MainGameSystem>();
    }

    [Fact]
    public void DraggingAHeroToTheEndOfTheLineUpSavesTheOrderThatTheMissionFightsIn() {
        using (Play play = new Play(null)) {
            Scenes.Start(null);
            play.Do("wait 5");
            EncryptedPlayerPrefs.SetInt("hunterUnlocked", 1);
            EncryptedPlayerPrefs.SetInt("hunter_rank", 4);
            play.ReadTutorial();
            play.Do("call MapMissions OnMissionClick from \"UI Root/Map/MapMissions/Mission1\"", "wait 1",
                "call SliderPopup OnSliderButtonClick from \"UI Root/Popups/SliderPopup/Next\"", "wait 1");
            const string grid = "UI Root/Popups/SliderPopup/ScrollView/HeroesPage/HeroesGrid/";
            HeroSlide bob = Commands.Find(grid + "BOB").GetComponent<HeroSlide>();
            Assert.Equal(1, bob.order);
            // The unlocked heroes show, at their ranks; CRASHGIRL does not.
            Assert.Equal(new[] { "1", "4" }, new[] { "BOB", "HUNTER" }.Select(h => Commands.Find(grid + h).GetComponent<HeroSlide>().rankLabel.text));
            Assert.False(Commands.Find(grid + "CRASHGIRL").activeSelf);
            // A drag to x 10000 lands past every slot, so BOB goes to the end of the two shown
            // heroes: his order becomes 2 and HUNTER's becomes 1.
            bob.GetComponent<OnDragDropHero>().DragTo(10000, 0);
            play.Do("wait 0.1");
            Assert.Equal(2, bob.order);
            Assert.Equal(1, Commands.Find(grid + "HUNTER").GetComponent<HeroSlide>().order);
            Assert.Equal(2, SliderPage.GetHeroOrder(Hero.Name.BOB));
            // The hero now first in the line-up is stored under SELECTED_HERO, and it is this hero
            // that the mission fights with.
            Assert.Equal("hunter", EncryptedPlayerPrefs.GetString(SliderPage.SELECTED_HERO, ""));
            for (int i = 0; i < 4; i++) play.Do("call SliderPopup OnSliderButtonClick from \"UI Root/Popups/SliderPopup/Next\"", "wait 0.5");
            play.Do("wait 6");
            Assert.Equal(Hero.Name.HUNTER, Object.FindObjectOfType<MainGameSystem>()._hero._name);
            play.NoExceptions();
        }
    }

    /// <summary>
    /// Converts a block's world position to rounded screen pixels as "x y", the form the drag
    /// command takes.
    /// </summary>
    static string Screen(Block b) {
        Vector3 p = Camera.main.WorldToScreenPoint(b.transform.position);
        return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
    }

    [Fact]
    public void MissionOneLoadsAFullBoardAndASwapThatMakesThreeClearsThem() {
        using (Play play = new Play(null)) {
            MainGameSystem game = EnterMissionOne(play);
            Block[,] tiles = game._tiles;
            int w = tiles.GetLength(0), h = tiles.GetLength(1);
            Assert.All(tiles.Cast<Block>(), b => Assert.NotNull(b));
            Assert.NotNull(game._hero);
            Assert.NotNull(game._monster);

            // A block whose swap with its right neighbour puts it beside two of its colour below.
            for (int x = 0; x + 1 < w; x++) {
                for (int y = 0; y + 2 < h; y++) {
                    Block a = tiles[x, y], right = tiles[x + 1, y];
                    if (a._specialType != MainGameSystem.SpecialBlock.NONE || a._type == right._type) continue;
                    if (tiles[x + 1, y + 1]._type != a._type || tiles[x + 1, y + 2]._type != a._type) continue;
                    Block below1 = tiles[x + 1, y + 1], below2 = tiles[x + 1, y + 2];
                    play.Do("drag " + Screen(a) + " " + Screen(right), "wait 3");
                    // Passes if either slot is empty or (x+1, y+1) now holds a different block,
                    // meaning the run was cleared or refilled.
                    Assert.True(below1 == null || below2 == null || tiles[x + 1, y + 1] != below1);
                    play.NoExceptions();
                    // Only the first matching swap is tried.
                    return;
                }
            }
            // Reached only when no column of the board offers such a swap.
            Assert.Fail("no swap found on the seeded board");
        }
    }
}
