/*
 * Runs the game as a console program. The constructor resets Engine with a data path, registers
 * the scenes and loads scene 0. Do turns one input line into input events and a frame, and Run
 * then advances frames until the text signature of everything visible has stayed unchanged for
 * StillSeconds, the game has quit or MaxSeconds have passed. Print reports what is new, changed,
 * briefly seen or gone against _shown, the previous printed snapshot. It then lists the clickable
 * controls; the numbers typed into the next Do refer to that list in buttons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

// Игра в консоли: ввод кадра, кадры до неподвижного экрана, вывод того, что видно
public class Host
{
    /// <summary>
    /// Both limits are in game time added up from Engine.step, not in wall-clock time.
    /// </summary>
    public const float StillSeconds = 5f, MaxSeconds = 600f;

    public List<Selectable> buttons = new List<Selectable>();
    private Dictionary<string, string> _shown = new Dictionary<string, string>();

    public Host(string persistentDataPath)
    {
        Engine.Reset(persistentDataPath);
        Scenes.Register();
        Engine.LoadScene(0);
    }

    // Пустая строка - щелчок (левая кнопка и Return), число - кнопка из списка, слова - клавиши
    public string Do(string line)
    {
        // Ctrl is pressed here and never released in the same call. When ReleaseAll returns true,
        // one frame runs first so the release takes effect before the new input.
        if (Input.ReleaseAll()) Engine.Frame();
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        KeyCode tap = KeyCode.None;
        // An empty line clicks the left mouse button and also taps Return.
        if (words.Length == 0) { Input.ClickMouse(0); tap = KeyCode.Return; }
        else if (words[0] == "quit") Application.Quit();
        else if (words[0] == "ctrl") Input.PressKey(KeyCode.LeftControl);
        else if (words[0] == "tab") tap = KeyCode.Tab;
        else if (words[0] == "space") tap = KeyCode.Space;
        else if (words[0] == "right") Input.ClickMouse(1);
        else if (words[0] == "up") Input.Scroll(0.1f);
        else if (words[0] == "down") Input.Scroll(-0.1f);
        else if (int.TryParse(words[0], out int n) && n >= 1 && n <= buttons.Count) Click(buttons[n - 1], words.Length > 1 ? words[1] : null);
        else return "? an empty line clicks; a number clicks that button; ctrl, tab, space, right, up, down, quit\n";
        // A tapped key is held down for exactly one frame and then released.
        if (tap != KeyCode.None) Input.PressKey(tap);
        Engine.Frame();
        if (tap != KeyCode.None) Input.ReleaseKey(tap);
        return Run();
    }

    public static void Click(Selectable s, string value = null)
    {
        // A toggle with no value flips. With a value, "on" or "1" turns it on and anything else
        // turns it off. A slider with no value is left alone, and the value parses with the
        // invariant culture, so "0,5" throws.
        if (s is Button b) b.onClick.Invoke();
        else if (s is Toggle t) t.isOn = value == null ? !t.isOn : value == "on" || value == "1";
        else if (s is Slider sl && value != null) sl.value = float.Parse(value, CultureInfo.InvariantCulture);
    }

    // Кадры, пока экран не замрёт; затем изменившееся и список кнопок
    public string Run()
    {
        // still counts game seconds with an unchanged signature and goes back to 0 on any change;
        // total caps the whole loop.
        float still = 0f, total = 0f;
        string last = Signature(Snapshot());
        var seen = new Dictionary<string, string>();
        while (!Engine.quit && still < StillSeconds && total < MaxSeconds)
        {
            Engine.Frame();
            total += Engine.step;
            Dictionary<string, string> shown = Snapshot();
            foreach (KeyValuePair<string, string> e in shown)
                if (!_shown.ContainsKey(e.Key)) seen[e.Key] = e.Value;
            string now = Signature(shown);
            if (now == last) still += Engine.step;
            else { still = 0f; last = now; }
        }
        return Print(seen);
    }

    // seen - то, что появлялось между вводами; пропавшее к концу печатается один раз
    public string Print(Dictionary<string, string> seen)
    {
        var sb = new StringBuilder();
        // On quit, _shown and buttons are left as they were.
        if (Engine.quit) return "(the game has quit)\n";
        Dictionary<string, string> now = Snapshot();
        foreach (KeyValuePair<string, string> e in now)
        {
            string before;
            // Only new or changed entries are printed. Continuation lines of multi-line values are
            // indented by four spaces.
            if (!_shown.TryGetValue(e.Key, out before) || before != e.Value)
                sb.Append("  ").Append(e.Key).Append(": ").Append(e.Value.Replace("\n", "\n    ")).Append('\n');
        }
        // Keys ending in ")", such as the " (sound)" and " (motion)" keys, are reported as played
        // rather than shown.
        foreach (KeyValuePair<string, string> e in seen)
            if (!now.ContainsKey(e.Key))
                sb.Append("  ").Append(e.Key).Append(": ").Append(e.Value.Replace("\n", "\n    "))
                  .Append(e.Key.EndsWith(")") ? " (played, then gone)\n" : " (shown, then gone)\n");
        // Entries printed last time and missing now are printed with "-".
        foreach (string gone in _shown.Keys)
            if (!now.ContainsKey(gone)) sb.Append("  ").Append(gone).Append(": -\n");
        // This snapshot becomes the baseline for the next printout, and the button list is rebuilt
        // to match it.
        _shown = now;
        buttons = Clickable();
        // Produces for example "buttons: [1] Log [2] Next", then a newline and the "> " prompt.
        for (int i = 0; i < buttons.Count; i++) sb.Append(i == 0 ? "buttons:" : "").Append(" [").Append(i + 1).Append("] ").Append(Label(buttons[i]));
        return sb.Append(buttons.Count > 0 ? "\n" : "").Append("> ").ToString();
    }

    // Часы (время играющей мелодии) идут сами: смена одних цифр не мешает экрану замереть
    private static string Signature(Dictionary<string, string> shown)
    {
        var sb = new StringBuilder();
        foreach (KeyValuePair<string, string> e in shown) sb.Append(e.Key).Append('=').Append(e.Value).Append('\n');
        // Every digit becomes #, so "0:12" and "0:13" both read "#:##" and a running clock does
        // not keep Run going. A change only in digits in any other text is not counted either.
        return Regex.Replace(sb.ToString(), "[0-9]", "#");
    }

    /// <summary>
    /// Visible means enabled, with the colour alpha times the graphic's alpha above 0.01.
    /// </summary>
    public static bool Visible(Graphic g) { return g.enabled && g.color.a * g.alpha > 0.01f; }

    // Что видно: тексты, картинки, спрайты, модели и играющие звуки
    public static Dictionary<string, string> Snapshot()
    {
        var shown = new Dictionary<string, string>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            GameObject go = t.gameObject;
            string path = Path(t);
            Text text = go.GetComponent<Text>();
            // Later checks on the same object write to the same key, so a RawImage, particle
            // system or model replaces a text or image value.
            if (text != null && Visible(text) && Clean(text.text).Trim().Length > 0) shown[path] = Clean(text.text).Trim();
            Image image = go.GetComponent<Image>();
            // Images on objects that have a Selectable, such as button backgrounds, are skipped;
            // other images show their sprite's name.
            if (image != null && image.sprite != null && Visible(image) && go.GetComponent<Selectable>() == null) shown[path] = "[" + image.sprite.name + "]";
            RawImage raw = go.GetComponent<RawImage>();
            if (raw != null && Visible(raw)) shown[path] = "[" + go.name + "]";
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            // Sprite renderers are keyed by the parent path and the child index instead of their
            // own name.
            if (sprite != null && sprite.enabled && sprite.sprite != null) shown[Path(t.parent) + "/" + Index(t)] = "[" + go.name + "]";
            if (go.GetComponent<ParticleSystem>() != null) shown[path] = "[effect]";
            AudioSource audio = go.GetComponent<AudioSource>();
            // Sounds get their own key, so they sit beside the object's picture. A source playing
            // at volume 0 is not counted.
            if (audio != null && audio.isPlaying && audio.volume > 0f) shown[path + " (sound)"] = audio.clip.name;
            // Модель Live2D рисуется каждый кадр, пока загружена; движение - его параметры
            SimpleModel model = go.GetComponent<SimpleModel>();
            // The model counts only while its private live2DModel field is set. Its motion is
            // listed as parameters while the motion queue is not finished.
            if (model != null && model.enabled && Field(model, "live2DModel") != null)
            {
                shown[path] = "[" + model.mocFile.name + "]";
                var motion = (live2d.MotionQueueManager)Field(model, "motionBody");
                if (!motion.isFinished()) shown[path + " (motion)"] = string.Join(" ", motion.parameters);
            }
        }
        return shown;
    }

    public static List<Selectable> Clickable()
    {
        var list = new List<Selectable>();
        foreach (Selectable s in UnityEngine.Object.FindObjectsOfType<Selectable>())
            if (s.enabled && s.interactable && (s.image == null || s.image.raycastTarget)) list.Add(s);
        return list;
    }

    public static string Label(Selectable s)
    {
        // The first non-empty child text after Clean is the label; with none, the object's name is
        // used. Toggles get their state and sliders their value in invariant format.
        string label = s.name;
        foreach (Text t in s.GetComponentsInChildren<Text>())
            if (Clean(t.text).Trim().Length > 0) { label = Clean(t.text).Trim(); break; }
        if (s is Toggle toggle) label += toggle.isOn ? " (on)" : " (off)";
        if (s is Slider slider) label += " = " + slider.value.ToString(CultureInfo.InvariantCulture);
        return label;
    }

    // Невидимая (ещё не напечатанная) часть текста и теги разметки убираются
    public static string Clean(string text)
    {
        // A colour tag whose alpha is 00, for example <color=#FFFFFF00>rest</color>, is removed
        // together with its text. Singleline lets it span line breaks, and the lazy match stops at
        // the first </color>.
        text = Regex.Replace(text, "<color=#[0-9a-fA-F]{6}00>.*?</color>", string.Empty, RegexOptions.Singleline);
        // Every other tag is stripped, but the text inside it is kept.
        return Regex.Replace(text, "<[^>]*>", string.Empty);
    }

    // Путь по именам; одноимённые соседи различаются номером
    public static string Path(Transform t)
    {
        // A root object is just its name. Two siblings named Text under Log give "…/Log/Text#0"
        // and "…/Log/Text#1"; a single one gets no suffix.
        if (t.parent == null) return t.name;
        int same = 0, index = 0;
        for (int i = 0; i < t.parent.childCount; i++)
            if (t.parent.GetChild(i).name == t.name) { if (t.parent.GetChild(i) == t) index = same; same++; }
        return Path(t.parent) + "/" + t.name + (same > 1 ? "#" + index : "");
    }

    private static object Field(object o, string name)
    {
        // Reads a private instance field by name, and expects that field to exist on the object's
        // type.
        return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    private static int Index(Transform t)
    {
        // Returns the position among the siblings, or -1 if not found. The transform needs a
        // parent.
        for (int i = 0; i < t.parent.childCount; i++) if (t.parent.GetChild(i) == t) return i;
        return -1;
    }
}
