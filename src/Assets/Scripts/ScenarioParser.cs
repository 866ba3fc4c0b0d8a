using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Читает сценарий построчно и выполняет его команды
public class ScenarioParser : MonoBehaviour
{
    private ScriptReferencesPool _srp;
    private Transform _effects;                     // родитель эффектов

    [HideInInspector]
    public int currentLine;                         // текущая строка сценария

    /// <summary>
    /// Each scenario line is kept already split into words, and the first word picks the command in
    /// ReadLine.
    /// </summary>
    public string[][] scenario
    {
        get { return Singleton<Toolbox>.Instance._scenario; }
    }

    // Истина, если текущая строка уже была прочитана
    public bool isReaded
    {
        get
        {
            foreach (SetHelper.NotOpenPlaces place in Singleton<Toolbox>.Instance.textNotReaded)
            {
                if (currentLine >= place.begin && currentLine < place.begin + place.length)
                    return false;
            }
            return true;
        }
    }

    // Пропускать ли и непрочитанный текст
    public bool skipall
    {
        get { return PlayerPrefs.GetInt("skipAll") == 1; }
    }

    private void Awake()
    {
        // Both objects are looked up by name, so the scene must keep _GameController and Effects
        // under these exact names.
        _srp = GameObject.Find("_GameController").GetComponent<ScriptReferencesPool>();
        _effects = GameObject.Find("Effects").transform;

        // У новой игры строка -1
        currentLine = Singleton<Toolbox>.Instance.gameState.currentLine;
        if (currentLine < 0)
            currentLine = 0;
    }

    // Выполняет строку currentLine
    public IEnumerator ReadLine()
    {
        // Сценарий закончился
        if (currentLine >= Singleton<Toolbox>.Instance.trueLength)
        {
            // currentLine is not moved here, so every later call also just waits one frame.
            yield return null;
            yield break;
        }

        // Непрочитанная строка выключает режим пропуска
        if (Time.timeScale != 1 && !isReaded && !skipall)
            _srp.gameScript.SetSkipMode(false);

        string[] words = scenario[currentLine];
        switch (words[0])
        {
            // These lines are only stepped over. After a false if, execution lands on else and
            // then on {, so the else body runs.
            case "label":
            case "{":
            case "else":
            case "with":
                NextLine();
                break;

            case "jump":
                // ReadNotReaded works from currentLine, so it has to run before the jump
                // overwrites it.
                Singleton<Toolbox>.Instance.gameState._jumps.Add(currentLine);
                ReadNotReaded(1);
                // A trailing colon is dropped, so "jump x:" and "jump x" find the same label.
                currentLine = (int)Singleton<Toolbox>.Instance._labeles[words[1].TrimEnd(':')];
                break;

            case "}":
                CloseBlock();
                break;

            case "menu:":
                ReadNotReaded(1);
                // Варианты выбора того же уровня, что и меню
                var menuIndex = currentLine;
                // Only choices at depth 1 belong to this menu; choices inside nested menus are
                // left out. The line right after "menu:" must be "{", or the loop stops at once
                // with no choices.
                var casebracescount = 0;
                do
                {
                    menuIndex++;
                    if (scenario[menuIndex][0] == "{")
                        casebracescount++;
                    else if (scenario[menuIndex][0] == "}")
                        casebracescount--;
                    else if (casebracescount == 1 && IsChoice(scenario[menuIndex]))
                        _srp.choiceBoxController.AddChoice(scenario[menuIndex], menuIndex + 1);
                }
                while (casebracescount != 0);
                yield return StartCoroutine(_srp.choiceBoxController.Show(_srp.variablesPool.defaultDissolveTime));
                // jumpTo is the line after the chosen choice, so the next ReadLine steps over its
                // {.
                currentLine = _srp.choiceBoxController.jumpTo;
                break;

            // Results come off the preloader queue in execution order, so every if run here must
            // have been predicted. An empty queue makes Dequeue throw.
            case "if":
                // Результат условия уже посчитан предсказателем
                bool result = _srp.scenarioPreloader._preloadIfs.Dequeue();
                Singleton<Toolbox>.Instance.gameState._ifs.Add(result);
                ReadNotReaded(1);
                if (result)
                    currentLine++;
                else
                    currentLine = BlockEnd(currentLine) + 1;
                break;

            case "$":
                switch (words[1])
                {
                    case "pause":
                        // The number is parsed with the invariant culture, so "0.5" works in any
                        // locale. The optional fourth word "hard" is passed on as true.
                        yield return StartCoroutine(_srp.variablesPool.Pause(Convert.ToSingle(words[2], CultureInfo.InvariantCulture), words.Length > 3 && words[3] == "hard"));
                        NextLine();
                        break;
                    case "new_chapter":
                        // The order matters. The command line is marked read and the emptied
                        // pieces are dropped before the list is saved under the current
                        // gameState.chapterName, all before the next chapter is loaded.
                        NextLine();
                        RewriteClose();
                        SaveNotReaded();
                        Singleton<Toolbox>.Instance.LoadScenario("text/" + words[2]);
                        currentLine = 0;
                        yield return StartCoroutine(_srp.scenarioPreloader.StartPredictor(0));
                        break;
                    default:
                        // Each setter throws FormatException when the line is not its kind, so the
                        // order int, bool, string decides which one takes the line.
                        try
                        {
                            SetIntVar(words);
                        }
                        catch (FormatException)
                        {
                            try
                            {
                                SetBoolVar(words);
                            }
                            catch (FormatException)
                            {
                                SetStringVar(words);
                            }
                        }
                        NextLine();
                        break;
                }
                break;

            case "show":
            case "hide":
                // Идущие подряд show (или hide) и with после них - один список
                var toShow = new List<string[]>();
                // The first pass adds this line itself. For show a, show b, with dissolve, count
                // ends at 3.
                var count = 0;
                do
                {
                    toShow.Add(scenario[currentLine + count]);
                    if (words[0] == "show")
                        OpenSprite(scenario[currentLine + count]);
                    count++;
                }
                while (currentLine + count < Singleton<Toolbox>.Instance.trueLength && scenario[currentLine + count][0] == words[0]);
                if (currentLine + count < Singleton<Toolbox>.Instance.trueLength && scenario[currentLine + count][0] == "with")
                {
                    toShow.Add(scenario[currentLine + count]);
                    count++;
                }
                if (words[0] == "show")
                    yield return StartCoroutine(_srp.spriteController.Show(toShow));
                else
                    yield return StartCoroutine(_srp.spriteController.Hide(toShow));
                // All collected lines, including the with, are marked read and skipped at once.
                NextLine(count);
                break;

            case "scene":
                yield return StartCoroutine(Scene(words));
                break;

            case "play":
                switch (words[1])
                {
                    case "music":
                        _srp.soundController.PlayMusic(words[2]);
                        Singleton<Toolbox>.Instance.gameState.music = words[2];
                        Singleton<Toolbox>.Instance.collectionOpen.OpenMusic(words[2]);
                        break;
                    case "ambience":
                        _srp.soundController.PlayAmbience(words[2]);
                        Singleton<Toolbox>.Instance.gameState.ambience = words[2];
                        break;
                    case "sound":
                        _srp.soundController.PlaySound(words[2]);
                        break;
                }
                NextLine();
                break;

            case "stop":
                switch (words[1])
                {
                    case "music":
                        _srp.soundController.StopMusic();
                        // The string "null", not a null reference, means nothing is playing.
                        // RestoreState compares against it.
                        Singleton<Toolbox>.Instance.gameState.music = "null";
                        break;
                    case "ambience":
                        _srp.soundController.StopAmbience();
                        Singleton<Toolbox>.Instance.gameState.ambience = "null";
                        break;
                }
                NextLine();
                break;

            case "effect":
                if (words.Length > 2 && words[2] == "off")
                {
                    // Эффект с частицами растворяется, остальные просто удаляются
                    GameObject effect = GameObject.Find("Effects/" + words[1]);
                    // The lookup works because AddEffect names each instance by its bare name and
                    // puts it under Effects.
                    EffectPartSist partSist = effect.GetComponent<EffectPartSist>();
                    if (partSist != null)
                        StartCoroutine(partSist.EffectDissolve(_srp.variablesPool.defaultDissolveTime));
                    else
                        Destroy(effect);
                    Singleton<Toolbox>.Instance.gameState.effects.Remove(words[1]);
                }
                else
                {
                    AddEffect(words[1]);
                    Singleton<Toolbox>.Instance.gameState.effects.Add(words[1]);
                }
                NextLine();
                break;

            case "notify":
                _srp.notify.ShowNoteFromXml(words[1]);
                NextLine();
                break;

            case "blink":
                _srp.blink.Blink();
                NextLine();
                break;

            case "unblink":
                _srp.blink.Unblink();
                NextLine();
                break;

            case "blinking":
                _srp.blink.Blinking();
                NextLine();
                break;

            case "achievement":
                _srp.achievement.Unlock(words[1]);
                NextLine();
                break;

            case "time":
                switch (words[1])
                {
                    case "day":
                        Singleton<Toolbox>.Instance.persistent.dayTime = (int)DayTime.Day;
                        break;
                    case "sunset":
                        Singleton<Toolbox>.Instance.persistent.dayTime = (int)DayTime.Sunset;
                        break;
                    case "night":
                        Singleton<Toolbox>.Instance.persistent.dayTime = (int)DayTime.Night;
                        break;
                }
                // Перезагружаем интерфейс под новое время суток
                _srp.dialogueBoxController.Reload();
                // This reload runs even when the time word is unknown and dayTime stays as it was.
                _srp.dialogueBoxController.ReloadImages();
                _srp.choiceBoxController.Reload();
                _srp.ingameMenu.ReloadIngameMenu();
                _srp.logPanel.ReloadLog();
                _srp.notify.ReloadImage();
                NextLine();
                break;

            case "nvl":
                _srp.dialogueBoxController.ClearText();
                _srp.dialogueBoxController.SetAdventureMode(false);
                NextLine();
                break;

            case "adv":
                _srp.dialogueBoxController.ClearText();
                _srp.dialogueBoxController.SetAdventureMode(true);
                NextLine();
                break;

            default:
                // Реплика: "текст" или тег "текст"; мысли (th) печатаются без имени
                string charName = Singleton<Toolbox>.Instance.characterNames.getString(words[0]);
                // A line that starts with a quote is narration with no name; its lookup result is
                // not used.
                if (words[0][0] == '"')
                {
                    // These branches set waitingForClick and leave currentLine where it is. Only
                    // an unknown tag ("null") moves on.
                    _srp.variablesPool.waitingForClick = true;
                    yield return StartCoroutine(_srp.dialogueBoxController.TypeDialogueText(RestoreStringFromStringArray(words, 0, true, true), string.Empty, PlayerPrefs.GetFloat("textSpeed")));
                }
                else if (charName == "th")
                {
                    _srp.variablesPool.waitingForClick = true;
                    yield return StartCoroutine(_srp.dialogueBoxController.TypeDialogueText(RestoreStringFromStringArray(words, 1, true, true), string.Empty, PlayerPrefs.GetFloat("textSpeed")));
                }
                else if (charName != "null")
                {
                    _srp.variablesPool.waitingForClick = true;
                    yield return StartCoroutine(_srp.dialogueBoxController.TypeDialogueText(RestoreStringFromStringArray(words, 1, true, true), charName, PlayerPrefs.GetFloat("textSpeed")));
                }
                else
                    NextLine();
                break;
        }
    }

    // Эффект из префаба под Effects
    private void AddEffect(string name)
    {
        GameObject effect = Instantiate(Resources.Load("effects/" + name)) as GameObject;
        // The bare name is what "effect <name> off" looks up as Effects/<name>.
        effect.name = name;
        effect.transform.SetParent(_effects);
    }

    // Игра, начатая с записанной строки: фон, звуки, эффекты, спрайты и модели из GameState, без переходов
    public IEnumerator RestoreState()
    {
        GameState state = Singleton<Toolbox>.Instance.gameState;
        // A new game starts at -1 and has nothing to restore.
        if (state.currentLine < 0)
            yield break;

        // Временный фон уже занят предсказателем, поэтому фон ставим сразу
        string[] background = state.background.Split(' ');
        // The format is the one Scene stores. One word loads images/bg/<name>, two words load
        // images/<first>/<second>, and animbg shows an instance named BG and hides the static
        // background.
        if (background[0] == "animbg")
        {
            GameObject anim = Instantiate(Resources.Load("effects/animbg/" + background[1])) as GameObject;
            anim.name = "BG";
            anim.transform.SetParent(_effects);
            anim.transform.position = new Vector3(0, 50, 7);
            _srp.backgroundController._background.gameObject.SetActive(false);
            _srp.backgroundController._backgroundAnim.gameObject.SetActive(true);
            _srp.backgroundController.isAnim = true;
        }
        else if (background[0] != "null")
            _srp.backgroundController._background.sprite = Resources.Load("images/" + (background.Length > 1 ? background[0] + "/" + background[1] : "bg/" + background[0]), typeof(Sprite)) as Sprite;

        if (state.music != "null")
            _srp.soundController.PlayMusic(state.music);
        if (state.ambience != "null")
            _srp.soundController.PlayAmbience(state.ambience);
        foreach (string effect in state.effects)
            AddEffect(effect);

        // Записанные спрайты и модели предсказатель загружает первыми
        var toShow = new List<string[]>();
        // Each stored value is split on '~' back into the word array that spriteController.Show
        // takes.
        foreach (string s in state.characters.Values)
            toShow.Add(s.Split('~'));
        foreach (string s in state.modeles.Values)
            toShow.Add(s.Split('~'));
        // Show waits one frame at a time until the sprite creator has finished creating.
        while (_srp.spriteCreator.creating)
            yield return null;
        yield return StartCoroutine(_srp.spriteController.Show(toShow, true));
    }

    // Смена фона: scene [bg|cg|animbg] <name> [with <effect>]
    private IEnumerator Scene(string[] words)
    {
        string background;
        // With 2 or 4 words there is no type word ("scene name [with fx]"), so the name counts as
        // a bg for the collection. animbg opens nothing.
        if (words.Length == 2 || words.Length == 4)
        {
            background = words[1];
            Singleton<Toolbox>.Instance.collectionOpen.OpenBG(words[1]);
        }
        else
        {
            background = words[1] + " " + words[2];
            if (words[1] == "bg")
                Singleton<Toolbox>.Instance.collectionOpen.OpenBG(words[2]);
            else if (words[1] == "cg")
                Singleton<Toolbox>.Instance.collectionOpen.OpenCG(words[2]);
        }
        Singleton<Toolbox>.Instance.gameState.background = background;

        // Сцена без with забирает идущие за ней show и with, как в ScenarioPreloader
        List<string[]> toShow = null;
        string[] effect = new string[] { "none" };
        // count starts at 1 for the scene line itself.
        var count = 1;
        // Without its own with, the scene takes the following show lines and one with. If there is
        // none it adds with none, so the list always ends with a with entry. With its own with,
        // toShow stays null and following shows are left for ReadLine.
        if (words.Length < 4)
        {
            toShow = new List<string[]>();
            while (currentLine + count < Singleton<Toolbox>.Instance.trueLength && scenario[currentLine + count][0] == "show")
            {
                toShow.Add(scenario[currentLine + count]);
                OpenSprite(scenario[currentLine + count]);
                count++;
            }
            if (currentLine + count < Singleton<Toolbox>.Instance.trueLength && scenario[currentLine + count][0] == "with")
            {
                toShow.Add(scenario[currentLine + count]);
                count++;
            }
            else
                toShow.Add(new string[] { "with", "none" });
        }
        else
            effect = Singleton<Toolbox>.Instance.effects.GetEffect(words[words.Length - 1]);

        // Временный фон уже загружен предсказателем, переход сдвинет его дальше
        yield return StartCoroutine(_srp.backgroundController.SceneTransition(background, effect, toShow));
        // The scene line and every absorbed line are marked read together.
        NextLine(count);
    }

    // Закрывающая скобка: после выбранного варианта пропускаем остальное меню, после if - блок else
    private void CloseBlock()
    {
        // openIndex is decremented after each check, so it ends one line above the matching {, on
        // the choice or if that opened the block. For if at 10, { at 11 and } at 13, it ends at
        // 10.
        var openIndex = currentLine;
        var bracescount = 0;
        do
        {
            if (scenario[openIndex][0] == "}")
                bracescount++;
            else if (scenario[openIndex][0] == "{")
                bracescount--;
            openIndex--;
        }
        while (bracescount != 0);

        // This must run while currentLine still points at }.
        ReadNotReaded(1);
        // For a choice, counting starts at 1 because we are still inside the menu's braces, so
        // BlockEnd finds the menu's closing } and execution continues after the whole menu.
        if (IsChoice(scenario[openIndex]))
            currentLine = BlockEnd(currentLine, 1) + 1;
        else if (scenario[openIndex][0] == "if" && currentLine + 1 < Singleton<Toolbox>.Instance.trueLength && scenario[currentLine + 1][0] == "else")
            currentLine = BlockEnd(currentLine + 1) + 1;
        else
            currentLine++;
    }

    // Индекс закрывающей скобки блока, который открывается после строки index
    private int BlockEnd(int index, int bracescount = 0)
    {
        // With bracescount 0, line index + 1 must be {; otherwise the loop stops at once and
        // returns index + 1. Braces must balance, or index runs past the end of scenario and
        // throws.
        do
        {
            index++;
            if (scenario[index][0] == "{")
                bracescount++;
            else if (scenario[index][0] == "}")
                bracescount--;
        }
        while (bracescount != 0);
        return index;
    }

    // Строка варианта выбора: "текст":
    private bool IsChoice(string[] words)
    {
        // For example, "Go left": matches.
        return words[words.Length - 1].EndsWith("\":");
    }

    // Открывает в коллекции спрайт по его первой части
    private void OpenSprite(string[] words)
    {
        // The line needs at least three words. A tag the sprite creator does not know opens
        // nothing.
        if (_srp.spriteCreator.CharacterTagExist(words[1]))
            Singleton<Toolbox>.Instance.collectionOpen.OpenSprite(((string[])_srp.spriteCreator._charSprites[words[1] + ' ' + words[2]])[2]);
    }

    // Отмечает count строк прочитанными и переходит дальше
    private void NextLine(int count = 1)
    {
        // Marking goes first because ReadNotReaded reads from currentLine.
        ReadNotReaded(count);
        currentLine += count;
    }

    // Убирает n строк, начиная с currentLine, из непрочитанных кусков
    public void ReadNotReaded(int n)
    {
        List<SetHelper.NotOpenPlaces> places = Singleton<Toolbox>.Instance.textNotReaded;
        // This covers lines currentLine through end - 1. Fully read pieces keep length 0 instead
        // of being removed, so indexes stay valid inside the loop; RewriteClose drops them later.
        int end = currentLine + n;
        for (var i = 0; i < places.Count; i++)
        {
            int begin = places[i].begin;
            int placeEnd = places[i].begin + places[i].length;
            if (currentLine >= placeEnd || end <= begin)
                continue;

            if (currentLine > begin && end < placeEnd)
            {
                // Прочитана середина куска - делим его на два
                places[i] = new SetHelper.NotOpenPlaces(begin, currentLine - begin);
                places.Insert(i + 1, new SetHelper.NotOpenPlaces(end, placeEnd - end));
                // This skips the half just inserted, which lies past the read range.
                i++;
            }
            else if (currentLine > begin)
                places[i] = new SetHelper.NotOpenPlaces(begin, currentLine - begin);
            else if (end < placeEnd)
                places[i] = new SetHelper.NotOpenPlaces(end, placeEnd - end);
            else
                places[i] = new SetHelper.NotOpenPlaces(begin, 0);
        }
    }

    // Удаляет опустевшие куски
    public void RewriteClose()
    {
        List<SetHelper.NotOpenPlaces> places = Singleton<Toolbox>.Instance.textNotReaded;
        // The loop runs backwards so RemoveAt does not shift pieces that are still unchecked.
        for (var i = places.Count - 1; i >= 0; i--)
        {
            if (places[i].length <= 0)
                places.RemoveAt(i);
        }
    }

    // Сохраняет непрочитанные куски главы, как Toolbox.LoadScenario
    public void SaveNotReaded()
    {
        string places = string.Empty;
        for (int i = 0; i < Singleton<Toolbox>.Instance.textNotReaded.Count; i++)
        {
            // Pieces (10, 4) and (15, 5) give "10|4|15|5|", and an empty list saves an empty
            // string.
            places += Singleton<Toolbox>.Instance.textNotReaded[i].begin + "|"
                 + Singleton<Toolbox>.Instance.textNotReaded[i].length + "|";
        }
        PlayerPrefs.SetString("LMRplaces" + Singleton<Toolbox>.Instance.gameState.chapterName, places);
    }

    // Склеивает слова, начиная со start, через пробел или без; trimQuotes убирает кавычки и двоеточие в конце
    public string RestoreStringFromStringArray(string[] words, int start, bool spaces, bool trimQuotes)
    {
        string result = string.Empty;
        for (var i = start; i < words.Length; i++)
        {
            result += words[i];
            if (spaces && i < words.Length - 1)
                result += ' ';
        }
        // The trailing colon goes first. The other way round it would keep the closing quote, so
        // "Go left": becomes Go left.
        if (trimQuotes)
            result = result.TrimEnd(':').Trim('"');
        return result;
    }

    // $ <var> = | += | -= <value>, $ <var> = <a> + | - <b>
    private void SetIntVar(string[] words)
    {
        // The value is read before the name is checked, so a non-numeric value throws
        // FormatException even for an int name and the line goes to the bool and string setters.
        int second = GetIntVar(words[3]);
        int third = 0;
        // "$ a = b + 2" has six words, so third is words[5] and the result is a = b + 2.
        if (words.Length > 4)
            third = GetIntVar(words[5]);
        for (var i = 0; i < Singleton<Toolbox>.Instance._intVar.Length; i++)
        {
            if (words[1] == Singleton<Toolbox>.Instance._intVar[i].name)
            {
                if (words.Length > 4)
                {
                    switch (words[4])
                    {
                        case "+":
                            Singleton<Toolbox>.Instance._intVar[i].value = second + third;
                            break;
                        case "-":
                            Singleton<Toolbox>.Instance._intVar[i].value = second - third;
                            break;
                    }
                }
                else
                {
                    switch (words[2])
                    {
                        case "=":
                            Singleton<Toolbox>.Instance._intVar[i].value = second;
                            break;
                        case "+=":
                            Singleton<Toolbox>.Instance._intVar[i].value += second;
                            break;
                        case "-=":
                            Singleton<Toolbox>.Instance._intVar[i].value -= second;
                            break;
                    }
                }
                return;
            }
        }
        // A name that is not an int variable hands the line to SetBoolVar.
        throw new FormatException(words[1]);
    }

    // $ <flag> = True | False | <flag> | <выражение>
    private void SetBoolVar(string[] words)
    {
        bool value;
        // Convert.ToBoolean takes True or False in any letter case; anything else throws
        // FormatException and goes to SetStringVar.
        if (words.Length < 5)
        {
            if (IsBoolVar(words[3]))
                value = GetBoolVar(words[3]);
            else
                value = Convert.ToBoolean(words[3]);
        }
        else
        {
            // Everything after = goes to BoolMuth as one expression.
            var expression = new string[words.Length - 3];
            Array.Copy(words, 3, expression, 0, words.Length - 3);
            value = _srp.scenarioPreloader.BoolMuth(expression);
        }
        // A name that is not a flag is ignored without an exception, so SetStringVar is not tried
        // for it.
        for (var i = 0; i < Singleton<Toolbox>.Instance._boolVar.Length; i++)
        {
            if (words[1] == Singleton<Toolbox>.Instance._boolVar[i].name)
                Singleton<Toolbox>.Instance._boolVar[i].value = value;
        }
    }

    // $ <text> = <word>
    private void SetStringVar(string[] words)
    {
        // The words are joined without spaces, so "$ t = a b" stores "ab". An unknown name changes
        // nothing.
        for (var i = 0; i < Singleton<Toolbox>.Instance._strVar.Length; i++)
        {
            if (words[1] == Singleton<Toolbox>.Instance._strVar[i].name)
                Singleton<Toolbox>.Instance._strVar[i].value = RestoreStringFromStringArray(words, 3, false, false);
        }
    }

    // Значение переменной int или само число
    private int GetIntVar(string name)
    {
        for (var i = 0; i < Singleton<Toolbox>.Instance._intVar.Length; i++)
        {
            if (name == Singleton<Toolbox>.Instance._intVar[i].name)
                return Singleton<Toolbox>.Instance._intVar[i].value;
        }
        // Variable names win over numbers. A word that is neither throws FormatException, which
        // drives the setter fallback.
        return Convert.ToInt32(name);
    }

    private bool IsBoolVar(string name)
    {
        for (var i = 0; i < Singleton<Toolbox>.Instance._boolVar.Length; i++)
        {
            if (name == Singleton<Toolbox>.Instance._boolVar[i].name)
                return true;
        }
        return false;
    }

    private bool GetBoolVar(string name)
    {
        for (var i = 0; i < Singleton<Toolbox>.Instance._boolVar.Length; i++)
        {
            if (name == Singleton<Toolbox>.Instance._boolVar[i].name)
                return Singleton<Toolbox>.Instance._boolVar[i].value;
        }
        // An unknown name gives false; SetBoolVar asks IsBoolVar first.
        return false;
    }
}
