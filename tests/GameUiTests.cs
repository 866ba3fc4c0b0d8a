/*
 * Drives the game through Play's console host the way a player would: clicks, wheel, keys and
 * right click. It checks the log panel, the in-game menu with its saved state, the trip to
 * Preferences and back, and the skip, auto and hide modes. Each test starts from a fresh settings
 * folder through Play.NewGame. Most tests end by asserting that Unity logged no errors, so an
 * error logged by the game fails the test.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameUiTests
{
    /// <summary>
    /// Reads the log panel text after Host.Clean; GameObject.Find returns null once the panel is
    /// closed, so calling this then throws.
    /// </summary>
    static string Log() { return Play.Text("Canvas/Log/ScrollView/ContentPanel/Text"); }

    [Fact]
    public void WheelUpShowsTheLogOfReadLinesAlongTheChoiceAndTheJump()
    {
        var play = Play.NewGame();
        play.Choose("Stay in the park");
        play.Do();
        // Wheel up opens the log, which holds the read lines of the branch actually taken together
        // with the choice and the jump line, but not the other branch's reply.
        play.Do("up");
        Assert.Contains("Elya\nToo bad. See you, then.", Log());
        Assert.Contains("Mila\nBut I have to go home now...\nSomewhere far away a bell rings.", Log());
        Assert.DoesNotContain("Great, let's go!", Log());
        play.Press("HideLog");
        Assert.Null(GameObject.Find("Canvas/Log"));

        // Opening the log again after more lines shows the newer lines as well, and a line the
        // script never displays is not logged.
        play.ClickTo("evening is quiet");
        play.Do("up");
        Assert.Contains("It was a good day.\nThe sun sets behind the roofs.", Log());
        Assert.DoesNotContain("Nobody will ever see this line.", Log());
        // Wheel down leaves the log open: isShowed stays true.
        play.Do("down");
        Assert.True(Play.Find<LogPanel>("Canvas/Log").isShowed);
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void RightClickShowsTheIngameMenuSavesStateAndHidesIt()
    {
        var play = Play.NewGame();
        play.Do();
        play.Do();
        // Right click opens the in-game menu, hides the dialogue box and writes progress to
        // PlayerPrefs at once.
        play.Do("right");
        var menu = Play.Find<IngameMenuController>("Canvas/IngameMenu");
        Assert.True(menu.isShowed);
        Assert.False(Play.Find<DialogueBoxController>("Canvas/DialogueBox").dialogueBoxIsVisible);
        Assert.Equal("7|53|60|19|", PlayerPrefs.GetString("LMRplacestext/day1_"));
        Assert.StartsWith("t", PlayerPrefs.GetString("saveLMR_bgList"));

        // GetState is read by index: 1 is the script path, 2 the background command, 3 the current
        // line, 4 the music, 6 the shown sprite command with ~ for spaces, and 8 Base64 data that
        // has to decode to something.
        string[] state = Singleton<Toolbox>.Instance.gameState.GetState();
        Assert.Equal("text/day1_", state[1]);
        Assert.Equal("bg park", state[2]);
        Assert.Equal("7", state[3]);
        Assert.Equal("morning", state[4]);
        Assert.Equal("show~el~normal~at~left", state[6]);
        Assert.NotEmpty(System.Convert.FromBase64String(state[8]));

        // A second right click closes the menu, destroys its object and brings the box back, and
        // the screen offers MouseClick again.
        play.Do("right");
        Assert.False(menu.isShowed);
        Assert.Null(GameObject.Find("Canvas/IngameMenu"));
        Assert.True(Play.Find<DialogueBoxController>("Canvas/DialogueBox").dialogueBoxIsVisible);
        Assert.Contains("MouseClick", play.screen);

        // Главное меню: снова его музыка; новая игра - с первой строки
        play.Do("right");
        play.Press("Main menu");
        Assert.Equal(1f, GameObject.Find("(singleton) Toolbox").GetComponent<AudioSource>().volume);
        play.Press("New game");
        Assert.Equal("Summer morning. The park is almost empty.", Play.Line());
        Assert.Empty(UnityEngine.Debug.errors);
    }

    // Через настройки и обратно: история идёт с записанной строки
    static void ToPreferencesAndBack(Play play)
    {
        // Preferences is a level of its own; the assert confirms the Game level was left before
        // right click returns to it.
        play.Do("right");
        play.Press("Preferences");
        Assert.Equal("Preferences", Application.loadedLevelName);
        play.Do("right");
    }

    [Fact]
    public void ComingBackFromPreferencesPutsTheStageBack()
    {
        var play = Play.NewGame();
        play.ClickTo("And I'm Elya");
        ToPreferencesAndBack(play);
        Assert.Equal("And I'm Elya. Mila and I are neighbours.", Play.Line());
        Assert.Equal("park", Play.Find<Image>("BackgroundUI/Background").sprite.name);
        SpriteCreator creator = Play.Find<SpriteCreator>("Sprites");
        // characterPool maps a full sprite name to its slot in spriteRendererPool, so the test
        // finds the renderer without knowing the index.
        Assert.True(creator.spriteRendererPool[(int)creator.characterPool["el smile left normal"]].enabled);
        Assert.Equal("mi normal right normal", creator.modelRendererImagePool[0].name);
        Assert.True(creator.modelRendererImagePool[0].enabled);
        play.Do();
        Assert.Equal("But I have to go home now...", Play.Line());

        // Анимированный фон и эффекты; выключаются они как обычно
        play.Choose("Go to the lake");
        play.ClickTo("The sun sets");
        ToPreferencesAndBack(play);
        // The animated background and the stars and fireflies effects are rebuilt after the trip,
        // and later lines still remove the effects.
        Assert.NotNull(GameObject.Find("Effects/BG").GetComponent<AnimBg>());
        Assert.NotNull(GameObject.Find("Effects/stars"));
        Assert.NotNull(GameObject.Find("Effects/fireflies"));
        play.ClickTo("My eyes close");
        Assert.Null(GameObject.Find("Effects/stars"));
        Assert.Null(GameObject.Find("Effects/fireflies"));
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void SkipRunsThroughReadLinesTabTogglesAutoClicksSpaceHidesTheBox()
    {
        var play = Play.NewGame();
        play.Choose("Stay in the park");
        play.ClickTo("The morning of the second day");

        // Новый запуск: прочитанное до меню пропускается, невыбранная ветка - нет
        play.Start();
        play.Press("New game");
        // Tab turns skip on as timeScale 10, and the skip stops at the choice menu because the
        // lake branch was never read.
        play.Do("tab");
        Assert.Equal(10f, Time.timeScale);
        Assert.Contains("Go to the lake with Elya", play.screen);
        play.Do("tab");
        Assert.Equal(1f, Time.timeScale);
        // Holding ctrl also skips; Click presses the button without releasing ctrl, and making the
        // choice still brings timeScale back to 1.
        play.Do("ctrl");
        Assert.Equal(10f, Time.timeScale);
        play.Click("Go to the lake");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Great, let's go!", Play.Line());

        // Space hides the dialogue box and shows HideModeOff; a second space restores the box.
        play.Do("space");
        Assert.False(Play.Find<DialogueBoxController>("Canvas/DialogueBox").dialogueBoxIsVisible);
        Assert.NotNull(GameObject.Find("HideModeOff"));
        play.Do("space");
        Assert.True(Play.Find<DialogueBoxController>("Canvas/DialogueBox").dialogueBoxIsVisible);

        // Автоматический режим щёлкает сам через autoSpeed секунд
        PlayerPrefs.SetInt("autoMode", 1);
        PlayerPrefs.SetFloat("autoSpeed", 1f);
        PlayerPrefs.Save();
        play.Start();
        play.Press("New game");
        // No click is sent after New game, yet the screen already reaches the choice menu, so auto
        // mode advanced the lines by itself.
        Assert.Contains("Go to the lake with Elya", play.screen);
        Assert.Empty(UnityEngine.Debug.errors);
    }
}
