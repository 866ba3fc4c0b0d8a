/*
 * Checks the screens reached from the main menu. It covers preferences stored in PlayerPrefs and
 * the audio mixer and read back on a new start, the language switch, the endings list, the
 * prototype and model viewer screens, and the map zones held by the Toolbox. Each test enters
 * through Play.ToMenu, which starts from a fresh settings folder.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuScenesTests
{
    /// <summary>
    /// Reads the mixer's exposed values for the three groups in the order Music, Sfx, Ambience; the
    /// bool returned by GetFloat is ignored.
    /// </summary>
    static float[] Levels()
    {
        string[] groups = { "Music", "Sfx", "Ambience" };
        var levels = new float[groups.Length];
        for (int i = 0; i < groups.Length; i++) Scenes.mixer.GetFloat(groups[i], out levels[i]);
        return levels;
    }

    [Fact]
    public void PreferencesSaveSlidersTogglesAndPopUpsAndANewStartReadsThemBack()
    {
        var play = Play.ToMenu("English");
        play.Press("Preferences");
        Assert.DoesNotContain("PopUpClose", play.screen);
        // A value is sent after the button number, so Press("MusicSlider", "-20") sends "1 -20"
        // when the slider is button 1.
        play.Press("MusicSlider", "-20");
        play.Press("SoundSlider", "-30");
        play.Press("AmbienceSlider", "-40");
        play.Press("TextSpeedSlider", "0.05");
        play.Press("TimeTransitionSlider", "5");
        // Each toggle press flips its setting: autoMode and skipAll become 1, while
        // showAchivments, which a fresh start sets to 1, becomes 0.
        play.Press("AutoTransition");
        play.Press("ShowAchivments");
        play.Press("SkipAll");
        play.Press("Windowed");
        Assert.Equal(new[] { -20f, -30f, -40f }, Levels());
        Assert.Equal(new[] { -20f, -30f, -40f, 0.05f, 5f },
            new[] { PlayerPrefs.GetFloat("musicLvl"), PlayerPrefs.GetFloat("sfxLvl"), PlayerPrefs.GetFloat("ambienceLvl"), PlayerPrefs.GetFloat("textSpeed"), PlayerPrefs.GetFloat("autoSpeed") });
        Assert.Equal(new[] { 1, 0, 1 }, new[] { PlayerPrefs.GetInt("autoMode"), PlayerPrefs.GetInt("showAchivments"), PlayerPrefs.GetInt("skipAll") });
        Assert.False(Screen.fullScreen);
        // Ниже -60 музыка выключается, а сохранённый уровень остаётся
        play.Press("MusicSlider", "-70");
        Assert.Equal(-80f, Levels()[0]);
        Assert.Equal(-20f, PlayerPrefs.GetFloat("musicLvl"));

        // Large is the current font size button; pressing it opens a pop-up whose buttons follow
        // PopUpClose, and picking Giant saves giant and empties the pop-up field.
        play.Press("Large");
        Assert.Contains("[12] PopUpClose [13] English [14] Large [15] Normal [16] Giant", play.screen);
        play.Press("Giant");
        Assert.Equal("giant", PlayerPrefs.GetString("fontSize"));
        Assert.Equal(0, GameObject.Find("Canvas/FontSize/Field").transform.childCount);

        // Новый запуск после выхода: уровни в микшере и настройки на месте
        play.Do("quit");
        play.Start();
        Assert.Equal(new[] { -20f, -30f, -40f }, Levels());
        play.Press("Preferences");
        Assert.Contains("[1] MusicSlider = -20 [2] SoundSlider = -30 [3] AmbienceSlider = -40 [4] TextSpeedSlider = 0.05 " +
            "[5] TimeTransitionSlider = 5 [6] AutoTransition (on) [7] ShowAchivments (off) [8] SkipRead (off) [9] SkipAll (on)", play.screen);
        Assert.Contains("[12] English [13] Giant", play.screen);

        // Язык: история и сцена загружаются заново на русском
        play.Press("English");
        // Picking Russian saves the language and reloads both the scenario and the Preferences
        // level, so the font size label comes back translated.
        play.Press("Русский");
        Assert.Equal("Russian", PlayerPrefs.GetString("language"));
        Assert.Equal("\"Летнее", Singleton<Toolbox>.Instance._scenario[5][0]);
        Assert.Equal("Preferences", Application.loadedLevelName);
        Assert.Equal("Огромный", Play.Text("Canvas/FontSize/Text"));
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void EndingsListGotAndNotGotAndClearListEmptiesIt()
    {
        var play = Play.ToMenu("English");
        play.Press("Extras");
        play.Press("Endings");
        // Field holds one clone per ending, Got or NotGot, with the title in the first child's
        // Text.
        Transform field = GameObject.Find("Canvas/Field").transform;
        Assert.Equal(3, field.childCount);
        Assert.Equal("Got(Clone)", field.GetChild(0).name);
        Assert.Equal("Вечер у озера", field.GetChild(0).GetChild(0).GetComponent<Text>().text);
        Assert.Equal("NotGot(Clone)", field.GetChild(1).name);
        Assert.Equal("Один на скамейке", field.GetChild(1).GetChild(0).GetComponent<Text>().text);

        // Clear destroys every entry at once, and right click then returns to the Menu level.
        play.Press("Clear");
        Assert.Equal(0, field.childCount);
        play.Do("right");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void PrototypeButtonsTypeTheTextSetTheBackgroundAndPlayTheSound()
    {
        var play = Play.ToMenu("English");
        play.Press("Extras");
        play.Press("Prototype");
        play.Press("Text");
        Assert.Equal("Rfrjq ybnm ntrcn", Play.Text("Canvas/DialogueText"));
        play.Press("Background");
        Assert.Equal("street", Play.Find<Image>("Canvas/Background").sprite.name);
        // Host.Click presses the sound button directly, without going through the numbered list.
        Host.Click(Play.Find<Button>("Canvas/ButtonSound"));
        AudioSource sound = Play.Find<AudioSource>("GameManager");
        Assert.True(sound.isPlaying);
        Assert.Equal("bell", sound.clip.name);
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void ModelViewerLoadsTheModelAndStartAnimPlaysTheMotion()
    {
        var play = Play.ToMenu("English");
        play.Press("Extras");
        play.Press("Model");
        SimpleModel viewer = Object.FindObjectOfType<SimpleModel>();
        // live2DModel is private, so the test reads it by reflection to check the canvas width and
        // the DYHANIE parameter.
        var model = (live2d.Live2DModelUnity)typeof(SimpleModel).GetField("live2DModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(viewer);
        Assert.Equal(1280f, model.getCanvasWidth());
        Assert.Equal(0f, model.getParamFloat("DYHANIE"));

        // Движение дыхания: параметр поднимается и к концу возвращается
        Host.Click(Play.Find<Button>("Canvas/Play"));
        // Five frames after Play bring the breathing parameter to 0.5, and once host.Run lets the
        // motion finish it is back at 0.
        for (int i = 0; i < 5; i++) Engine.Frame();
        Assert.Equal(0.5f, model.getParamFloat("DYHANIE"));
        play.host.Run();
        Assert.Equal(0f, model.getParamFloat("DYHANIE"));
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void MapZonesPointAtTheirLabelsLinesAndAreRemovedDisabledAndEnabled()
    {
        var play = Play.ToMenu("English");
        play.Press("New game");
        Toolbox toolbox = Singleton<Toolbox>.Instance;
        Map map = toolbox.map;
        // Adding park twice does not fail; available maps a zone to a scenario line index, here
        // the line that holds the evening label.
        map.AddZone("park", "evening");
        map.AddZone("park", "evening");
        map.AddZone("lake", "evening");
        Assert.Equal(new[] { "label", "evening:" }, toolbox._scenario[(int)map.available["park"]]);

        // RemoveZone drops only that zone; EnableAllZones sets enableAll, and DisableAllZones
        // empties available and clears enableAll.
        map.RemoveZone("park");
        Assert.False(map.available.ContainsKey("park"));
        Assert.True(map.available.ContainsKey("lake"));
        map.EnableAllZones();
        Assert.True(map.enableAll);
        map.DisableAllZones();
        Assert.Empty(map.available);
        Assert.False(map.enableAll);
    }
}
