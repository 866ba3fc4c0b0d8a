/*
 * Shared hub reached through Singleton<Toolbox>. It creates the GameState, Map, CollectionOpen and
 * Persistent components on its own object, plays looping menu music and loads the scenario text
 * for a chapter. LoadScenario reads a base script and, for any language but Russian, a translation
 * file. It merges them into rows of whitespace-separated tokens, indexes every label row and
 * splits the script into ranges between labels for read-tracking; those ranges are cached per
 * chapter in PlayerPrefs. Variables come from the variables file and are reloaded by NewGame.
 * OnLevelWasLoaded tracks the previous and current scene indices and starts or mutes the music by
 * scene.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using System;

public class Toolbox : Singleton<Toolbox>
{
    /// <summary>
    /// Ranges of scenario rows as (begin, length), each running from one label row to the row
    /// before the next label.
    /// </summary>
    public List<SetHelper.NotOpenPlaces> textNotReaded = new List<SetHelper.NotOpenPlaces>();
    /// <summary>
    /// One row per non-blank script line; only the first trueLength rows are filled.
    /// </summary>
    public string[][] _scenario { get; private set; }
    public TextAsset _globalsFile { get; private set; }
    public TextAsset _variablesFile { get; private set; }
    public Effects effects { get; private set; }
    public CharacterNames characterNames { get; private set; }
    public GameState gameState { get; private set; }
    public Map map { get; private set; }
    public CollectionOpen collectionOpen { get; private set; }
    public Persistent persistent { get; private set; }
    public SetHelper.StringInt[] _intVar;
    public SetHelper.StringString[] _strVar;
    public SetHelper.StringBool[] _boolVar;
    /// <summary>
    /// Maps a label name, without its trailing colon, to its row index in _scenario.
    /// </summary>
    public Hashtable _labeles { get; private set; }
    public Dictionary<string, SetHelper.LiveAnim> _animations { get; private set; }

    private AudioSource _music;
    private int _currLevel;
    public int _prevLevel { get; private set; }
    [HideInInspector]
    public int _backdropLoadLine;
    [HideInInspector]
    public float _backdropDuration;
    public int trueLength { get; private set; }

    protected Toolbox()
    {
    }

    private void Awake()
    {
        gameState = gameObject.AddComponent<GameState>();
        _labeles = new Hashtable();

        _backdropDuration = 5f;
        _backdropLoadLine = -1;

        _music = gameObject.AddComponent<AudioSource>();
        // Requires a SplashScreen in the scene, since the music source is routed to the first
        // "Music" group of its mixer.
        _music.outputAudioMixerGroup = FindObjectOfType<SplashScreen>()._master.FindMatchingGroups("Music")[0];
        _music.loop = true;
        _music.name = "Music";
        _music.Stop();

        _globalsFile = (TextAsset)Resources.Load("text/globals", typeof(TextAsset));
        _variablesFile = (TextAsset)Resources.Load("text/variables", typeof(TextAsset));
        effects = new Effects(_globalsFile);
        characterNames = new CharacterNames("text/characters", PlayerPrefs.GetString("language"));

        map = gameObject.AddComponent<Map>();
        collectionOpen = gameObject.AddComponent<CollectionOpen>();
        persistent = gameObject.AddComponent<Persistent>();

        _animations = SetHelper.AnimationsHashtable(_globalsFile);
        _intVar = SetHelper.IntVarArr(_variablesFile);
        _strVar = SetHelper.StrVarArr(_variablesFile);
        _boolVar = SetHelper.BoolVarArr(_variablesFile);
    }

    /// <summary>
    /// Resets the play state before loading, so the chapter name and branch lists start clean. The
    /// variables are then reread so earlier values are dropped.
    /// </summary>
    public void NewGame()
    {
        gameState.ResetState();
        LoadScenario("text/day1_");

        _intVar = SetHelper.IntVarArr(_variablesFile);
        _strVar = SetHelper.StrVarArr(_variablesFile);
        _boolVar = SetHelper.BoolVarArr(_variablesFile);
    }

    /// <summary>
    /// Reparses the current chapter so its text rows come from the new language's translation file.
    /// </summary>
    public void ReloadLaguage()
    {
        characterNames = new CharacterNames("text/characters", PlayerPrefs.GetString("language"));
        LoadScenario(gameState.chapterName);
    }

    private void OnLevelWasLoaded()
    {
        // Scene 0 resets both indices, and reloading the same scene leaves them unchanged. For
        // example, going from scene 1 to scene 3 gives _prevLevel 1 and _currLevel 3.
        if (Application.loadedLevel == 0)
        {
            _currLevel = Application.loadedLevel;
            _prevLevel = _currLevel;
        }
        else if (Application.loadedLevel != _currLevel)
        {
            _prevLevel = _currLevel;
            _currLevel = Application.loadedLevel;
        }

        _music.volume = 1f;
        // Scenes 2, 4 and 9 never start the menu track; in 2 and 4 a playing track is silenced and
        // the state's music is cleared. Other scenes start "summertime" unless it is already the
        // clip, so it keeps playing across them.
        if (_currLevel == 2 || _currLevel == 4 || _currLevel == 9)
        {
            if (_music.isPlaying)
            {
                if (_currLevel == 2 || _currLevel == 4)
                {
                    Singleton<Toolbox>.Instance.gameState.music = "null";
                    _music.volume = 0f;
                }
            }
        }
        else if (_music.clip == null || _music.clip.name != "summertime")
        {
            _music.clip = (AudioClip)Resources.Load("sounds/music/summertime", typeof(AudioClip));
            collectionOpen.OpenMusic("summertime");
            _music.Play();
        }
    }

    public void LoadScenario(string assetway)
    {
        TextAsset scenarioFile = (TextAsset)Resources.Load(assetway, typeof(TextAsset));
        TextAsset langTextFile = null;
        // The translation resource name is the base path followed by the language string.
        if (PlayerPrefs.GetString("language") != "Russian")
        {
            langTextFile = (TextAsset)Resources.Load(assetway + PlayerPrefs.GetString("language"), typeof(TextAsset));
        }

        // Everything derived from the previous chapter is cleared first, because the parser
        // appends to textNotReaded and _labeles.
        _labeles.Clear();
        textNotReaded.Clear();
        gameState.chapterName = assetway;
        gameState._choices.Clear();
        gameState._ifs.Clear();
        gameState._jumps.Clear();
        _scenario = ScenarioFileToStringArray(scenarioFile, langTextFile);

        // On a chapter's first load, the computed ranges are stored as "begin|length|" pairs, e.g.
        // (0,7),(7,5) becomes "0|7|7|5|". Later loads replace the computed list with the stored
        // one. The 0.8 migration in SplashScreen resets these keys to "null".
        if (PlayerPrefs.GetString("LMRplaces" + assetway, "null") == "null")
        {
            string places = string.Empty;
            for (int i = 0; i < Singleton<Toolbox>.Instance.textNotReaded.Count; i++)
            {
                places += Singleton<Toolbox>.Instance.textNotReaded[i].begin + "|"
                     + Singleton<Toolbox>.Instance.textNotReaded[i].length + "|";
            }
            PlayerPrefs.SetString("LMRplaces" + assetway, places);
        }
        else
        {
            textNotReaded = SetHelper.PlacesArr(PlayerPrefs.GetString("LMRplaces" + assetway));
        }
        Debug.Log(trueLength);
    }

    private string[][] ScenarioFileToStringArray(TextAsset scenarioFile, TextAsset langFile)
    {
        // Blank lines are dropped here and again after Trim, so k counts only real rows while the
        // array stays sized to the raw line count.
        string[] lines = scenarioFile.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        string[][] scenario = new string[lines.Length][];
        string[] langLines = null;
        int k = 0;
        int j = 0;
        int placeBegin = 0;
        string uniteLine = null;

        if (PlayerPrefs.GetString("language") != "Russian")
        {
            // Translation lines are used in order, one per quoted script line, so the translation
            // file must hold exactly those lines in the same order.
            langLines = langFile.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
                if (lines[i].Length != 0)
                {
                    // A narration row is replaced by the next translation line in quotes, keeping
                    // a trailing ':' from the original.
                    if (lines[i][0] == '"')
                    {
                        uniteLine += '\"';
                        for (int n = 0; n < langLines[j].Length; n++)
                        {
                            uniteLine += langLines[j][n];
                        }
                        uniteLine += '\"';
                        if (lines[i][lines[i].Length - 1] == ':')
                            uniteLine += ':';
                        // Quoted text is split on spaces too, so one sentence spans several
                        // tokens.
                        scenario[k] = uniteLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        uniteLine = null;
                        j++;
                    }
                    else if (lines[i].StartsWith("me ") ||
                             lines[i].StartsWith("th ") ||
                             lines[i].StartsWith("cag ") ||
                             lines[i].StartsWith("my ") ||
                             lines[i].StartsWith("hig ") ||
                             lines[i].StartsWith("hi ") ||
                             lines[i].StartsWith("schls ") ||
                             lines[i].StartsWith("iw ") ||
                             lines[i].StartsWith("ka ") ||
                             lines[i].StartsWith("kyo ") ||
                             lines[i].StartsWith("clsm ") ||
                             lines[i].StartsWith("elg ") ||
                             lines[i].StartsWith("el ") ||
                             lines[i].StartsWith("el_voice ") ||
                             lines[i].StartsWith("clsms ") ||
                             lines[i].StartsWith("teach ") ||
                             lines[i].StartsWith("ca ") ||
                             lines[i].StartsWith("pri ") ||
                             lines[i].StartsWith("clsmg ") ||
                             lines[i].StartsWith("teach2 ") ||
                             lines[i].StartsWith("mi ") ||
                             lines[i].StartsWith("schl ") ||
                             lines[i].StartsWith("ba ") ||
                             lines[i].StartsWith("guy ") ||
                             lines[i].StartsWith("voice ") ||
                             lines[i].StartsWith("ich ") ||
                             lines[i].StartsWith("ag ") ||
                             lines[i].StartsWith("tr1 ") ||
                             lines[i].StartsWith("tr2 "))
                    {
                        // For a line starting with one of the listed speaker prefixes, everything
                        // before the first quote is kept and the quoted text is swapped for the
                        // next translation line.
                        for (int n = 0; n < lines[i].Length; n++)
                        {
                            if (lines[i][n] == '"') break;
                            uniteLine += lines[i][n];
                        }
                        uniteLine += '"';
                        for (int n = 0; n < langLines[j].Length; n++)
                        {
                            uniteLine += langLines[j][n];
                        }
                        uniteLine += '"';
                        scenario[k] = uniteLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        uniteLine = null;
                        j++;
                    }
                    else
                    {
                        scenario[k] = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    // A label row closes the range begun at the previous label; a zero-length
                    // range, as for a label on row 0, is skipped. Hashtable.Add throws if a label
                    // name repeats.
                    if (scenario[k][0].Equals("label"))
                    {
                        int placeLength = k - placeBegin;
                        if (placeLength != 0) textNotReaded.Add(new SetHelper.NotOpenPlaces(placeBegin, placeLength));
                        placeBegin = k;

                        _labeles.Add(scenario[k][1].TrimEnd(new[] { ':' }), k);
                    }

                    k++;
                }
            }

        }
        else
        {
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
                if (lines[i].Length != 0)
                {
                    // Russian text is already in the script, so rows are split directly.
                    scenario[k] = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                    if (scenario[k][0].Equals("label"))
                    {
                        int placeLength = k - placeBegin;
                        if (placeLength != 0) textNotReaded.Add(new SetHelper.NotOpenPlaces(placeBegin, placeLength));
                        placeBegin = k;

                        _labeles.Add(scenario[k][1].TrimEnd(new[] { ':' }), k);
                    }

                    k++;
                }
            }

        }

        // The last label's range runs to the end. For example, labels at rows 0 and 7 with 12 rows
        // give (0,7), then (7,5).
        textNotReaded.Add(new SetHelper.NotOpenPlaces(placeBegin, k - placeBegin));
        trueLength = k;
        return scenario;
    }
}
