/*
 * Runs the main game loop and turns player input into game actions. GameController reads scenario
 * lines one at a time and waits while a click is expected, a process runs or text is still typing.
 * MouseClick clears those waits and is called from Update, AutoClick and skip mode. Skip mode runs
 * the game ten times faster and clicks every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class MainGameScript : MonoBehaviour
{
    ScriptReferencesPool _srp;
    GameObject _skipModeOff;

    /// <summary>
    /// Pending auto-advance coroutine; each AutoClick pass replaces it, and it is null if auto mode
    /// was off at Start.
    /// </summary>
    public IEnumerator clickRoutine;

    void Awake()
    {
        _srp = gameObject.GetComponent<ScriptReferencesPool>();
        _skipModeOff = GameObject.Find("SkipModeOff");
        _skipModeOff.SetActive(false);
        // Time.timeScale persists across scene loads, so an active skip is entered again to match
        // the indicator and model speed.
        if (Time.timeScale != 1)
            SetSkipMode(true);
    }

    void Start()
    {
        StartCoroutine(GameController());
        if (PlayerPrefs.GetInt("autoMode") == 1)
        {
            clickRoutine = AutoClick(PlayerPrefs.GetFloat("autoSpeed"));
            StartCoroutine(clickRoutine);
        }
    }

    void Update()
    {
        // Pressing or releasing Left Control, or pressing Tab, toggles skip; the calls below then
        // force skip on while Control is held and off when it is released, so only Tab acts as a
        // pure toggle.
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.Tab))
            SetSkipMode();
        if (Input.GetKeyDown(KeyCode.LeftControl))
            SetSkipMode(true);
        if (Input.GetKeyUp(KeyCode.LeftControl))
            SetSkipMode(false);
        else
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || (Time.timeScale != 1 && Time.timeScale != 0))
            MouseClick();
        else if (Input.GetKeyDown(KeyCode.Space))
            _srp.dialogueBoxController.ChangeDialogueBox();
        else if (Input.GetAxis("Mouse ScrollWheel") != 0f && !_srp.logPanel.isShowed)
        {
            // Scrolling up opens the log; scrolling down advances like a click.
            if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                _srp.logPanel.Show();
            else
                MouseClick();
        }
        else if (Input.GetMouseButtonDown(1))
		{
			if (!_srp.ingameMenu.isShowed)
				_srp.ingameMenu.Show();
			else
				_srp.ingameMenu.Hide();
		}

    }

    /// <summary>
    /// Switches between normal (timeScale 1, model speed 24) and skip (timeScale 10, model speed
    /// 240); nothing changes while timeScale is 0.
    /// </summary>
    public void SetSkipMode()
    {
        if (Time.timeScale != 0)
        {
            if (Time.timeScale != 1)
            {
                Time.timeScale = 1;
                _srp.spriteCreator.SetModelSpeed(24);
                _skipModeOff.SetActive(false);
            }
            else
            {
                Time.timeScale = 10;
                _srp.spriteCreator.SetModelSpeed(10 * 24);
                _skipModeOff.SetActive(true);
            }
        }
    }

    public void SetSkipMode(bool state)
    {
        if (Time.timeScale != 0)
        {
            if (!state)
            {
                Time.timeScale = 1;
                _srp.spriteCreator.SetModelSpeed(24);
                _skipModeOff.SetActive(false);
            }
            else
            {
                Time.timeScale = 10;
                _srp.spriteCreator.SetModelSpeed(10 * 24);
                _skipModeOff.SetActive(true);
            }
        }
    }

	/// <summary>
	/// Handles one advance request in priority order: a pause is released first, then an ongoing
	/// type-out is finished at once, and only after that does the scenario move on. Releasing a
	/// pause on an unread line leaves skip mode unless skipall is set.
	/// </summary>
	public void MouseClick()
	{
        if (_srp.variablesPool.pause == true)
        {
            _srp.variablesPool.pause = false;
			if (_srp.scenarioParser.isReaded == false && _srp.scenarioParser.skipall == false)
				SetSkipMode(false);
        }
        else if (_srp.variablesPool.waitingForClick == true)
        {
            if (_srp.variablesPool.typeAllText == false && _srp.variablesPool.typing == true)
                _srp.variablesPool.typeAllText = true;
            else
            {
                if (_srp.notify._visible == true)
                    _srp.notify.HideNote();
                _srp.scenarioParser.ReadNotReaded(1);
                // Advancing the line and clearing waitingForClick lets GameController read the
                // next line.
                _srp.scenarioParser.currentLine++;
                _srp.variablesPool.waitingForClick = false;
            }
        }
	}

    IEnumerator GameController()
    {
        // The predictor and the state restore each run once, in this order, before any line is
        // read.
        yield return StartCoroutine(_srp.scenarioPreloader.StartPredictor(_srp.scenarioParser.currentLine));
        yield return StartCoroutine(_srp.scenarioParser.RestoreState());
        while (true)
        {
            while (_srp.variablesPool.waitingForClick == true || _srp.variablesPool.waitingForProcess == true || _srp.variablesPool.typing == true)
                yield return null;

            yield return StartCoroutine(_srp.scenarioParser.ReadLine());
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so skip shortens the delay; each pass stores a fresh copy
    /// in clickRoutine, which ChangeDialogueBox can then stop.
    /// </summary>
    IEnumerator AutoClick(float time)
    {
        yield return new WaitForSeconds(time);
        MouseClick();
        clickRoutine = AutoClick(time);
        StartCoroutine(clickRoutine);
    }
}
