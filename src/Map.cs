/*
 * Tracks available zones, each name mapped to the shared Toolbox value for its label, plus a flag
 * that enables every zone.
 */
using System.Collections;
using UnityEngine;

public class Map : MonoBehaviour
{
    public Hashtable available { get; private set; }
    public bool enableAll { get; private set; }

    private void Awake()
    {
        available = new Hashtable();
        enableAll = false;
    }

    public void AddZone(string name, string label)
    {
        // Re-adding a name replaces its value rather than throwing on the duplicate key.
        if (available.ContainsKey(name))
        {
            available[name] = Singleton<Toolbox>.Instance._labeles[label];
        }
        else
        {
            available.Add(name, Singleton<Toolbox>.Instance._labeles[label]);
        }
    }

    public void RemoveZone(string name)
    {
        available.Remove(name);
    }

    public void DisableAllZones()
    {
        available.Clear();
        enableAll = false;
    }

    public void EnableAllZones()
    {
        // Sets the flag only; the zone table stays unchanged.
        enableAll = true;
    }
}
