using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GalleryTests
{
    // Из меню в галерею; open открывает в коллекции, как это делает история
    static Play ToGallery(System.Action<CollectionOpen> open)
    {
        var play = Play.ToMenu();
        open(Singleton<Toolbox>.Instance.collectionOpen);
        play.Press("Extras");
        play.Press("Gallery");
        Assert.Equal("Gallery", Application.loadedLevelName);
        return play;
    }

    // Надписи кнопок, которые можно нажать, под этим путём
    static List<string> Buttons(string under)
    {
        var labels = new List<string>();
        foreach (Selectable s in Host.Clickable())
            if (Host.Path(s.transform).Contains(under)) labels.Add(Host.Label(s));
        return labels;
    }

    // Картинки, видные на панелях
    static List<string> Pictures()
    {
        var shown = new List<string>();
        foreach (KeyValuePair<string, string> e in Host.Snapshot())
            if (e.Key.StartsWith("Canvas/GalleryImages/")) shown.Add(e.Value);
        return shown;
    }

    [Fact]
    public void PagesShowOnlyOpenedImagesStopAtTheEndsAndOpenFullScreen()
    {
        var play = ToGallery(c => { c.OpenBG("street"); c.OpenBG("station"); c.OpenCG("lake_evening"); });

        Assert.Equal(new[] { "[street]" }, Pictures());
        Assert.Equal("1/2", Play.Text("Canvas/ControlButtons/Page"));
        Assert.Equal(new[] { "Next" }, Buttons("ControlButtons"));
        play.Press("Next");
        Assert.Equal(new[] { "[station]" }, Pictures());
        Assert.Equal("2/2", Play.Text("Canvas/ControlButtons/Page"));
        Assert.Equal(new[] { "Previous" }, Buttons("ControlButtons"));
        Assert.False(Play.Find<Image>("Canvas/GalleryImages/Panels/Panel (3)").enabled);
        play.Press("Previous");

        play.Press("Open (1)");
        Assert.Equal("street", Play.Find<Image>("Canvas/FullScreenBG/Image").sprite.name);
        play.Press("FullScreenBG");
        Assert.Null(GameObject.Find("Canvas/FullScreenBG"));

        play.Press("CGs");
        Assert.Equal(new[] { "[lake_evening]" }, Pictures());
        Assert.Empty(UnityEngine.Debug.errors);

        // Открытое, сохранённое версией, где задников было больше
        PlayerPrefs.SetString("saveLMR_bgList", "t" + new string('f', 15) + "t");
        PlayerPrefs.SetString("saveLMR_cgList", "t");
        PlayerPrefs.Save();
        play.Start();
        play.Press("Extras");
        play.Press("Gallery");
        Assert.Equal(new[] { "[park]" }, Pictures());
        play.Press("CGs");
        Assert.Equal(new[] { "[lake_evening]" }, Pictures());
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void TrackPlaysPausesAndResumesWithItsNameAndTimeAndTheSliderFollowsTheScroll()
    {
        var play = ToGallery(c => c.OpenMusic("evening"));
        play.Press("Music");
        var music = GameObject.Find("(singleton) Toolbox").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("summertime", Play.Text("Canvas/MusicPlayer/NowPlaying/TrackName"));
        Assert.Equal(new[] { "Summer Time", "Quiet Evening" }, Buttons("/Content/"));

        play.Press("Quiet Evening");
        Assert.True(music.isPlaying);
        Assert.Contains("Quiet Evening", Play.Text("Canvas/MusicPlayer/NowPlaying/TrackName"));
        Assert.Equal("track_playing", Play.Find<Image>("Canvas/MusicPlayer/ScrollView/Content/Track (3)/Icon").sprite.name);
        play.Press("Quiet Evening");
        Assert.False(music.isPlaying);
        float paused = music.time;
        Assert.True(paused > 1f);
        Assert.Equal("00:0" + (int)paused + "/01:15", Play.Text("Canvas/MusicPlayer/NowPlaying/TrackPlaybackTime"));
        Assert.Equal("track_play", Play.Find<Image>("Canvas/MusicPlayer/ScrollView/Content/Track (3)/Icon").sprite.name);
        play.Press("Quiet Evening");
        Assert.True(music.isPlaying);
        Assert.True(music.time > paused);

        play.Press("Scrollbar", "0.25");
        var scroll = Play.Find<ScrollRect>("Canvas/MusicPlayer/ScrollView");
        Assert.Equal(0.25f, scroll.verticalNormalizedPosition);
        scroll.verticalNormalizedPosition = 0.75f;
        Assert.Equal(0.75f, Play.Find<Slider>("Canvas/MusicPlayer/Scrollbar").value);

        play.Do("right");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Empty(UnityEngine.Debug.errors);
    }

    [Fact]
    public void SpriteViewerListsOpenedCharactersThenTheirParts()
    {
        var play = ToGallery(c => { c.OpenSprite("el_body"); c.OpenSprite("ka_body"); });
        play.Press("Sprites");

        play.Press("Character");
        Assert.Equal(new[] { "Elya", "Katya" }, Buttons("/Field/"));
        play.Press("PopUpCloseSprite");
        Assert.Empty(Buttons("/Field/"));

        // Четыре части: поза, одежда, эмоция той одежды
        play.Press("Character");
        play.Press("Katya");
        play.Press("Pose");
        Assert.Equal(new[] { "Standing" }, Buttons("/Field/"));
        play.Press("Standing");
        play.Press("Clothes");
        Assert.Equal(new[] { "Uniform", "Casual" }, Buttons("/Field/"));
        play.Press("Casual");
        play.Press("Emotion");
        Assert.Equal(new[] { "Calm" }, Buttons("/Field/"));

        // Три части: одежды нет, эмоции - все у этой позы
        play.Press("PopUpCloseSprite");
        play.Press("Katya");
        play.Press("Elya");
        Assert.Null(GameObject.Find("Canvas/Sprites/Clothes"));
        play.Press("Pose");
        Assert.Equal(new[] { "Standing" }, Buttons("/Field/"));
        play.Press("Standing");
        play.Press("Emotion");
        Assert.Equal(new[] { "Calm", "Smiling", "Sad" }, Buttons("/Field/"));
        Assert.Empty(UnityEngine.Debug.errors);
    }
}
