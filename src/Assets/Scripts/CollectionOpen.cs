/*
 * Tracks which sprites, backgrounds, CGs and melodies of a collection are unlocked, and stores
 * that state in PlayerPrefs as one string per kind with one character per item. Awake loads the
 * item names through SetHelper, seeds any missing PlayerPrefs key with all 'f', and decodes each
 * stored string into a bool array that lines up with its name array. The Open methods set entries
 * to true in memory and mark that kind as changed. Nothing reaches PlayerPrefs until SaveChanges
 * rewrites only the marked kinds and clears their marks.
 */
using UnityEngine;
/// <summary>
/// Класс для открытия коллекции
/// </summary>
public class CollectionOpen : MonoBehaviour
{
    /// <summary>
    /// Спрайты
    /// </summary>
    public string[] _spritesList { get; private set; }
    /// <summary>
    /// Задники
    /// </summary>
    public string[] _bgList { get; private set; }
    /// <summary>
    /// Полные иллюстрации
    /// </summary>
    public string[] _cgList { get; private set; }

    /// <summary>
    /// Мелодии
    /// </summary>
    public string[][] _musicList { get; private set; }

    /// <summary>
    /// Открыты ли спрайты
    /// </summary>
    public bool[] _openedSprites { get; private set; }
    /// <summary>
    /// Открыты ли задники
    /// </summary>
    public bool[] _openedBGs { get; private set; }
    /// <summary>
    /// Открыты ли CG
    /// </summary>
    public bool[] _openedCGs { get; private set; }
    /// <summary>
    /// Открыты ли мелодии
    /// </summary>
    public bool[] _openedMusic { get; private set; }

    /// <summary>
    /// Нужно ли сохранять спрайты
    /// </summary>
    private bool _spritesChange = false;
    /// <summary>
    /// Нужно ли сохранять задники
    /// </summary>
    private bool _bgChange = false;
    /// <summary>
    /// Нужно ли сохранять CG
    /// </summary>
    private bool _cgChange = false;
    /// <summary>
    /// Нужно ли сохранять мелодии
    /// </summary>
    private bool _musicChange = false;

    /// <summary>
    /// Загружает доступную коллекцию
    /// </summary>
    private void Awake()
    {
        // The name arrays fix the size and index order of every opened-flag array and every saved
        // string, so position i in a saved string refers to item i of the matching list.
        _spritesList = SetHelper.OneDimStringArray(Singleton<Toolbox>.Instance._globalsFile, "sprites", 2);
        _bgList = SetHelper.OneDimStringArray(Singleton<Toolbox>.Instance._globalsFile, "bgs",0);
        _cgList = SetHelper.OneDimStringArray(Singleton<Toolbox>.Instance._globalsFile, "cgs",0);
        _musicList = SetHelper.ArrayOfStringArray(Singleton<Toolbox>.Instance._globalsFile, "music");
        _openedSprites = new bool[_spritesList.Length];
        _openedBGs = new bool[_bgList.Length];
        _openedCGs = new bool[_cgList.Length];
        // Music is matched by row, so there is one flag per row of _musicList, not one per string
        // inside a row.
        _openedMusic = new bool[_musicList.Length];
        int i = 0;
        string zero = string.Empty;
        // GetString returns the default "null" when the key is absent (or holds that exact text).
        // In that case the key is seeded with one 'f' per background, so three backgrounds give
        // "fff".
        if(PlayerPrefs.GetString("saveLMR_bgList" , "null") == "null")
        {
            i = 0;
            while(i < _bgList.Length)
            {
                zero += 'f';
                i++;
            }
            PlayerPrefs.SetString("saveLMR_bgList", zero);
        }
        if (PlayerPrefs.GetString("saveLMR_cgList", "null") == "null")
        {
            // zero is reset here because the same variable is reused for all four kinds.
            zero = string.Empty;
            for (i = 0; i < _cgList.Length; i++)
            {
                zero += 'f';
            }
            PlayerPrefs.SetString("saveLMR_cgList", zero);
        }
        if (PlayerPrefs.GetString("saveLMR_musList", "null") == "null")
        {
            zero = string.Empty;
            for (i = 0; i < _musicList.Length; i++)
            {
                zero += 'f';
            }
            PlayerPrefs.SetString("saveLMR_musList", zero);
        }
        if (PlayerPrefs.GetString("saveLMR_spritesList", "null") == "null")
        {
            zero = string.Empty;
            for (i = 0; i < _spritesList.Length; i++)
            {
                zero += 'f';
            }
            PlayerPrefs.SetString("saveLMR_spritesList", zero);
        }
        // Decoding: 't' sets a flag and any other character clears it. The break ignores
        // characters beyond the list length, and when the stored string is shorter than the list
        // the remaining flags keep their default false. For example, three backgrounds and a
        // stored "tf" give true, false, false.
        i = 0;
        foreach(char bgChar in PlayerPrefs.GetString("saveLMR_bgList")) 
        {
            if (i >= _openedBGs.Length) break;
            if(bgChar == 't')
            {
                _openedBGs[i] = true;
            } else
            {
                _openedBGs[i] = false;
            }
            i++;
        }
        i = 0;
        foreach (char bgChar in PlayerPrefs.GetString("saveLMR_cgList"))
        {
            if (i >= _openedCGs.Length) break;
            if (bgChar == 't')
            {
                _openedCGs[i] = true;
            }
            else
            {
                _openedCGs[i] = false;
            }
            i++;
        }
        i = 0;
        foreach (char bgChar in PlayerPrefs.GetString("saveLMR_musList"))
        {
            if (i >= _openedMusic.Length) break;
            if (bgChar == 't')
            {
                _openedMusic[i] = true;
            }
            else
            {
                _openedMusic[i] = false;
            }
            i++;
        }
        i = 0;
        foreach (char bgChar in PlayerPrefs.GetString("saveLMR_spritesList"))
        {
            if (i >= _openedSprites.Length) break;
            if (bgChar == 't')
            {
                _openedSprites[i] = true;
            }
            else
            {
                _openedSprites[i] = false;
            }
            i++;
        }
    }

    /// <summary>
    /// Открыть спрайт
    /// </summary>
    /// <param name="nameSprite">Имя спрайта</param>
    public void OpenSprite(string nameSprite)
    {
        // The scan does not stop at the first match, so every entry with this name is opened; an
        // unknown name changes nothing.
        for (int i = 0; i < _spritesList.Length; i++)
        { 
            if(_spritesList[i] == nameSprite)
            {
                if (!_openedSprites[i])
                {
                    _openedSprites[i] = true;
                    // The change flag is raised only when a flag actually goes from false to true,
                    // so reopening an item that is already open causes no write in SaveChanges.
                    if (!_spritesChange)
                    {
                        _spritesChange = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Открыть задник
    /// </summary>
    /// <param name="nameBG">Имя задника</param>
    public void OpenBG(string nameBG)
    {
        for (int i = 0; i < _bgList.Length; i++)
        {
            if (_bgList[i] == nameBG)
            {
                if (!_openedBGs[i])
                {
                    _openedBGs[i] = true;
                    if(!_bgChange)
                    {
                        _bgChange = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Открыть CG
    /// </summary>
    /// <param name="nameCG">Имя CG</param>
    public void OpenCG(string nameCG)
    {
        for (int i = 0; i < _cgList.Length; i++)
        {
            if (_cgList[i] == nameCG)
            {
                if (!_openedCGs[i])
                {
                    _openedCGs[i] = true;
                    if (!_cgChange)
                    {
                        _cgChange = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Открыть музыку
    /// </summary>
    /// <param name="nameMusic">Имя мелодии</param>
    public void OpenMusic(string nameMusic)
    {
        for (int i = 0; i < _musicList.Length; i++)
        {
            // Only the first string of each music row is compared with the given name.
            if (_musicList[i][0] == nameMusic)
            {
                if (!_openedMusic[i])
                {
                    _openedMusic[i] = true;
                    if (!_musicChange)
                    {
                        _musicChange = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Сохранение изменений
    /// </summary>
    public void SaveChanges()
    {
        // Each changed kind's string is rebuilt from scratch, with 't' for opened and 'f' for
        // closed, so flags false, true give "ft". The new string's length equals the current list
        // length and replaces any longer or shorter stored value.
        int i = 0;
        string saved = string.Empty;
        if(_bgChange)
        {
            i = 0;
            while(i < _bgList.Length)
            {
                if(_openedBGs[i])
                {
                    saved += 't';
                } else
                {
                    saved += 'f';
                }
                i++;
            }
            PlayerPrefs.SetString("saveLMR_bgList", saved);
            // Clearing the flag means a second SaveChanges with no new openings writes nothing for
            // this kind.
            _bgChange = false;
        }
        if (_cgChange)
        {
            // saved is reset here because it may still hold the background string.
            saved = string.Empty;
            for (i = 0; i < _cgList.Length; i++)
            {
                if (_openedCGs[i])
                {
                    saved += 't';
                }
                else
                {
                    saved += 'f';
                }
            }
            PlayerPrefs.SetString("saveLMR_cgList", saved);
            _cgChange = false;
        }
        if (_musicChange)
        {
            saved = string.Empty;
            for (i = 0; i < _musicList.Length; i++)
            {
                if (_openedMusic[i])
                {
                    saved += 't';
                }
                else
                {
                    saved += 'f';
                }
            }
            PlayerPrefs.SetString("saveLMR_musList", saved);
            _musicChange = false;
        }
        if (_spritesChange)
        {
            saved = string.Empty;
            for (i = 0; i < _spritesList.Length; i++)
            {
                if (_openedSprites[i])
                {
                    saved += 't';
                }
                else
                {
                    saved += 'f';
                }
            }
            PlayerPrefs.SetString("saveLMR_spritesList", saved);
            _spritesChange = false;
        }
    }
}
