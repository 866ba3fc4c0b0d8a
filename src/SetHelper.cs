/*
 * Reads configuration text assets that are split into sections, each headed by a one-word line
 * ending in a colon. Every reader except PlacesArr passes the file through GetSection, which
 * returns the lines of one section as word arrays. Most readers then pick words by position, so a
 * line too short for the word a reader takes throws. PlacesArr instead parses a string of
 * '|'-separated number pairs.
 */
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;
using System;

// Чтение настроек из globals.txt и variables.txt
public static class SetHelper
{
    // Переменная типа int
    public struct StringInt
    {
        public string name;
        public int value;
    }

    // Переменная типа string
    public struct StringString
    {
        public string name;
        public string value;
    }

    // Переменная типа bool
    public struct StringBool
    {
        public string name;
        public bool value;
    }

    // Непрочитанный кусок сценария: с какой строки и сколько строк
    public class NotOpenPlaces
    {
        public int begin;
        public int length;

        public NotOpenPlaces(int begin, int length)
        {
            this.begin = begin;
            this.length = length;
        }
    }

    // Данные анимации live модели
    public class LiveAnim
    {
        public float heigh;
        public float scale;
        public string[] emotesKeys;     // параметры эмоций
        public Hashtable emotes;        // имя эмоции -> значения параметров (string[])
        public string[] handsKeys;      // параметры рук
        public Hashtable hands;         // имя положения рук -> значения параметров (string[])

        /// <summary>
        /// Only the two tables are created here. emotesKeys and handsKeys stay null until an
        /// "emotes" or "hands" line sets them, and heigh and scale stay 0 without a numeric line.
        /// </summary>
        public LiveAnim()
        {
            emotes = new Hashtable();
            hands = new Hashtable();
        }
    }

    // Строки секции section, разбитые на слова
    private static List<string[]> GetSection(TextAsset file, string section)
    {
        List<string[]> result = new List<string[]>();
        // Both Windows and Unix line endings split lines, and empty lines vanish here. Lines
        // holding only spaces or tabs split to no words and are skipped below.
        string[] lines = file.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        bool inSection = false;

        for (int i = 0; i < lines.Length; i++)
        {
            string[] words = lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;

            // Строка вида "name:" открывает секцию
            if (words.Length == 1 && words[0].EndsWith(":"))
            {
                // Any one-word line ending in a colon ends the current section and may open the
                // wanted one. A section written twice is read from both places. Lines before the
                // first header are ignored, and a header with more words on its line counts as
                // data.
                inSection = words[0] == section + ":";
            }
            else if (inSection)
            {
                result.Add(words);
            }
        }
        return result;
    }

    // Эффекты: имя -> вид эффекта и его параметры
    public static Hashtable EffetsHashtable(TextAsset globalsFile)
    {
        Hashtable effects = new Hashtable();
        foreach (string[] words in GetSection(globalsFile, "effects"))
        {
            // A repeated effect name keeps the words of its last line. A name with nothing after
            // it maps to an empty array.
            effects[words[0]] = CopyFrom(words, 1);
        }
        return effects;
    }

    // Анимации live моделей: имя анимации -> LiveAnim
    public static Dictionary<string, LiveAnim> AnimationsHashtable(TextAsset globalsFile)
    {
        Dictionary<string, LiveAnim> animations = new Dictionary<string, LiveAnim>();
        foreach (string[] words in GetSection(globalsFile, "animations"))
        {
            // Lines sharing a first word fill one LiveAnim, so an animation may be spread over
            // several lines in any order.
            if (!animations.ContainsKey(words[0]))
                animations.Add(words[0], new LiveAnim());
            LiveAnim anim = animations[words[0]];

            switch (words[1])
            {
                case "emotes":
                    anim.emotesKeys = CopyFrom(words, 2);
                    break;
                case "emote":
                    anim.emotes[words[2]] = CopyFrom(words, 3);
                    break;
                case "hands":
                    anim.handsKeys = CopyFrom(words, 2);
                    break;
                case "hand":
                    anim.hands[words[2]] = CopyFrom(words, 3);
                    break;
                default:
                    // Any other second word is read as a number: "idle 1.5 0.8" gives heigh 1.5
                    // and scale 0.8 whatever the system's decimal separator. A non-numeric word
                    // throws FormatException.
                    anim.heigh = Convert.ToSingle(words[1], CultureInfo.InvariantCulture);
                    anim.scale = Convert.ToSingle(words[2], CultureInfo.InvariantCulture);
                    break;
            }
        }
        return animations;
    }

    // Спрайты и модели: "тег имя" -> вся строка
    public static Hashtable SpritesHashtable(TextAsset globalsFile, string section)
    {
        Hashtable sprites = new Hashtable();
        foreach (string[] words in GetSection(globalsFile, section))
        {
            // "bg room x" gives the key "bg room", while the stored value keeps all three words. A
            // one-word line throws.
            sprites[words[0] + ' ' + words[1]] = words;
        }
        return sprites;
    }

    // Слово index каждой строки секции
    public static string[] OneDimStringArray(TextAsset globalsFile, string section, int index)
    {
        List<string[]> lines = GetSection(globalsFile, section);
        string[] result = new string[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            // A line with no word at index throws IndexOutOfRangeException rather than being
            // skipped.
            result[i] = lines[i][index];
        }
        return result;
    }

    // Все строки секции, разбитые на слова
    public static string[][] ArrayOfStringArray(TextAsset globalsFile, string section)
    {
        return GetSection(globalsFile, section).ToArray();
    }

    // Переменные int из variables.txt
    public static StringInt[] IntVarArr(TextAsset variablesFile)
    {
        List<string[]> lines = GetSection(variablesFile, "int");
        StringInt[] result = new StringInt[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            result[i].name = lines[i][0];
            // Convert.ToInt32 follows the current culture and throws FormatException on a
            // non-number. Words after the second are ignored.
            result[i].value = Convert.ToInt32(lines[i][1]);
        }
        return result;
    }

    // Переменные string из variables.txt (слова значения склеиваются, как в ScenarioPreloader)
    public static StringString[] StrVarArr(TextAsset variablesFile)
    {
        List<string[]> lines = GetSection(variablesFile, "string");
        StringString[] result = new StringString[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            result[i].name = lines[i][0];
            result[i].value = string.Empty;
            for (int j = 1; j < lines[i].Length; j++)
            {
                // Words are joined with no separator, so "title Hello World" gives "HelloWorld". A
                // line holding only a name gives an empty string.
                result[i].value += lines[i][j];
            }
        }
        return result;
    }

    // Переменные bool из variables.txt
    public static StringBool[] BoolVarArr(TextAsset variablesFile)
    {
        List<string[]> lines = GetSection(variablesFile, "bool");
        StringBool[] result = new StringBool[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            result[i].name = lines[i][0];
            // Convert.ToBoolean accepts only "true" or "false" in any letter case, so "1" or "yes"
            // throws FormatException.
            result[i].value = Convert.ToBoolean(lines[i][1]);
        }
        return result;
    }

    // Непрочитанные куски из строки "begin|length|begin|length|..."
    public static List<NotOpenPlaces> PlacesArr(string places)
    {
        List<NotOpenPlaces> result = new List<NotOpenPlaces>();
        string[] numbers = places.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        // Numbers are taken in pairs: "3|10|25|4" gives (3,10) and (25,4). Empty pieces from "||"
        // are dropped, and a last unpaired number is ignored.
        for (int i = 0; i + 1 < numbers.Length; i += 2)
        {
            result.Add(new NotOpenPlaces(Convert.ToInt32(numbers[i]), Convert.ToInt32(numbers[i + 1])));
        }
        return result;
    }

    // Слова начиная с start
    private static string[] CopyFrom(string[] words, int start)
    {
        // A start equal to the word count gives an empty array. A larger start makes the size
        // negative and throws.
        string[] result = new string[words.Length - start];
        Array.Copy(words, start, result, 0, result.Length);
        return result;
    }
}
