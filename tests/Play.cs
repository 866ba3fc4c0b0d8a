using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Игра через консольный хост: свежая папка настроек, ввод как у игрока
public class Play
{
    public readonly string data = Path.Combine(Path.GetTempPath(), "lmr-tests", Guid.NewGuid().ToString("N"));
    public Host host;
    public string screen;

    public Play() { Start(); }

    public void Start()
    {
        host = new Host(data);
        screen = host.Run();
    }

    public string Do(string input = "") { return screen = host.Do(input); }

    // Нажатие кнопки из списка по надписи
    public string Press(string label, string value = null)
    {
        for (int i = 0; i < host.buttons.Count; i++)
            if (Host.Label(host.buttons[i]).StartsWith(label)) return Do((i + 1) + (value == null ? "" : " " + value));
        throw new Exception("no button '" + label + "' in:\n" + screen);
    }

    public static T Find<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    public static string Text(string path) { return Host.Clean(Find<Text>(path).text); }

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
