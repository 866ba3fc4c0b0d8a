/*
 * Loads localized strings from an XML resource into a table keyed by name and returns them by
 * name, giving the text "null" for any missing key.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

// Библиотека для работы с локализацией
public class Lang
{
    public Lang (string path, string language)
    {
        setLanguage (path, language);
    }

    // Установка языка локализации
    public void setLanguage (string path, string language)
    {
        // Загружаем XML
        var file = (TextAsset)Resources.Load (path, typeof(TextAsset));
        XmlDocument doc = new XmlDocument ();
        doc.LoadXml (file.text);

        // Заполняем библиотеку
        Strings = new Hashtable ();
        // Only the root's child element named after the language is read. If that element is
        // absent, the table stays empty and every lookup returns "null".
        var strings = doc.DocumentElement [language];
        if (strings != null)
        {
            var iter = strings.GetEnumerator ();
            while (iter.MoveNext ())
            {
                var subItem = (XmlElement)iter.Current;
                // A repeated name attribute makes Hashtable.Add throw.
                Strings.Add (subItem.GetAttribute ("name"), subItem.InnerText);
            }
        }
        else Debug.Log ("The specified language does not exist: " + language);
    }

    // Получение строки по ключу
    public virtual string getString (string name)
    {
        if (!Strings.ContainsKey (name))
        {
            Debug.LogError ("The specified string does not exist: " + name);
            return "null";
        }
        return (string)Strings [name];
    }

    // Библиотека, в которой хранятся все строки
    protected Hashtable Strings;
}
