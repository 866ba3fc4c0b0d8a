/*
 * Plays scripted stories end to end through the Play helper, then checks the dialogue box, the
 * Toolbox variable pools, the game state and PlayerPrefs. Each test starts its own game or inline
 * script, so Singleton<Toolbox>.Instance reflects the most recent start. The tests cover typing
 * and click-to-finish, speaker names and colours, NVL versus ADV boxes, choices, conditionals,
 * jumps, pauses, chapter changes, and number parsing under a comma-decimal culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
    [Fact]
    public void StoryTextIsTypedWithColouredNamesAndClicksFinishThenGoOn()
    {
        var play = Play.NewGame();
        Assert.Equal("Summer morning. The park is almost empty.", Play.Line());

        // Щелчок во время печати показывает строку целиком, следующий - идёт дальше
        Play.Tap(KeyCode.Return, 10);
        // A few taps only partly type the second line: it already begins with "Hi!" but is not yet
        // the full sentence.
        string typed = Play.Line();
        Assert.StartsWith("Hi!", typed);
        Assert.NotEqual("Hi! Are you out for a walk this early too?", typed);
        play.Do();
        Assert.Equal("Hi! Are you out for a walk this early too?", Play.Line());
        Assert.Equal("Elya", Play.Name());
        // The name label's outline colour is compared channel by channel to three decimal places:
        // red against 0xe8/255 and blue against 0x3c/255.
        Color color = Play.Find<Outline>("Canvas/DialogueBox/Name").effectColor;
        Assert.Equal(0xe8 / 255f, color.r, 3);
        Assert.Equal(0x3c / 255f, color.b, 3);
        play.Do();
        Assert.Equal("Sasha", Play.Name());
        play.Do();
        Assert.Equal("I think we have met somewhere before.", Play.Line());
        // For narration after the speaker lines, the Name object is missing from the scene
        // snapshot altogether.
        Assert.DoesNotContain("Canvas/DialogueBox/Name", Host.Snapshot().Keys);

        // NVL: строки копятся в окне, ADV: одна строка с именем
        play.Choose("Go to the lake");
        play.ClickTo("The sun sets");
        play.Do();
        // In NVL mode the two lines build up in one box, joined by a newline.
        Assert.Equal("The sun sets behind the roofs.\nThe evening is quiet and warm.", Play.Line());
        Assert.Equal("frame_nvl", Play.Find<Image>("Canvas/DialogueBox").sprite.name);
        play.ClickTo("My eyes close");
        // Going back to ADV swaps the box sprite back to the plain dialogue frame.
        Assert.Equal("dialogue_box", Play.Find<Image>("Canvas/DialogueBox").sprite.name);
        Assert.Empty(UnityEngine.Debug.errors);

        // A second game started with the Russian option replays the same opening in translation,
        // including the speaker name.
        var russian = Play.NewGame("Russian");
        Assert.Equal("Летнее утро. В парке почти никого нет.", Play.Line());
        russian.Do();
        Assert.Equal("Эля", Play.Name());
        Assert.Equal("Привет! Ты тоже гуляешь так рано?", Play.Line());

        // NVL: строка, которой в окне уже не хватает места, печатается в чистом окне
        string first = string.Join(" ", Enumerable.Repeat("раз", 200)), second = string.Join(" ", Enumerable.Repeat("слово", 390));
        // The first line has 200 words and the second 390. The second is expected to appear alone,
        // so the box must be cleared between them.
        var overflow = Play.NewStory("nvl\n\"" + first + "\"\n\"" + second + "\"\n");
        Assert.Equal(first, Play.Line());
        overflow.Do();
        Assert.Equal(second, Play.Line());
    }

    [Fact]
    public void ChoicesIfsVariablesJumpPauseAndNewChapter()
    {
        var play = Play.NewGame();
        play.ClickTo("Somewhere far away");
        play.Do();
        Toolbox toolbox = Singleton<Toolbox>.Instance;
        // After the opening, the first two int slots hold 3 and 4, the first string slot holds the
        // other speaker's name, and the first flag is set.
        Assert.Equal(3, toolbox._intVar[0].value);
        Assert.Equal(4, toolbox._intVar[1].value);
        Assert.Equal("Sasha", toolbox._strVar[0].value);
        Assert.True(toolbox._boolVar[0].value);

        play.Press("Stay in the park");
        // Only the pressed option is recorded, as the single entry 2.
        Assert.Equal(new List<int> { 2 }, toolbox.gameState._choices);
        Assert.Equal("Too bad. See you, then.", Play.Line());
        play.Do();
        Assert.Equal("Fine, whatever!", Play.Line());
        play.ClickTo("I stayed alone");
        play.Do();
        Assert.True(toolbox._boolVar[2].value);
        Assert.Equal("At least I wasn't afraid to stay alone.", Play.Line());
        play.Do();
        Assert.Equal("It was a good day.", Play.Line());
        // The game state keeps one outcome for each if reached, in script order.
        Assert.Equal(new List<bool> { false, true, true }, toolbox.gameState._ifs);

        play.ClickTo("The sun sets");
        Assert.Equal(new List<int> { 58 }, toolbox.gameState._jumps);
        // The jump log and the label table both hold script line numbers; the label entry is cast
        // from a stored object.
        Assert.Equal(60, (int)toolbox._labeles["evening"]);

        // $ pause 1 держит историю секунду
        play.Do();
        Play.Tap(KeyCode.Return, 20);
        // Twenty taps during the pause leave the parser on the same line with the pause flag still
        // set, so input cannot skip the pause.
        Assert.Equal(69, Play.Parser().currentLine);
        Assert.True(Play.Find<VariablesPool>("_GameController").pause);

        play.ClickTo("The morning of the second day");
        Assert.Equal("text/day2_", toolbox.gameState.chapterName);
        // The new chapter restarts the parser near the top of its file. A record of the earlier
        // chapter is stored under a key ending in that chapter's name.
        Assert.Equal(3, Play.Parser().currentLine);
        Assert.Equal("26|7|36|1|38|4|59|1|", PlayerPrefs.GetString("LMRplacestext/day1_"));
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void ComparisonsAssignToFlagsAndFractionalTimesKeepTheirDecimalPoint()
    {
        // Система с десятичной запятой, где точка разделяет разряды
        CultureInfo system = CultureInfo.CurrentCulture;
        // InvariantCulture is read-only, so a clone is edited instead. A script value such as 1.5
        // then reads correctly only if parsing ignores the current culture.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            var play = Play.NewStory("adv\nscene bg park\n\"раз\"\n$ points = 2\n$ brave = points > 1\n$ hero = 7\n"
                + "if brave\n{\n\"смелый\"\n}\nshow el normal at left with dissolve\n$ pause 1.5\nscene bg street with fade\n\"два\"\n");
            play.Do();
            Assert.Equal("смелый", Play.Line());
            // points > 1 compares 2 with 1, so the flag holding brave is true and the if block
            // runs.
            Assert.True(Singleton<Toolbox>.Instance._boolVar[2].value);
            // The numeric value assigned to hero ends up in the string pool as the text "7".
            Assert.Equal("7", Singleton<Toolbox>.Instance._strVar[0].value);

            // Растворение 0.5 с, пауза 1.5 с, затемнение 0.5 + 0.5 + 0.5 с, затем 5 с покоя
            float start = Time.time;
            play.Do();
            Assert.Equal("два", Play.Line());
            // The steps sum to 8.5 seconds, and the range allows half a second either way.
            Assert.InRange(Time.time - start, 8f, 9f);
        }
        finally { CultureInfo.CurrentCulture = system; }
    }

    [Fact]
    public void TheLakeChoiceTakesItsBranchAndPassesOverTheOther()
    {
        var play = Play.NewGame();
        play.Choose("Go to the lake");
        Assert.Equal("Great, let's go!", Play.Line());
        play.Do();
        Assert.Equal("We sat by the water for a long time.", Play.Line());
        // The lake branch sets the background to its CG.
        Assert.Equal("cg lake_evening", Singleton<Toolbox>.Instance.gameState.background);
        play.Do();
        Assert.Equal("It was a good day.", Play.Line());
        // Compared with the park route, the first two if outcomes are swapped and the third stays
        // true.
        Assert.Equal(new List<bool> { true, false, true }, Singleton<Toolbox>.Instance.gameState._ifs);
    }
}
