/*
 * Resolves references to scene components once, in Awake, and exposes them through read-only
 * properties for other scripts to read. It finds them in three ways: GameObject.Find by hierarchy
 * path, FindObjectOfType across the scene, and GetComponent on this object or on the "Sprites"
 * object. Readers should use these properties only after this Awake has run, for example in Start.
 */
using UnityEngine;

// Class with references to game stuff. Basically, it is just cached FindObjectOfType.
public class ScriptReferencesPool : MonoBehaviour
{
    /// <summary>
    /// Only Awake assigns these, because the setters are private; until it runs, every property is
    /// null.
    /// </summary>
    public DialogueBoxController dialogueBoxController { get; private set; }
    public LogPanel logPanel { get; private set; }
    public ChoiceBoxController choiceBoxController { get; private set; }
    public IngameMenuController ingameMenu { get; private set; }
    public SoundController soundController { get; private set; }
    public ScenarioParser scenarioParser { get; private set; }
    public MainGameScript gameScript { get; private set; }
    public VariablesPool variablesPool { get; private set; }
    public AssetPool assetPool { get; private set; }
    public SpriteController spriteController { get; private set; }
    public SpriteCreator spriteCreator { get; private set; }
    public ScenarioPreloader scenarioPreloader { get; private set; }
    public BackgroundController backgroundController { get; private set; }
    public Achievement achievement { get; private set; }
    public Notify notify { get; private set; }
    public BlinkController blink { get; private set; }

    /// <summary>
    /// GameObject.Find matches only active objects by exact path, so a renamed or inactive target
    /// makes the chained GetComponent call throw here.
    /// </summary>
    void Awake()
    {
        dialogueBoxController = GameObject.Find("Canvas/DialogueBox").GetComponent<DialogueBoxController>();
        choiceBoxController = GameObject.Find("Canvas/ChoiceBox").GetComponent<ChoiceBoxController>();
        ingameMenu = GameObject.Find("Canvas/IngameMenu").GetComponent<IngameMenuController>();

        // These two are located by type alone, so they can sit anywhere in the scene hierarchy.
        logPanel = FindObjectOfType<LogPanel>();
        soundController = FindObjectOfType<SoundController>();

        // These components must sit on the same GameObject as this pool, or the properties stay
        // null.
        scenarioParser = gameObject.GetComponent<ScenarioParser>();
        variablesPool = gameObject.GetComponent<VariablesPool>();
        gameScript = gameObject.GetComponent<MainGameScript>();

        // The object is looked up once and reused for the four components it carries.
        GameObject Sprites = GameObject.Find("Sprites");
        spriteController = Sprites.GetComponent<SpriteController>();
        spriteCreator = Sprites.GetComponent<SpriteCreator>();
        scenarioPreloader = Sprites.GetComponent<ScenarioPreloader>();
        assetPool = Sprites.GetComponent<AssetPool>();

        backgroundController = GameObject.Find("BackgroundUI").GetComponent<BackgroundController>();
        achievement = GameObject.Find("Canvas/achievement").GetComponent<Achievement>();
        notify = GameObject.Find("Canvas/Notify").GetComponent<Notify>();
        blink = GameObject.Find("Blink").GetComponent<BlinkController>();
    }
}
