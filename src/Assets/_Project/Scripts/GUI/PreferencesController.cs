/*
 * Binds the settings screen to the audio mixer, PlayerPrefs and the screen mode. Awake copies
 * current values into sliders and toggles found by object name, and the public handlers write each
 * change back. Volumes go to the mixer's exposed parameters and to PlayerPrefs, and the other
 * options go to PlayerPrefs or Screen.fullScreen. Stored values are written to disk only when
 * SavePreferences calls PlayerPrefs.Save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class PreferencesController : MonoBehaviour
{
    // Внешние переменные
    public AudioMixer _master;                      // Звуковой микшер

    // Вызывается при инициализации объекта
    void Awake()
    {
        // Загрузка настроек

        float value;
        // Volume sliders are filled from the mixer itself, not from the stored keys, so they show
        // whatever level the mixer currently holds.
        _master.GetFloat("Music", out value);
        GameObject.Find("MusicSlider").GetComponent<Slider>().value = value;

        _master.GetFloat("Sfx", out value);
        GameObject.Find("SoundSlider").GetComponent<Slider>().value = value;

        _master.GetFloat("Ambience", out value);
        GameObject.Find("AmbienceSlider").GetComponent<Slider>().value =
             value;

        GameObject.Find("TextSpeedSlider").GetComponent<Slider>().value =
            PlayerPrefs.GetFloat("textSpeed");

        GameObject.Find("AutoTransition").GetComponent<Toggle>().isOn =
            PlayerPrefs.GetInt("autoMode") == 1;

        GameObject.Find("ShowAchivments").GetComponent<Toggle>().isOn =
            PlayerPrefs.GetInt("showAchivments") == 1;

        // The stored skipAll value is used as a child index, 0 or 1, to choose which of the two
        // toggles is switched on; a missing key reads as 0.
        GameObject.Find("SkipModeToggle").transform.GetChild(PlayerPrefs.GetInt("skipAll")).GetComponent<Toggle>().isOn = true;

        // Child 0 stands for windowed mode and child 1 for fullscreen, matching ChangeWindowMode.
        GameObject.Find("WindowModeToggle").transform.GetChild(Screen.fullScreen ? 1 : 0).GetComponent<Toggle>().isOn
            = true;

        GameObject.Find("TimeTransitionSlider").GetComponent<Slider>().value =
            PlayerPrefs.GetFloat("autoSpeed");
    }

    // Стандартное сохрание настроек в Unity
    public void SavePreferences() => PlayerPrefs.Save();

    // Установка громкости музыки
    public void MusicLvl(float value)
    {
        // Anything at or below -60 dB counts as mute: the mixer gets -80 and the stored level is
        // left unchanged. For example, -70 sets the mixer to -80, while -30 goes to both the mixer
        // and PlayerPrefs.
        if (value > -60f)
        {
            _master.SetFloat("Music", value);
            PlayerPrefs.SetFloat("musicLvl", value);
        }
        else
            _master.SetFloat("Music", -80f);
    }

    public void ChangeWindowMode()
    {
        // Child 0 is checked first; if neither toggle is on, the screen mode stays as it was.
        if (GameObject.Find("WindowModeToggle").transform.GetChild(0).GetComponent<Toggle>().isOn)
            Screen.fullScreen = false;
        else if (GameObject.Find("WindowModeToggle").transform.GetChild(1).GetComponent<Toggle>().isOn)
            Screen.fullScreen = true;
    }

    public void ChangeSkipMode()
    {
        if (GameObject.Find("SkipModeToggle").transform.GetChild(0).GetComponent<Toggle>().isOn)
            PlayerPrefs.SetInt("skipAll", 0);
        else if (GameObject.Find("SkipModeToggle").transform.GetChild(1).GetComponent<Toggle>().isOn)
            PlayerPrefs.SetInt("skipAll", 1);

    }

    // Установка громкости звуковых эффектов
    public void SfxLvl(float value)
    {
        _master.SetFloat("Sfx", value);
        PlayerPrefs.SetFloat("sfxLvl", value);
    }

    // Установка громкости фоновых звуков
    public void AmbienceLvl(float value)
    {
        _master.SetFloat("Ambience", value);
        PlayerPrefs.SetFloat("ambienceLvl", value);
    }

    // Установка времени печати текста
    public void TextSpeed(float value) => PlayerPrefs.SetFloat("textSpeed",
        value);

    // Установка автоматического переключения
    public void AutoTransition(bool value) => PlayerPrefs.SetInt("autoMode",
        value ? 1 : 0);

    // Установка всплываения ачивок
    public void ShowAchivment(bool value) => PlayerPrefs.SetInt("showAchivments",
        value ? 1 : 0);
        
    public void TimeTransitionSlider(float value) => PlayerPrefs.SetFloat("autoSpeed",
        value);
}
