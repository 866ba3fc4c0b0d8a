/*
 * Runs a dropdown for one PlayerPrefs setting named by _parametr. On Awake, PopUp localizes its
 * labels and shows the variant whose stored value matches the saved one. OpenDrop spawns a header,
 * one row per other variant and a footer under _field. Each row gets a ChangePopUp that sends its
 * label to CloseDrop on click. CloseDrop saves the value at the same index in _variantsvalues and
 * removes the spawned rows, so _variants and _variantsvalues must stay parallel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
/// <summary>
/// Класс для установки поп-апов
/// </summary>
public class ChangePopUp : MonoBehaviour
{
    public Transform ParentPop;
    void Start()
    {
        // Rows get this component through AddComponent in OpenDrop, so the listener is attached
        // here, and the row prefab must carry a Button.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            SetPopUp();
        });
    }
    /// <summary>
    /// Взять текст из поп-апа
    /// </summary>
    public void SetPopUp()
    {
        // Sends the label text, so CloseDrop matches the choice by localized text rather than by
        // stored value.
        ParentPop.GetComponent<PopUp>().CloseDrop(transform.GetChild(1).GetComponent<Text>().text);
    }
}

/// <summary>
/// Класс для управлением поп-апом
/// </summary>
public class PopUp : MonoBehaviour
{
    /// <summary>
    /// Параметр хранения в РПП
    /// </summary>
    [SerializeField]
    private string _parametr;
    /// <summary>
    /// Все возможные варианты
    /// </summary>
    [SerializeField]
    private List<string> _variants;
    /// <summary>
    /// Хранение параметров из РПП
    /// </summary>
    [SerializeField]
    private List<string> _variantsvalues;
    /// <summary>
    /// Текущий вариант в списке
    /// </summary>
    private string _activeVariant;
    [SerializeField]
    private GameObject _drop;
    [SerializeField]
    private GameObject _endDrop;
    [SerializeField]
    private GameObject _rowUI;
    /// <summary>
    /// Панель для спавна 
    /// </summary>
    [SerializeField]
    private RectTransform _field;
    /// <summary>
    /// Был ли спавнен выдвигающийся список
    /// </summary>
    private bool createdPopUp = false;

    /// <summary>
    /// Кнопка, закрывающая выдвигающийся список
    /// </summary>
    private GameObject _closePop;

    /// <summary>
    /// Установка необходимых параметров и запись выбора панели
    /// </summary>
    void Awake()
    {
        // FindObjectOfType finds only active objects, so the shared PopUpClose must still be
        // active when each PopUp awakes. Each IsAllFind call counts one PopUp toward hiding it.
        _closePop = FindObjectOfType<PopUpClose>().gameObject;
        _closePop.GetComponent<PopUpClose>().IsAllFind();
        // The keys "0", "1" and onward, from the text file named after this object, replace the
        // labels, one key per entry already in _variants.
        Lang language = new Lang("text/gui/popUp/" + transform.name, PlayerPrefs.GetString("language"));
        for (int i = 0; i < _variants.Count; i++)
        {
            _variants[i] = language.getString(i.ToString());
        }
        for (int i = 0; i < _variants.Count; i++)
        {
            // With no match, _activeVariant stays null and the label keeps its scene text.
            if(_variantsvalues[i] == PlayerPrefs.GetString(_parametr))
            {
                _activeVariant = _variants[i];
                transform.GetChild(1).GetComponent<Text>().text = _activeVariant;
            }
        }
    }

    /// <summary>
    /// Действие кнопки
    /// </summary>
    public void OpenDrop()
    {
        if (createdPopUp == false)
        {
            // Layout: the header goes at (0, 0). Rows then step down 36 each from 6, so with three
            // variants and one active the rows land at -30 and -66. The footer goes 18 below the
            // last row, at -84 with x 0.5.
            float height = 0f;
            float width = 0f;
            GameObject newPop = Instantiate(_drop, Vector3.zero, Quaternion.identity) as GameObject;
            newPop.transform.SetParent(_field.transform);
            newPop.GetComponent<RectTransform>().localScale = Vector3.one;
            newPop.transform.localPosition = new Vector2(width, height);
            height = 6f;
            foreach (string step in _variants)
            {
                // The current choice is skipped, so only alternatives are listed.
                if (_activeVariant != step)
                {
                    height -= 36f;
                    newPop = Instantiate(_rowUI, Vector3.zero, Quaternion.identity) as GameObject;
                    newPop.transform.SetParent(_field.transform);
                    newPop.GetComponent<RectTransform>().localScale = Vector3.one;
                    newPop.transform.localPosition = new Vector2(width, height);
                    newPop.transform.GetChild(1).GetComponent<Text>().text = step;
                    newPop.AddComponent<ChangePopUp>();
                    newPop.GetComponent<ChangePopUp>().ParentPop = this.transform;
                }
            }
            width = 0.5f;
            height -= 18f;
            newPop = Instantiate(_endDrop, Vector3.zero, Quaternion.identity) as GameObject;
            newPop.transform.SetParent(_field.transform);
            newPop.GetComponent<RectTransform>().localScale = Vector3.one;
            newPop.transform.localPosition = new Vector2(width, height);
            // Points the shared close object at this dropdown, so its SetPopUp toggles this list
            // shut.
            _closePop.GetComponent<PopUpClose>().ActivePop = this.transform;
            createdPopUp = true;
        } else
        {
            // A second call closes the list. Destroy takes effect after the frame, so childCount
            // stays fixed during the loop and every child is reached.
            for (int i = 0; i < _field.transform.childCount; i++)
            {
                Destroy(_field.transform.GetChild(i).gameObject);
            }
            createdPopUp = false;
        }
        // The close object is active exactly while this list is open.
        _closePop.SetActive(createdPopUp);
    }

    /// <summary>
    /// Закрыть список
    /// </summary>
    public void CloseDrop(string setActive)
    {
        _activeVariant = setActive;
        transform.GetChild(1).GetComponent<Text>().text = setActive;
        for (int i = 0; i < _variants.Count; i++)
        {
            if(_variants[i] == setActive)
            {
                PlayerPrefs.SetString(_parametr,_variantsvalues[i]);
                // Only the language setting triggers the language and scene reload; other
                // parameters are just saved.
                if(_parametr == "language")
                {
                    Singleton<Toolbox>.Instance.ReloadLaguage();
                    FindObjectOfType<SceneManager>().ReloadCurrent();
                }
            }
        }
        for (int i = 0; i < _field.transform.childCount; i++)
        {
            Destroy(_field.transform.GetChild(i).gameObject);
        }
        createdPopUp = false;
        _closePop.SetActive(createdPopUp);
    }
}
