/*
 * Keeps settings that outlive a session in PlayerPrefs: unlocked achievement ids, the language
 * string and two range-checked integers. Both setters clamp the value and write it through to
 * PlayerPrefs at once. Awake loads with -1 defaults, so a missing key ends up at the fallback
 * value.
 */
using System.Collections.Generic;
using UnityEngine;

public class Persistent : MonoBehaviour
{
    public List<string> unlockedAchievements { get; private set; }
    public string language { get; private set; }

    private int _dayTime, _spriteTime;
    public int dayTime
    {
        get { return _dayTime; }
        set
        {
            // The accepted range is 0..3; anything else, such as the -1 from Awake for a missing
            // key, becomes DayTime.Day.
            if (value >= 0 && value <= 3) _dayTime = value;
            else _dayTime = (int)DayTime.Day;
            PlayerPrefs.SetInt("dayTime", _dayTime);
            PlayerPrefs.Save();
        }
    }
    public int spriteTime
    {
        get { return _spriteTime; }
        set
        {
            // The accepted range is 1..3; an out-of-range value stores 1.
            if (value >= 1 && value <= 3) _spriteTime = value;
            else _spriteTime = 1;
            PlayerPrefs.SetInt("spriteTime", _spriteTime);
            PlayerPrefs.Save();
        }
    }

    private void Awake()
    {
        // Ids are stored space-separated with a trailing space, e.g. "a b "; RemoveEmptyEntries
        // drops the empty tail.
        unlockedAchievements = new List<string>(PlayerPrefs.GetString("achievements").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
        dayTime = PlayerPrefs.GetInt("dayTime", -1);
        spriteTime = PlayerPrefs.GetInt("spriteTime", -1);
        language = PlayerPrefs.GetString("language");
    }

    public void SaveAchievements()
    {
        string achi = string.Empty;
        foreach (string ach in unlockedAchievements)
        {
            achi += ach + ' ';
        }
        PlayerPrefs.SetString("achievements", achi);
        PlayerPrefs.Save();
    }
}
