/*
 * Drives the on-screen dialogue box: it types each line of text character by character, fades the
 * box, its text and its buttons in and out, and lays the box out in one of two modes kept in the
 * shared game state. The full message is first written inside a fully transparent color span, so
 * it already sits in its final layout, and each typing step moves one character out of that span.
 * The box works with the game loop through shared flags on the variables pool (typing,
 * typeAllText, pause, waitingForClick), which MouseClick changes to finish or resume typing.
 * Reload must run before SetTextOffsets, because the layout reads the frame sprite that Reload
 * loads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;

public class DialogueBoxController : MonoBehaviour
{
    /// <summary>
    /// Shared references to the other controllers and the variables pool, taken from the
    /// "_GameController" object in Awake.
    /// </summary>
    ScriptReferencesPool _srp;
    /// <summary>
    /// _defaultBox holds the frame sprite loaded by Reload; NameEnabled puts it back on image 0.
    /// </summary>
    Sprite _defaultBox, _onlyTextBox;
    /// <summary>
    /// _nameRect and _textRect are the first two RectTransforms below this object in hierarchy
    /// order; _imageRect is the box's own rect, which SetTextOffsets resizes.
    /// </summary>
    RectTransform _nameRect, _textRect, _imageRect;
    /// <summary>
    /// Font size preference cached by Reload; SetTextOffsets picks margins by it, and a value other
    /// than "normal", "large" or "giant" leaves the margins unchanged.
    /// </summary>
    string _fsize;
    /// <summary>
    /// Images in hierarchy order: index 0 shows the frame sprite, and indexes 1 and 2 get the ctc1
    /// and ctc2 sprites that fade in once a line has finished typing.
    /// </summary>
    Image[] _images;
    /// <summary>
    /// Index 0 is the speaker name field, index 1 the body text field.
    /// </summary>
    Text[] _textFields;
    /// <summary>
    /// Buttons under "DialogueButtons"; SetTextOffsets positions indexes 0 to 3.
    /// </summary>
    Button[] _buttonFields;
    /// <summary>
    /// Indicator shown while ChangeDialogueBox has the box hidden.
    /// </summary>
    GameObject _hideModeOff;

    /// <summary>
    /// Body font sizes selected by the "fontSize" preference; the name field is always set to 42.
    /// </summary>
    public int normalFontSize = 21;
    public int largeFontSize = 28;
    public int giantFontSize = 36;

    /// <summary>
    /// True for the layout where each line replaces the previous text, false for the layout where
    /// lines are appended to the page.
    /// </summary>
    public bool advMode
    {
        get;
        private set;
    }
    /// <summary>
    /// DialogueBoxDissolve updates this only after its wait, so during a fade it still holds the
    /// previous state.
    /// </summary>
    public bool dialogueBoxIsVisible
    {
        get;
        private set;
    }

    void Awake()
    {
        _srp = GameObject.Find("_GameController").GetComponent<ScriptReferencesPool>();
        _images = gameObject.GetComponentsInChildren<Image>();
        // GetComponentsInChildren includes this object itself at index 0, so indexes 1 and 2 are
        // the first two descendants; reordering the hierarchy changes which rects are used.
        _nameRect = gameObject.GetComponentsInChildren<RectTransform>()[1];
        _textRect = gameObject.GetComponentsInChildren<RectTransform>()[2];
        _imageRect = gameObject.GetComponent<RectTransform>();
        _textFields = gameObject.GetComponentsInChildren<Text>();
        _buttonFields = GameObject.Find("DialogueButtons").GetComponentsInChildren<Button>();
        _hideModeOff = GameObject.Find("HideModeOff");
        // Must follow the lookups above, because Reload writes to the images, text fields and
        // buttons found there.
        SetAdventureMode(Singleton<Toolbox>.Instance.gameState.isNvl);
        _hideModeOff.SetActive(false);
        // The box is marked visible only so that the fade-out branch of DialogueBoxDissolve runs;
        // with zero time and clear set, it hides everything and empties both text fields at
        // startup.
        dialogueBoxIsVisible = true;
        StartCoroutine(DialogueBoxDissolve(0.0f, false, true));
    }

    /// <summary>
    /// Coroutine that shows one line: it writes the hidden text, splits it if it overflows the box,
    /// reveals it one character per letterPause seconds with "&lt;w&gt;", "&lt;b&gt;" and
    /// "&lt;i&gt;" handled specially, then fades in images 1 and 2 and clears typing, which
    /// GameController waits on.
    /// </summary>
    public IEnumerator TypeDialogueText(string message, string charName, float letterPause)
    {
        // A hidden box is faded in first over the default dissolve time, and a click is then
        // expected.
        if (dialogueBoxIsVisible == false)
        {
            yield return StartCoroutine(DialogueBoxDissolve(_srp.variablesPool.defaultDissolveTime, true));
            _srp.variablesPool.waitingForClick = true;
        }

        // Pauses at or below 0.005 s count as instant: typeAllText is set up front, so the loop
        // writes the whole message on its first step.
        if (letterPause > 0.005)
        {
            _srp.variablesPool.typeAllText = false;
            _srp.variablesPool.typing = true;
        }
        else
        {
            _srp.variablesPool.typeAllText = true;
            _srp.variablesPool.typing = false;
        }

        // Position in the body text where this message begins: 0 when each line replaces the last,
        // or the length of the earlier text when lines are appended.
        int startIndex = 0;
        // Images 1 and 2 are hidden at once and come back only after the line has been typed out
        // in full.
        for (int i = 1; i < 3; ++i)
        {
            _images[i].CrossFadeAlpha(0, 0.0f, false);
        }        

        string temp;
        if (advMode)
        {
            temp = string.Empty;
            string cName = string.Empty;
            if (charName.Length > 0)
            {
                var color = new Color();
                // charName is read as "<color=#RRGGBB>Name</color>": the seven characters from
                // index 7 are the hex color for the name outline, and removing the last 8 and the
                // first 15 characters leaves the plain name, so "<color=#ff0000>Guide</color>"
                // gives #ff0000 and "Guide".
                ColorUtility.TryParseHtmlString(charName.Substring(7, 7), out color);
                _textFields[0].GetComponent<Outline>().effectColor = color;
                cName = charName.Remove(charName.Length - 8);
                cName = cName.Remove(0, 15);
            }
            _textFields[0].text = cName;
            // The message is inserted transparent (alpha 00), so its size is final before any
            // character shows; the opening tag is 17 characters and "</color>" is 8, which is
            // where the 17 and 25 offsets below come from.
            _textFields[1].text = "<color=#ffffff00>" + message + "</color>";
        }
        else
        {
            _textFields[0].text = string.Empty;
            // A speaker name starts on a new bold line when text already exists; when both name
            // and field are empty the field stays empty; otherwise the bold name, possibly empty,
            // and a line break are appended.
            if (charName.Length > 0 && _textFields[1].text.Length != 0)
                _textFields[1].text += "\n<b>" + charName + "</b>\n";
            else if (charName.Length == 0 && _textFields[1].text.Length == 0)
                _textFields[1].text = string.Empty;
            else
                _textFields[1].text += "<b>" + charName + "</b>\n";
            // temp holds the visible text typed so far and starts as all the earlier text, so its
            // length equals startIndex.
            temp = _textFields[1].text;
            startIndex = _textFields[1].text.Length;
            _textFields[1].text += "<color=#ffffff00>" + message + "</color>";
        }

        string initialTemp = temp;

        // Message index of the last space at which the text still fits, or -1 when no split is
        // needed.
        int breakpart = -1;

        // preferredHeight is the height the full transparent text needs, compared with the height
        // the field has.
        if (_textFields[1].preferredHeight > _textFields[1].rectTransform.rect.height)
        {
            if (advMode)
            {
                // Tries each space in the message in order, putting only the message up to that
                // space into the field to measure it; the last space that fits becomes breakpart,
                // the first one that overflows ends the search, and the full text is restored
                // after every trial.
                for (int i = startIndex; i < _textFields[1].text.Length - 25; ++i)
                {
                    if (_textFields[1].text.Substring(i + 17, 1) == " ")
                    {
                        string t = _textFields[1].text;
                        _textFields[1].text = _textFields[1].text.Substring(startIndex + 17, i - startIndex);
                        if (_textFields[1].preferredHeight > _textFields[1].rectTransform.rect.height)
                        {
                            _textFields[1].text = t;
                            break;
                        }
                        else
                        {
                            _textFields[1].text = t;
                            breakpart = i;
                        }
                    }
                }
            }
            else
            {
                // When lines are appended, an overflowing line clears the page and is typed again
                // from the top of the empty box.
                ClearText();
                yield return StartCoroutine(TypeDialogueText(message, charName, letterPause));
                yield break;
            }
        }

        // Without a speaker name, the text area uses the margins for no name plate.
        if (_textFields[0].text == string.Empty)
            NameEnabled(false);
        else NameEnabled(true);

        // Set after a skip-to-end request on a split line, so the loop goes straight to the split
        // pause.
        bool typeBreak = false;
        // i runs over the message; text.Substring(i + 17, …) is the next hidden character, because
        // the 17-character color tag sits right after the i characters already shown.
        for (int i = startIndex; i < _textFields[1].text.Length - 25; ++i)
        {
            // Set by MouseClick while typing: the rest of the message is written at once with
            // "<w>" markers removed; a split line still stops at its split.
            if (_srp.variablesPool.typeAllText == true)
            {
                _textFields[1].text = initialTemp + message.Replace("<w>", string.Empty);
                if (breakpart != -1)
                    typeBreak = true;
                else 
                    break;
            }

            // Example: for a 100-character message whose last fitting space is at index 60, typing
            // waits here for a click and then types the 39 characters after that space as a new
            // line.
            if (i == breakpart || typeBreak == true)
            {
                // MouseClick clears pause.
                _srp.variablesPool.pause = true;
                while (_srp.variablesPool.pause == true)
                    yield return null;
                yield return StartCoroutine(TypeDialogueText(message.Substring(breakpart + 1, message.Length - 1 - breakpart + startIndex), charName, letterPause));
                break;
            }

            // The three characters right after the color tag decide how the next step is typed.
            switch (_textFields[1].text.Substring(i + 17, 3))
            {
                // A wait marker sets the shared pause flag, cuts the marker out of the text and
                // holds typing until a click clears pause, then reveals the next character.
                case "<w>":
                    {
                        _srp.variablesPool.pause = true;
                        _textFields[1].text = _textFields[1].text.Substring(0, i + 16) + _textFields[1].text.Substring(i + 19);
                        while (_srp.variablesPool.pause == true)
                            yield return null;
                        temp += _textFields[1].text.Substring(i + 17, 1);
                        _textFields[1].text = temp + _textFields[1].text.Substring(i, 17) + _textFields[1].text.Substring(i + 18);
                        yield return new WaitForSeconds(letterPause);
                        break;
                    }
                // A bold run keeps its markup balanced: the closing "</b>" is cut out, "<b>", the
                // first character and a new "</b>" go before the color tag, every later character
                // is inserted in temp just before that closing tag, and i is then moved past the
                // run.
                case "<b>":
                    {
                        bool isFirstIter = true;
                        int endIndex = -1;
                        int counter = -1;
                        // endIndex ends up one past the '<' of "</b>"; if no closing tag is found
                        // it stays -1 and the reveal loop below does not run.
                        for (int j = i + 17; j < _textFields[1].text.Length - 8; ++j)
                            if (_textFields[1].text.Substring(j, 4) == "</b>")
                            {
                                endIndex = j + 1;
                                break;
                            }
                        for (int j = i + 17; j < endIndex + 3; ++j)
                        {
                            counter++;
                            if (isFirstIter)
                            {
                                _textFields[1].text = _textFields[1].text.Substring(0, endIndex - 1) + _textFields[1].text.Substring(endIndex + 3);
                                _textFields[1].text = temp + _textFields[1].text.Substring(j, 4) + "</b><color=#ffffff00>" + _textFields[1].text.Substring(j + 4);
                                temp = _textFields[1].text.Substring(0, temp.Length + 8);
                                isFirstIter = false;
                                j += 7;
                                yield return new WaitForSeconds(letterPause);
                            }
                            else
                            {
                                temp = temp.Insert(temp.Length - 4, _textFields[1].text.Substring(j, 1));
                                _textFields[1].text = temp + _textFields[1].text.Substring(j - 17, 17) + _textFields[1].text.Substring(j + 1);
                                yield return new WaitForSeconds(letterPause);
                            }
                        }
                        i += counter + 7;
                        break;
                    }
                // Same steps as the bold case, with "<i>" and "</i>".
                case "<i>":
                    {
                        bool isFirstIter = true;
                        int endIndex = -1;
                        int counter = -1;
                        for (int j = i + 17; j < _textFields[1].text.Length - 8; ++j)
                            if (_textFields[1].text.Substring(j, 4) == "</i>")
                            {
                                endIndex = j + 1;
                                break;
                            }
                        for (int j = i + 17; j < endIndex + 3; ++j)
                        {
                            counter++;
                            if (isFirstIter)
                            {
                                _textFields[1].text = _textFields[1].text.Substring(0, endIndex - 1) + _textFields[1].text.Substring(endIndex + 3);
                                _textFields[1].text = temp + _textFields[1].text.Substring(j, 4) + "</i><color=#ffffff00>" + _textFields[1].text.Substring(j + 4);
                                temp = _textFields[1].text.Substring(0, temp.Length + 8);
                                isFirstIter = false;
                                j += 7;
                                yield return new WaitForSeconds(letterPause);
                            }
                            else
                            {
                                temp = temp.Insert(temp.Length - 4, _textFields[1].text.Substring(j, 1));
                                _textFields[1].text = temp + _textFields[1].text.Substring(j - 17, 17) + _textFields[1].text.Substring(j + 1);
                                yield return new WaitForSeconds(letterPause);
                            }
                        }
                        i += counter + 7;
                        break;
                    }
                default:
                    {
                        // A plain character moves from the hidden span into temp, so
                        // "H<color=#ffffff00>i</color>" becomes "Hi<color=#ffffff00></color>".
                        temp += _textFields[1].text.Substring(i + 17, 1);
                        _textFields[1].text = temp + _textFields[1].text.Substring(i, 17) + _textFields[1].text.Substring(i + 18);
                        yield return new WaitForSeconds(letterPause);
                        break;
                    }
            }
        }

        // Images 1 and 2 fade back only at normal speed with the box visible, so they stay hidden
        // in skip mode, where timeScale is 10.
        if (Time.timeScale == 1 && dialogueBoxIsVisible == true)
            for (int i = 1; i < 3; ++i)
                _images[i].CrossFadeAlpha(1, 0.5f, false);
        // Clearing typing lets GameController continue once no click is expected.
        _srp.variablesPool.typing = false;
    }

    /// <summary>
    /// Fades over time seconds and does nothing if the box is already in the requested state.
    /// Fading in restores only image 0, leaving images 1 and 2 to TypeDialogueText; fading out
    /// hides every image. Buttons change interactable at the start, and with clear set the text is
    /// emptied after fading out.
    /// </summary>
    public IEnumerator DialogueBoxDissolve(float time, bool dissolveIn, bool clear = false)
    {
        if (dissolveIn == true)
        {
            if (dialogueBoxIsVisible == false)
            {
                _images[0].CrossFadeAlpha(1, time, false);
                for (int i = 0; i < _textFields.Length; ++i)
                    _textFields[i].CrossFadeAlpha(1, time, false);
                for (int i = 0; i < _buttonFields.Length; ++i)
                {
                    _buttonFields[i].image.CrossFadeAlpha(1, time, false);
                    _buttonFields[i].interactable = true;
                }
                yield return new WaitForSeconds(time);
                dialogueBoxIsVisible = true;
            }
        }
        else
        {
            if (dialogueBoxIsVisible == true)
            {
                for (int i = 0; i < _images.Length; ++i)
                    _images[i].CrossFadeAlpha(0, time, false);
                for (int i = 0; i < _textFields.Length; ++i)
                    _textFields[i].CrossFadeAlpha(0, time, false);
                for (int i = 0; i < _buttonFields.Length; ++i)
                {
                    _buttonFields[i].image.CrossFadeAlpha(0, time, false);
                    _buttonFields[i].interactable = false;
                }
                yield return new WaitForSeconds(time);
                dialogueBoxIsVisible = false;
                if (clear)
                    ClearText();
            }
        }
    }

    /// <summary>
    /// Empties the name and body fields; when lines are appended this starts a new page.
    /// </summary>
    public void ClearText()
    {
        _textFields[0].text = string.Empty;
        _textFields[1].text = string.Empty;
    }

    /// <summary>
    /// Stores the same flag in the game state as isNvl, which Awake reads back, then reloads
    /// sprites and layout.
    /// </summary>
    public void SetAdventureMode(bool b = true)
    {
        advMode = b;
        Singleton<Toolbox>.Instance.gameState.isNvl = b;
        Reload();
    }

    /// <summary>
    /// Restores the frame sprite and reapplies the offsets, using the name-plate margins when
    /// enabled.
    /// </summary>
    public void NameEnabled(bool enabled)
    {
        _images[0].sprite = _defaultBox;
        SetTextOffsets(enabled);
    }

    /// <summary>
    /// Builds a Resources path from the "dayTime" preference, with unknown values falling back to
    /// day, and loads images 1 and 2 and the frame for the current layout; at night with advMode
    /// set this loads "images/gui/dialogue_box/night/dialogue_box". An unknown or unset "fontSize"
    /// uses normalFontSize.
    /// </summary>
    public void Reload()
    {
        int fontSize;
        string path = "images/gui/dialogue_box";
        string frame = string.Empty;
        if (advMode)
            frame = "dialogue_box";
        else
            frame = "frame_nvl";
        switch (PlayerPrefs.GetInt("dayTime"))
        {
            case (int)DayTime.Day:
                {
                    path += "/day/";
                    break;
                }
            case (int)DayTime.Sunset:
                {
                    path += "/sunset/";
                    break;
                }
            case (int)DayTime.Night:
                {
                    path += "/night/";
                    break;
                }
            default:
                {
                    path += "/day/";
                    break;
                }
        }

        _images[1].sprite = (Sprite)Resources.Load(path + "ctc1", typeof(Sprite));
        _images[2].sprite = (Sprite)Resources.Load(path + "ctc2", typeof(Sprite));

        path += frame;
        _fsize = PlayerPrefs.GetString("fontSize");
        switch (_fsize)
        {
            case "normal":
                fontSize = normalFontSize;
                break;
            case "large":
                fontSize = largeFontSize;
                break;
            case "giant":
                fontSize = giantFontSize;
                break;
            default:
                fontSize = normalFontSize;
                break;
        }
        _textFields[0].fontSize = 42;
        _textFields[1].fontSize = fontSize;
        _defaultBox = (Sprite)Resources.Load(path, typeof(Sprite));
        _images[0].sprite = _defaultBox;
        SetTextOffsets();
    }

    /// <summary>
    /// In advMode the box is anchored at bottom center and sized to two thirds of the frame
    /// texture's pixels, so a 1200×300 texture gives about 800×200, which requires image 0 to have
    /// a sprite; otherwise the box stretches across the width from the bottom to 91.65% of the
    /// height.
    /// </summary>
    void SetTextOffsets(bool showNames = false)
    {
        if (advMode)
        {
            _buttonFields[0].GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.295f);
            _buttonFields[0].GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.295f);

            _buttonFields[1].GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.295f);
            _buttonFields[1].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.295f);

            _buttonFields[2].GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.585f);
            _buttonFields[2].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.585f);

            _buttonFields[3].GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.585f);
            _buttonFields[3].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.585f);

            _buttonFields[0].transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0f);
            _buttonFields[0].transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0f);
            _buttonFields[0].transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(_images[0].sprite.texture.width * 0.66666f, _images[0].sprite.texture.height * 0.66666f);

            _imageRect.anchorMin = new Vector2(0.5f, 0f);
            _imageRect.anchorMax = new Vector2(0.5f, 0f);
            _imageRect.sizeDelta = new Vector2(_images[0].sprite.texture.width * 0.66666f, _images[0].sprite.texture.height * 0.66666f);

            // With a name shown, the text bottom margin is 14.3 (42.45 for giant) instead of 40.
            if (showNames)
            {
                switch (_fsize)
                {
                    case "normal":
                        _nameRect.offsetMax = new Vector2(0f, -61.5f);
                        _textRect.offsetMin = new Vector2(145.5f, 14.3f);
                        _textRect.offsetMax = new Vector2(-161.5f, -120.5f);
                        break;
                    case "large":
                        _nameRect.offsetMax = new Vector2(0f, -61.5f);
                        _textRect.offsetMin = new Vector2(145.5f, 14.3f);
                        _textRect.offsetMax = new Vector2(-161.5f, -120.5f);
                        break;
                    case "giant":
                        _nameRect.offsetMax = new Vector2(0f, -61.5f);
                        _textRect.offsetMin = new Vector2(145.5f, 42.45f);
                        _textRect.offsetMax = new Vector2(-161.5f, -120.45f);
                        break;
                }
            }
            else
            {
                switch (_fsize)
                {
                    case "normal":
                        _nameRect.offsetMax = new Vector2(0f, -61.5f);
                        _textRect.offsetMin = new Vector2(145.5f, 40f);
                        _textRect.offsetMax = new Vector2(-161.5f, -120.5f);
                        break;
                    case "large":
                        _nameRect.offsetMax = new Vector2(0f, -61.5f);
                        _textRect.offsetMin = new Vector2(145.5f, 40f);
                        _textRect.offsetMax = new Vector2(-161.5f, -120.5f);
                        break;
                    case "giant":
                        _nameRect.offsetMax = new Vector2(0f, -61.5f);
                        _textRect.offsetMin = new Vector2(145.5f, 40f);
                        _textRect.offsetMax = new Vector2(-161.5f, -120.5f);
                        break;
                }
            }
        }
        else
        {
            _buttonFields[0].GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.11f);
            _buttonFields[0].GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.11f);

            _buttonFields[1].GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.11f);
            _buttonFields[1].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.11f);

            _buttonFields[2].GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.237f);
            _buttonFields[2].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.237f);

            _buttonFields[3].GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.237f);
            _buttonFields[3].GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.237f);

            _buttonFields[0].transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
            _buttonFields[0].transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.9165f);
            _buttonFields[0].transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0f);

            _imageRect.sizeDelta = new Vector2(0f, 0f); 
            _imageRect.anchorMin = new Vector2(0f, 0f); 
            _imageRect.anchorMax = new Vector2(1, 0.9165f); 
            _textRect.offsetMin = new Vector2(152f, 90f);
            _textRect.offsetMax = new Vector2(-90f, -39f);
        }
    }

    /// <summary>
    /// Loads every sprite for the persistent dayTime and assigns them in pairs: button i shows
    /// sprite 1 + 2i normally and sprite 2i when pressed or highlighted, so button 0 uses sprites 1
    /// and 0. This depends on the order Resources.LoadAll returns and needs two sprites per button.
    /// </summary>
    public void ReloadImages()
    {
        string path = "images/gui/dialogue_buttons/";
        switch (Singleton<Toolbox>.Instance.persistent.dayTime)
        {
            case (int)DayTime.Day:
                {
                    path += "day/";
                    break;
                }
            case (int)DayTime.Sunset:
                {
                    path += "sunset/";
                    break;
                }
            case (int)DayTime.Night:
                {
                    path += "night/";  
                    break;
                }
            default:
                {
                    path += "day/";
                    break;
                }
        }
        Sprite[] images = Resources.LoadAll<Sprite>(path);
        for (int i = 0; i < _buttonFields.Length; ++i)
        {
            _buttonFields[i].image.sprite = images[1 + i * 2];
            // SpriteState is a struct, so it is copied, changed and assigned back.
            SpriteState buttonFieldState = _buttonFields[i].spriteState;
            buttonFieldState.pressedSprite = images[i * 2];
            buttonFieldState.highlightedSprite = images[i * 2];
            _buttonFields[i].spriteState = buttonFieldState;
        }
    }

    /// <summary>
    /// Toggles the box over 0.5 s without clearing text and shows HideModeOff while it is hidden;
    /// in auto mode the pending auto-click is stopped while hidden and started again on return, so
    /// lines do not advance unseen.
    /// </summary>
    public void ChangeDialogueBox()
    {
        if (dialogueBoxIsVisible == true)
        {
            StartCoroutine(_srp.dialogueBoxController.DialogueBoxDissolve(0.5f, false, false));
            _hideModeOff.SetActive(true);
            if (PlayerPrefs.GetInt("autoMode") == 1)
                _srp.gameScript.StopCoroutine(_srp.gameScript.clickRoutine);
        }
        else
        {
            StartCoroutine(_srp.dialogueBoxController.DialogueBoxDissolve(0.5f, true, false));
            _hideModeOff.SetActive(false);
            if (PlayerPrefs.GetInt("autoMode") == 1)
                _srp.gameScript.StartCoroutine(_srp.gameScript.clickRoutine);
        }
    }
}
