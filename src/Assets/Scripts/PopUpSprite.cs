/*
 * Runs a gallery dropdown that works like PopUp. Its options arrive at runtime through
 * SetVariants, which looks up each label using the value itself as the key. Choosing an option
 * calls GalleryController instead of writing PlayerPrefs. ChangePopUpSprite rows report their
 * label to CloseDrop. PopUpCloseSprite counts PopUpSprite instances, hides itself once all have
 * registered, and forwards clicks to the open list. Index i of _variants is the localized text of
 * _variantsvalues[i].
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
/// <summary>
/// Класс для установки поп-апов
/// </summary>
public class ChangePopUpSprite : MonoBehaviour
{
    public Transform ParentPop;
    void Start()
    {
        // The row prefab must carry a Button; the component is added in OpenDrop, so the listener
        // is wired here.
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
        // The label at child 1 is sent, so CloseDrop matches by localized text.
        ParentPop.GetComponent<PopUpSprite>().CloseDrop(transform.GetChild(1).GetComponent<Text>().text);
    }
}

/// <summary>
/// Класс для закрытия поп-апа
/// </summary>
public class PopUpCloseSprite : MonoBehaviour
{
    public Transform ActivePop;
    private int _maxPopUp;
    private int _nowPopUp = 0;
    void Awake()
    {
        // Only active PopUpSprite objects are counted. Each one then calls IsAllFind from its own
        // Awake.
        _maxPopUp = FindObjectsOfType<PopUpSprite>().Length;
    }
    public void SetPopUp()
    {
        ActivePop.GetComponent<PopUpSprite>().OpenDrop();
    }
    public void IsAllFind()
    {
        _nowPopUp++;
        // Equality, so the object hides only when the call count meets the total exactly.
        if (_nowPopUp == _maxPopUp)
        {
            gameObject.SetActive(false);
        }
    }
}



/// <summary>
/// Класс для управлением поп-апом
/// </summary>
public class PopUpSprite : MonoBehaviour
{
    /// <summary>
    /// Для локализации
    /// </summary>
    private Lang _language;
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
    /// Для изменения спрайтов
    /// </summary>
    private GalleryController _gallery;

    /// <summary>
    /// номер списка
    /// </summary>
    [HideInInspector]
    public int number;

    /// <summary>
    /// Установка необходимых параметров и запись выбора панели
    /// </summary>
    void Awake()
    {
        // FindObjectOfType finds only active objects, so PopUpCloseSprite must be active when this
        // runs.
        _closePop = FindObjectOfType<PopUpCloseSprite>().gameObject;
        _closePop.GetComponent<PopUpCloseSprite>().IsAllFind();
        // Kept as a field because SetVariants reads it later.
        _language = new Lang("text/gui/popUp/" + transform.name, PlayerPrefs.GetString("language"));
        _gallery = FindObjectOfType<GalleryController>();
    }

    /// <summary>
    /// Устанавливает список листов
    /// </summary>
    /// <param name="variants">Значения вариантов</param>
    public void SetVariants(List<string> variants)
    {
        // Resets the shown choice to the text for the "base" key. Until one is picked, no real
        // variant matches _activeVariant, so OpenDrop lists them all.
        _activeVariant = _language.getString("base");
        transform.GetChild(1).GetComponent<Text>().text = _language.getString("base");
        _variants.Clear();
        for (int i = 0; i < variants.Count; i++)
        {
            // Each value is its own lookup key, so value v is displayed as getString(v).
            _variants.Add(_language.getString(variants[i]));
        }
        // Stores the caller's list itself, not a copy, so later changes by the caller show up
        // here.
        _variantsvalues = variants;
    }

    /// <summary>
    /// Действие кнопки
    /// </summary>
    public void OpenDrop()
    {
        if (createdPopUp == false)
        {
            float height = 0f;
            float width = 0f;
            GameObject newPop = Instantiate(_drop, Vector3.zero, Quaternion.identity) as GameObject;
            newPop.transform.SetParent(_field.transform);
            newPop.GetComponent<RectTransform>().localScale = Vector3.one;
            newPop.transform.localPosition = new Vector2(width, height);
            // Same layout as PopUp: rows step down 36 from 6, and the footer sits 18 below the
            // last row at x 0.5.
            height = 6f;
            foreach (string step in _variants)
            {
                if (_activeVariant != step)
                {
                    height -= 36f;
                    newPop = Instantiate(_rowUI, Vector3.zero, Quaternion.identity) as GameObject;
                    newPop.transform.SetParent(_field.transform);
                    newPop.GetComponent<RectTransform>().localScale = Vector3.one;
                    newPop.transform.localPosition = new Vector2(width, height);
                    newPop.transform.GetChild(1).GetComponent<Text>().text = step;
                    newPop.AddComponent<ChangePopUpSprite>();
                    newPop.GetComponent<ChangePopUpSprite>().ParentPop = this.transform;
                }
            }
            width = 0.5f;
            height -= 18f;
            newPop = Instantiate(_endDrop, Vector3.zero, Quaternion.identity) as GameObject;
            newPop.transform.SetParent(_field.transform);
            newPop.GetComponent<RectTransform>().localScale = Vector3.one;
            newPop.transform.localPosition = new Vector2(width, height);
            // Points the shared close object at this list, so its SetPopUp closes it.
            _closePop.GetComponent<PopUpCloseSprite>().ActivePop = this.transform;
            createdPopUp = true;
        }
        else
        {
            for (int i = 0; i < _field.transform.childCount; i++)
            {
                Destroy(_field.transform.GetChild(i).gameObject);
            }
            createdPopUp = false;
        }
        // Active exactly while this list is open.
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
            if (_variants[i] == setActive)
            {
                // Only the list named "PopUpCharacter" also calls MuthSpriteSlots, and it does so
                // before SetSpritePart with the same value. Every list passes its number to
                // SetSpritePart.
                if(transform.name == "PopUpCharacter")
                {
                    _gallery.MuthSpriteSlots(_variantsvalues[i]);
                }
                _gallery.SetSpritePart(_variantsvalues[i], number);
            }
        }
        // Rows are removed whether or not a variant matched; Destroy is deferred, so the loop
        // reaches each child.
        for (int i = 0; i < _field.transform.childCount; i++)
        {
            Destroy(_field.transform.GetChild(i).gameObject);
        }
        createdPopUp = false;
        _closePop.SetActive(createdPopUp);
    }
}
