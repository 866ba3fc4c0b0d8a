using System;

public class CharacterNames : Lang
{
    public CharacterNames(string path, string language) : base(path, language)
    {

    }

    public override string getString(string name)
    {
        if (name == "th")
        {
            return "th";
        }
        // Missing keys return the literal text "null" rather than a null reference.
        if (!Strings.ContainsKey(name))
        {
            return "null";
        }

        var value = ((string) Strings[name]).Trim(' ', '\t');
        // Only entries longer than 31 characters that start with '#' are formatted; any other
        // entry yields "invalid format".
        if (value.Length > 31 && value[0] == '#')
        {
            // Picks seven characters at offset 8 × dayTime (dayTime 1 gives characters 8–14) as
            // the colour, and wraps the text after index 31 in it.
            value = "<color=" + value.Substring(8 * Toolbox.Instance.persistent.dayTime, 7) + ">" +
                    value.Substring(31).Trim() + "</color>";
        }
        else
        {
            return "invalid format";
        }

        return value;
    }
}
