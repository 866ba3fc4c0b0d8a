/*
 * Shows and hides the in-game menu over the dialogue or choice box by cross-fading its child
 * images and texts. Show and Hide set isShowed and start IngameMenuDissolve, which does the actual
 * work. Fading in saves progress first and enables the hide button once the fade ends. Fading out
 * disables that button first, brings the dialogue or choice box back, then deactivates the menu.
 * In auto mode, Show stops the game script's click routine and Hide restarts it, so the two are
 * meant to be called in pairs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IngameMenuController : MonoBehaviour
{
    public bool isShowed { get; private set; }

    public Image[] _ingameMenuImages;
    public Text[] _textButtons;
    private GameObject _hideIngameMenuButton;

    private bool isFaded;

    private ScriptReferencesPool _srp;
    private GameObject _mouseClick;

    /// <summary>
    /// Children are collected before the zero-time fade-out. With time 0 that coroutine never
    /// yields, so it finishes inside StartCoroutine and the menu is already inactive when Awake
    /// returns.
    /// </summary>
    void Awake()
    {
        _srp = GameObject.Find("_GameController").GetComponent<ScriptReferencesPool>();
        _mouseClick = GameObject.Find("Canvas/MouseClick");
        _ingameMenuImages = gameObject.GetComponentsInChildren<Image>();
        _textButtons = gameObject.GetComponentsInChildren<Text>();
        _hideIngameMenuButton = GameObject.Find("Canvas/HideIngameMenu");
        StartCoroutine(IngameMenuDissolve(0, false));
    }

    /// <summary>
    /// Briefly activates the menu to swap the first child's background for the current day time,
    /// then leaves it inactive whatever its state before. Example: Sunset loads
    /// "images/gui/ingame_menu/sunset/ingame_menu", and any unlisted value uses the day image.
    /// </summary>
    public void ReloadIngameMenu()
    {
        gameObject.SetActive(true);
        string path = "images/gui/ingame_menu/";
        switch (Singleton<Toolbox>.Instance.persistent.dayTime)
        {
            case (int)DayTime.Day:
                path += "day/ingame_menu";
                break;
            case (int)DayTime.Sunset:
                path += "sunset/ingame_menu";
                break;
            case (int)DayTime.Night:
                path += "night/ingame_menu";
                break;
            default:
                path += "day/ingame_menu";
                break;
        }

        transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        // Auto-advance is halted while the menu is open, and Hide restarts this same routine
        // object.
        if (PlayerPrefs.GetInt("autoMode") == 1)
        {
            _srp.gameScript.StopCoroutine(_srp.gameScript.clickRoutine);
        }

        _mouseClick.SetActive(false);
        gameObject.SetActive(true);
        StartCoroutine(IngameMenuDissolve(_srp.variablesPool.defaultDissolveTime, true));
        if (_srp.choiceBoxController._makingChoice)
        {
            StartCoroutine(_srp.choiceBoxController.DissolveChoiceBox(_srp.variablesPool.defaultDissolveTime, false, false));
        }
        else
        {
            StartCoroutine(_srp.dialogueBoxController.DialogueBoxDissolve(_srp.variablesPool.defaultDissolveTime, false, false));
        }
        // isShowed flips as soon as the fade is requested, not when it ends.
        isShowed = true;
    }

    public void Hide()
    {
        if (PlayerPrefs.GetInt("autoMode") == 1)
        {
            _srp.gameScript.StartCoroutine(_srp.gameScript.clickRoutine);
        }
        StartCoroutine(IngameMenuDissolve(_srp.variablesPool.defaultDissolveTime, false));
        isShowed = false;
    }

    public IEnumerator IngameMenuDissolve(float time, bool dissolveIn = true)
    {
        // isFaded works as a lock: a dissolve requested while another is still running does
        // nothing at all, neither fading nor toggling objects.
        if (!isFaded)
        {
            isFaded = true;
            if (dissolveIn)
            {
                // Opening the menu is a save point: scenario state, game state, collection changes
                // and PlayerPrefs are written before anything fades in. WriteState runs as its own
                // coroutine and is not awaited.
                _srp.scenarioParser.RewriteClose();
                _srp.scenarioParser.SaveNotReaded();
                StartCoroutine(Singleton<Toolbox>.Instance.gameState.WriteState());
                Singleton<Toolbox>.Instance.collectionOpen.SaveChanges();
                PlayerPrefs.Save();
                for (int i = 0; i < _ingameMenuImages.Length; i++)
                {
                    // Alpha snaps to zero first, so the fade always starts from transparent even
                    // if the menu was half visible.
                    _ingameMenuImages[i].CrossFadeAlpha(0f, 0f, false);
                    _ingameMenuImages[i].CrossFadeAlpha(1f, time, false);
                }
                for (int i = 0; i < _textButtons.Length; i++)
                {
                    _textButtons[i].CrossFadeAlpha(0f, 0f, false);
                    _textButtons[i].CrossFadeAlpha(1f, time, false);
                }
                // Skipping the wait when time is zero keeps the coroutine from yielding, so a
                // zero-time dissolve completes synchronously.
                if (time > 0)
                {
                    yield return new WaitForSeconds(time);
                }
                _hideIngameMenuButton.SetActive(true);
            }
            else
            {
                _hideIngameMenuButton.SetActive(false);
                for (int i = 0; i < _ingameMenuImages.Length; i++)
                {
                    _ingameMenuImages[i].CrossFadeAlpha(0f, time, false);
                }
                for (int i = 0; i < _textButtons.Length; i++)
                {
                    _textButtons[i].CrossFadeAlpha(0f, time, false);
                }
                if (_srp.choiceBoxController._makingChoice)
                {
                    StartCoroutine(_srp.choiceBoxController.DissolveChoiceBox(_srp.variablesPool.defaultDissolveTime, true, false));
                }
                else
                {
                    StartCoroutine(_srp.dialogueBoxController.DialogueBoxDissolve(_srp.variablesPool.defaultDissolveTime, true, false));
                }
                if (time > 0)
                {
                    yield return new WaitForSeconds(time);
                }
                gameObject.SetActive(false);
                _mouseClick.SetActive(true);
            }
            isFaded = false;
        }
    }
}
