/*
 * Tests the rules the game rests on: name colours by day time, how an English script splits into
 * word arrays with labels and unread places, how read places split, shrink and drop, and how the
 * character and asset pools hand out slots and count uses. ToMenu or NewGame runs first so that
 * the Toolbox singleton and PlayerPrefs exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Правила, на которых стоят работы: имена, сборка сценария, прочитанные места, пулы
public class RulesTests
{
    [Fact]
    public void CharacterNamesColourTheNameByDayTime()
    {
        Play.ToMenu();
        var names = new CharacterNames("text/characters", "English");
        // A known key gives the name inside a colour tag, and dayTime 3 changes that colour; th
        // comes back unchanged and an unknown key gives the text null.
        Assert.Equal("<color=#e8603c>Elya</color>", names.getString("el"));
        Singleton<Toolbox>.Instance.persistent.dayTime = 3;
        Assert.Equal("<color=#c87864>Elya</color>", names.getString("el"));
        Assert.Equal("th", names.getString("th"));
        Assert.Equal("null", names.getString("nobody"));
    }

    [Fact]
    public void EnglishLinesMergeIntoTheScriptAndLabelsSplitTheUnreadPlaces()
    {
        Play.ToMenu();
        Toolbox toolbox = Singleton<Toolbox>.Instance;
        toolbox.LoadScenario("text/day1_");
        Assert.Equal(new[] { "play", "music", "morning" }, toolbox._scenario[0]);
        Assert.Equal(new[] { "el", "\"Hi!", "Are", "you", "out", "for", "a", "walk", "this", "early", "too?\"" }, toolbox._scenario[6]);
        Assert.Equal(new[] { "\"Stay", "in", "the", "park\":" }, toolbox._scenario[32]);
        Assert.Equal(60, toolbox._labeles["evening"]);
        Assert.Equal(79, toolbox.trueLength);
        Assert.Equal(2, toolbox.textNotReaded.Count);
        Assert.Equal(60, toolbox.textNotReaded[1].begin);
        Assert.Equal(19, toolbox.textNotReaded[1].length);
        Assert.Equal("0|60|60|19|", PlayerPrefs.GetString("LMRplacestext/day1_"));
    }

    [Fact]
    public void ReadPlacesSplitShrinkAndDropAndLinesJoinBack()
    {
        Play.NewGame();
        ScenarioParser parser = Play.Parser();
        List<SetHelper.NotOpenPlaces> places = Singleton<Toolbox>.Instance.textNotReaded;
        places.Clear();
        places.Add(new SetHelper.NotOpenPlaces(10, 10));
        parser.currentLine = 13;
        parser.ReadNotReaded(2);
        parser.currentLine = 10;
        parser.ReadNotReaded(3);
        Assert.True(parser.isReaded);
        parser.currentLine = 19;
        parser.ReadNotReaded(5);
        parser.RewriteClose();
        parser.SaveNotReaded();
        Assert.Equal("15|4|", PlayerPrefs.GetString("LMRplacestext/day1_"));
        parser.currentLine = 15;
        Assert.False(parser.isReaded);

        // With both flags set, the words come back joined by spaces without the quotes and the
        // trailing colon; with both unset, the words from index 1 are joined with nothing added.
        Assert.Equal("Go to the lake", parser.RestoreStringFromStringArray(new[] { "\"Go", "to", "the", "lake\":" }, 0, true, true));
        Assert.Equal("a\nb\n", parser.RestoreStringFromStringArray(new[] { "x", "a\n", "b\n" }, 1, false, false));
    }

    [Fact]
    public void CharacterPoolGivesFreeSlotsAndTakesThemBack()
    {
        // The pool has two slots: a third Add while full is not stored, and after Remove the freed
        // slot 0 is reused. Remove(1) leaves an empty key in that slot, and Replace keeps the slot
        // while changing the name.
        var pool = new CharacterPool(2);
        pool.Add("el normal left normal");
        pool.Add("mi normal right normal");
        pool.Add("el smile center normal");
        Assert.False(pool.Contains("el smile center normal"));
        pool.Remove("el normal left normal");
        pool.Add("el smile center normal");
        Assert.Equal(0, pool["el smile center normal"]);
        pool.Remove(1);
        Assert.Equal(string.Empty, pool.GetKeyFromSlot(1));
        pool.Replace("el smile center normal", "el normal far_left far");
        Assert.Equal("el normal far_left far", pool.GetKeyFromSlot(0));
    }

    [Fact]
    public void AssetPoolUnloadsAnAssetOnlyAfterItsLastCallAndNamesSprites()
    {
        Play.NewGame();
        AssetPool assets = Play.Find<AssetPool>("Sprites");
        SpriteCreator creator = Play.Find<SpriteCreator>("Sprites");
        // GetFullName fills missing parts with center and normal; with at, the position and
        // distance words are taken, and the with dissolve part does not enter the name.
        Assert.Equal("el normal center normal", creator.GetFullName(new[] { "show", "el", "normal" }));
        Assert.Equal("el smile right far", creator.GetFullName(new[] { "show", "el", "smile", "at", "right", "far", "with", "dissolve" }));

        assets.Clear();
        string name = "el smile right far";
        assets.StartCoroutine(assets.LoadAsset(name, (string[])creator._charSprites["el smile"]));
        Assert.True(assets.IsDone(name));
        Assert.Equal("el_smile", assets.GetAssetPart(name, 1).name);
        // With the name counted twice and el_body twice, the first UnloadAsset only lowers the
        // counts. The second removes the asset, leaves el_body at 1 and drops el_smile from the
        // counts.
        assets.SetNumberOfCalls(new Hashtable { { "el_body", 2 }, { "el_smile", 1 } }, new Hashtable { { name, 2 } }, new Hashtable());
        assets.UnloadAsset(name);
        Assert.True(assets.Contains(name));
        assets.UnloadAsset(name);
        Assert.False(assets.Contains(name));
        Assert.Equal(1, assets._assetsNumberOfCalls["el_body"]);
        Assert.False(assets._assetsNumberOfCalls.Contains("el_smile"));
    }
}
