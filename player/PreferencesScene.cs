/*
 * Builds the preferences scene on a menu canvas. Five sliders and two toggles call
 * PreferencesController handlers and then save. Two radio pairs switch skip mode and window mode,
 * and two pop-up menus choose the language and font size. The transparent PopUpClose button is
 * made before the pop-ups, so they sit above it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    // Сцена 3: ползунки и переключатели, которые ищет PreferencesController, и поп-апы языка и размера шрифта
    static void Preferences()
    {
        Transform canvas = MenuScene().transform;

        PreferencesController prefs = Obj("Preferences").AddComponent<PreferencesController>();
        prefs._master = mixer;
        // Each slider calls its handler first and SavePreferences second, in the order the
        // listeners are added.
        Slide("MusicSlider", canvas, prefs.MusicLvl, prefs);
        Slide("SoundSlider", canvas, prefs.SfxLvl, prefs);
        Slide("AmbienceSlider", canvas, prefs.AmbienceLvl, prefs);
        Slide("TextSpeedSlider", canvas, prefs.TextSpeed, prefs);
        Slide("TimeTransitionSlider", canvas, prefs.TimeTransitionSlider, prefs);
        // Both toggles save on every change of value.
        Tgl("AutoTransition", canvas, string.Empty, prefs.AutoTransition).onValueChanged.AddListener(on => prefs.SavePreferences());
        Tgl("ShowAchivments", canvas, string.Empty, prefs.ShowAchivment).onValueChanged.AddListener(on => prefs.SavePreferences());
        // Skip mode saves after changing; the window mode pair only calls ChangeWindowMode.
        Radio("SkipModeToggle", canvas, "SkipRead", "SkipAll", () => { prefs.ChangeSkipMode(); prefs.SavePreferences(); });
        Radio("WindowModeToggle", canvas, "Windowed", "FullScreen", prefs.ChangeWindowMode);

        // Прозрачная кнопка под открытым списком закрывает его; PopUp добавляются после неё
        Button close = Btn("PopUpClose", canvas, null, null);
        close.image.color = new Color(1, 1, 1, 0);
        PopUpClose popUpClose = close.gameObject.AddComponent<PopUpClose>();
        close.onClick.AddListener(popUpClose.SetPopUp);
        PopUpMenu(canvas, "Language", "language", "Russian", "English");
        PopUpMenu(canvas, "FontSize", "fontSize", "normal", "large", "giant");
    }

    static Slider Slide(string name, Transform parent, UnityAction<float> onValueChanged, PreferencesController prefs)
    {
        Slider slider = Add<Slider>(name, parent);
        slider.onValueChanged.AddListener(onValueChanged);
        slider.onValueChanged.AddListener(value => prefs.SavePreferences());
        return slider;
    }

    // Два переключателя в ToggleGroup: включённый выключает другой, выключить оба нельзя
    static void Radio(string name, Transform parent, string off, string on, UnityAction onChange)
    {
        Transform group = Obj(name, parent).transform;
        Toggle[] pair = { Tgl(off, group, string.Empty, null), Tgl(on, group, string.Empty, null) };
        for (int i = 0; i < pair.Length; i++)
        {
            Toggle self = pair[i], other = pair[1 - i];
            self.onValueChanged.AddListener(value =>
            {
                // Switching on the off toggle turns the other one off, whose own listener then
                // calls onChange before this one does, so one switch calls onChange twice.
                // Clicking the toggle that is already on is undone by setting it back on.
                if (value) other.isOn = false;
                else if (!other.isOn) self.isOn = true;
                onChange();
            });
        }
    }

    /// <summary>
    /// The same value list serves as both the shown variants and the stored values, under the given
    /// parameter name.
    /// </summary>
    static void PopUpMenu(Transform parent, string name, string parametr, params string[] values)
    {
        PopUp popUp = PopUpObject<PopUp>(parent, name);
        popUp.GetComponent<Button>().onClick.AddListener(popUp.OpenDrop);
        Set(popUp, "_parametr", parametr);
        Set(popUp, "_variants", new List<string>(values));
        Set(popUp, "_variantsvalues", new List<string>(values));
    }
}
