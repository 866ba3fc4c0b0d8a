/*
 * Holds the current story play state (chapter, line, audio, background, shown characters, effects,
 * branch history) and flattens it for saving. ResetState fills defaults and runs on Awake.
 * WriteState is a coroutine that grabs a UI-camera screenshot and the parser's current line, then
 * stamps the time. GetState turns these fields, plus the Toolbox variable arrays and the
 * persistent time of day, into a fixed 18-entry string array. Lists are joined with '^' and
 * booleans are packed as single letters, so anything reading a save must use the same positions
 * and separators.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class GameState : MonoBehaviour
{
    [HideInInspector]
    public string chapterName, music, ambience, background;
    [HideInInspector]
    public HashtableReplaceabel modeles {get; private set;}
    [HideInInspector]
    public List<string> effects = new List<string>();
    [HideInInspector]
    public HashtableReplaceabel characters { get; private set; }
    [HideInInspector]
    public int currentLine;
    [HideInInspector]
    public bool isNvl;
    [HideInInspector]
    public List<int> _choices = new List<int>();
    [HideInInspector]

    public List<bool> _ifs = new List<bool>();
    [HideInInspector]

    public List<int> _jumps = new List<int>();
    public byte[] screenshot { get; private set; }
    public DateTime dateTime { get; private set; }

    private void Awake()
    {
        ResetState();
    }

    /// <summary>
    /// Entries are positional, so the array order below is the save format. Variable arrays
    /// contribute only their values, not their names, so they line up with Toolbox's arrays only
    /// while the variables file keeps the same order and count.
    /// </summary>
    public string[] GetState()
    {
        List<string> list = new List<string>();
        foreach (string s in modeles.Values)
        {
            list.Add(s);
        }
        string models = string.Join("^", list.ToArray());
        list.Clear();
        foreach (string s in characters.Values)
        {
            list.Add(s);
        }
        string chars = string.Join("^", list.ToArray());
        list.Clear();
        foreach (string s in effects)
        {
            list.Add(s);
        }
        string eff = string.Join("^", list.ToArray());
        list.Clear();
        foreach (SetHelper.StringInt ii in Singleton<Toolbox>.Instance._intVar)
        {
            list.Add(ii.value.ToString());
        }
        string intVars = string.Join("^", list.ToArray());
        list.Clear();
        foreach (SetHelper.StringString ss in Singleton<Toolbox>.Instance._strVar)
        {
            list.Add(ss.value);
        }
        string strVars = string.Join("^", list.ToArray());
        string boolVars = string.Empty;
        foreach (SetHelper.StringBool ss in Singleton<Toolbox>.Instance._boolVar)
        {
            // Each bool becomes its first letter with no separator, so [true, false, true] gives
            // "TFT"; _ifs below is packed the same way.
            boolVars += ss.value.ToString().Remove(1);
        }
        list.Clear();
        foreach (int ii in _choices)
        {
            list.Add(ii.ToString());
        }
        string ch = string.Join("^", list.ToArray());
        list.Clear();
        foreach (int ii in _jumps)
        {
            list.Add(ii.ToString());
        }
        string jp = string.Join("^", list.ToArray());
        string ifsStr = string.Empty;
        foreach (bool ss in _ifs)
        {
            ifsStr += ss.ToString().Remove(1);
        }

        // Only WriteState sets screenshot, so that coroutine has to finish before this array is
        // built after a reset.
        string[] state = new string[]
        {dateTime.ToString("dd.MM.yyy HH:mm")
        ,chapterName
        ,background
        ,currentLine.ToString()
        ,music
        ,ambience
        ,chars
        ,models
        ,Convert.ToBase64String(screenshot)
        ,isNvl.ToString()
        ,eff
        ,intVars
        ,strVars
        ,boolVars
        ,ch
        ,jp
        ,ifsStr
        ,Singleton<Toolbox>.Instance.persistent.dayTime.ToString()};
        return state;
    }

    /// <summary>
    /// Callers yield on this coroutine; dateTime is set only after the capture has finished.
    /// </summary>
    public IEnumerator WriteState()
    {
        yield return StartCoroutine(GetScreenshotAndCurrentLine());
        dateTime = DateTime.Now;
    }

    /// <summary>
    /// The text "null" is the empty marker for the audio and background fields, and currentLine -1
    /// means no line yet.
    /// </summary>
    public void ResetState()
    {
        chapterName = "text/day1_";
        music = "null";
        ambience = "null";
        background = "null";

        effects.Clear();
        _choices.Clear();
        _ifs.Clear();
        _jumps.Clear();
        modeles = new HashtableReplaceabel();
        characters = new HashtableReplaceabel();

        currentLine = -1;
        isNvl = false;

        screenshot = null;
    }

    private IEnumerator GetScreenshotAndCurrentLine()
    {
        CaptureScreenshot captureScr = GameObject.Find("Cameras/UICamera").GetComponent<CaptureScreenshot>();
        ScenarioParser scenarioPrs = GameObject.Find("_GameController").GetComponent<ScenarioParser>();

        captureScr.Grab();
        // Waits one frame at a time until the capture component reports isReady.
        while (!captureScr.isReady)
            yield return null;

        // Stored as JPEG at quality 50.
        screenshot = captureScr.screenshot.EncodeToJPG(50);
        currentLine = scenarioPrs.currentLine;
        // When the parser sits on a "menu:" row, the saved line is moved back by one, so the
        // stored position is the row before the menu.
        if (Singleton<Toolbox>.Instance._scenario[scenarioPrs.currentLine][0] == "menu:") currentLine--;
    }
}
