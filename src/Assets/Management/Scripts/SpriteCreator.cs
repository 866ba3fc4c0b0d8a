/*
 * Places scenario characters on screen, either as layered 2D sprites or as animated models shown
 * through RawImages. AddCharacterSprite looks up words[1] and words[2] in the sprite table, then
 * in the model table. It claims a renderer slot in the matching CharacterPool under a full name
 * that also encodes position and size, records a drawing order, and runs the matching create
 * coroutine. Those coroutines wait for AssetPool to finish loading the asset before building
 * textures. The creating property reports whether any of them, or the asset pool, is still busy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class SpriteCreator : MonoBehaviour
{
    /// <summary>
    /// Both tables are keyed by "first second" word pairs; each value is a string array whose
    /// element 0 is the tag the TagExist methods compare against.
    /// </summary>
    public Hashtable _charSprites { get; private set; }
    public Hashtable _modSprites { get; private set; }

    public Material _characterSprite1; //material with 1 texture
    public Material _characterSprite2; //material with 2 textures
    public Material _characterSprite3; //material with 3 textures
    public Material _characterSprite4; //material with 4 textures

    public Material _animation;

    private AssetPool AssetPool;

    /// <summary>
    /// Holds one id per running create coroutine. Ids come from the current millisecond, so two can
    /// clash; this is harmless because List.Remove takes out only one matching entry.
    /// </summary>
    private List<int> _currentlyCreating;

    private ScriptReferencesPool _srp;

    /// <summary>
    /// Maps full names to drawing order. _sortingCount only grows until ClearCreated, so each newly
    /// added name gets a higher order than all before it.
    /// </summary>
    private Hashtable _sortingOrder;
    private int _sortingCount;

    public CharacterPool characterPool { get; private set; }
    public SpriteRenderer[] spriteRendererPool { get; private set; }
    public CharacterPool modelPool { get; private set; }
    public CharacterRenderer[] modelRendererPool { get; private set; }
    public RawImage[] modelRendererImagePool { get; private set; }
    /// <summary>
    /// True while any create coroutine is unfinished or the asset pool is still loading; callers
    /// can poll it.
    /// </summary>
    public bool creating
    {
        get
        {
            if (_currentlyCreating.Count > 0 || _srp.assetPool.isLoading)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Pool capacities come from the number of child SpriteRenderers and of CharacterRenderers
    /// under Cameras/ModelCams. Model slot i uses both modelRendererPool[i] and
    /// modelRendererImagePool[i], so those two arrays must line up.
    /// </summary>
    void Awake()
    {
        _charSprites = SetHelper.SpritesHashtable(Singleton<Toolbox>.Instance._globalsFile, "sprites");
        _modSprites = SetHelper.SpritesHashtable(Singleton<Toolbox>.Instance._globalsFile, "models");

        _currentlyCreating = new List<int>();

        _sortingOrder = new Hashtable();
        _sortingCount = 0;

        spriteRendererPool = gameObject.GetComponentsInChildren<SpriteRenderer>();
        characterPool = new CharacterPool(spriteRendererPool.Length);

        modelRendererPool = GameObject.Find("Cameras/ModelCams").GetComponentsInChildren<CharacterRenderer>();
        modelPool = new CharacterPool(modelRendererPool.Length);

        modelRendererImagePool = GameObject.Find("SpritesUI").GetComponentsInChildren<RawImage>();


        AssetPool = gameObject.GetComponent<AssetPool>();
        _srp = GameObject.Find("_GameController").GetComponent<ScriptReferencesPool>();
    }

    /// <summary>
    /// Only resets drawing order; pool slots and renderer contents stay as they are.
    /// </summary>
    public void ClearCreated()
    {
        _sortingOrder.Clear();
        _sortingCount = 0;
    }

    /// <summary>
    /// Linear, case-sensitive scan of every sprite entry's element 0.
    /// </summary>
    public bool CharacterTagExist(string tag)
    {
        foreach (string[] @char in _charSprites.Values)
        {
            if (@char[0] == tag)
            {
                return true;
            }
        }
        return false;
    }

    public bool ModelTagExist(string tag)
    {
        foreach (string[] model in _modSprites.Values)
        {
            if (model[0] == tag)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Character entries take precedence, so a pair present in both tables always becomes a 2D
    /// sprite. A full name already in its pool is skipped. With fewer than three words only a
    /// warning is logged, and an unknown pair does nothing.
    /// </summary>
    public IEnumerator AddCharacterSprite(string[] words)
    {
        if (words.Length > 2)
        {
            if (_charSprites.ContainsKey(words[1] + ' ' + words[2]))
            {
                string fullName = GetFullName(words);

                if (!characterPool.Contains(fullName))
                {
                    // A name seen before gets a fresh top order rather than its old one. Example:
                    // with the counter at 3, the name gets 3 and the counter becomes 4.
                    if (_sortingOrder.ContainsKey(fullName))
                    {
                        _sortingOrder[fullName] = _sortingCount++;
                    }
                    else
                    {
                        _sortingOrder.Add(fullName, _sortingCount++);
                    }

                    // Add leaves the pool unchanged when no slot is free.
                    characterPool.Add(fullName);
                    yield return StartCoroutine(CreateCharacterSprite(words));
                }
            }
            else if (_modSprites.ContainsKey(words[1] + ' ' + words[2]))
            {
                string fullName = GetFullName(words);

                if (!modelPool.Contains(fullName))
                {
                    if (_sortingOrder.ContainsKey(fullName))
                    {
                        _sortingOrder[fullName] = _sortingCount++;
                    }
                    else
                    {
                        _sortingOrder.Add(fullName, _sortingCount++);
                    }

                    modelPool.Add(fullName);
                    yield return StartCoroutine(CreateModelSprite(words));
                }
            }
        }
        else
        {
            string text = string.Empty;
            foreach(string g in words)
            {
                text += g + " ";
            }
            Debug.LogWarning("Trying to create non existing sprite with string in scenario:\n" + text);
        }
    }


    IEnumerator CreateCharacterSprite(string[] words)
    {
        int id = System.DateTime.Now.Millisecond;
        _currentlyCreating.Add(id);

        string spriteSize = "normal";//far, normal, close
        string fullName = GetFullName(words);

        Vector3 pos = new Vector3(0f, -16.9f, 0f); //center position by default

        // Words from index 3 on are modifiers. "behind X" sets this sprite's order one below the
        // first recorded name whose first word is X, and ends the scan, so later words are ignored
        // here. Example: if "x happy center normal" has order 5, "behind x" gives 4. "at P" sets
        // the position through GetPosition.
        int sortingOrder = (int)_sortingOrder[fullName];

        for (int i = 3; i < words.Length; i++)
        {
            if (words[i] == "behind")
            {
                foreach (string name in _sortingOrder.Keys)
                {
                    if (name.Split(' ')[0] == words[i + 1])
                    {
                        sortingOrder = (int)_sortingOrder[name] - 1;
                        _sortingOrder[fullName] = sortingOrder;
                        // Writing into _sortingOrder invalidates its key enumeration, so the loop
                        // has to stop right after the write.
                        break;
                    }
                }
                break;
            }
            else if (words[i] == "at")
            {
                pos = GetPosition(words[i + 1]);
            }
        }

        // Element 0 of the entry names the image folder, and the entry length minus two is the
        // layer count that selects the material; a four-element entry picks the two-texture
        // material.
        string[] keys = _charSprites[words[1] + ' ' + words[2]] as string[];

        // The slot claimed in AddCharacterSprite picks which pooled renderer is reused. The
        // renderer is renamed to the full name, and the "chi" checks here and in GetPosition read
        // that name.
        SpriteRenderer spriteRenderer = spriteRendererPool[(int)characterPool[fullName]];

        spriteRenderer.name = fullName;
        spriteRenderer.transform.localPosition = pos;
        spriteRenderer.sortingOrder = sortingOrder;
        // GetSpriteMaterial gives null for counts outside 1 to 4.
        spriteRenderer.material = GetSpriteMaterial(keys.Length - 2);

        int newsize = 0;
        // Only words[3] sets the size here, while GetFullName accepts far or close anywhere. "far"
        // shifts z by -1 and "close" by +1.
        if (words.Length > 3)
        {
            switch (words[3])
            {
                case "far":
                    spriteSize = "far";
                    spriteRenderer.transform.localPosition = new Vector3(spriteRenderer.transform.localPosition.x, spriteRenderer.transform.localPosition.y, spriteRenderer.transform.localPosition.z - 1f);
                    break;
                case "normal":
                    break;
                case "close":
                    spriteSize = "close";
                    spriteRenderer.transform.localPosition = new Vector3(spriteRenderer.transform.localPosition.x, spriteRenderer.transform.localPosition.y, spriteRenderer.transform.localPosition.z + 1f);
                    break;
            }
        }

        string path = "images/sprites/" + spriteSize + "/" + keys[0] + "/";

        if (_srp.assetPool.Contains(fullName))
        {
            // Polls once per frame until AssetPool reports the asset done. Part 0 is the base
            // texture and parts 1 to 3 are the extra layers.
            while (!(_srp.assetPool.IsDone(fullName)))
            {
                yield return null;
            }

            Texture2D character = _srp.assetPool.GetAssetPart(fullName, 0);
            // Pivot (0.5, 0) anchors the sprite at its bottom center. At 32 pixels per unit
            // (newsize stays 0), a 640-pixel-wide texture spans 20 units.
            spriteRenderer.sprite = Sprite.Create(character, new Rect(0f, 0f, character.width, character.height), new Vector2(0.5f, 0f), 32 + newsize, 1u, SpriteMeshType.FullRect);
            spriteRenderer.sprite.name = character.name;


            // Layers bind by count: two sets _FirstLayer, three adds _SecondLayer, four adds
            // _ThirdLayer, and one binds nothing extra.
            switch (keys.Length - 2)
            {
                case 2:
                    spriteRenderer.material.SetTexture("_FirstLayer", _srp.assetPool.GetAssetPart(fullName, 1));
                    break;
                case 3:
                    spriteRenderer.material.SetTexture("_FirstLayer", _srp.assetPool.GetAssetPart(fullName, 1));
                    spriteRenderer.material.SetTexture("_SecondLayer", _srp.assetPool.GetAssetPart(fullName, 2));
                    break;
                case 4:
                    spriteRenderer.material.SetTexture("_FirstLayer", _srp.assetPool.GetAssetPart(fullName, 1));
                    spriteRenderer.material.SetTexture("_SecondLayer", _srp.assetPool.GetAssetPart(fullName, 2));
                    spriteRenderer.material.SetTexture("_ThirdLayer", _srp.assetPool.GetAssetPart(fullName, 3));
                    break;
            }
        }
        else
        {
            Debug.LogWarning("[SpriteCreator] there is no '" + fullName + "' in AssetPool");
        }

        // Names starting with "chi" shift right by half the sprite width in units (width / 64 at
        // 32 pixels per unit); a 640-pixel sprite moves 10 units.
        if (spriteRenderer.name.Substring(0, 3) == "chi")
        {
            spriteRenderer.transform.localPosition = new Vector3(spriteRenderer.transform.localPosition.x + spriteRenderer.sprite.rect.width / 64f, spriteRenderer.transform.localPosition.y, spriteRenderer.transform.localPosition.z);
        }

        // The id is removed only after setup, so creating stays true until the renderer is
        // complete.
        _currentlyCreating.Remove(id);
        yield return null;
    }

    /// <summary>
    /// Uses the same modifier parsing as CreateCharacterSprite, but positions come from
    /// GetModelPosition and the order is set on the RawImage's Canvas. The model sits at the
    /// animation entry's height with z 5. "far" divides its scale by 1.4, "close" doubles its
    /// height and multiplies its scale by 1.79, and any other size keeps the base scale; a base
    /// scale of 1 gives about 0.714 far and 1.79 close.
    /// </summary>
    IEnumerator CreateModelSprite(string[] words)
    {
        int id = System.DateTime.Now.Millisecond;
        _currentlyCreating.Add(id);

        string fullName = GetFullName(words);

        Vector3 pos = new Vector3(0f, 0f, 0f); //center position by default

        int sortingOrder = (int)_sortingOrder[fullName];

        for (int i = 3; i < words.Length; i++)
        {
            if (words[i] == "behind")
            {
                foreach (string name in _sortingOrder.Keys)
                {
                    if (name.Split(' ')[0] == words[i + 1])
                    {
                        sortingOrder = (int)_sortingOrder[name] - 1;
                        _sortingOrder[fullName] = sortingOrder;
                        break;
                    }
                }
                break;
            }
            else if (words[i] == "at")
            {
                pos = GetModelPosition(words[i + 1]);
            }
        }

        int place = (int)modelPool[fullName];
        RawImage spriteRenderer = modelRendererImagePool[place];
        CharacterRenderer modelRenderer =  modelRendererPool[place];

        spriteRenderer.name = fullName;
        spriteRenderer.transform.localPosition = pos;

        spriteRenderer.GetComponent<Canvas>().sortingOrder = sortingOrder;

        string[] keys = _modSprites[words[1] + ' ' + words[2]] as string[];

        // keys[2] names the animation entry; keys[0] and keys[2] together form the path handed to
        // LoadFiles.
        SetHelper.LiveAnim keyanim = Singleton<Toolbox>.Instance._animations[keys[2]];
        modelRenderer.transform.localPosition = new Vector3(0, keyanim.heigh, 5);

        int newsize = 0;
        if (words.Length > 3)
        {
            switch (words[3])
            {
                case "far":
                    modelRenderer.transform.localScale = new Vector3(keyanim.scale / 1.4f, keyanim.scale / 1.4f, 1);
                    spriteRenderer.transform.localPosition = new Vector3(spriteRenderer.transform.localPosition.x, spriteRenderer.transform.localPosition.y, spriteRenderer.transform.localPosition.z - 1f);
                    break;
                case "close":
                    modelRenderer.transform.localPosition = new Vector3(0, modelRenderer.transform.localPosition.y * 2, 5);
                    modelRenderer.transform.localScale = new Vector3(keyanim.scale * 1.79f, keyanim.scale * 1.79f, 1);
                    spriteRenderer.transform.localPosition = new Vector3(spriteRenderer.transform.localPosition.x, spriteRenderer.transform.localPosition.y, spriteRenderer.transform.localPosition.z + 1f);
                    break;
                default:
                    modelRenderer.transform.localScale = new Vector3(keyanim.scale, keyanim.scale, 1);
                    break;
            }
        }
        else
        {
            modelRenderer.transform.localScale = new Vector3(keyanim.scale, keyanim.scale, 1);
        }

        if (_srp.assetPool.Contains(fullName))
        {
            while (!(_srp.assetPool.IsDone(fullName)))
            {
                yield return null;
            }
            Texture2D character = _srp.assetPool.GetAssetPart(fullName, 0);
            TextAsset charInfo = _srp.assetPool.GetTextAssetPart(fullName, 1);
            // A five-element entry holds hands at index 3 and emotes at index 4; shorter entries
            // hold emotes at index 3 and load no hands. Asset part 0 is the texture and part 1 the
            // text data.
            if (keys.Length == 5)
            {
                modelRendererPool[place].LoadFiles(keyanim.emotesKeys, keyanim.emotes[keys[4]] as string[], keyanim.handsKeys, keyanim.hands[keys[3]] as string[], charInfo, character, keys[0] + "/" + keys[2]);         
            }
            else
            {
                modelRendererPool[place].LoadFiles(keyanim.emotesKeys, keyanim.emotes[keys[3]] as string[], null, null, charInfo, character, keys[0] + "/" + keys[2]);
            }
        }
        else
        {
            Debug.LogWarning("[SpriteCreator] there is no '" + fullName + "' in AssetPool");
        }

        _currentlyCreating.Remove(id);
        yield return null;
    }

    /// <summary>
    /// Builds "first second position size" from words[1], words[2], the word after the last "at"
    /// and the last "far" or "close", defaulting to center and normal. Example:
    /// {"x","a","b","close","at","left"} gives "a b left close". Since position and size are part
    /// of the name, the same character at another spot is a separate pool entry.
    /// </summary>
    public string GetFullName(string[] words)
    {
        string pos = "center";
        string size = "normal";

        for (int i = 0; i < words.Length; i++)
        {
            if (words[i] == "at")
            {
                pos = words[i + 1];
            }
            if (words[i] == "far" || words[i] == "close")
            {
                size = words[i];
            }
        }

        return words[1] + ' ' + words[2] + ' ' + pos + ' ' + size;
    }

    private Vector3 GetPosition(string value)
    {
        // X offsets scale with aspect ratio relative to roughly 16:9. At 1920x1080 the factor is
        // about 0.999; at 4:3 it is about 0.749, so left lands near -13.2 instead of -17.6.
        float multiplierX = (float)Screen.width / Screen.height / 1.78f;

        // Only the first three characters pick the case, so value needs at least three characters,
        // and "left" and "lefty" give the same spot. Unknown values fall back to center. Every
        // case but "pos" and "ble" uses y -16.9, the default in CreateCharacterSprite.
        switch (value.Substring(0, 3))
        {
            case "lef":
                //left
                return new Vector3(-17.6f * multiplierX, -16.9f, 0f);
            case "rig":
                //right
                return new Vector3(17.6f * multiplierX, -16.9f, 0f);
            case "fle":
                //far_left
                return new Vector3(-27.2f * multiplierX, -16.9f, 0f);
            case "fri":
                //far_right
                return new Vector3(27.2f * multiplierX, -16.9f, 0f);
            case "cle":
                //close_left
                return new Vector3(-11.6f * multiplierX, -16.9f, 0f);
            case "cri":
                //close_right
                return new Vector3(11.6f * multiplierX, -16.9f, 0f);
            // Starts at -30.08 scaled, then walks the pool in order. For each "chi" renderer whose
            // world x exceeds the current value, it jumps to that x plus half the sprite width in
            // units, so the result depends on pool order.
            case "ble":
                //behind_left
                float ble_x = -30.08f * multiplierX;
                for (int i = 0; i < spriteRendererPool.Length; i++)
                {
                    if (spriteRendererPool[i].name.Substring(0, 3) == "chi")
                    {
                        if (ble_x < spriteRendererPool[i].transform.position.x)
                        {
                            ble_x = spriteRendererPool[i].transform.position.x + spriteRendererPool[i].sprite.rect.width / 64f;
                        }
                    }
                }
                return new Vector3(ble_x, -16.9f, 0f);
            case "pos":
                //custom pos that have the same scale as textures
                string[] pos = value.Substring(3).Split(new char[3]
                {
                    ',',
                    '(',
                    ')',
                }, StringSplitOptions.RemoveEmptyEntries);
                return new Vector3(Convert.ToSingle(pos[0]) / 32f - 20f, -Convert.ToSingle(pos[1]) / 32f + 16.9f, 0f);
            case "cen":
                //center
                return new Vector3(0f, -16.9f, 0f);
            default:
                return new Vector3(0f, -16.9f, 0f);
        }
    }
    /// <summary>
    /// Uses canvas-scale offsets with the same aspect factor, but has no behind_left case and no y
    /// offset. Example: "pos(640,320)" gives (0, -10, 0), and "fle" gives -666.4 scaled.
    /// </summary>
    private Vector3 GetModelPosition(string value)
    {
        float multiplierX = (float)Screen.width / Screen.height / 1.78f;
        switch (value.Substring(0, 3))
        {
            case "lef":
                //left
                return new Vector3(-431.2f * multiplierX, 0, 0);
            case "rig":
                //right
                return new Vector3(431.2f * multiplierX, 0, 0);
            case "fle":
                //far_left
                return new Vector3(-666.4f * multiplierX, 0, 0);
            case "fri":
                //far_right
                return new Vector3(666.4f * multiplierX, 0, 0);
            case "cle":
                //close_left
                return new Vector3(-284.2f * multiplierX, 0, 0);
            case "cri":
                //close_right
                return new Vector3(284.2f * multiplierX, 0, 0);
            case "pos":
                //custom pos that have the same scale as textures
                string[] pos = value.Substring(3).Split(new char[3]
                {
                    ',',
                    '(',
                    ')',
                }, StringSplitOptions.RemoveEmptyEntries);
                return new Vector3(Convert.ToSingle(pos[0]) / 32f - 20f, -Convert.ToSingle(pos[1]) / 32f, 0f);
            case "cen":
                //center
                return new Vector3(0f, 0, 0);
            default:
                return new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Applies to every pooled model renderer, whether in use or not.
    /// </summary>
    public void SetModelSpeed(float newSpeed)
    {
        for (int i = 0; i < modelRendererPool.Length; i++)
        {
            modelRendererPool[i].ChangeSpeed(newSpeed);
        }
    }

    /// <summary>
    /// parts is the table entry length minus two; values outside 1 to 4 give null.
    /// </summary>
    private Material GetSpriteMaterial(int parts)
    {
        switch (parts)
        {
            case 1:
                return _characterSprite1;
            case 2:
                return _characterSprite2;
            case 3:
                return _characterSprite3;
            case 4:
                return _characterSprite4;
            default:
                return null;
        }
    }
}

/// <summary>
/// Hashtable from full name to renderer slot index, with a FIFO queue of free slots filled with 0
/// to capacity-1. Freed slots go to the back of the queue. Example: with capacity 3, adding a and b
/// takes slots 0 and 1; after removing a the queue is [2, 0], so the next add gets 2.
/// </summary>
public class CharacterPool : Hashtable
{
    private Queue _emptySlots;
    private int _capacity;


    public CharacterPool(int capacity)
    {
        _capacity = capacity;
        _emptySlots = new Queue(_capacity);
        for (int i = 0; i < _capacity; i++)
        {
            _emptySlots.Enqueue(i);
        }
    }

    public bool hasEmptySlot
    {
        get
        {
            if (_emptySlots.Count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The value argument is ignored. A name already present, or a full pool, leaves the table
    /// unchanged without error.
    /// </summary>
    public override void Add(object spriteName, object dummy = null)
    {
        if (!Contains(spriteName))
        {
            if (hasEmptySlot)
            {
                base.Add(spriteName, _emptySlots.Dequeue());
            }
        }
    }

    /// <summary>
    /// Accepts a name, whose slot goes back to the queue, or an int slot, which is queued and whose
    /// holder name is removed. Arguments of any other type are ignored.
    /// </summary>
    public override void Remove(object nameOrSlot)
    {
        if (nameOrSlot.GetType() == typeof(string))
        {
            if (ContainsKey(nameOrSlot))
            {
                _emptySlots.Enqueue(this[nameOrSlot]);
            }
            base.Remove(nameOrSlot);
        }
        else if (nameOrSlot.GetType() == typeof(int))
        {
            _emptySlots.Enqueue(nameOrSlot);
            base.Remove(GetKeyFromSlot((int)nameOrSlot));
        }
    }

    /// <summary>
    /// Refills every slot in ascending order, so assignment restarts from 0.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        _emptySlots.Clear();
        for (int i = 0; i < _capacity; i++)
        {
            _emptySlots.Enqueue(i);
        }
    }

    /// <summary>
    /// Linear scan that returns the empty string when no name holds the slot.
    /// </summary>
    public string GetKeyFromSlot(int slot)
    {
        string tempName = string.Empty;
        foreach (object key in Keys)
        {
            if ((int)this[key] == slot)
            {
                tempName = (string)key;
                break;
            }
        }
        return tempName;
    }

    /// <summary>
    /// Renames an entry and keeps its slot. spriteName must be present, since its stored value is
    /// cast to int.
    /// </summary>
    public void Replace(string spriteName, string newName)
    {
        int slot = (int)this[spriteName];
        base.Remove(spriteName);
        base.Add(newName, slot);
    }
}

public static class StaticFunctions
{
    /// <summary>
    /// Returns a copy of the color with alpha clamped to 0..1; for example, 1.5 becomes 1.
    /// </summary>
    public static Color GetColorWithNewAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, Mathf.Clamp01(alpha));
    }
}
