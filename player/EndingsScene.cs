/*
 * Builds the endings list scene: a menu canvas with a Field, an EndingsControllerTwo given three
 * ending names with one got flag each, a row prefab for got endings and one for the rest, the
 * field that rows go into, and a Clear button bound to ClearList. Ending makes each row prefab
 * from a frame sprite and a Text child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // Сцена 5: список концовок, полученные и нет, из данных сцены
    static void Endings()
    {
        Transform canvas = MenuScene().transform;
        Transform field = Obj("Field", canvas).transform;

        EndingsControllerTwo endings = Obj("Endings").AddComponent<EndingsControllerTwo>();
        Set(endings, "_achivmentList", new List<string> { "Вечер у озера", "Один на скамейке", "Новый день" });
        // One flag per name, in the same order: here the first and third endings are got and the
        // second is not.
        Set(endings, "_achivmentGetList", new List<bool> { true, false, true });
        Set(endings, "_GetAch", Ending("Got", "got"));
        Set(endings, "_notGetAch", Ending("NotGot", "not_got"));
        Set(endings, "_field", (RectTransform)field);
        Btn("Clear", canvas, "Clear", endings.ClearList);
    }

    // Строка списка: рамка и название (ребёнок 0)
    static GameObject Ending(string name, string frame)
    {
        GameObject go = Obj(name);
        go.AddComponent<Image>().sprite = Art(frame, 600, 60);
        Label("Text", go.transform);
        return Engine.Prefab(go);
    }
}
