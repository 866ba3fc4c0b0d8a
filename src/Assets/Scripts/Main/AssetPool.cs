/*
 * Keeps a bounded pool of named groups, each group a list of asynchronous Resources loads.
 * LoadAsset starts the requests, GetAssetPart and GetTextAssetPart read them back, and IsDone
 * checks them. UnloadAsset frees a group using reference counts held in three hashtables, which
 * SetNumberOfCalls can replace with tables supplied by the caller. A name counted in the character
 * table or the model table is unloaded through that table, and a loaded part is released only when
 * its own count in the asset table runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetPool : MonoBehaviour
{
    /// <summary>
    /// Holds one id per LoadAsset coroutine that is still waiting; isLoading is true while any
    /// remain.
    /// </summary>
    private List<int> _loading;
    private Hashtable _assets;
    /// <summary>
    /// Number of groups in the pool, compared against poolCapacity; it counts groups, not loaded
    /// parts.
    /// </summary>
    private int _count;
    public int poolCapacity = 6;

    public bool hasEmptySlot
    {
        get
        {
            return _count < poolCapacity;
        }
    }

    public bool isLoading
    {
        get
        {
            return _loading.Count > 0;
        }
    }

    public Hashtable _assetsNumberOfCalls { get; private set; }
    public Hashtable _charactersNumberOfCalls { get; private set; }
    public Hashtable _modelsNumberOfCalls { get; private set; }
    private void Awake()
    {
        _assetsNumberOfCalls = new Hashtable();
        _charactersNumberOfCalls = new Hashtable();
        _modelsNumberOfCalls = new Hashtable();
        _assets = new Hashtable(poolCapacity);
        _loading = new List<int>();
        _count = 0;
    }

    //load all the assets of a given character
    public IEnumerator LoadAsset(string name, string[] paths, bool isMod = false)
    {
        
        // A full pool logs a warning. A name already in the pool is skipped without a message, so
        // the existing group is kept.
        if (_count < poolCapacity)
        {   
            //if the name of asset is not in use, greenlight the loading
            if (!_assets.Contains(name))
            {
                // Model groups have two parts: index 0 is the texture and index 1 is the moc text
                // asset, both in a folder built from paths[0] and paths[2].
                if (isMod)
                {   //Mods
                    _count++;
                    // The id is the current millisecond, so two loads can share one. List.Remove
                    // drops one match per call, so the list still empties.
                    int id = DateTime.Now.Millisecond;
                    _loading.Add(id);
                    //asset name is the Hashtable key, list of resource requests is the value
                    _assets.Add(name, new List<ResourceRequest>());
                    //model texture
                    ((List<ResourceRequest>)_assets[name]).Add(Resources.LoadAsync<Texture2D>("images/live2d/" + paths[0] + "/" + paths[2] + "/MOC/forma/model.2048/texture_00"));
                    //model path
                    ((List<ResourceRequest>)_assets[name]).Add(Resources.LoadAsync<TextAsset>("images/live2d/" + paths[0] + "/" + paths[2] + "/MOC/forma/model.moc"));
                    // Waits only for the last request started; earlier parts may still be loading,
                    // which IsDone checks.
                    yield return ((List<ResourceRequest>)_assets[name])[((List<ResourceRequest>)_assets[name]).Count - 1];
                    _loading.Remove(id);
                }
                else
                {   //Characters
                    _count++;
                    int id = DateTime.Now.Millisecond;
                    _loading.Add(id);
                    _assets.Add(name, new List<ResourceRequest>());
                    //split the asset name into parts to determine the size of sprite
                    string[] temp = name.Split(' ');
                    //sprite size is normal by default
                    string size = "normal";
                    //check if the asset name contains the size flags
                    foreach (var item in temp)
                    {
                        // The first word of the name equal to far or close picks the sprite
                        // folder. For example, name "guard close" with paths {"guard", "a",
                        // "idle", "walk"} loads images/sprites/close/guard/idle as part 0 and
                        // images/sprites/close/guard/walk as part 1, and paths[1] is not read.
                        if (item == "far" || item == "close")
                        {
                            size = item;
                            break;
                        }
                    }
                    //load each sprite, starting from paths[2]
                    for (int i = 2; i < paths.Length; i++)
                    {
                        ((List<ResourceRequest>)_assets[name]).Add(Resources.LoadAsync<Texture2D>("images/sprites/" + size + "/" + paths[0] + "/" + paths[i]));
                    }
                    yield return ((List<ResourceRequest>)_assets[name])[((List<ResourceRequest>)_assets[name]).Count - 1];
                    _loading.Remove(id);
                }
            }
        }
        else
        {
            Debug.LogWarning("[AssetPool] asset '" + name + "' can't be loaded due to AssetPool overflow");
        }
    }

    //unload a given asset and all it's sprites
    public void UnloadAsset(string name)
    {
        //check asset category
        if (_charactersNumberOfCalls.Contains(name))
        {   //if the asset is called by more than one object - just decrement instead of unloading
            // A count above one just drops by one. At one, each part goes through the shared asset
            // table, then the group and its pool slot are freed.
            if ((int)_charactersNumberOfCalls[name] > 1)
            {
                _charactersNumberOfCalls[name] = (int)_charactersNumberOfCalls[name] - 1;
            }
            //if it's called by no other object, unload it
            else
            {
                foreach (var item in (List<ResourceRequest>)_assets[name])
                {   //check the list of assets used by objects, if asset is used more than once, decrement the use count and skip unloading
                    // A part missing from the asset table is left loaded; a part still used
                    // elsewhere only has its count lowered.
                    if (_assetsNumberOfCalls.Contains(item.asset.name))
                    {
                        if ((int)_assetsNumberOfCalls[item.asset.name] > 1)
                        {
                            _assetsNumberOfCalls[item.asset.name] = (int)_assetsNumberOfCalls[item.asset.name] - 1;
                            continue;
                        }
                        else
                        {
                            _assetsNumberOfCalls.Remove(item.asset.name);
                            Resources.UnloadAsset(item.asset);
                        }
                    }
                }
                _assets.Remove(name);
                _charactersNumberOfCalls.Remove(name);
                _count--;
            }
        }
        else if (_modelsNumberOfCalls.Contains(name))
        {
            if ((int)_modelsNumberOfCalls[name] > 1)
            {
                _modelsNumberOfCalls[name] = (int)_modelsNumberOfCalls[name] - 1;
            }
            else
            {
                foreach (var item in (List<ResourceRequest>)_assets[name])
                {
                    if (_assetsNumberOfCalls.Contains(item.asset.name))
                    {
                        if ((int)_assetsNumberOfCalls[item.asset.name] > 1)
                        {
                            _assetsNumberOfCalls[item.asset.name] = (int)_assetsNumberOfCalls[item.asset.name] - 1;
                            continue;
                        }
                        else
                        {
                            _assetsNumberOfCalls.Remove(item.asset.name);
                            Resources.UnloadAsset(item.asset);
                        }
                    }
                }
                _assets.Remove(name);
                _modelsNumberOfCalls.Remove(name);
                _count--;
            }
        }
    }

    public Texture2D GetAssetPart(string assetName, int partIndex)
    {
        // Returns null while the request for that part is still running; the cast assumes the part
        // was loaded as a Texture2D.
        if (((List<ResourceRequest>)_assets[assetName])[partIndex].isDone)
            return (Texture2D)((List<ResourceRequest>)_assets[assetName])[partIndex].asset;
        return null;
    }

    public TextAsset GetTextAssetPart(string assetName, int partIndex)
    {
        if (((List<ResourceRequest>)_assets[assetName])[partIndex].isDone)
            return (TextAsset)((List<ResourceRequest>)_assets[assetName])[partIndex].asset;
        return null;
    }

    public void SetNumberOfCalls(Hashtable numberOfCalls, Hashtable characterNumberOfCalls, Hashtable modelNumberOfCalls)
    {
        // After this, unloads read and change the caller's tables directly.
        _assetsNumberOfCalls = numberOfCalls;
        _charactersNumberOfCalls = characterNumberOfCalls;
        _modelsNumberOfCalls = modelNumberOfCalls;
    }

    public bool Contains(string name)
    {
        return _assets.Contains(name);
    }

    public bool IsDone(string name)
    {
        foreach (var item in (List<ResourceRequest>)_assets[name])
        {
            if (!item.isDone)
                return false;
        }
        return true;
    }

    public void Clear()
    {
        // Only the asset table is emptied here; the character and model tables keep their entries.
        Resources.UnloadUnusedAssets();
        _assets.Clear();
        _assetsNumberOfCalls.Clear();
        _loading.Clear();
        _count = 0;
    }
}
