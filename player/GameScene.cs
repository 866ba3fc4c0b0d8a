/*
 * Builds the main game scene in a fixed order: the controller components, then the canvas with the
 * dialogue box, buttons, choice box, log, in-game menu and notices, then the sprite and camera
 * setup, the background layers, blink halves and sound sources. Button callbacks are lambdas over
 * local variables, so some of them can name objects that are created further down. The scene ends
 * by registering a shake controller and three effect prefabs under resource paths.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Сцена 2: всё, что ищут ScriptReferencesPool и контроллеры, в порядке их Awake
    static void Game()
    {
        // ScriptReferencesPool, VariablesPool, ScenarioParser and MainGameScript share one object
        // and are added in this order. SceneManager gets an object of its own.
        GameObject controller = Obj("_GameController");
        controller.AddComponent<ScriptReferencesPool>();
        controller.AddComponent<VariablesPool>();
        controller.AddComponent<ScenarioParser>();
        MainGameScript gameScript = controller.AddComponent<MainGameScript>();
        Obj("SceneManager").AddComponent<SceneManager>();

        // These stay null until the log and the menu are built further down. The Log and Menu
        // lambdas read them when clicked, not when created, so they see the assigned objects.
        LogPanel logPanel = null;
        IngameMenuController ingameMenu = null;
        Transform canvas = Obj("Canvas").AddComponent<Canvas>().transform;
        // A transparent button that sends clicks to MouseClick. It is the canvas's first child, so
        // the UI added after it is drawn over it.
        Button mouseClick = Btn("MouseClick", canvas, null, gameScript.MouseClick);
        mouseClick.image.color = new Color(1, 1, 1, 0);

        GameObject box = Obj("DialogueBox", canvas);
        box.AddComponent<Image>();
        box.AddComponent<Animator>();
        DialogueBoxController dialogueBox = box.AddComponent<DialogueBoxController>();
        Label("Name", box.transform).gameObject.AddComponent<Outline>();
        Label("Text", box.transform);
        Add<Image>("Ctc1", box.transform);
        Add<Image>("Ctc2", box.transform);

        Transform buttons = Obj("DialogueButtons", canvas).transform;
        Btn("Log", buttons, null, () => logPanel.Show());
        // Next calls the same MouseClick handler as a click on the screen.
        Btn("Next", buttons, null, gameScript.MouseClick);
        // HideModeOff further down calls the same ChangeDialogueBox.
        Btn("Hide", buttons, null, dialogueBox.ChangeDialogueBox);
        Btn("Menu", buttons, null, () => ingameMenu.Show());

        GameObject choices = Obj("ChoiceBox", canvas);
        choices.AddComponent<Image>();
        choices.AddComponent<VerticalLayoutGroup>();
        ChoiceBoxController choiceBox = choices.AddComponent<ChoiceBoxController>();
        // Five choice buttons with empty labels. The loop value is copied into index, so each
        // lambda keeps its own number from 0 to 4 and does not share the final loop value of 5.
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            Btn("Choice" + i, choices.transform, string.Empty, () => choiceBox.MakeChoice(index));
        }

        GameObject log = Obj("Log", canvas);
        log.AddComponent<Image>();
        logPanel = log.AddComponent<LogPanel>();
        GameObject scrollView = Obj("ScrollView", log.transform);
        scrollView.AddComponent<ScrollRect>();
        Label("Text", Obj("ContentPanel", scrollView.transform).transform);
        Add<Image>("Handle", Obj("SlidingArea", Obj("Scrollbar", log.transform).transform).transform);
        // A transparent button over the canvas that closes the log.
        Btn("HideLog", canvas, null, logPanel.Hide).image.color = new Color(1, 1, 1, 0);

        GameObject menu = Obj("IngameMenu", canvas);
        ingameMenu = menu.AddComponent<IngameMenuController>();
        Add<Image>("Frame", menu.transform);
        TextButton("Continue", menu.transform, ingameMenu.Hide);
        // The SceneManager is looked up at click time. Preferences loads scene 3 and Main menu
        // loads scene 1.
        TextButton("Preferences", menu.transform, () => Object.FindObjectOfType<SceneManager>().Load(3));
        TextButton("Main menu", menu.transform, () => Object.FindObjectOfType<SceneManager>().Load(1));
        TextButton("Exit", menu.transform, Application.Quit);
        Btn("HideIngameMenu", canvas, null, ingameMenu.Hide).image.color = new Color(1, 1, 1, 0);

        GameObject notify = Obj("Notify", canvas);
        notify.AddComponent<Image>();
        notify.AddComponent<Notify>();
        Label("Text", notify.transform);

        GameObject achievement = Obj("achievement", canvas);
        // The Text child is made before Achievement is added, because Achievement.Awake looks it
        // up with GetComponentInChildren and disables it.
        Label("Text", achievement.transform);
        achievement.AddComponent<Achievement>();
        Add<Image>("FadeImage", canvas);
        // SkipModeOff turns skip mode off through SetSkipMode(false).
        Btn("SkipModeOff", canvas, "Skip", () => gameScript.SetSkipMode(false));
        Btn("HideModeOff", canvas, null, dialogueBox.ChangeDialogueBox);

        Sprites();

        GameObject background = Obj("BackgroundUI");
        background.AddComponent<BackgroundController>();
        GameObject bg = Obj("Background", background.transform);
        bg.AddComponent<Image>();
        bg.AddComponent<Animator>();
        // The temporary image and animation layers start with alpha 0, so they are invisible until
        // something changes their colour.
        Add<Image>("TempBackground", background.transform).color = new Color(1, 1, 1, 0);
        Add<RawImage>("BackgroundAnim", background.transform);
        Add<RawImage>("TempBackgroundAnim", background.transform).color = new Color(1, 1, 1, 0);
        Obj("Effects");

        GameObject blink = Obj("Blink");
        // The down and up halves are assigned straight to the controller's public fields. Each
        // gets its own sprite and Animator.
        BlinkController blinkController = blink.AddComponent<BlinkController>();
        blinkController.down = Obj("Down", blink.transform);
        blinkController.down.AddComponent<Image>().sprite = Art("blink_down");
        blinkController.down.AddComponent<Animator>();
        blinkController.up = Obj("Up", blink.transform);
        blinkController.up.AddComponent<Image>().sprite = Art("blink_up");
        blinkController.up.AddComponent<Animator>();

        GameObject sound = Obj("Sound");
        // Each source is routed to the mixer group of the same name through Source.
        SoundController soundController = sound.AddComponent<SoundController>();
        soundController._music = Source("Music", sound.transform, "Music");
        soundController._ambience = Source("Ambience", sound.transform, "Ambience");
        soundController._sfx = Source("Sfx", sound.transform, "Sfx");

        // Each object is registered under a path in the same form that Resources.Load takes
        // elsewhere. Registered here are a CharacterShake controller with a 0.5 s clip, the stars
        // and fireflies effect prefabs, and the sky animated background.
        Resources.Register("animations/controllers/CharacterShake", new RuntimeAnimatorController("CharacterShake", new AnimationClip("shake", 0.5f)));
        Resources.Register("effects/stars", Prefab("stars", typeof(StarCreate)));
        Resources.Register("effects/fireflies", Prefab("fireflies", typeof(EffectPartSist)));
        GameObject sky = Prefab("sky", typeof(AnimBg), typeof(EffectEvents));
        // The sky's AnimBg gets a 10-second clip and a speed of 1.
        Set(sky.GetComponent<AnimBg>(), "clip", new AnimationClip("sky", 10f));
        Set(sky.GetComponent<AnimBg>(), "animspeed", 1f);
        Resources.Register("effects/animbg/sky", sky);
    }

    /// <summary>
    /// Sprites builds the sprite-related objects: asset pooling, sprite creation and control, and
    /// scenario preloading on one object; four character sprite slots; the camera rig; and three
    /// model views.
    /// </summary>
    static void Sprites()
    {
        GameObject sprites = Obj("Sprites");
        sprites.AddComponent<AssetPool>();
        SpriteCreator creator = sprites.AddComponent<SpriteCreator>();
        sprites.AddComponent<SpriteController>();
        sprites.AddComponent<ScenarioPreloader>();
        // Four slots, CharacterSprite (0) to (3). Each has a SpriteRenderer with the
        // Sprites-Default material and an Animator.
        for (int i = 0; i < 4; i++)
        {
            GameObject slot = Obj("CharacterSprite (" + i + ")", sprites.transform);
            slot.AddComponent<SpriteRenderer>().material = new Material("Sprites-Default");
            slot.AddComponent<Animator>();
        }
        Material[] materials = new Material[4];
        for (int i = 0; i < materials.Length; i++)
        {
            // i + 1 gives the names Character1 to Character4. Each tint starts with alpha 0.
            materials[i] = new Material("Character" + (i + 1));
            materials[i].SetColor("_Tint", new Color(1, 1, 1, 0));
        }
        creator._characterSprite1 = materials[0];
        creator._characterSprite2 = materials[1];
        creator._characterSprite3 = materials[2];
        creator._characterSprite4 = materials[3];
        creator._animation = new Material("Animation");

        GameObject cameras = Obj("Cameras");
        cameras.AddComponent<Animator>();
        // The background camera gets its own animator with a 0.5 s shake clip.
        Obj("Background", cameras.transform).AddComponent<Animator>().runtimeAnimatorController =
            new RuntimeAnimatorController("BackgroundCamera", new AnimationClip("shake", 0.5f));
        Transform modelCams = Obj("ModelCams", cameras.transform).transform;
        Transform modelImages = Obj("SpritesUI").transform;
        // Three model cameras, each paired with a RawImage Model (i) under SpritesUI. Each image
        // starts transparent and disabled.
        for (int i = 0; i < 3; i++)
        {
            Obj("ModelCam (" + i + ")", modelCams).AddComponent<CharacterRenderer>();
            RawImage image = Add<RawImage>("Model (" + i + ")", modelImages);
            image.gameObject.AddComponent<Canvas>();
            image.color = new Color(1, 1, 1, 0);
            image.enabled = false;
        }
        Obj("UICamera", cameras.transform).AddComponent<CaptureScreenshot>();
    }

    /// <summary>
    /// The button's Text shows the object's own name, so the label and the name are always the
    /// same.
    /// </summary>
    static Button TextButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = Obj(name, parent);
        Button button = go.AddComponent<Button>();
        go.AddComponent<Text>().text = name;
        button.onClick.AddListener(onClick);
        return button;
    }

    static AudioSource Source(string name, Transform parent, string group)
    {
        AudioSource source = Add<AudioSource>(name, parent);
        // Takes the first group that FindMatchingGroups returns for the name. Indexing [0] throws
        // if no group matches.
        source.outputAudioMixerGroup = mixer.FindMatchingGroups(group)[0];
        return source;
    }

    /// <summary>
    /// Adds the given component types in order to a new object, then passes it to Engine.Prefab.
    /// </summary>
    static GameObject Prefab(string name, params System.Type[] components)
    {
        GameObject go = Obj(name);
        foreach (System.Type type in components) go.AddComponent(type);
        return Engine.Prefab(go);
    }
}
