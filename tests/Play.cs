using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Игра через консольный хост: свежая папка настроек, ввод как у игрока
public class Play
{
    /// <summary>
    /// Every Play gets its own folder, so preferences never leak between tests. Start reuses that
    /// folder, so a restart keeps them.
    /// </summary>
    public readonly string data = Path.Combine(Path.GetTempPath(), "lmr-tests", Guid.NewGuid().ToString("N"));
    public Host host;
    public string screen;

    public Play() { Start(); }

    public void Start()
    {
        host = new Host(data);
        screen = host.Run();
    }

    /// <summary>
    /// An empty input is a plain click.
    /// </summary>
    public string Do(string input = "") { return screen = host.Do(input); }

    // Нажатие кнопки из списка по надписи
    public string Press(string label, string value = null)
    {
        for (int i = 0; i < host.buttons.Count; i++)
            if (Host.Label(host.buttons[i]).StartsWith(label)) return Do((i + 1) + (value == null ? "" : " " + value));
        throw new Exception("no button '" + label + "' in:\n" + screen);
    }

    // Нажатие кнопки, пока зажатые клавиши остаются зажатыми
    public void Click(string label)
    {
        foreach (UnityEngine.UI.Selectable s in host.buttons)
            if (Host.Label(s).StartsWith(label)) { Host.Click(s); screen = host.Run(); return; }
        throw new Exception("no button '" + label + "' in:\n" + screen);
    }

    public static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    public static string Text(string path) { return Host.Clean(Find<Text>(path).text); }

    // Новая игра из меню: сцена 2 и первая строка истории
    public static Play NewGame(string language = "English")
    {
        var play = ToMenu(language);
        play.Press(language == "Russian" ? "Новая игра" : "New game");
        Assert.Equal("Game", Application.loadedLevelName);
        return play;
    }

    // Новая игра по своему сценарию вместо day1_: по-русски, строкам не нужен перевод
    public static Play NewStory(string story)
    {
        var play = ToMenu("Russian");
        // The story must be registered before New game is pressed, because that press is what
        // loads text/day1_.
        Resources.Register("text/day1_", new TextAsset(System.Text.Encoding.UTF8.GetBytes(story)));
        play.Press("Новая игра");
        return play;
    }

    // Клавиша на один кадр, затем ещё frames кадров без ввода
    public static void Tap(KeyCode key, int frames)
    {
        // The key is down for exactly one frame, so it counts as a single press and not a hold.
        Input.PressKey(key);
        Engine.Frame();
        Input.ReleaseKey(key);
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    public static string Line() { return Text("Canvas/DialogueBox/Text"); }
    public static string Name() { return Text("Canvas/DialogueBox/Name"); }
    public static ScenarioParser Parser() { return Find<ScenarioParser>("_GameController"); }

    // Щелчки, пока не покажется строка с этим текстом
    public void ClickTo(string text)
    {
        // The search gives up after 60 clicks. The assert then reports which line was reached
        // instead.
        for (int i = 0; i < 60 && !Line().Contains(text); i++) Do();
        Assert.Contains(text, Line());
    }

    // Щелчки до меню выбора в истории и выбор варианта
    public void Choose(string choice)
    {
        ClickTo("Somewhere far away");
        // One click after the last line before the choice brings up the choice menu.
        Do();
        Press(choice);
    }

    // Выбор языка и согласие: игра в главном меню
    public static Play ToMenu(string language = "English")
    {
        var play = new Play();
        play.Press(language == "Russian" ? "Русский" : "English");
        play.Press(language == "Russian" ? "Да" : "Yes");
        Assert.Equal("Menu", Application.loadedLevelName);
        return play;
    }
}
