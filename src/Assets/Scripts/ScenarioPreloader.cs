/*
 * Walks the parsed scenario ahead of play, starting from a given line, to find which character and
 * model sprites will be shown and to preload them before they are needed. It follows the script's
 * control flow (if/else blocks, menus, jumps and `$` assignments), but it records every assignment
 * in the shadow lists `_preloadInt`, `_preloadString` and `_preloadBool`. Condition evaluation
 * then reads the newest shadow value first and falls back to the Toolbox value. At each scene,
 * menu or new_chapter line, the queued show commands and usage-count tables are handed to
 * PreloadSprites, which loads them through the asset pool one free slot at a time. StartPredictor
 * must run before Compare, BoolMuth or the Set/Get helpers are used, because its first step
 * allocates the shadow lists.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioPreloader : MonoBehaviour
{
    [HideInInspector]
    public bool stoppedBySprite;
    private ScriptReferencesPool _srp;
    /// <summary>
    /// Stays true except while the scene case is collecting the show lines that follow a scene and
    /// waiting on the background load. While it is false, ResetSpritePools leaves the character and
    /// model pools untouched.
    /// </summary>
    private bool _isclear = true;
    /// <summary>
    /// Holds the one preload coroutine that is running. Each dispatch point stops it before
    /// starting a new one, so two batches never load at once.
    /// </summary>
    private Coroutine _preloadSprites;
    [HideInInspector]
    public bool canPreload;

    /// <summary>
    /// Holds the result of each if condition the predictor evaluates, in the order the conditions
    /// were met.
    /// </summary>
    public Queue<bool> _preloadIfs;
    
    /// <summary>
    /// Holds the predictor's enumerator, so that further steps can be taken by calling MoveNext on
    /// it after StartPredictor's first step.
    /// </summary>
    public IEnumerator scenePredictor { get; private set; }

    /// <summary>
    /// Shadow assignments are only appended here. Every lookup scans from the end, so the newest
    /// entry for a name wins over older ones and over the Toolbox value.
    /// </summary>
    public List<SetHelper.StringInt> _preloadInt { get; private set; }
    public List<SetHelper.StringString> _preloadString { get; private set; }
    public List<SetHelper.StringBool> _preloadBool { get; private set; }

    /// <summary>
    /// Needs a `_GameController` object carrying a ScriptReferencesPool in the scene. Every other
    /// method reaches the sprite creator, parser, asset pool and background controller through
    /// `_srp`.
    /// </summary>
    private void Awake()
    {
        _srp = GameObject.Find("_GameController").GetComponent<ScriptReferencesPool>();
    }

    /// <summary>
    /// The iterator body of ScenePredictor does not run until MoveNext is called. So the MoveNext
    /// here is what allocates the shadow lists and runs the walk up to its first yield; the yielded
    /// value is MoveNext's bool result.
    /// </summary>
    public IEnumerator StartPredictor(int line)
    {
        ResetSpritePools();
        scenePredictor = ScenePredictor(line);
        yield return scenePredictor.MoveNext();
    }

    /// <summary>
    /// Clears both pools unless a scene batch is still being gathered (see `_isclear`).
    /// </summary>
    public void ResetSpritePools()
    {
        if (_isclear)
        {
            _srp.spriteCreator.characterPool.Clear();
            _srp.spriteCreator.modelPool.Clear();
        }
    }

    /// <summary>
    /// Walks scenario lines from `line` to trueLength, tracking control flow. It collects show
    /// commands into `q` (characters) and `qm` (models), counting how often each asset and each
    /// full sprite name is used. It yields at scene, menu and new_chapter lines after dispatching a
    /// preload batch.
    /// </summary>
    private IEnumerator ScenePredictor(int line)
    {
        // When a menu picks a choice, breakIndex is the line of the next choice's label and
        // gotoIndex is the menu's closing brace. Reaching breakIndex resumes at the line after
        // that brace.
        int gotoIndex = 0;
        int breakIndex = 0;
        _preloadInt = new List<SetHelper.StringInt>();
        _preloadString = new List<SetHelper.StringString>();
        _preloadBool = new List<SetHelper.StringBool>();
        _preloadIfs = new Queue<bool>();
        // `q` and `qm` hold whole scenario or state entries, with the sprite tag at index 1 and
        // the variant at index 2. The three hashtables map names to use counts.
        var q = new Queue<string[]>();
        var assetNumberOfCalls = new Hashtable();
        var characterNumberOfCalls = new Hashtable();
        var qm = new Queue<string[]>();
        var modelNumberOfCalls = new Hashtable();
        var tempList = new List<string[]>();
        string[] temp;

        // Seeds the first batch with the characters already on screen. Each stored value is split
        // on '~' so that its second and third fields form the sprite lookup key.
        if (Singleton<Toolbox>.Instance.gameState.characters.Values.Count > 0)
        {
            foreach (string x in Singleton<Toolbox>.Instance.gameState.characters.Values)
                tempList.Add(x.Split('~'));
            for (var i = 0; i < tempList.Count; i++)
            {
                q.Enqueue(tempList[i]);
                // string + char + string concatenates as text, so fields hero and happy give the
                // key "hero happy". A character's sprite array lists its asset names from index 2
                // on, and each of them is counted.
                temp = (string[])_srp.spriteCreator._charSprites[tempList[i][1] + ' ' + tempList[i][2]];
                for (var j = 2; j < temp.Length; j++)
                {
                    if (assetNumberOfCalls.Contains(temp[j]))
                        assetNumberOfCalls[temp[j]] = (int)assetNumberOfCalls[temp[j]] + 1;
                    else
                        assetNumberOfCalls.Add(temp[j], 1);
                }
                var tempFullName = _srp.spriteCreator.GetFullName(tempList[i]);
                if (characterNumberOfCalls.Contains(tempFullName))
                    characterNumberOfCalls[tempFullName] = (int)characterNumberOfCalls[tempFullName] + 1;
                else
                    characterNumberOfCalls.Add(tempFullName, 1);
            }
        }
        // The list is reused for the models now on screen. A model's sprite array names a single
        // asset at index 2, so only that one is counted.
        tempList.Clear();
        if (Singleton<Toolbox>.Instance.gameState.modeles.Values.Count > 0)
        {
            foreach (string x in Singleton<Toolbox>.Instance.gameState.modeles.Values)
                tempList.Add(x.Split('~'));
            for (var i = 0; i < tempList.Count; i++)
            {
                qm.Enqueue(tempList[i]);
                temp = (string[])_srp.spriteCreator._modSprites[tempList[i][1] + ' ' + tempList[i][2]];
                if (assetNumberOfCalls.Contains(temp[2]))
                    assetNumberOfCalls[temp[2]] = (int)assetNumberOfCalls[temp[2]] + 1;
                else
                    assetNumberOfCalls.Add(temp[2], 1);
                var tempFullName = _srp.spriteCreator.GetFullName(tempList[i]);
                if (modelNumberOfCalls.Contains(tempFullName))
                    modelNumberOfCalls[tempFullName] = (int)modelNumberOfCalls[tempFullName] + 1;
                else
                    modelNumberOfCalls.Add(tempFullName, 1);
            }
        }


        for (var i = line; i < Singleton<Toolbox>.Instance.trueLength; i++)
        {
            // Skips the unchosen remainder of a menu. The jump target itself is then processed in
            // this same pass, because the for-loop increment is not applied to it.
            if (i == breakIndex)
            {
                i = gotoIndex + 1;
                gotoIndex = 0;
                breakIndex = 0;
            }
            // Dispatches on the command word; commands with no case here are passed over.
            switch (_srp.scenarioParser.scenario[i][0])
            {
                case "show":
                    // A tag is checked as a character first and only then as a model; a show whose
                    // tag is neither adds nothing.
                    if (_srp.spriteCreator.CharacterTagExist(_srp.scenarioParser.scenario[i][1]))
                    {
                        q.Enqueue(_srp.scenarioParser.scenario[i]);
                        temp = (string[])_srp.spriteCreator._charSprites[_srp.scenarioParser.scenario[i][1] + ' ' + _srp.scenarioParser.scenario[i][2]];
                        for (var j = 2; j < temp.Length; j++)
                        {
                            if (assetNumberOfCalls.Contains(temp[j]))
                                assetNumberOfCalls[temp[j]] = (int)assetNumberOfCalls[temp[j]] + 1;
                            else
                                assetNumberOfCalls.Add(temp[j], 1);
                        }
                        var tempFullName = _srp.spriteCreator.GetFullName(_srp.scenarioParser.scenario[i]);
                        if (characterNumberOfCalls.Contains(tempFullName))
                            characterNumberOfCalls[tempFullName] = (int)characterNumberOfCalls[tempFullName] + 1;
                        else
                            characterNumberOfCalls.Add(tempFullName, 1);
                    }
                    else if (_srp.spriteCreator.ModelTagExist(_srp.scenarioParser.scenario[i][1]))
                    {
                        qm.Enqueue(_srp.scenarioParser.scenario[i]);
                        temp = (string[])_srp.spriteCreator._modSprites[_srp.scenarioParser.scenario[i][1] + ' ' + _srp.scenarioParser.scenario[i][2]];
                        if (assetNumberOfCalls.Contains(temp[2]))
                            assetNumberOfCalls[temp[2]] = (int)assetNumberOfCalls[temp[2]] + 1;
                        else
                            assetNumberOfCalls.Add(temp[2], 1);
                        var tempFullName = _srp.spriteCreator.GetFullName(_srp.scenarioParser.scenario[i]);
                        if (modelNumberOfCalls.Contains(tempFullName))
                            modelNumberOfCalls[tempFullName] = (int)modelNumberOfCalls[tempFullName] + 1;
                        else
                            modelNumberOfCalls.Add(tempFullName, 1);
                    }
                    break;
                case "scene":
                    var count = 1;
                    // A scene line with fewer than four words pulls in the run of show lines right
                    // after it, so they join the batch that loads with the background. With two
                    // shows, count ends at 3, and `i += count - 1` below moves `i` onto the second
                    // show so that the loop's increment lands on the line after it.
                    if (_srp.scenarioParser.scenario[i].Length < 4)
                    {
                        while (_srp.scenarioParser.scenario[i + count][0] == "show")
                        {
                            if (_srp.spriteCreator.CharacterTagExist(_srp.scenarioParser.scenario[i + count][1]))
                            {
                                q.Enqueue(_srp.scenarioParser.scenario[i + count]);
                                temp = (string[])_srp.spriteCreator._charSprites[_srp.scenarioParser.scenario[i + count][1] + ' ' + _srp.scenarioParser.scenario[i + count][2]];
                                for (var j = 2; j < temp.Length; j++)
                                {
                                    if (assetNumberOfCalls.Contains(temp[j]))
                                        assetNumberOfCalls[temp[j]] = (int)assetNumberOfCalls[temp[j]] + 1;
                                    else
                                        assetNumberOfCalls.Add(temp[j], 1);
                                }
                                var tempFullName = _srp.spriteCreator.GetFullName(_srp.scenarioParser.scenario[i + count]);
                                if (characterNumberOfCalls.Contains(tempFullName))
                                    characterNumberOfCalls[tempFullName] = (int)characterNumberOfCalls[tempFullName] + 1;
                                else
                                    characterNumberOfCalls.Add(tempFullName, 1);
                            }
                            else if (_srp.spriteCreator.ModelTagExist(_srp.scenarioParser.scenario[i + count][1]))
                            {
                                qm.Enqueue(_srp.scenarioParser.scenario[i + count]);
                                temp = (string[])_srp.spriteCreator._modSprites[_srp.scenarioParser.scenario[i + count][1] + ' ' + _srp.scenarioParser.scenario[i + count][2]];
                                if (assetNumberOfCalls.Contains(temp[2]))
                                    assetNumberOfCalls[temp[2]] = (int)assetNumberOfCalls[temp[2]] + 1;
                                else
                                    assetNumberOfCalls.Add(temp[2], 1);
                                var tempFullName = _srp.spriteCreator.GetFullName(_srp.scenarioParser.scenario[i + count]);
                                if (modelNumberOfCalls.Contains(tempFullName))
                                    modelNumberOfCalls[tempFullName] = (int)modelNumberOfCalls[tempFullName] + 1;
                                else
                                    modelNumberOfCalls.Add(tempFullName, 1);
                            }
                            count++;
                            _isclear = false;
                        }
                    }
                    // Restarts preloading with everything gathered so far, then holds the
                    // predictor until the background finishes loading.
                    if (_preloadSprites != null) StopCoroutine(_preloadSprites);
                    _preloadSprites = StartCoroutine(PreloadSprites(q, qm, assetNumberOfCalls, characterNumberOfCalls, modelNumberOfCalls));
                    yield return StartCoroutine(_srp.backgroundController.LoadTempBackground(_srp.scenarioParser.scenario[i]));
                    // PreloadSprites holds these same queue objects, so clearing them also drops
                    // any entries it has not dequeued yet.
                    q.Clear();
                    qm.Clear();
                    // From here on the counters are the asset pool's own hashtables. Later
                    // increments therefore add straight onto the counts the pool already holds,
                    // instead of starting fresh tables.
                    assetNumberOfCalls = _srp.assetPool._assetsNumberOfCalls;
                    characterNumberOfCalls = _srp.assetPool._charactersNumberOfCalls;
                    modelNumberOfCalls = _srp.assetPool._modelsNumberOfCalls;
                    _isclear = true;
                    i += count - 1;
                    break;
                // Menus dispatch the current batch and wait one frame; only the branch of the last
                // recorded choice is followed afterwards.
                case "menu:":
                    if (_preloadSprites != null) StopCoroutine(_preloadSprites);
                    _preloadSprites = StartCoroutine(PreloadSprites(q, qm, assetNumberOfCalls, characterNumberOfCalls, modelNumberOfCalls));
                    yield return null;
                    q.Clear();
                    qm.Clear();
                    assetNumberOfCalls = _srp.assetPool._assetsNumberOfCalls;
                    characterNumberOfCalls = _srp.assetPool._charactersNumberOfCalls;
                    modelNumberOfCalls = _srp.assetPool._modelsNumberOfCalls;
                    var menuIndex = i;
                    int counter = 0;
                    int casebracescount = 0;
                    do
                    {
                        menuIndex++;
                        if (_srp.scenarioParser.scenario[menuIndex][0] == "{")
                            casebracescount++;
                        else if (_srp.scenarioParser.scenario[menuIndex][0] == "}")
                            casebracescount--;
                        else if (_srp.scenarioParser.scenario[menuIndex][_srp.scenarioParser.scenario[menuIndex].Length - 1].Length - 2 >= 0)
                            if (_srp.scenarioParser.scenario[menuIndex][_srp.scenarioParser.scenario[menuIndex].Length - 1].Substring(_srp.scenarioParser.scenario[menuIndex][_srp.scenarioParser.scenario[menuIndex].Length - 1].Length - 2) == "\":")
                            {
                                counter++;
                                // The last element of `_choices` is the selection used; numbering
                                // is 1-based, matching `counter`.
                                if (counter == Singleton<Toolbox>.Instance.gameState._choices[Singleton<Toolbox>.Instance.gameState._choices.Count - 1])
                                    i = menuIndex;
                                else if (counter == Singleton<Toolbox>.Instance.gameState._choices[Singleton<Toolbox>.Instance.gameState._choices.Count - 1] + 1)
                                    breakIndex = menuIndex;
                            }
                    }
                    while (casebracescount != 0);
                    gotoIndex = menuIndex;
                    break;
                case "if":
                    var whileIndex = i;
                    // Everything after the word "if" is passed to BoolMuth as the condition.
                    var words = new string[_srp.scenarioParser.scenario[whileIndex].Length - 1];
                    Array.Copy(_srp.scenarioParser.scenario[whileIndex], 1, words, 0, _srp.scenarioParser.scenario[whileIndex].Length - 1);
                    bool result = BoolMuth(words);
                    _preloadIfs.Enqueue(result);
                    // On a false condition the braced block is skipped, so the line after the if
                    // must be "{". If an else follows the closing brace, `i` stops on the else
                    // line, so the increment enters the else body without hitting the else case.
                    if (!result)
                    {
                        var ignorebracescount = 0;
                        do
                        {
                            whileIndex++;
                            if (_srp.scenarioParser.scenario[whileIndex][0] == "{")
                                ignorebracescount++;
                            else if (_srp.scenarioParser.scenario[whileIndex][0] == "}")
                                ignorebracescount--;
                        }
                        while (ignorebracescount != 0);
                        // When the condition is true, `i` stays on the if line and the walk enters
                        // the block.
                        if (_srp.scenarioParser.scenario[whileIndex + 1][0] == "else")
                            whileIndex++;
                    }
                    i = whileIndex;
                    break;
                case "else":
                    // This case is only reached after a taken if branch, so the else block is
                    // skipped entirely.
                    var elseIndex = i;
                    var elsebracescount = 0;
                    do
                    {
                        elseIndex++;
                        if (_srp.scenarioParser.scenario[elseIndex][0] == "{")
                            elsebracescount++;
                        else if (_srp.scenarioParser.scenario[elseIndex][0] == "}")
                            elsebracescount--;
                    }
                    while (elsebracescount != 0);
                    i = elseIndex;
                    break;
                case "$":
                    words = _srp.scenarioParser.scenario[i];
                    // new_chapter dispatches a batch; any other `$` line is an assignment.
                    if (words[1] == "new_chapter")
                    {
                        if (_preloadSprites != null) StopCoroutine(_preloadSprites);
                        _preloadSprites = StartCoroutine(PreloadSprites(q, qm, assetNumberOfCalls, characterNumberOfCalls, modelNumberOfCalls));
                        yield return null;
                    }
                    else
                    {
                        // The type is found by trial through FormatException. `$ flag = 1`
                        // converts 1 in SetIntVar but throws because flag is no int variable;
                        // Convert.ToBoolean("1") then throws, so it ends in SetStringVar.
                        // SetIntVar returns without throwing for lines of four words or fewer and
                        // for pause, so those lines reach neither fallback.
                        try
                        {
                            SetIntVar(words);
                        }
                        catch (System.FormatException)
                        {
                            try
                            {
                                SetBoolVar(words);
                            }
                            catch (System.FormatException)
                            {
                                SetStringVar(words);
                            }
                        }
                    }
                    break;
                case "jump":
                    // The label name has its trailing ':' removed before the lookup. The loop's
                    // increment then moves one line past the stored index.
                    i = (int)Singleton<Toolbox>.Instance._labeles[_srp.scenarioParser.scenario[i][1].TrimEnd(':')];
                    break;
                case "effect":
                    break;
            }
        }
    }

    /// <summary>
    /// Registers the three count tables with the pool first, then loads every queued character and
    /// then every model. It waits each frame until the pool reports a free slot and lets each
    /// LoadAsset finish before starting the next. The final argument is false for characters and
    /// true for models.
    /// </summary>
    private IEnumerator PreloadSprites(Queue<string[]> q, Queue<string[]> qm, Hashtable assetsNumberOfCalls, Hashtable charactersNumberOfCalls, Hashtable modelNumberOfCalls)
    {
        _srp.assetPool.SetNumberOfCalls(assetsNumberOfCalls, charactersNumberOfCalls, modelNumberOfCalls);
        string[] temp;
        string name;
        while (q.Count > 0)
        {
            while (!_srp.assetPool.hasEmptySlot)
                yield return null;
            temp = q.Dequeue();
            name = _srp.spriteCreator.GetFullName(temp);
            yield return StartCoroutine(_srp.assetPool.LoadAsset(name, (string[])_srp.spriteCreator._charSprites[temp[1] + ' ' + temp[2]], false));
            canPreload = true;
        }

        while (qm.Count > 0)
        {
            while (!_srp.assetPool.hasEmptySlot)
                yield return null;
            temp = qm.Dequeue();
            name = _srp.spriteCreator.GetFullName(temp);
            yield return StartCoroutine(_srp.assetPool.LoadAsset(name, (string[])_srp.spriteCreator._modSprites[temp[1] + ' ' + temp[2]], true));
            canPreload = true;
        }
    }

    /// <summary>
    /// Compares two operands that may each be an int variable, a string variable or a literal. If
    /// both resolve to integers it compares them as numbers, using the newest `_preloadInt` value
    /// of a variable over the Toolbox one. Otherwise it compares them as strings and supports only
    /// `==` and `!=`. An unknown operator yields false.
    /// </summary>
    public bool Compare(string leftOperand, string operation, string rightOperand)
    {
        int ileftId = -1;
        int irightId = -1;
        bool canConvertLeft = true;
        bool canConvertRight = true;
        for (var i = 0; i < Singleton<Toolbox>.Instance._intVar.Length; i++)
        {
            if (leftOperand == Singleton<Toolbox>.Instance._intVar[i].name)
                ileftId = i;
            if (rightOperand == Singleton<Toolbox>.Instance._intVar[i].name)
                irightId = i;
        }
        // The string-variable scan runs after the int scan, so a name in both arrays ends up
        // treated as a string.
        for (var i = 0; i < Singleton<Toolbox>.Instance._strVar.Length; i++)
        {
            if (leftOperand == Singleton<Toolbox>.Instance._strVar[i].name)
            {
                canConvertLeft = false;
                ileftId = i;
            }
            if (rightOperand == Singleton<Toolbox>.Instance._strVar[i].name)
            {
                canConvertRight = false;
                irightId = i;
            }
        }
        // A literal that does not parse as an int forces the string comparison, so `mood == angry`
        // compares the text values.
        if (ileftId == -1)
            try
            {
                Convert.ToInt32(leftOperand);
            }
            catch (System.FormatException)
            {
                canConvertLeft = false;
            }
        if (irightId == -1)
            try
            {
                Convert.ToInt32(rightOperand);
            }
            catch (System.FormatException)
            {
                canConvertRight = false;
            }
        if (canConvertLeft && canConvertRight)
        {
            int left;
            int right;
            if (ileftId != -1)
            {
                left = Singleton<Toolbox>.Instance._intVar[ileftId].value;
                // The newest shadow assignment overrides the stored value, so after a simulated `$
                // score = 12` the expression `score >= 10` is true even if Toolbox still holds 3.
                for (var i = _preloadInt.Count - 1; i >= 0; i--)
                {
                    if (leftOperand == _preloadInt[i].name)
                    {
                        left = _preloadInt[i].value;
                        break;
                    }
                }
            }
            else
                left = Convert.ToInt32(leftOperand);
            if (irightId != -1)
            {
                right = Singleton<Toolbox>.Instance._intVar[irightId].value;
                for (var i = _preloadInt.Count - 1; i >= 0; i--)
                {
                    if (rightOperand == _preloadInt[i].name)
                    {
                        right = _preloadInt[i].value;
                        break;
                    }
                }
            }
            else
                right = Convert.ToInt32(rightOperand);
            switch (operation)
            {
                case "==":
                    return left == right;
                case ">":
                    return left > right;
                case "<":
                    return left < right;
                case ">=":
                    return left >= right;
                case "<=":
                    return left <= right;
                case "!=":
                    return left != right;
                default:
                    return false;
            }
        }
        string leftString;
        if (ileftId != -1)
            leftString = Singleton<Toolbox>.Instance._strVar[ileftId].value;
        else
            leftString = leftOperand;
        string rightString;
        if (irightId != -1)
            rightString = Singleton<Toolbox>.Instance._strVar[irightId].value;
        else
            rightString = rightOperand;
        switch (operation)
        {
            case "==":
                return leftString == rightString;
            case "!=":
                return leftString != rightString;
        }
        return false;
    }

    /// <summary>
    /// Simulates an int assignment and appends the result to `_preloadInt`. Word positions are: 1
    /// target, 2 operator (=, += or -=), 3 operand, and, in the longer form, 4 + or - and 5 a
    /// second operand, as in `$ x = a + b`. Each operand is a variable or an int literal. It throws
    /// FormatException when the target is not a known int variable or when an operand literal does
    /// not parse.
    /// </summary>
    public void SetIntVar(string[] words)
    {
        if (words.Length > 3 && words[1] != "pause")
        {
            var minLength = 2;
            // More than five words selects the two-operand form, which uses `words[4]` and ignores
            // `words[2]`.
            if (words.Length > 4)
                minLength = 3;
            var preloadIntId = -1;
            bool secondOpearandIsVariable = false;
            bool thirdOpearandIsVariable = false;
            SetHelper.StringInt intVarMain = new SetHelper.StringInt();
            SetHelper.StringInt intVarSecond = new SetHelper.StringInt();
            SetHelper.StringInt intVarThird = new SetHelper.StringInt();
            // Current values come from the newest shadow entry, otherwise from Toolbox. With x at
            // 3 in Toolbox and a shadow entry x = 7, `$ x += 2` appends x = 9.
            for (var i = 0; i < Singleton<Toolbox>.Instance._intVar.Length; i++)
            {
                if (words[1] == Singleton<Toolbox>.Instance._intVar[i].name)
                {
                    intVarMain = Singleton<Toolbox>.Instance._intVar[i];
                    preloadIntId = i;
                    for (var j = _preloadInt.Count - 1; j >= 0; j--)
                    {
                        if (intVarMain.name == _preloadInt[j].name)
                        {
                            intVarMain.value = _preloadInt[j].value;
                            break;
                        }
                    }

                }
                if (words[3] == Singleton<Toolbox>.Instance._intVar[i].name)
                {
                    intVarSecond = Singleton<Toolbox>.Instance._intVar[i];
                    secondOpearandIsVariable = true;
                    for (var j = _preloadInt.Count - 1; j >= 0; j--)
                    {
                        if(intVarSecond.name == _preloadInt[j].name)
                        {
                            intVarSecond.value = _preloadInt[j].value;
                            break;
                        }
                    }
                }
                if (minLength == 3 && words[5] == Singleton<Toolbox>.Instance._intVar[i].name)
                {
                    intVarThird = Singleton<Toolbox>.Instance._intVar[i];
                    thirdOpearandIsVariable = true;
                    for (var j = _preloadInt.Count - 1; j >= 0; j--)
                    {
                        if (intVarThird.name == _preloadInt[j].name)
                        {
                            intVarThird.value = _preloadInt[j].value;
                            break;
                        }
                    }
                }
            }
            // Convert.ToInt32 runs before the target check, so a non-numeric literal throws here
            // even when the target is an int.
            if (!secondOpearandIsVariable)
            {
                intVarSecond.name = "int";
                intVarSecond.value = Convert.ToInt32(words[3]);
            }
            if (!thirdOpearandIsVariable && minLength == 3)
            {
                intVarThird.name = "int";
                intVarThird.value = Convert.ToInt32(words[5]);
            }

            // An operator with no case leaves the target's value as read, and that value is still
            // appended below.
            switch (minLength)
            {
                case 2:
                    switch (words[2])
                    {
                        case "=":
                            intVarMain.value = intVarSecond.value;
                            break;
                        case "+=":
                            intVarMain.value += intVarSecond.value;
                            break;
                        case "-=":
                            intVarMain.value -= intVarSecond.value;
                            break;
                    }
                    break;

                case 3:
                    switch (words[4])
                    {
                        case "+":
                            intVarMain.value = intVarSecond.value + intVarThird.value;
                            break;
                        case "-":
                            intVarMain.value = intVarSecond.value - intVarThird.value;
                            break;
                    }
                    break;
            }
            if (preloadIntId >= 0)
            {
                Debug.Log(intVarMain.name + " " + intVarMain.value);
                _preloadInt.Add(intVarMain);
            }
            else
                throw new FormatException(words[1]);
        }
    }

    /// <summary>
    /// Evaluates a word list of bool-variable names and three-word comparisons joined by
    /// "and"/"or", each term optionally preceded by "not". "and" binds tighter than "or".
    /// </summary>
    public bool BoolMuth(string[] words)
    {
        var result = false;
        var andcount = 0;
        var orcount = 0;
        var wordscount = 0;
        var not = false;
        var boolresult = new List<bool>();
        var andindex = new List<int>();
        for (var i = 0; i < words.Length; i++)
        {
            // wordscount counts the words of the current term before the connective or last word.
            // A count of 0 or 1 means the term is one name, and 2 means a comparison that starts
            // at `i - wordscount`. For `x == 5` as the final term, wordscount is 2 at "5", so
            // Compare receives "x", "==" and "5".
            if (words[i] == "not")
                not = true;
            else if (words[i] == "and" || words[i] == "or" || i == words.Length - 1)
            {
                bool preloadnotempty = false;
                if (wordscount <= 1)
                {
                    // A bool term reads the newest `_preloadBool` entry before the Toolbox value.
                    // A name found in neither list adds no term.
                    for (var j = _preloadBool.Count - 1; j >= 0; j--)
                    {
                        if (words[i - wordscount] == _preloadBool[j].name)
                        {
                            boolresult.Add(_preloadBool[j].value);
                            preloadnotempty = true;
                            break;
                        }
                    }
                    if (!preloadnotempty)
                        for (var j = 0; j < Singleton<Toolbox>.Instance._boolVar.Length; j++)
                        {
                            if (words[i - wordscount] == Singleton<Toolbox>.Instance._boolVar[j].name)
                            {
                                boolresult.Add(Singleton<Toolbox>.Instance._boolVar[j].value);
                                break;
                            }
                        }
                }
                else
                {
                    boolresult.Add(Compare(words[i - wordscount], words[i + 1 - wordscount], words[i + 2 - wordscount]));
                }

                if (not)
                {
                    not = false;
                    boolresult[boolresult.Count - 1] = !boolresult[boolresult.Count - 1];
                }

                // andindex stores the position of the term to the right of each "and", counted as
                // the connectives seen so far.
                if (words[i] == "and")
                {
                    andcount++;
                    andindex.Add(andcount + orcount);
                }
                if (words[i] == "or")
                {
                    orcount++;
                }
                wordscount = 0;
            }
            else
                wordscount++;
        }
        // Folds each "and" pair into its right term and drops the left one. Subtracting `i` makes
        // up for the terms already removed. For `a or b and c`, the terms [a, b, c] with andindex
        // [2] become [a, b && c].
        for (var i = 0; i < andcount; i++)
        {
            boolresult[andindex[i] - i] = boolresult[andindex[i] - 1 - i] && boolresult[andindex[i] - i];
            boolresult.RemoveAt(andindex[i] - 1 - i);
        }
        // What remains is OR-ed: the result is true if any term is true.
        result = boolresult[0];
        for (var i = 0; i < boolresult.Count; i++)
        {
            if (boolresult[i])
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Appends a simulated bool assignment to `_preloadBool`. With fewer than five words,
    /// `words[3]` is either a bool variable, read from its newest shadow value, or a literal for
    /// Convert.ToBoolean, which throws FormatException on anything but true or false. Longer lines
    /// evaluate everything from index 3 with BoolMuth. The target name is not checked against the
    /// Toolbox bool variables.
    /// </summary>
    public void SetBoolVar(string[] words)
    {
        SetHelper.StringBool boolVar = new SetHelper.StringBool();
        bool isVariable = false;
        bool op = false;
        boolVar.name = words[1];
        if (words.Length < 5)
        {
            for (var i = 0; i < Singleton<Toolbox>.Instance._boolVar.Length; i++)
            {
                if (words[3] == Singleton<Toolbox>.Instance._boolVar[i].name)
                {
                    op = Singleton<Toolbox>.Instance._boolVar[i].value;
                    isVariable = true;
                    for (var j = _preloadBool.Count - 1; j >= 0; j--)
                    {
                        if (words[3] == _preloadBool[j].name)
                        {
                            op = _preloadBool[j].value;
                            break;
                        }
                    }
                    break;
                }
            }
            if (isVariable)
                boolVar.value = op;
            else
                boolVar.value = Convert.ToBoolean(words[3]);
        }
        else
        {
            var words3 = new string[words.Length - 3];
            Array.Copy(words, 3, words3, 0, words.Length - 3);
            boolVar.value = BoolMuth(words3);
        }
        _preloadBool.Add(boolVar);
    }

    /// <summary>
    /// Records a string assignment only when the target is a known string variable; other names are
    /// ignored. Words from index 3 are joined with no separator, so `$ title = Dark Night` stores
    /// "DarkNight".
    /// </summary>
    public void SetStringVar(string[] words)
    {
        SetHelper.StringString stringVar = new SetHelper.StringString();
        int preloadStringId = -1;
        stringVar.name = words[1];
        for (var i = 0; i < Singleton<Toolbox>.Instance._strVar.Length; i++)
        {
            if (stringVar.name == Singleton<Toolbox>.Instance._strVar[i].name)
                preloadStringId = i;
        }
        if (preloadStringId >= 0)
        {
            stringVar.value = String.Empty;
            for (var i = 3; i < words.Length; i++)
            {
                stringVar.value += words[i];
            }
            _preloadString.Add(stringVar);
        }
    }

    /// <summary>
    /// Returns the newest shadow value for a known bool variable, otherwise its Toolbox value. The
    /// shadow list is consulted only for names found in Toolbox, and unknown names give false.
    /// </summary>
    public bool GetBoolVar(string name)
    {
        var result = false;
        for (var i = 0; i < Singleton<Toolbox>.Instance._boolVar.Length; i++)
        {
            if (name == Singleton<Toolbox>.Instance._boolVar[i].name)
            {
                result = Singleton<Toolbox>.Instance._boolVar[i].value;
                for (var j = _preloadBool.Count - 1; j >= 0; j--)
                {
                    if (name == _preloadBool[j].name)
                    {
                        result = _preloadBool[j].value;
                        break;
                    }
                }
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Works like GetBoolVar for strings; unknown names give an empty string.
    /// </summary>
    public string GetStringVar(string name)
    {
        var result = String.Empty;
        for (var i = 0; i < Singleton<Toolbox>.Instance._strVar.Length; i++)
        {
            if (name == Singleton<Toolbox>.Instance._strVar[i].name)
            {
                result = Singleton<Toolbox>.Instance._strVar[i].value;
                for (var j = _preloadString.Count - 1; j >= 0; j--)
                {
                    if (name == _preloadString[j].name)
                    {
                        result = _preloadString[j].value;
                        break;
                    }
                }
                break;
            }
        }
        return result;
    }
}
