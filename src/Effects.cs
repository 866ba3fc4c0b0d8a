/*
 * Maps an effect name to a string array, first from a table built from a globals text asset, then
 * from a few built-in names, else to "none" with a warning.
 */
using System.Collections;
using UnityEngine;

public class Effects
{
    private Hashtable _effects;

    public Effects(TextAsset globalsFile)
    {
        _effects = SetHelper.EffetsHashtable(globalsFile);
    }

    public string[] GetEffect(string declaredName)
    {
        if (_effects.ContainsKey(declaredName))
        {
            // Table entries win over built-in names; a stored value that is not a string array
            // comes back as null.
            return _effects[declaredName] as string[];
        }
        else if (declaredName == "vpunch")
        {
            return new string[] { "vpunch" };
        }
        else if (declaredName == "hpunch")
        {
            return new string[] { "hpunch" };
        }
        else if (declaredName == "dspr")
        {
            return new string[] { "dspr" };
        }
        else if (declaredName == "none")
        {
            return new string[] { "none" };
        }
        else
        {
            Debug.LogWarning("Unknown effect named: " + declaredName + ". See for syntax error in globals.txt file.");
            return new string[] { "none" };
        }
    }
}
