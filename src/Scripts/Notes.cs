/*
 * Looks up named strings from a Lang table and returns the literal text "null" when a name is
 * absent or empty.
 */
using UnityEngine;

/// <summary>
/// 注释语言类
/// </summary>
public class Notes : Lang
{
    public Notes(string path, string language) : base (path, language)
    {
    }

    public override string getString(string name)
    {
        // The key check runs first, so the indexer is read only for present names; missing and
        // empty entries give the same result.
        if (!Strings.ContainsKey(name) || (string)Strings[name] == string.Empty)
        {
            return "null";
        }
        else
        {
            return (string)Strings[name];
        }
    }
}
