using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Сцена 9: галерея - задники и CG, музыка, спрайты; GalleryController добавляется последним,
    // после поп-апов: его Awake прячет их панель
    static void Gallery()
    {
        Transform canvas = MenuScene().transform;
        GalleryController gallery = null;

        // Вкладки в порядке подменю: 0 музыка, 1 задники, 2 CG, 3 спрайты
        Transform tabs = Obj("Tabs", canvas).transform;
        string[] tabNames = { "Music", "Backgrounds", "CGs", "Sprites" };
        for (int i = 0; i < tabNames.Length; i++)
        {
            int submenu = i;
            Tab(tabNames[i], tabs, () => gallery.ChangeSubmenu(submenu));
        }

        // Картинки: ребёнок 1 - двенадцать рамок, в рамке картинка; кнопка в картинке видна, только когда та открыта
        GameObject images = Obj("GalleryImages", canvas);
        Add<Image>("Background", images.transform);
        Transform panels = Obj("Panels", images.transform).transform;
        for (int i = 0; i < 12; i++)
        {
            int panel = i;
            Image picture = Add<Image>("Image", Add<Image>("Panel (" + i + ")", panels).transform);
            Btn("Open (" + i + ")", picture.transform, null, () => gallery.ShowFullScreenImage(panel)).image.color = new Color(1, 1, 1, 0);
        }

        Transform controls = Obj("ControlButtons", canvas).transform;
        Label("Page", controls);
        Btn("Previous", controls, null, () => gallery.ChangeCurrentPage(-1));
        Btn("Next", controls, null, () => gallery.ChangeCurrentPage(1));

        // Музыка: играющая мелодия, список из 13 мелодий в прокрутке (ребёнок 1) и ползунок прокрутки
        GameObject player = Obj("MusicPlayer", canvas);
        Transform playing = Obj("NowPlaying", player.transform).transform;
        Label("TrackName", playing).gameObject.AddComponent<TrackName>();
        Label("TrackPlaybackTime", playing).gameObject.AddComponent<TrackPlaybackTime>();
        GameObject view = Obj("ScrollView", player.transform);
        ScrollRect scroll = view.AddComponent<ScrollRect>();
        Transform content = Obj("Content", view.transform).transform;
        for (int i = 0; i < 13; i++)
        {
            int track = i;
            // Указателя в консоли нет: щелчок - это наведение, нажатие и уход с кнопки
            Track(i, content).onClick.AddListener(() =>
            {
                gallery.EnterMusic(track);
                gallery.PlayTrack(track);
                gallery.ExitMusic(track);
            });
        }
        Slider slider = Add<Slider>("Scrollbar", player.transform);
        ScrollSlider scrollSlider = slider.gameObject.AddComponent<ScrollSlider>();
        scrollSlider.slider = slider;
        scrollSlider.scrollRect = scroll;
        slider.onValueChanged.AddListener(value => scrollSlider.ChangeSliderPos());
        scroll.onValueChanged.AddListener(position => scrollSlider.ChangeScrollPos());

        // Прозрачная кнопка под открытым списком закрывает его; поп-апы добавляются после неё
        Button close = Btn("PopUpCloseSprite", canvas, null, null);
        close.image.color = new Color(1, 1, 1, 0);
        PopUpCloseSprite popUpClose = close.gameObject.AddComponent<PopUpCloseSprite>();
        close.onClick.AddListener(popUpClose.SetPopUp);

        // Спрайты: персонаж, поза, одежда, эмоция - каждый поп-ап в своей панели
        GameObject sprites = Obj("Sprites", canvas);
        foreach (string part in new[] { "Character", "Body", "Clothes", "Emotion" })
        {
            PopUpSprite popUp = PopUpObject<PopUpSprite>(Obj(part, sprites.transform).transform, "PopUp" + part);
            popUp.GetComponent<Button>().onClick.AddListener(popUp.OpenDrop);
        }

        // На весь экран: подложка-кнопка закрывает, картинка - второй Image
        Button fullScreen = Btn("FullScreenBG", canvas, null, () => gallery.HideFullScreenImage());
        Add<Image>("Image", fullScreen.transform);

        gallery = Obj("Gallery").AddComponent<GalleryController>();
        Set(gallery, "_choiseGroup", tabs.gameObject);
        Set(gallery, "_galleryImages", images);
        Set(gallery, "_controlButtons", controls.gameObject);
        Set(gallery, "_musicPlayer", player);
        Set(gallery, "_sprites", sprites);
        Set(gallery, "_fullScreenBG", fullScreen.gameObject);
        Set(gallery, "_playImages", new[] { Art("track_playing", 48, 48), Art("track_play", 48, 48), Art("track_pause_hover", 48, 48), Art("track_play_hover", 48, 48) });
        Set(gallery, "_boldItal", new Font("bold_italic"));
        Set(gallery, "_ital", new Font("italic"));
        Set(gallery, "_bold", new Font("bold"));
    }

    // Мелодия: значок (ребёнок 0), название, подсветка при наведении (ребёнок 2)
    static Button Track(int i, Transform parent)
    {
        GameObject go = Obj("Track (" + i + ")", parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        Add<Image>("Icon", go.transform);
        Label("Title", go.transform);
        Add<Image>("Highlight", go.transform).gameObject.SetActive(false);
        return button;
    }
}
