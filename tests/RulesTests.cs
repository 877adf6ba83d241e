/*
 * Checks three game rules in isolation: the order each grid type puts its rows in, that the
 * stay-connected choice survives a restart, and that an encrypted value edited in the prefs file
 * reads back as the caller's default. Each test runs inside a Play, so prefs go to a fresh
 * temporary folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    static List<int> Order<TGrid, TItem>(System.Func<TItem, int> key, params int[] values) where TGrid : UIGrid where TItem : MonoBehaviour {
        GameObject grid = new GameObject("grid");
        TGrid g = grid.AddComponent<TGrid>();
        foreach (int v in values) {
            TItem item = Scenes.Child<TItem>(grid, "item" + v);
            // Reflection picks the field the grid sorts on, so one helper serves all three item
            // types: Order<HeroesGrid, HeroSlide>(…, 2, 3, 1) sets "order" to 2, 3 and 1 on
            // children item2, item3 and item1.
            typeof(TItem).GetField(typeof(TItem) == typeof(PlayerItem) ? "score" : typeof(TItem) == typeof(PlayerRecord) ? "place" : "order").SetValue(item, v);
        }
        g.Reposition();
        // Children are read in sibling order after Reposition, so the list shows the grid's sort:
        // RecordsGrid turns scores 10, 30, 20 into 30, 20, 10, while the other two grids sort
        // upward.
        return g.transform.Cast<Transform>().Select(t => key(t.GetComponent<TItem>())).ToList();
    }

    [Fact]
    public void GridsOrderTheirRowsByTheirOwnRule() {
        using (new Play()) {
            Assert.Equal(new List<int> { 30, 20, 10 }, Order<RecordsGrid, PlayerItem>(p => p.score, 10, 30, 20));
            Assert.Equal(new List<int> { 1, 2, 3 }, Order<PlayerRecordsGrid, PlayerRecord>(p => p.place, 3, 1, 2));
            Assert.Equal(new List<int> { 1, 2, 3 }, Order<HeroesGrid, HeroSlide>(h => h.order, 2, 3, 1));
        }
    }

    [Fact]
    public void TheStayConnectedChoiceOutlivesARestart() {
        using (Play play = new Play(null)) {
            Scenes.Start(null);
            play.Do("wait 3");
            // The default of -1 tells an unset key apart from a stored 0.
            Assert.Equal(0, EncryptedPlayerPrefs.GetInt("connect_facebook", -1));
            EncryptedPlayerPrefs.SetInt("connect_facebook", 1);
            PlayerPrefs.Save();
            Scenes.Start(null);
            play.Do("wait 3");
            Assert.Equal(1, EncryptedPlayerPrefs.GetInt("connect_facebook", -1));
        }
    }

    [Fact]
    public void AnEncryptedValueEditedByHandReadsAsTheDefault() {
        using (Play play = new Play()) {
            EncryptedPlayerPrefs.keys = new string[] { "a", "b", "c", "d", "e" };
            EncryptedPlayerPrefs.SetInt("gold", 250);
            Assert.Equal(250, EncryptedPlayerPrefs.GetInt("gold", 0));
            PlayerPrefs.Save();
            string file = PlayerPrefs.FilePath;
            // The edit swaps the stored 250 for 999 in the saved text while leaving the rest of
            // the entry as written.
            File.WriteAllText(file, File.ReadAllText(file).Replace("250|", "999|"));
            PlayerPrefs.FilePath = file;
            // Neither 250 nor 999 comes back: the edited entry yields the default, 7.
            Assert.Equal(7, EncryptedPlayerPrefs.GetInt("gold", 7));
        }
    }
}
