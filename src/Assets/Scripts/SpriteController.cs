/*
 * Shows and hides character sprites and live model images in pooled slots for scripted lines. Show
 * and Hide read lists of word arrays, collect the slot indices to show or hide for the sprite and
 * model pools, and update the game state. They then hand those lists to ApplyEffect, which looks
 * up the effect by name and dispatches to a group dissolve, slide, fade, punch, shake or live
 * model emotion swap. ImageDissolve does the per-slot alpha fade, and on a full hide it resets the
 * slot's pools, textures and name. _showedSprites and _showedModels are shared across calls, and
 * waitingForProcess is raised while group effects run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;
using static SetHelper;
using System.Collections.Generic;

public class SpriteController : MonoBehaviour
{
    /// <summary>
    /// Every pool and controller this class uses is reached through this reference, which is set in
    /// Awake.
    /// </summary>
    private ScriptReferencesPool _srp;
    /// <summary>
    /// Maps a tag, the first space-separated word of a sprite slot's name, to that slot's full
    /// name. ImageDissolve adds the entry when a show finishes and removes it on a full hide unless
    /// changeEmotion is set. Show reads it to find the slot that already holds a tag.
    /// </summary>
    private Hashtable _showedSprites;
    /// <summary>
    /// Same mapping as _showedSprites, but for model image slots in modelRendererImagePool.
    /// </summary>
    private Hashtable _showedModels;

    private void Awake()
    {
        // GameObject.Find returns null when no object has this name, and the GetComponent call
        // would then throw.
        _srp = GameObject.Find("_GameController").GetComponent<ScriptReferencesPool>();
    }

    private void Start()
    {
        // The pool lengths are only an initial capacity, and the tables grow past them. This reads
        // _srp, so it relies on Awake having run first, which Unity does before any Start.
        _showedSprites = new Hashtable(_srp.spriteCreator.spriteRendererPool.Length);
        _showedModels = new Hashtable(_srp.spriteCreator.modelRendererPool.Length);
    }

    public IEnumerator Show(List<string[]> toShow, bool instant = false)
    {
        // These four lists are shared by every command in one call. A "with" command therefore
        // applies its effect to all slots gathered by the earlier commands, and ApplyEffect may
        // remove entries from them.
        List<int> toShowSlots = new List<int>();
        List<int> toHideSlots = new List<int>();
        List<int> toShowSlotsModel = new List<int>();
        List<int> toHideSlotsModel = new List<int>();
        // Stays true unless some "with" ran. In that case the "none" effect at the end shows and
        // hides everything gathered with zero time.
        bool withoutEffects = true;

        foreach (string[] words in toShow)
        {
            switch (words[0])
            {
                case "show":
                    // A tag is tested against both the character and model tables. If both match,
                    // the character branches win because each pair below is if/else if. If neither
                    // matches, fullName stays "null" and no state changes, but the "with" scan
                    // further down still runs.
                    bool character = _srp.spriteCreator.CharacterTagExist(words[1]);
                    bool model = _srp.spriteCreator.ModelTagExist(words[1]);

                    //Формируем полное имя спрайта, если в реплике был показан персонаж или модель
                    string fullName = "null";
                    if (character || model)
                    {
                        // The asset key is built from the whole command. The same key is used to
                        // check assetPool and to read the slot from characterPool or modelPool.
                        fullName = _srp.spriteCreator.GetFullName(words);
                    }

                    if (character)
                    {
                        //Если уже был показан персонаж, то запоминаем его слот, для скрытия при экранных эффектах
                        if (_showedSprites != null && words[1] != "chi" 
                            && _showedSprites.Contains(words[1]))
                        {
                            for (int i = 0; i < _srp.spriteCreator.spriteRendererPool.Length; ++i)
                            {
                                // Only the first slot whose name matches exactly is queued.
                                if (_srp.spriteCreator.spriteRendererPool[i].name == (string) _showedSprites[words[1]])
                                {
                                    toHideSlots.Add(i);
                                    Singleton<Toolbox>.Instance.gameState.characters.Remove(words[1]);
                                    break;
                                }
                            }
                        }
                    }
                    else if (model)
                    {
                        //Если уже была показа модель, то запоминаем ее слот, для скрытия при экранных эффектах
                        if (_showedModels != null && _showedModels.Contains(words[1]))
                        {
                            for (int i = 0; i < _srp.spriteCreator.modelRendererImagePool.Length; ++i)
                            {
                                // Model slots are matched by the names of the RawImage pool, not
                                // the CharacterRenderer pool.
                                if (_srp.spriteCreator.modelRendererImagePool[i].name == (string)_showedModels[words[1]])
                                {
                                    toHideSlotsModel.Add(i);
                                    Singleton<Toolbox>.Instance.gameState.modeles.Remove(words[1]);
                                    break;
                                }
                            }
                        }

                    }

                    if (character)
                    {
                        // The whole command is stored as the tag's state, joined with "~". For
                        // example, {"show","x","a","with","b"} is stored as "show~x~a~with~b", and
                        // the "with" block below rewrites it.
                        Singleton<Toolbox>.Instance.gameState.characters.Add(words[1], string.Join("~", words));

                        // The sprite is only created when its asset is already in assetPool.
                        // Otherwise the tag gets no slot to show, although its state entry was
                        // added above.
                        if (_srp.assetPool.Contains(fullName))
                        {
                            // The creation coroutine is awaited so characterPool holds the slot
                            // index for fullName before the cast reads it.
                            yield return StartCoroutine(_srp.spriteCreator.AddCharacterSprite(words));
                            toShowSlots.Add((int) _srp.spriteCreator.characterPool[fullName]);
                        }
                        else
                        {
                            Debug.LogWarning("There is no '" + fullName + "' in AssetPool");
                        }
                        
                    }
                    else if (model)
                    {
                        Singleton<Toolbox>.Instance.gameState.modeles.Add(words[1], string.Join("~", words));
                        if (_srp.assetPool.Contains(fullName))
                        {
                            // Models are created through the same AddCharacterSprite call, and
                            // their slot index is read from modelPool.
                            yield return StartCoroutine(_srp.spriteCreator.AddCharacterSprite(words));
                            toShowSlotsModel.Add((int)_srp.spriteCreator.modelPool[fullName]);
                        }
                        else
                        {
                            Debug.LogWarning("There is no '" + fullName + "' in AssetPool");
                        }
                    }

                    // Scans for the first "with" after the tag. The word after it names the effect
                    // to run on everything gathered so far.
                    for (int i = 1; i < words.Length; ++i)
                    {
                        if (words[i] == "with")
                        {
                            // Copies all words but the last two, so the stored state drops "with"
                            // and the effect name when they end the command. For example,
                            // "show~x~a~with~b" becomes "show~x~a".
                            string[] tempArr = new string[words.Length - 2];
                            System.Array.Copy(words, tempArr, words.Length - 2);

                            if (character)
                            {
                                Singleton<Toolbox>.Instance.gameState.characters[words[1]] = string.Join("~", tempArr);
                            }
                            else if (model)
                            {
                                Singleton<Toolbox>.Instance.gameState.modeles[words[1]] = string.Join("~", tempArr);
                            }


                            // When instant is true the effect is started but not awaited, so Show
                            // moves on at once.
                            if (!instant)
                            {
                                yield return StartCoroutine(ApplyEffect(words[i + 1], toShowSlots, toHideSlots, toShowSlotsModel, toHideSlotsModel));
                            }
                            else
                            {
                                StartCoroutine(ApplyEffect(words[i + 1], toShowSlots, toHideSlots, toShowSlotsModel, toHideSlotsModel));
                            }
                            withoutEffects = false;
                            // Only the first "with" in a command is used.
                            break;
                        }
                    }
                    break;
                // A standalone "with" line applies its effect to every slot collected by the
                // preceding show commands.
                case "with":
                    if (!instant)
                    {
                        yield return StartCoroutine(ApplyEffect(words[1], toShowSlots, toHideSlots, toShowSlotsModel, toHideSlotsModel));
                    }
                    else
                        StartCoroutine(ApplyEffect(words[1], toShowSlots, toHideSlots, toShowSlotsModel, toHideSlotsModel));
                    withoutEffects = false;
                    break;
            }
        }
        // Without any effect, the collected slots still get shown and hidden, through the
        // zero-time "none" effect.
        if (withoutEffects)
        {
            if (!instant)
            {
                yield return StartCoroutine(ApplyEffect("none", toShowSlots, toHideSlots, toShowSlotsModel, toHideSlotsModel));
            }
            else
            {
                StartCoroutine(ApplyEffect("none", toShowSlots, toHideSlots, toShowSlotsModel, toHideSlotsModel));
            }
        }
    }

    //Скрывает все спрайты за время time
    public IEnumerator HideAll(float time = 0)
    {
        // Every sprite and model slot is faded out in parallel, whether or not it is visible. Each
        // full hide resets that slot's pools and name.
        for (int i = 0; i < _srp.spriteCreator.spriteRendererPool.Length; ++i)
        {
            StartCoroutine(ImageDissolve(time, i, false));
        }

        for (int i = 0; i < _srp.spriteCreator.modelRendererImagePool.Length; ++i)
        {
            StartCoroutine(ImageDissolve(time, i, false, false, false, true));
        }

        // Waiting the fade duration lets the fades run before the state and pools are cleared
        // below.
        yield return new WaitForSeconds(time);
        Singleton<Toolbox>.Instance.gameState.characters.Clear();
        Singleton<Toolbox>.Instance.gameState.modeles.Clear();
        _srp.spriteCreator.ClearCreated();
        _srp.scenarioPreloader.ResetSpritePools();
    }

    //Скрывает спрайты, переданные в toHide
    public IEnumerator Hide(List<string[]> toHide)
    {
        // Unlike Show, Hide has no instant mode, so every effect here is awaited.
        List<int> toHideSlots = new List<int>();
        List<int> toHideSlotsModel = new List<int>();
        bool withoutEffects = true;

        foreach (string[] words in toHide)
        {
            switch (words[0])
            {
                case "hide":
                    if (_srp.spriteCreator.CharacterTagExist(words[1]))
                    {
                        for (int i = 0; i < _srp.spriteCreator.spriteRendererPool.Length; ++i)
                        {
                            // Slots are found by the first word of the renderer name matching the
                            // tag, and only enabled renderers count. For characters the search
                            // stops at the first match, except for "chi", where every enabled
                            // matching slot is queued.
                            if (_srp.spriteCreator.spriteRendererPool[i].name.Split(' ')[0] == words[1]
                                && _srp.spriteCreator.spriteRendererPool[i].enabled == true)
                            {
                                toHideSlots.Add(i);
                                if (words[1] != "chi")
                                {
                                    break;
                                }
                            }
                        }
                        // The state entry is removed even when no enabled slot was found.
                        Singleton<Toolbox>.Instance.gameState.characters.Remove(words[1]);
                    }
                    else if (_srp.spriteCreator.ModelTagExist(words[1]))
                    {
                        // For models there is no early stop, so every enabled slot with this tag
                        // is queued.
                        for (int i = 0; i < _srp.spriteCreator.modelRendererImagePool.Length; ++i)
                        {
                            if (_srp.spriteCreator.modelRendererImagePool[i].name.Split(' ')[0] == words[1]
                                && _srp.spriteCreator.modelRendererImagePool[i].enabled == true)
                            {
                                toHideSlotsModel.Add(i);
                            }
                        }
                        Singleton<Toolbox>.Instance.gameState.modeles.Remove(words[1]);
                    }

                    for (int i = 1; i < words.Length; ++i)
                    {
                        if (words[i] == "with")
                        {
                            // Null show lists make ApplyEffect and GroupDissolve run only their
                            // hide phases.
                            yield return StartCoroutine(ApplyEffect(words[i + 1], null, toHideSlots, null, toHideSlotsModel));
                            withoutEffects = false;
                            break;
                        }
                    }
                    break;
                case "with":
                    yield return StartCoroutine(ApplyEffect(words[1], null, toHideSlots, null, toHideSlotsModel));
                    withoutEffects = false;
                    break;
            }
        }
        if (withoutEffects)
        {
            yield return StartCoroutine(ApplyEffect("none", null, toHideSlots, null, toHideSlotsModel));
        }
    }

    //Выбирает эффект, который находится в effects в Toolbox
    IEnumerator ApplyEffect(string effectName, List<int> toShow, List<int> toHide, List<int> toShowModel, List<int> toHideModel)
    {
        // GetEffect returns the effect kind in element 0 and its parameters after it, which are
        // parsed with the invariant culture. "dissolve" reads [1] as the time. "slide" reads [1]
        // to [3] as dissolve time, slide time and direction. "shake" reads [1] as the animation
        // state and [2] as the dissolve time.
        string[] effect = Singleton<Toolbox>.Instance.effects.GetEffect(effectName);
        switch (effect[0])
        {
            case "dissolve":

                // Show and hide slots with the same tag are paired here. Identical names go to
                // hideShowSameSprite, which fades the slot out and back in. Layer-texture
                // differences at the same position go to the emotion lists. Each matched pair is
                // removed from toShow and toHide so the main fade pass skips it.
                List<int> toShowEmotion = new List<int>();
                List<int> toHideEmotion = new List<int>();
                List<int> hideShowSameSprite = new List<int>();

                if (toHide != null && toShow != null)
                {
                    // Walks toShow backwards so removing entry i does not shift the entries still
                    // to visit. The inner condition i < toShow.Count ends the inner loop once a
                    // removal has shortened the list below i.
                    for (int i = toShow.Count - 1; i >= 0; --i)
                    {
                        for (int j = 0; j < toHide.Count && i < toShow.Count; ++j)
                        {
                            string[] temp1 = _srp.spriteCreator.spriteRendererPool[toShow[i]].name.Split(' ');
                            string[] temp2 = _srp.spriteCreator.spriteRendererPool[toHide[j]].name.Split(' ');
                            if (temp1[0] == temp2[0])
                            {
                                SpriteRenderer one = _srp.spriteCreator.spriteRendererPool[toShow[i]];
                                SpriteRenderer two = _srp.spriteCreator.spriteRendererPool[toHide[j]];

                                // Reading .material gives a per-renderer instance whose name has "
                                // (Instance)" appended. For Character1 only exact-name pairs
                                // count. Character2 also counts a swap when _FirstLayer differs.
                                // Other materials count a swap only when _FirstLayer matches and
                                // _SecondLayer differs.
                                switch (one.material.name)
                                {
                                    case "Character1 (Instance)":
                                        if (one.name == two.name)
                                        {
                                            hideShowSameSprite.Add(toShow[i]);
                                            toHide.Remove(toHide[j]);
                                            toShow.Remove(toShow[i]);
                                        }
                                        break;
                                    case "Character2 (Instance)":
                                        if (one.name == two.name)
                                        {
                                            hideShowSameSprite.Add(toShow[i]);
                                            toHide.Remove(toHide[j]);
                                            toShow.Remove(toShow[i]);
                                        }
                                        else if (System.Math.Floor(one.transform.position.x) == System.Math.Floor(two.transform.position.x))
                                        {
                                            if (one.transform.localPosition.z == two.transform.localPosition.z
                                                && one.material.GetTexture("_FirstLayer").name != two.material.GetTexture("_FirstLayer").name)
                                            {
                                                toShowEmotion.Add(toShow[i]);
                                                toHideEmotion.Add(toHide[j]);
                                                toHide.Remove(toHide[j]);
                                                toShow.Remove(toShow[i]);
                                            }
                                        }
                                        break;
                                    default:
                                        if (one.name == two.name)
                                        {
                                            hideShowSameSprite.Add(toShow[i]);
                                            toHide.Remove(toHide[j]);
                                            toShow.Remove(toShow[i]);
                                        }
                                        else if (System.Math.Floor(one.transform.position.x) == System.Math.Floor(two.transform.position.x))
                                        {
                                            if (one.transform.localPosition.z == two.transform.localPosition.z
                                                && one.material.GetTexture("_FirstLayer").name == two.material.GetTexture("_FirstLayer").name
                                                && one.material.GetTexture("_SecondLayer").name != two.material.GetTexture("_SecondLayer").name)
                                            {
                                                toShowEmotion.Add(toShow[i]);
                                                toHideEmotion.Add(toHide[j]);
                                                toHide.Remove(toHide[j]);
                                                toShow.Remove(toShow[i]);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }

                // These branches pass only the optional lists that got entries. GroupDissolve
                // skips a phase when its lists are null.
                if (toShowEmotion.Count == 0 && hideShowSameSprite.Count == 0)
                {
                    yield return StartCoroutine(GroupDissolve(System.Convert.ToSingle(effect[1], CultureInfo.InvariantCulture), toShow, toHide, toShowModel, toHideModel));
                }
                else if (toShowEmotion.Count != 0 && hideShowSameSprite.Count == 0)
                {
                    yield return StartCoroutine(GroupDissolve(System.Convert.ToSingle(effect[1], CultureInfo.InvariantCulture), toShow, toHide, toShowModel, toHideModel, toShowEmotion, toHideEmotion));
                }
                else if (toShowEmotion.Count == 0 && hideShowSameSprite.Count != 0)
                {
                    yield return StartCoroutine(GroupDissolve(System.Convert.ToSingle(effect[1], CultureInfo.InvariantCulture), toShow, toHide, toShowModel, toHideModel, null, null, hideShowSameSprite));
                }
                else
                {
                    yield return StartCoroutine(GroupDissolve(System.Convert.ToSingle(effect[1], CultureInfo.InvariantCulture), toShow, toHide, toShowModel, toHideModel, toShowEmotion, toHideEmotion, hideShowSameSprite));
                }
                break;

            //Эмоция на живой модели
            case "dspr":
                if (toHideModel != null && toShowModel != null)
                {
                    // Pairs hide and show model slots. A slot name is split into at least four
                    // words, and its first two words key _modSprites, whose array supplies [2] as
                    // the animation set, [3] as the hand pose and [4] as the emote. A pair matches
                    // when the animation set and name words 2 and 3 are equal.
                    for (int i = toShowModel.Count - 1; i >= 0; --i)
                    {
                        for (int j = 0; j < toHideModel.Count && i < toShowModel.Count; ++j)
                        {
                            string[] tempa2 = _srp.spriteCreator.modelRendererImagePool[toHideModel[j]].name.Split(' ');
                            string[] ar2 = _srp.spriteCreator._modSprites[tempa2[0] + ' ' + tempa2[1]] as string[];

                            string[] tempa1 = _srp.spriteCreator.modelRendererImagePool[toShowModel[i]].name.Split(' ');
                            string[] ar1 = _srp.spriteCreator._modSprites[tempa1[0] + ' ' + tempa1[1]] as string[];

                            if (ar1[2] == ar2[2] && tempa1[2] == tempa2[2] && tempa1[3] == tempa2[3])
                            {
                                Singleton<Toolbox>.Instance.gameState.modeles.Remove(ar1[0]);
                                // Rewrites the state in command form. For example, a slot named "m
                                // a p q" gives "show~m~a~q~at~p".
                                Singleton<Toolbox>.Instance.gameState.modeles.Add(tempa1[0], "show~" + tempa1[0] + "~" + tempa1[1] + "~" + tempa1[3] + "~at~" + tempa1[2]);

                                RawImage spriteRenderer = _srp.spriteCreator.modelRendererImagePool[toShowModel[i]];
                                CharacterRenderer modelRenderer = _srp.spriteCreator.modelRendererPool[toShowModel[i]];
                                _srp.spriteCreator.modelPool.Remove(toShowModel[i]);
                                // Instead of cross-fading, the still-visible hidden slot takes
                                // over the new identity. Its image gets the shown slot's asset
                                // name, while the shown slot's renderer is ended and its image
                                // renamed to the "Model (n)" placeholder.
                                _srp.spriteCreator.modelPool.Replace(_srp.spriteCreator.modelRendererImagePool[toHideModel[j]].name, _srp.spriteCreator.modelRendererImagePool[toShowModel[i]].name);
                                _showedModels.Remove(ar1[0]);
                                _showedModels.Add(ar1[0], spriteRenderer.name);

                                if (_srp.assetPool.Contains(spriteRenderer.name))
                                    _srp.assetPool.UnloadAsset(_srp.spriteCreator.modelRendererImagePool[toHideModel[j]].name);

                                modelRenderer.End();

                                _srp.spriteCreator.modelRendererImagePool[toHideModel[j]].name = spriteRenderer.name;
                                spriteRenderer.name = "Model (" + toShowModel[i] + ")";

                                LiveAnim keyanim = Singleton<Toolbox>.Instance._animations[ar1[2]];
                                string animway = null;
                                if (ar1[3] != ar2[3])
                                {
                                    // Remove(0, Length - 1) keeps only the last character of each
                                    // hand word. For example, "h1" to "h2" with ar1[0]="m" and
                                    // ar1[2]="k" gives "images/live2d/m/k/anim/ruki_1-2.mtn".
                                    animway = "images/live2d/" + ar1[0] + "/" + ar1[2] + "/anim/ruki_" + ar2[3].Remove(0, ar2[3].Length - 1) + "-" + ar1[3].Remove(0, ar1[3].Length - 1) + ".mtn";
                                }
                                
                                // The emote plays on the hidden slot's renderer, the one that
                                // stays on screen, and is awaited before the pair is dropped.
                                yield return StartCoroutine(GroupLiveAnim(keyanim.emotes[ar1[4]] as string[], animway, toHideModel[j]));

                                // Removing the handled pair keeps the "dsprmain" pass below from
                                // fading these slots.
                                toShowModel.Remove(toShowModel[i]);
                                toHideModel.Remove(toHideModel[j]);
                            }
                            
                        }
                    }
                }

                // The flag raised by GroupLiveAnim is cleared here, before the remaining slots go
                // through the "dsprmain" effect.
                _srp.variablesPool.waitingForProcess = false;

                yield return StartCoroutine(ApplyEffect("dsprmain", toShow, toHide, toShowModel, toHideModel));
            break;

            case "fade":
                // Model lists are not passed, so this effect only receives sprite slots.
                yield return StartCoroutine(_srp.backgroundController.FadeScreen(effect, toShow, toHide));
                break;
            case "slide":
                // Only the first slot of each list slides. With both lists, the slide runs from
                // the hidden slot's position to the shown one's as an emotion change. With hides
                // only, it slides out. With shows only, it slides in, which requires toHide to be
                // non-null. Any other case only logs a warning.
                if (toHide != null && toHide.Count > 0 && toShow != null && toShow.Count > 0)
                {
                    yield return StartCoroutine(ImageSlide(toHide[0], toShow[0], true, true, System.Convert.ToSingle(effect[1], CultureInfo.InvariantCulture),
                        System.Convert.ToSingle(effect[2], CultureInfo.InvariantCulture), System.Convert.ToSingle(effect[3], CultureInfo.InvariantCulture)));
                }
                else if (toHide != null && toHide.Count > 0 && (toShow == null || toShow.Count == 0))
                {
                    Debug.Log("RIGHT WAY!");
                    yield return StartCoroutine(ImageSlide(toHide[0], -1, false, false, System.Convert.ToSingle(effect[1], CultureInfo.InvariantCulture),
                        System.Convert.ToSingle(effect[2], CultureInfo.InvariantCulture), System.Convert.ToSingle(effect[3], CultureInfo.InvariantCulture)));
                }
                else if (toHide != null && toHide.Count == 0 && toShow != null && toShow.Count > 0)
                {
                    yield return StartCoroutine(ImageSlide(-1, toShow[0], true, false, System.Convert.ToSingle(effect[1], CultureInfo.InvariantCulture),
                        System.Convert.ToSingle(effect[2], CultureInfo.InvariantCulture), System.Convert.ToSingle(effect[3], CultureInfo.InvariantCulture)));
                }
                else
                    Debug.LogWarning("Trying to apply slide effect while having 0 Count in toHide and toShow");
                break;
            case "vpunch":
                // The dissolve is started with zero time and not awaited, so the slots switch at
                // once while the screen shake is awaited.
                StartCoroutine(GroupDissolve(0, toShow, toHide, toShowModel, toHideModel));
                yield return StartCoroutine(_srp.backgroundController.ShakeScreen());
                break;
            case "hpunch":
                StartCoroutine(GroupDissolve(0, toShow, toHide, toShowModel, toHideModel));
                yield return StartCoroutine(_srp.backgroundController.ShakeScreen(false));
                break;
            case "shake":
                // Hide slots are cleared instantly one at a time. Each show slot then plays the
                // named shake animation while fading in over effect[2]. Model lists are not used.
                if (toHide != null)
                {
                    foreach (var slot in toHide)
                    {
                        yield return StartCoroutine(ImageDissolve(0, slot, false));
                    }
                }

                if (toShow != null)
                {
                    foreach (var slot in toShow)
                    {
                        yield return StartCoroutine(ImageShake(effect[1], System.Convert.ToSingle(effect[2], CultureInfo.InvariantCulture), slot, true));
                    }
                }
                break;
            case "none":
            // Any unknown effect name falls through to an instant group dissolve.
            default:
                yield return StartCoroutine(GroupDissolve(0, toShow, toHide, toShowModel, toHideModel));
                break;
        }
    }

    //Показать or скрыть объекты в массиве toShow or toHide за время dissolveTime
    //При этом смена спрайта с одного на другой (смена эмоции) 
    //будет происходить последовательно и быстро - за dissolveTime
    private IEnumerator GroupDissolve(float dissolveTime, List<int> toShow, List<int> toHide, List<int> toShowModel, List<int> toHideModel, 
                                        List<int> toShowEmotion = null, List<int> toHideEmotion = null, List<int> hideShowSameSprite = null)
    {
        // The flag stays raised for the whole group effect and is cleared at its end.
        _srp.variablesPool.waitingForProcess = true;
        if (toHide != null || toHideModel != null)
        {
            if (toHide != null)
            {
                // All hide fades run in parallel and are not awaited one by one.
                foreach (var slot in toHide)
                {
                    StartCoroutine(ImageDissolve(dissolveTime, slot, false));
                }
            }

            if (toHideModel != null)
            {
                foreach (var slot in toHideModel)
                {
                    StartCoroutine(ImageDissolve(dissolveTime, slot, false, false, false, true));
                }
            }

            // The wait happens when sprites are hidden, or for a model-only hide with no show
            // lists at all. A model hide alongside shows therefore overlaps the show fades. For
            // example, with dissolveTime 0.5, one sprite hide plus one show takes about 1 second
            // in total.
            if ((toHide != null && toHide.Count != 0)
                || (toHideModel != null && toHideModel.Count != 0
                && toShow == null
                && toShowModel == null))
            {
                yield return new WaitForSeconds(dissolveTime);
            }
        }

        if (toShow != null || toShowModel != null)
        {
            if (toShow != null)
            {
                foreach (var slot in toShow)
                {
                    StartCoroutine(ImageDissolve(dissolveTime, slot, true));
                }
            }

            if (toShowModel != null)
            {
                foreach (var slot in toShowModel)
                {
                    StartCoroutine(ImageDissolve(dissolveTime, slot, true, false, false, true));
                }
            }

            // Empty show lists cause no wait.
            if ((toShow != null && toShow.Count != 0) || (toShowModel != null && toShowModel.Count != 0))
            {
                yield return new WaitForSeconds(dissolveTime);
            }
        }

        if (toShowEmotion != null && toHideEmotion != null)
        {
            // Emotion swaps run in sequence. Each new face fades in over the old one first, then
            // each old slot is hidden with changeEmotion so the tag stays recorded in
            // _showedSprites.
            foreach (var slot in toShowEmotion)
            {
                yield return StartCoroutine(ImageDissolve(dissolveTime, slot, true));
            }

            foreach (var slot in toHideEmotion)
            {
                yield return StartCoroutine(ImageDissolve(dissolveTime, slot, false, true));

            }
        }

        if (hideShowSameSprite != null)
        {
            foreach (var slot in hideShowSameSprite)
            {
                // onlyAlpha makes both fades skip the pool, name and texture changes, so the slot
                // keeps its sprite while blinking out and back in.
                yield return StartCoroutine(ImageDissolve(dissolveTime, slot, false, false, true));
                yield return StartCoroutine(ImageDissolve(dissolveTime, slot, true, false, true));
            }
        }
        _srp.variablesPool.waitingForProcess = false;
    }

    //Запускает независимый от остальных эффекты с live моделью
    private IEnumerator GroupLiveAnim(string[] endkey, string hand = null, int p = 0)
    {
        // The flag is raised while the model animation plays. When hand is given, the overload
        // with the hand animation path is used. p defaults to slot 0.
        _srp.variablesPool.waitingForProcess = true;
        if (hand != null)
        {
            yield return StartCoroutine(_srp.spriteCreator.modelRendererPool[p].PlayAnimation(endkey, hand));
        }
        else
        {
            yield return StartCoroutine(_srp.spriteCreator.modelRendererPool[p].PlayAnimation(endkey));
        }
        _srp.variablesPool.waitingForProcess = false;
    }

    //плавно изменяет alpha объекта изображения
    // если onlyAlpha == true - то идет без удаления и показа
    // если changeEmotion == true - то не происходит очищения массива _showedSprites,
    // чтобы не сломалась отрисовка ранее открытого спрайта при смене выражения лица ( при Dsplay&Dsprte2)
    public IEnumerator ImageDissolve(float time, int slot, bool show = false, bool changeEmotion = false, bool onlyAlpha = false, bool isModel = false)
    {
        // Model slots fade the RawImage color, and sprite slots fade the material's "_Tint" color.
        // The renderer is enabled first, even for a hide, so the fade can be seen.
        if (isModel)
        {

            RawImage spriteRenderer = _srp.spriteCreator.modelRendererImagePool[slot];
            spriteRenderer.enabled = true;
            Color tint = spriteRenderer.color;

            float alphaValue = tint.a;
            // fadingSpeed is alpha per second. For example, time 0.5 gives 2 per second, so alpha
            // goes from 0 to 1 in about 0.5 seconds. The fade starts from the current alpha, so a
            // half-visible slot finishes sooner.
            float fadingSpeed = (time > 0) ? 1f / time : 1f;

            if (show)
            {
                if (time > 0)
                {
                    // The loop ends on the first frame alpha reaches or passes 1. With time 0 or
                    // less, alpha is set directly without yielding, so the coroutine finishes
                    // within StartCoroutine.
                    while (alphaValue < 1f)
                    {
                        alphaValue += Time.deltaTime * fadingSpeed;
                        spriteRenderer.color = tint.GetColorWithNewAlpha(alphaValue);
                        yield return null;
                    }
                }
                else
                {
                    spriteRenderer.color = tint.GetColorWithNewAlpha(1f);
                }
                if (!onlyAlpha)
                {
                    // Records the slot under its tag and replaces any earlier slot recorded for
                    // the same tag.
                    string name = _srp.spriteCreator.modelRendererImagePool[slot].name.Split(' ')[0];
                    if (_showedModels.Contains(name))
                    {
                        _showedModels.Remove(name);
                    }
                    _showedModels.Add(name, _srp.spriteCreator.modelRendererImagePool[slot].name);
                }
            }
            else
            {
                CharacterRenderer modelRenderer = _srp.spriteCreator.modelRendererPool[slot];
                if (time > 0)
                {
                    while (alphaValue > 0f)
                    {
                        alphaValue -= Time.deltaTime * fadingSpeed;
                        spriteRenderer.color = tint.GetColorWithNewAlpha(alphaValue);
                        yield return null;
                    }
                }
                else
                {
                    spriteRenderer.color = tint.GetColorWithNewAlpha(0f);
                }

                spriteRenderer.enabled = false;

                // A full hide drops the slot's modelPool entry, forgets its tag, unloads its asset
                // and ends the renderer. The tag is removed before the rename to "Model (n)"
                // because the key is read from the current name.
                if (!onlyAlpha && slot >= 0)
                {
                    _srp.spriteCreator.modelPool.Remove(slot);
                    _showedModels.Remove(_srp.spriteCreator.modelRendererImagePool[slot].name.Split(' ')[0]);

                    if (_srp.assetPool.Contains(spriteRenderer.name))
                        _srp.assetPool.UnloadAsset(spriteRenderer.name);

                    modelRenderer.End();
                    spriteRenderer.name = "Model (" + slot + ")";
                }
            }
        }
        else
        {
            SpriteRenderer spriteRenderer = _srp.spriteCreator.spriteRendererPool[slot];

            spriteRenderer.enabled = true;
            Color tint = spriteRenderer.material.GetColor("_Tint");

            float alphaValue = tint.a;
            float fadingSpeed = (time > 0) ? 1f / time : 1f;

            if (show)
            {
                if (time > 0)
                {
                    while (alphaValue < 1f)
                    {
                        alphaValue += Time.deltaTime * fadingSpeed;
                        spriteRenderer.material.SetColor("_Tint", tint.GetColorWithNewAlpha(alphaValue));
                        yield return null;
                    }
                }
                else
                {
                    spriteRenderer.material.SetColor("_Tint", tint.GetColorWithNewAlpha(1f));
                }
                if (!onlyAlpha)
                {
                    string name = _srp.spriteCreator.spriteRendererPool[slot].name.Split(' ')[0];
                    if (_showedSprites.Contains(name))
                    {
                        _showedSprites.Remove(name);
                    }
                    _showedSprites.Add(name, _srp.spriteCreator.spriteRendererPool[slot].name);
                }
            }
            else
            {
                if (time > 0)
                {
                    while (alphaValue > 0f)
                    {
                        alphaValue -= Time.deltaTime * fadingSpeed;
                        spriteRenderer.material.SetColor("_Tint", tint.GetColorWithNewAlpha(alphaValue));
                        yield return null;
                    }
                }
                else
                {
                    spriteRenderer.material.SetColor("_Tint", tint.GetColorWithNewAlpha(0f));
                }

                spriteRenderer.enabled = false;

                if (!onlyAlpha && slot >= 0)
                {
                    // changeEmotion keeps the tag's _showedSprites entry, because another slot for
                    // the same tag is still showing the new face.
                    _srp.spriteCreator.characterPool.Remove(slot);
                    if (!changeEmotion)
                        _showedSprites.Remove(_srp.spriteCreator.spriteRendererPool[slot].name.Split(' ')[0]);
                    // This clears the controller that ImageShake attaches, so a reused slot starts
                    // without an animation.
                    Animator animator = spriteRenderer.gameObject.GetComponent<Animator>();
                    if (animator.enabled)
                    {
                        animator.runtimeAnimatorController = null;
                        animator.enabled = false;
                    }

                    if (_srp.assetPool.Contains(spriteRenderer.name))
                        _srp.assetPool.UnloadAsset(spriteRenderer.name);

                    // Textures are cleared according to the material variant. Character1 clears
                    // only _MainTex, and each higher number also clears one more layer. Other
                    // materials keep their textures.
                    switch (spriteRenderer.material.name)
                    {
                        case "Character1 (Instance)":
                            spriteRenderer.sprite = null;
                            spriteRenderer.material.SetTexture("_MainTex", null);
                            break;
                        case "Character2 (Instance)":
                            spriteRenderer.sprite = null;
                            spriteRenderer.material.SetTexture("_MainTex", null);
                            spriteRenderer.material.SetTexture("_FirstLayer", null);
                            break;
                        case "Character3 (Instance)":
                            spriteRenderer.sprite = null;
                            spriteRenderer.material.SetTexture("_MainTex", null);
                            spriteRenderer.material.SetTexture("_FirstLayer", null);
                            spriteRenderer.material.SetTexture("_SecondLayer", null);
                            break;
                        case "Character4 (Instance)":
                            spriteRenderer.sprite = null;
                            spriteRenderer.material.SetTexture("_MainTex", null);
                            spriteRenderer.material.SetTexture("_FirstLayer", null);
                            spriteRenderer.material.SetTexture("_SecondLayer", null);
                            spriteRenderer.material.SetTexture("_ThirdLayer", null);
                            break;
                    }

                    // The slot gets back its placeholder name, so tag lookups by the first word of
                    // the name no longer find it.
                    spriteRenderer.name = "CharacterSprite (" + slot + ")";
                }
            }
        }
    }

    //Плавный слайд
    public IEnumerator ImageSlide(int startSlot, int finalSlot, bool show, bool changeEmotion, float dissolveTime, float slideTime, float direction)
    {
        // A slot of -1 means there is no sprite on that side of the slide.
        SpriteRenderer sprite = startSlot == -1 ? null : _srp.spriteCreator.spriteRendererPool[startSlot];
        SpriteRenderer nextState = finalSlot == -1 ? null : _srp.spriteCreator.spriteRendererPool[finalSlot];
        float finalPoint;
        float startingPoint;

        if (show)
        {
            if (sprite == null)
            {
                finalPoint = nextState.transform.localPosition.x;
                // For a show with no start slot, the sprite enters from x 22.5. A hide always
                // exits toward x -33.75.
                startingPoint = 22.5f; //хардкод
            }
            else
            {
                startingPoint = sprite.transform.localPosition.x;
                finalPoint = nextState.transform.localPosition.x;
            }
        }
        else
        {
            startingPoint = sprite.transform.localPosition.x;
            finalPoint = -33.75f; //хардкод
        }

        // A direction of 0 or more mirrors the off-screen end. Shows start at the negated x, for
        // example -22.5, and hides end at 33.75.
        if (direction >= 0)
        {
            if (show)
            {
                startingPoint = -startingPoint;
            }
            else
            {
                finalPoint = -finalPoint;
            }
        }

        // When hiding, there is no final sprite, so the sprite being hidden becomes the one that
        // moves.
        if (nextState == null)
        {
            nextState = sprite;
            sprite = null;
        }

        // The moving sprite is placed at the start point before any fading begins.
        nextState.transform.localPosition = new Vector3(startingPoint, nextState.transform.localPosition.y, nextState.transform.localPosition.z);

        if (changeEmotion)
        {
            // The new face fades in over the old one, which is then hidden instantly with
            // changeEmotion, so the tag stays recorded.
            yield return StartCoroutine(_srp.spriteController.ImageDissolve(dissolveTime, finalSlot, true));
            yield return StartCoroutine(_srp.spriteController.ImageDissolve(0, startSlot, false, true));
        }
        else if (show)
        {
            if (sprite == null)
            {
                StartCoroutine(_srp.spriteController.ImageDissolve(dissolveTime, finalSlot, true));
            }
            else
            {
                if (sprite.name != nextState.name && startSlot != finalSlot)
                {
                    yield return StartCoroutine(_srp.spriteController.ImageDissolve(dissolveTime, startSlot, false));
                    StartCoroutine(_srp.spriteController.ImageDissolve(dissolveTime, finalSlot, false));
                }
            }
        }
        else
        {
            // With a dissolve time of 0, no dissolve runs, so the sliding slot keeps its alpha and
            // its pool entries.
            if (dissolveTime > 0)
            {
                StartCoroutine(_srp.spriteController.ImageDissolve(dissolveTime, startSlot, false));
            }
        }

        // The speed gives a constant pace over slideTime. For example, going from 22.5 to 0 in 1.5
        // seconds moves 15 units per second. The loop stops on the first frame that reaches or
        // passes finalPoint, so the last step can end slightly beyond it.
        float speed = Mathf.Abs(finalPoint - startingPoint) / slideTime;
        if (finalPoint > startingPoint)
        {
            while (nextState.transform.localPosition.x < finalPoint)
            {
                nextState.transform.localPosition =
                    new Vector3(nextState.transform.localPosition.x + speed * Time.deltaTime, 
                    nextState.transform.localPosition.y, nextState.transform.localPosition.z);
                yield return null;
            }
        }
        else
        {
            while (nextState.transform.localPosition.x > finalPoint)
            {
                nextState.transform.localPosition =
                    new Vector3(nextState.transform.localPosition.x - speed * Time.deltaTime,
                    nextState.transform.localPosition.y, nextState.transform.localPosition.z);
                yield return null;
            }
        }
    }

    //Проигрывает анимацию, переданную через параметр shakeName
    public IEnumerator ImageShake(string shakeName, float dissolveTime, int slot, bool show)
    {
        SpriteRenderer spriteRenderer = _srp.spriteCreator.spriteRendererPool[slot];
        Animator anim = spriteRenderer.gameObject.GetComponent<Animator>();
        // Attaches the shake controller and plays the state named shakeName. A later full hide of
        // this slot removes the controller and disables the Animator again.
        anim.enabled = true;
        anim.runtimeAnimatorController = Resources.Load("animations/controllers/CharacterShake", typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
        anim.Play(shakeName);
        // The shake plays alongside the awaited fade, which runs over dissolveTime.
        yield return StartCoroutine(ImageDissolve(dissolveTime, slot, show));
    }
}
