/*
 * Covers the first start: the splash writes default preferences, asks for a language and an age
 * confirmation, then opens the menu. A second start on the same folder goes straight to the menu,
 * and refusing the confirmation quits. The last test checks the menu's labels, music, tabs and
 * site button.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SplashMenuTests
{
    [Fact]
    public void SplashSetsDefaultsTakesLanguageAndCertificationThenMenu()
    {
        var play = new Play();
        // On a fresh folder the language stays the text null until one is picked, while the other
        // defaults are already written.
        Assert.Equal("null", PlayerPrefs.GetString("language"));
        Assert.Equal(3f, PlayerPrefs.GetFloat("autoSpeed"));
        Assert.Equal(1, PlayerPrefs.GetInt("showAchivments"));
        Assert.Equal("large", PlayerPrefs.GetString("fontSize"));
        Assert.Equal(0.015f, PlayerPrefs.GetFloat("textSpeed"));
        Assert.Contains("[1] Русский [2] English", play.screen);

        play.Press("English");
        Assert.Contains("Are you 18 years old or older?", play.screen);
        // The exit window text is already loaded in the chosen language.
        Assert.Equal("Do you really want to quit?", Play.Find<Text>("Canvas/ExitWindow/Window/0").text);
        play.Press("Yes");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Contains("New game", play.screen);
        Assert.Empty(UnityEngine.Debug.errors);

        // Новый запуск помнит язык и согласие и сразу идёт к логотипам и в меню
        play.Start();
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.DoesNotContain("Русский", play.screen);
    }

    [Fact]
    public void RefusingTheCertificationQuits()
    {
        var play = new Play();
        play.Press("Русский");
        Assert.Contains("Вам исполнилось 18 лет?", play.screen);
        play.Press("Нет");
        Assert.True(Engine.quit);
        Assert.Equal("Russian", PlayerPrefs.GetString("language"));
        // Refusing quits with the language saved but the certification key still null.
        Assert.Equal("null", PlayerPrefs.GetString("LMRsertification"));
    }

    [Fact]
    public void MenuShowsLabelsRulesFadeSiteTabsAndPlaysItsMusic()
    {
        var play = Play.ToMenu("Russian");
        Assert.Equal("Новая игра", Play.Text("Canvas/GamePanel/NewGame/Text"));
        var music = GameObject.Find("(singleton) Toolbox").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("summertime", music.clip.name);
        Assert.True(Singleton<Toolbox>.Instance.collectionOpen._openedMusic[0]);

        // The Kickstarter tab hides the game panel, shows only the rules in the current language
        // and lights its own tab.
        play.Press("Kickstarter");
        Assert.Null(GameObject.Find("Canvas/GamePanel"));
        Assert.NotNull(GameObject.Find("Canvas/KickstarterPanel/RulesRu"));
        Assert.Null(GameObject.Find("Canvas/KickstarterPanel/RulesEn"));
        Image glow = Play.Find<Image>("Canvas/Tabs/Tab2/Background");
        Assert.Equal(1f, glow.color.a);

        // OpenURL is reported on the console, so Console output is captured around the press and
        // then sent back to standard output with AutoFlush.
        var console = new StringWriter();
        Console.SetOut(console);
        play.Press("Сайт");
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("[OpenURL] https://www.kickstarter.com/", console.ToString());

        // Switching to another tab turns the glow off and removes the Kickstarter panel.
        play.Press("Дополнительно");
        Assert.Equal(0f, glow.color.a);
        Assert.Contains("Галерея", play.screen);
        Assert.Null(GameObject.Find("Canvas/KickstarterPanel"));
        Assert.Empty(UnityEngine.Debug.errors);
    }
}
