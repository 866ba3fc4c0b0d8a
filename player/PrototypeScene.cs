/*
 * Builds the prototype scene: a GameManager given the canvas, a background image, a dialogue
 * label, a street sprite and a bell clip from resources, and a text speed of 0.05. Three buttons
 * call ButtonText, ButtonBackground and ButonSound.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Сцена 6: прототип с текстом, фоном и звуком по кнопкам
    static void Prototype()
    {
        Canvas canvas = MenuScene();

        GameManager game = Obj("GameManager").AddComponent<GameManager>();
        game._canvas = canvas;
        game.background = Add<Image>("Background", canvas.transform);
        game._dialogueText = Label("DialogueText", canvas.transform);
        game.tempBackground = (Sprite)Resources.Load("images/bg/street", typeof(Sprite));
        game.tempsound = (AudioClip)Resources.Load("sounds/sfx/bell", typeof(AudioClip));
        Set(game, "_textSpeed", 0.05f);
        Btn("ButtonText", canvas.transform, "Text", game.ButtonText);
        Btn("ButtonBackground", canvas.transform, "Background", game.ButtonBackground);
        Btn("ButtonSound", canvas.transform, "Sound", game.ButonSound);
    }
}
