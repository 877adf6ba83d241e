/*
 * Parses each game data table from its text resource with LoadFromText and checks the lookups on
 * it: strikes and weapons by name, dialogs by id, and levels by number, whose first enemy is then
 * looked up among the monsters. Name lookups are case-sensitive, and an unknown name or id gives
 * null. The last test builds a small object tree and checks that Search returns the first match in
 * depth-first order, the root included.
 */
using UnityEngine;
using Xunit;

public class CollectionsTests
{
    static string Text(string name) { return Resources.Load<TextAsset>(name).text; }

    [Fact]
    public void PowerStrikesAreFoundByNameAndRankIdIncludingRankZero() {
        PowerStrikeCollection c = PowerStrikeCollection.LoadFromText(Text("PowerStrikeCollection"));
        PowerStrikeCollection.PowerStrikeContainer minigun = c.GetPowerStrikeByName("MINIGUN");
        // Rank id 0 is a real rank, 5 is the highest the asserts expect, and 6 gives null; rank 5
        // also costs more than rank 1.
        Assert.NotNull(minigun.GetRankById(0));
        Assert.True(minigun.GetRankById(5).Price > minigun.GetRankById(1).Price);
        Assert.Null(minigun.GetRankById(6));
        // The same name in lower case finds nothing.
        Assert.Null(c.GetPowerStrikeByName("minigun"));
    }

    [Fact]
    public void WeaponsAreFoundByUpperCaseNameWithTheirOwner() {
        WeaponCollection c = WeaponCollection.LoadFromText(Text("WeaponCollection"));
        WeaponCollection.WeaponContainer rifle = c.GetWeaponByName("RIFLE");
        Assert.Equal(1, rifle.GetRankById(1).OpenAtMission);
        Assert.Null(c.GetWeaponByName("NO_SUCH_GUN"));
    }

    [Fact]
    public void DialogsAreFoundById() {
        DialogCollection c = DialogCollection.LoadFromText(Text("DialogCollectionen"));
        Assert.NotEmpty(c.GetDialogById(777).Dialogs);
        Assert.Null(c.GetDialogById(999999));
    }

    [Fact]
    public void LevelsAndMonstersAreFoundByIdAndName() {
        LevelCollection levels = LevelCollection.LoadFromText(Text("LevelCollection"));
        LevelCollection.LevelContainer first = levels.GetLevelByName(1);
        Assert.NotEmpty(first.enemies);
        MonsterCollection monsters = MonsterCollection.LoadFromText(Text("MonsterCollection"));
        // The enemy's Name goes through ToString before it is used as a monster name, so the two
        // tables must agree on that text.
        Assert.NotNull(monsters.GetMonsterByName(first.enemies[0].Name.ToString()));
    }

    [Fact]
    public void SearchFindsTheFirstMatchDepthFirst() {
        using (new Play()) {
            GameObject root = new GameObject("root");
            GameObject a = Scenes.Child(root, "a");
            // Two objects are named target: this one sits three levels down in root's first
            // branch, and the other is a direct child added later.
            GameObject deep = Scenes.Child(Scenes.Child(a, "x"), "target");
            Scenes.Child(root, "target");
            // A depth-first search finishes the first branch before it looks at later children, so
            // it returns the deep target and not the shallow one.
            Assert.Same(deep.transform, root.transform.Search("target"));
            // The starting transform is tested too.
            Assert.Same(root.transform, root.transform.Search("root"));
            Assert.Null(root.transform.Search("none"));
        }
    }
}
