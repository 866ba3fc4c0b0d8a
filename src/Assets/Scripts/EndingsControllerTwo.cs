/*
 * Fills _field with one UI entry per string in _achivmentList when the object awakes. Each entry
 * uses the _GetAch prefab where the flag at the same index in _achivmentGetList is true and
 * _notGetAch otherwise, and the string is written into the entry's first child. ClearList destroys
 * every child of _field.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
/// <summary>
/// Просмотр концовок
/// </summary>
public class EndingsControllerTwo : MonoBehaviour
{

    [SerializeField]
    private List<string> _achivmentList;
    [SerializeField]
    private List<bool> _achivmentGetList;

    [SerializeField]
    private GameObject _GetAch;
    [SerializeField]
    private GameObject _notGetAch;
    [SerializeField]
    private RectTransform _field;

    /// <summary>
    /// При старте
    /// </summary>
    void Awake()
    {
        ShowAchList();
    }
    /// <summary>
    /// Отображает список достижений
    /// </summary>
    public void ShowAchList()
    {
        // The loop runs by _achivmentList.Count, so _achivmentGetList needs at least as many
        // flags.
        for (int i = 0; i < _achivmentList.Count; i++)
        {
                GameObject newPop = null;
                if(_achivmentGetList[i])
                {
                    newPop = Instantiate(_GetAch, Vector3.zero, Quaternion.identity) as GameObject;
                } else
                {
                    newPop = Instantiate(_notGetAch, Vector3.zero, Quaternion.identity) as GameObject;
                }
                newPop.transform.SetParent(_field.transform);
                // SetParent keeps the world transform by default, so local scale is set back to
                // one here.
                newPop.GetComponent<RectTransform>().localScale = Vector3.one;
                newPop.transform.GetChild(0).GetComponent<Text>().text = _achivmentList[i];
        }
    }
    /// <summary>
    /// Очищает список достижений
    /// </summary>
    public void ClearList()
    {
        for (int i = 0; i < _field.transform.childCount; i++)
        {
            Destroy(_field.transform.GetChild(i).gameObject);
        }
    }
}
