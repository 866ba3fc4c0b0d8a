/*
 * Drives the first scene: it upgrades or seeds PlayerPrefs, restores mixer volumes, asks once for
 * a language and a confirmation, then shows two logos and loads scene 1. Awake runs the migration
 * and defaults and starts ShowLogos. ShowLogos waits on the fader, on _isChoisedLang and on
 * _isCertification; the UI callbacks ChooseLang and Sertification set those flags. The small
 * SceneManager class at the end loads scenes by build index, including going back to the index
 * that Toolbox records as previous.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class SplashScreen : MonoBehaviour
{
    public UnityEngine.Audio.AudioMixer _master;
    public Vector3 backStart, backEnd;
    private ScreenFader _fader;
    private SceneManager _levelManager;
    private Image _lmrLogo, _sgLogo, _langChoise, _certification;
    public int _dayLogoFrom = 6, _dayLogoTo = 17, _sunsetLogoFrom = 17, _sunsetLogoTo = 21, _nightLogoFrom = 21, _nightLogoTo = 6;
    public float _sgLogoTimer = 2f, _fadeTimer = 0.5f, _backMoveTimer = 3f;
    private bool _isChoisedLang = true;
    [SerializeField]
    private bool _isCertification = true;

    private void Awake()
    {
        // Prefs from before version 0.8, or no prefs at all, are reset. Language and confirmation
        // go back to "null" so both prompts show again, and the per-chapter read-place keys for
        // day1_ to day3_ are cleared. Save slots 1..120 and autosaves 1..60 are deleted.
        if (PlayerPrefs.GetFloat("versionLMR", 0f) < 0.8f)
        {
            PlayerPrefs.SetString("language", "null");
            PlayerPrefs.SetString("LMRsertification", "null");
            for (int i = 1; i < 4; i++)
            {
                PlayerPrefs.SetString("LMRplacestext/day" + i + "_", "null");
            }

            PlayerPrefs.SetFloat("versionLMR", 0.8f);
            PlayerPrefs.SetString("saveLMR_bgList", "null");
            PlayerPrefs.SetString("saveLMR_cgList", "null");

            if (System.IO.Directory.Exists(Application.persistentDataPath + "/Saves/"))
            {
                for (int i = 1; i < 121; i++)
                {
                    if (System.IO.File.Exists(Application.persistentDataPath + "/Saves/saveLMR_" + i + ".sav"))
                    {
                        System.IO.File.Delete(Application.persistentDataPath + "/Saves/saveLMR_" + i + ".sav");
                    }
                }

                for (int i = 1; i < 61; i++)
                {
                    if (System.IO.File.Exists(Application.persistentDataPath + "/Saves/autosaveLMR_" + i + ".sav"))
                    {
                        System.IO.File.Delete(Application.persistentDataPath + "/Saves/autosaveLMR_" + i + ".sav");
                    }
                }
            }
        }

        // Each setting is written only when it is absent, which is detected by the sentinel
        // default -1 or "null".
        if (PlayerPrefs.GetFloat("autoSpeed", -1) == -1) PlayerPrefs.SetFloat("autoSpeed", 3);
        if (PlayerPrefs.GetInt("skipAll", -1) == -1) PlayerPrefs.SetInt("skipAll", 0);
        if (PlayerPrefs.GetInt("autoMode", -1) == -1) PlayerPrefs.SetInt("autoMode", 0);
        if (PlayerPrefs.GetInt("showAchivments", -1) == -1) PlayerPrefs.SetInt("showAchivments", 1);
        if (PlayerPrefs.GetString("fontSize", "null") == "null") PlayerPrefs.SetString("fontSize", "large");
        if (PlayerPrefs.GetInt("dayTime", -1) == -1) PlayerPrefs.SetInt("dayTime", (int)DayTime.Day);
        if (PlayerPrefs.GetFloat("textSpeed", -1) == -1) PlayerPrefs.SetFloat("textSpeed", 0.015f);
        PlayerPrefs.Save();

        _fader = FindObjectOfType<ScreenFader>();
        _levelManager = FindObjectOfType<SceneManager>();
        _langChoise = GameObject.Find("Canvas/LangChoise").GetComponent<Image>();
        _certification = GameObject.Find("Canvas/Certification").GetComponent<Image>();
        _lmrLogo = GameObject.Find("Canvas/LMRLogo").GetComponent<Image>();
        // Starts the second logo fully transparent so it can fade in later.
        _lmrLogo.CrossFadeAlpha(0f, 0f, false);
        _sgLogo = GameObject.Find("Canvas/PelroNexLogo").GetComponent<Image>();

        // A stored language skips the picker; otherwise ShowLogos stays blocked until ChooseLang
        // runs.
        if (PlayerPrefs.GetString("language", "null") == "null") _isChoisedLang = false;
        else
        {
            _langChoise.gameObject.SetActive(false);
            loadExitText();
        }

        // The confirmation prompt shows only until Sertification(true) stores "ok". Its text is
        // set here if a language is already known, otherwise by ChooseLang.
        if (PlayerPrefs.GetString("LMRsertification", "null") == "null")
        {
            _isCertification = false;
            if (PlayerPrefs.GetString("language", "null") != "null") loadCertText();
        }
        else _certification.gameObject.SetActive(false);

        StartCoroutine(ShowLogos());
    }

    private void Start()
    {
        SetVolume("musicLvl", "Music");
        SetVolume("sfxLvl", "Sfx");
        SetVolume("ambienceLvl", "Ambience");
    }

    private IEnumerator ShowLogos()
    {
        // Order: wait for the fader, then the language pick, then the confirmation. Each gate is
        // polled once per frame.
        while (_fader._isFading)
            yield return null;

        while (!_isChoisedLang)
            yield return null;

        while (!_isCertification)
            yield return null;

        // Every language other than Russian gets the English logo.
        if (PlayerPrefs.GetString("language") == "Russian") _lmrLogo.sprite = (Sprite)Resources.Load("images/misc/LMR_logo_Ru", typeof(Sprite));
        else _lmrLogo.sprite = (Sprite)Resources.Load("images/misc/LMR_logo_En", typeof(Sprite));

        float elapsedTime = 0f;

        // Each wait lasts its timer or ends early on a left click. With the defaults, the first
        // logo shows for 2 s, fades over 0.5 s, then the second logo shows for 2 s.
        while (elapsedTime < _sgLogoTimer)
        {
            elapsedTime += Time.deltaTime;
            if (Input.GetMouseButtonDown(0)) break;
            yield return null;
        }

        // GetMouseButtonDown stays true for the whole frame of the press, so stepping to the next
        // frame stops one click from also ending the next wait.
        yield return 0;

        _sgLogo.CrossFadeAlpha(0f, _fadeTimer, false);

        elapsedTime = 0f;

        while (elapsedTime < _fadeTimer)
        {
            elapsedTime += Time.deltaTime;
            if (Input.GetMouseButtonDown(0)) break;
            yield return null;
        }

        _lmrLogo.CrossFadeAlpha(1f, _fadeTimer, false);

        elapsedTime = 0f;

        while (elapsedTime < _sgLogoTimer)
        {
            elapsedTime += Time.deltaTime;
            if (Input.GetMouseButtonDown(0)) break;
            yield return null;
        }

        yield return 0;

        // Toolbox.Awake looks up a SplashScreen to route its music, so the Toolbox has to exist
        // before this scene is unloaded.
        Toolbox toolbox = Singleton<Toolbox>.Instance;
        yield return new WaitForSeconds(0);

        _levelManager.Load(1);
    }

    /// <summary>
    /// -100 marks a missing key; in that case -10 is stored and applied. The value goes straight to
    /// the exposed mixer parameter named by mixerName.
    /// </summary>
    private void SetVolume(string playerPrefsName, string mixerName)
    {
        if (PlayerPrefs.GetFloat(playerPrefsName, -100) == -100)
        {
            PlayerPrefs.SetFloat(playerPrefsName, -10f);
            _master.SetFloat(mixerName, -10f);
            PlayerPrefs.Save();
        }
        else
        {
            _master.SetFloat(mixerName, PlayerPrefs.GetFloat(playerPrefsName));
        }
    }

    /// <summary>
    /// The picker buttons are hidden at once so no second choice can be made while the panel fades.
    /// The language is saved before the texts load because both loaders read it back from
    /// PlayerPrefs.
    /// </summary>
    public void ChooseLang(string lang)
    {
        foreach (Transform child in _langChoise.transform)
        {
            child.gameObject.SetActive(false);
        }

        StartCoroutine(LoadingLang());

        PlayerPrefs.SetString("language", lang);
        PlayerPrefs.Save();
        loadCertText();
        loadExitText();

        _isChoisedLang = true;
    }

    private IEnumerator LoadingLang()
    {
        _langChoise.CrossFadeAlpha(0f, _fadeTimer, false);
        yield return new WaitForSeconds(_fadeTimer);
        _langChoise.gameObject.SetActive(false);
    }

    private IEnumerator LoadingCert()
    {
        _certification.CrossFadeAlpha(0f, _fadeTimer, false);
        yield return new WaitForSeconds(_fadeTimer);
        _certification.gameObject.SetActive(false);
    }

    /// <summary>
    /// Declining quits the application. Accepting stores "ok", so the prompt does not show again
    /// until the 0.8 migration resets it.
    /// </summary>
    public void Sertification(bool yes)
    {
        if (yes == true)
        {
            foreach (Transform child in _certification.transform)
            {
                child.gameObject.SetActive(false);
            }

            StartCoroutine(LoadingCert());

            PlayerPrefs.SetString("LMRsertification", "ok");
            PlayerPrefs.Save();

            _isCertification = true;
        }
        else
        {
            Application.Quit();
        }
    }

    void loadExitText()
    {
        // Texts under the fifth child of the first Canvas found get lang strings keyed "0", "1"
        // and so on in child order, so the hierarchy order must match the text file keys.
        Lang menuLang = new Lang("text/gui/" + Application.loadedLevelName, PlayerPrefs.GetString("language"));
        Text[] exitWindowText = FindObjectOfType<Canvas>().transform.GetChild(4).GetChild(0).GetComponentsInChildren<Text>();
        for (int i = 0; i < exitWindowText.Length; i++)
        {
            exitWindowText[i].text = menuLang.getString((i).ToString());
        }
    }

    void loadCertText()
    {
        // Children 0, 1 and 2 are the Russian, other-language and Chinese versions; any language
        // string starting with "Chinese" picks child 2.
        if (PlayerPrefs.GetString("language", "null") == "Russian")
        {
            _certification.transform.GetChild(0).gameObject.SetActive(true);
            _certification.transform.GetChild(1).gameObject.SetActive(false);
            _certification.transform.GetChild(2).gameObject.SetActive(false);
        }
        else if (PlayerPrefs.GetString("language", "null").StartsWith("Chinese"))
        {
            _certification.transform.GetChild(2).gameObject.SetActive(true);
            _certification.transform.GetChild(1).gameObject.SetActive(false);
            _certification.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            _certification.transform.GetChild(1).gameObject.SetActive(true);
            _certification.transform.GetChild(0).gameObject.SetActive(false);
            _certification.transform.GetChild(2).gameObject.SetActive(false);
        }
    }
}

// Загрузка сцен
public class SceneManager : MonoBehaviour
{
    public void Load(int index)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(index);
    }

    /// <summary>
    /// _prevLevel is kept up to date by Toolbox.OnLevelWasLoaded.
    /// </summary>
    public void LoadPrevious()
    {
        Load(Singleton<Toolbox>.Instance._prevLevel);
    }

    public void ReloadCurrent()
    {
        Load(Application.loadedLevel);
    }
}
