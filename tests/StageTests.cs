/*
 * Checks the stage that the script builds. It covers sprites and Live2D models in pooled slots
 * with their positions, materials, sort order and transitions, batches of show commands,
 * backgrounds with animated versions and effects, and sound, notes, blinking, achievements and day
 * time. Tests run the first day through Play.NewGame or a short script of their own through
 * Resources.Register.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests
{
    /// <summary>
    /// Positions scale with the screen aspect over 1.78: 1920/1080 is 1.7778, so wide is about
    /// 0.9988 and the left place -17.6 becomes about -17.58.
    /// </summary>
    static readonly float wide = 1920f / 1080f / 1.78f;

    [Fact]
    public void SpritesAndModelsShowHideTakeTheirSlotsPlacesAndEffects()
    {
        var play = Play.NewGame();
        SpriteCreator creator = Play.Find<SpriteCreator>("Sprites");
        // The first show takes slot 0. Its renderer is named by the full sprite name, carries the
        // body sprite, and holds the emotion texture in _FirstLayer of an instanced material at
        // full alpha.
        SpriteRenderer el = creator.spriteRendererPool[0];
        Assert.Equal("el normal left normal", el.name);
        Assert.Equal(-17.6f * wide, el.transform.localPosition.x, 3);
        Assert.Equal("el_body", el.sprite.name);
        Assert.Equal("Character2 (Instance)", el.material.name);
        Assert.Equal("el_normal", el.material.GetTexture("_FirstLayer").name);
        Assert.Equal(1f, el.material.GetColor("_Tint").a);
        Assert.True(Play.Find<AssetPool>("Sprites").Contains("el normal left normal"));

        // Live2D: эмоция из globals, моргание глаз идёт по движению glaza_1
        play.ClickTo("Hello! I'm Mila.");
        CharacterRenderer mi = creator.modelRendererPool[0];
        RawImage miImage = creator.modelRendererImagePool[0];
        Assert.Equal("mi normal right normal", miImage.name);
        Assert.Equal(431.2f * wide, miImage.transform.localPosition.x, 2);
        // The model keeps its key parameters with start values set from the emotion: normal gives
        // 1, 0, 1 and sad later gives 0, 1, 0.
        Assert.Equal(new List<string> { "GLAZA_otkr", "BROVI", "ROT" }, mi.keyAnim);
        Assert.Equal(new List<float> { 1, 0, 1 }, mi.startKeys);
        var model = (live2d.Live2DModelUnity)typeof(CharacterRenderer).GetField("live2DModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mi);
        bool closed = false;
        // Up to 400 frames run until the eye parameter reaches 0, which shows the blink motion is
        // playing.
        for (int i = 0; i < 400 && !closed; i++) { Engine.Frame(); closed = model.getParamFloat("GLAZA_otkr") == 0f; }
        Assert.True(closed);

        // behind: спрайт под моделью; dissolve прячет прежний спрайт и освобождает слот
        play.Do();
        SpriteRenderer smile = creator.spriteRendererPool[1];
        Assert.Equal("el smile left normal", smile.name);
        // The behind sprite sorts one below the model's canvas, and the dissolve disabled the old
        // el sprite and removed its name from characterPool.
        Assert.Equal(miImage.GetComponent<Canvas>().sortingOrder - 1, smile.sortingOrder);
        Assert.False(el.enabled);
        Assert.False(creator.characterPool.Contains("el normal left normal"));

        // dspr меняет эмоцию модели на месте
        play.Do();
        // dspr keeps the model in slot 0, renames its image and swaps the start keys to the sad
        // set.
        Assert.Equal(new List<float> { 0, 1, 0 }, mi.startKeys);
        Assert.Equal("mi sad right normal", creator.modelRendererImagePool[0].name);
        // The next line hides the model: modelPool empties and its image is disabled.
        play.Do();
        Assert.Empty(creator.modelPool);
        Assert.False(creator.modelRendererImagePool[0].enabled);

        // close и shake, потом hide со slide
        play.Do();
        play.Press("Stay in the park");
        play.Do();
        // close puts the sprite at z 1 with the shake animation running, and the following hide
        // clears every character from the pool.
        SpriteRenderer close = creator.spriteRendererPool[(int)creator.characterPool["el normal left close"]];
        Assert.Equal(1f, close.transform.localPosition.z);
        Assert.Equal("shake", close.GetComponent<Animator>().state);
        play.Do();
        Assert.False(close.enabled);
        Assert.Empty(creator.characterPool);
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void ShowBatchesTakeEveryCharacterInThem()
    {
        // Картинок ka нет: пустые на их места до новой игры; scene в конце подгружает спрайты пачек
        var play = Play.ToMenu("Russian");
        Resources.Register("text/day1_", new TextAsset(System.Text.Encoding.UTF8.GetBytes("adv\nscene bg park\nshow el normal at left\nshow ka normal at right with dissolve\n\"один\"\n"
            + "show el smile at left\nshow ka smile at right with dissolve\n\"два\"\nshow el smile at left\nshow ka smile at fright with dissolve\n\"три\"\n"
            + "show el smile at left\nshow ka normal at fright with dissolve\n\"четыре\"\nscene bg park\n\"конец\"\n")));
        // The ka images are registered as blank 8x8 textures so that the script runs without the
        // real files.
        foreach (string part in new[] { "ka_body", "ka_uniform", "ka_normal", "ka_smile" })
            Resources.Register("images/sprites/normal/ka/" + part, new Texture2D(8, 8) { name = part });
        play.Press("Новая игра");
        SpriteCreator creator = Play.Find<SpriteCreator>("Sprites");

        // Эмоции двух персонажей в одной пачке: у обоих новый спрайт проявляется поверх прежнего
        SpriteRenderer ka = creator.spriteRendererPool[(int)creator.characterPool["ka normal right normal"]];
        // Enter for one frame, then 16 frames without input, lets the dissolve finish with ka
        // fully opaque.
        Play.Tap(KeyCode.Return, 16);
        Assert.Equal(1f, ka.material.GetColor("_Tint").a);
        play.Do();
        // Each new look is found by its full name; the new sprite ends opaque and the old one is
        // disabled.
        SpriteRenderer kaSmile = creator.spriteRendererPool[(int)creator.characterPool["ka smile right normal"]];
        Assert.Equal(1f, kaSmile.material.GetColor("_Tint").a);
        Assert.False(ka.enabled);

        // Тот же спрайт el ещё раз: ka в той же пачке всё равно переходит на новое место
        play.Do();
        SpriteRenderer moved = creator.spriteRendererPool[(int)creator.characterPool["ka smile fright normal"]];
        Assert.True(moved.enabled);
        Assert.Equal(1f, moved.material.GetColor("_Tint").a);
        Assert.False(kaSmile.enabled);

        // Тот же спрайт el и эмоция ka в одной пачке: обе применяются
        play.Do();
        SpriteRenderer kaNormal = creator.spriteRendererPool[(int)creator.characterPool["ka normal fright normal"]];
        Assert.Equal(1f, kaNormal.material.GetColor("_Tint").a);
        Assert.False(moved.enabled);
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void ScenesReplaceTheBackgroundWithTheirEffects()
    {
        var play = Play.NewGame();
        // The park background is an Image under BackgroundUI, and gameState records the bg
        // command.
        Assert.Equal("park", Play.Find<Image>("BackgroundUI/Background").sprite.name);
        Assert.True(Play.Find<SpriteCreator>("Sprites").spriteRendererPool[0].enabled);
        Assert.Equal("bg park", Singleton<Toolbox>.Instance.gameState.background);

        play.Choose("Go to the lake");
        play.Do();
        // Choosing the lake shows the lake CG with no fade image left over it and opens that CG in
        // the collection.
        Assert.Equal("lake_evening", Play.Find<Image>("BackgroundUI/Background").sprite.name);
        Assert.False(Play.Find<Image>("Canvas/FadeImage").enabled);
        Assert.True(Singleton<Toolbox>.Instance.collectionOpen._openedCGs[0]);

        play.ClickTo("The sun sets");
        // The animated background replaces the Background object with BackgroundAnim, and the
        // Effects/BG object plays its sky state.
        Assert.Equal("sky", GameObject.Find("Effects/BG").GetComponent<Animator>().state);
        Assert.NotNull(GameObject.Find("BackgroundUI/BackgroundAnim"));
        Assert.Null(GameObject.Find("BackgroundUI/Background"));

        play.ClickTo("The morning of the second day");
        // A later scene removes the animated effects and brings back a plain Image with the street
        // background.
        Assert.Null(GameObject.Find("Effects/BG"));
        Assert.Equal("street", Play.Find<Image>("BackgroundUI/Background").sprite.name);
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void SoundEffectsNotesBlinkAchievementsAndDayTime()
    {
        // Достижение прошлого запуска остаётся
        var play = Play.ToMenu();
        // Achievements are one space-separated string: the value written before the restart is
        // kept and the new one is appended, giving met_el first_day.
        PlayerPrefs.SetString("achievements", "met_el ");
        PlayerPrefs.Save();
        play.Start();
        play.Press("New game");
        // Music plays on Sound/Music and opens entry 1 in the music collection.
        Assert.Equal("morning", Play.Find<AudioSource>("Sound/Music").clip.name);
        Assert.True(Singleton<Toolbox>.Instance.collectionOpen._openedMusic[1]);
        Sprite dayBox = Play.Find<Image>("Canvas/DialogueBox").sprite;

        play.ClickTo("Somewhere far away");
        Assert.True(Play.Find<AudioSource>("Sound/Ambience").isPlaying);
        Assert.Equal("bell", Play.Find<AudioSource>("Sound/Sfx").clip.name);
        // The note text has a title line and a body line, and the next click hides it.
        Assert.Equal("City park\nOpen from six in the morning till midnight.", Play.Text("Canvas/Notify/Text"));
        play.Do();
        Assert.False(Play.Find<Notify>("Canvas/Notify")._visible);

        play.Press("Go to the lake");
        play.ClickTo("The sun sets");
        // At sunset dayTime becomes 2 and the dialogue box switches to the sunset frame, compared
        // by reference with the loaded sprite; stars and fireflies appear and the ambience stops.
        Assert.Equal(2, PlayerPrefs.GetInt("dayTime"));
        Assert.NotSame(dayBox, Resources.Load("images/gui/dialogue_box/sunset/frame_nvl", typeof(Sprite)));
        Assert.Same(Resources.Load("images/gui/dialogue_box/sunset/frame_nvl", typeof(Sprite)), Play.Find<Image>("Canvas/DialogueBox").sprite);
        Assert.NotNull(GameObject.Find("Effects/stars").GetComponent<StarCreate>());
        Assert.NotNull(GameObject.Find("Effects/fireflies").GetComponent<EffectPartSist>());
        Assert.False(Play.Find<AudioSource>("Sound/Ambience").isPlaying);

        play.ClickTo("My eyes close");
        Assert.Null(GameObject.Find("Effects/stars"));
        Assert.Null(GameObject.Find("Effects/fireflies"));
        // The eye-closing line plays blink_down; the next click shows the achievement and plays
        // unblink_up.
        Assert.Equal("blink_down", Play.Find<Animator>("Blink/Down").state);

        play.Do();
        Assert.Equal("met_el first_day ", PlayerPrefs.GetString("achievements"));
        Assert.Equal("first_day", Play.Find<Text>("Canvas/achievement/Text").text);
        Assert.Equal("unblink_up", Play.Find<BlinkController>("Blink").down.GetComponent<Animator>().state);
        Assert.Empty(UnityEngine.Debug.errors);

        // Заметка сразу после той, что скрывается по щелчку, проявляется
        play = Play.NewStory("adv\nscene bg park\nnotify park_note\n\"раз\"\nnotify park_note\n\"два\"\n");
        // One click moves from the first note's line to the second notify, which is checked as
        // visible, enabled and at full alpha.
        play.Do();
        Assert.True(Play.Find<Notify>("Canvas/Notify")._visible);
        Assert.True(Play.Find<Text>("Canvas/Notify/Text").enabled);
        Assert.Equal(1f, Play.Find<Image>("Canvas/Notify").alpha);
    }
}
