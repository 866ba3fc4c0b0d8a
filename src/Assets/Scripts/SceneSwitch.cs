using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Управление сценами
/// </summary>
public class SceneSwitch : MonoBehaviour
{
    /// <summary>
    /// Главное меню
    /// </summary>
    private Canvas _mainCanvas;
    /// <summary>
    /// Выбор меню
    /// </summary>
    [SerializeField]
    private GameObject _choiseGroup;
    /// <summary>
    /// Активный шрифт
    /// </summary>
    [SerializeField]
    private Font _active;
    /// <summary>
    /// Пассивный шрифт
    /// </summary>
    [SerializeField]
    private Font _passive;
    /// <summary>
    /// Колличество меню
    /// </summary>
    private int _menuCount;
    /// <summary>
    /// Порядковый номер первой сцены в списке
    /// </summary>
    public int SerialNumber;

    void Awake()
    {
        _mainCanvas = FindObjectOfType<Canvas>();
        _menuCount = _choiseGroup.transform.childCount;
        SetScene(SerialNumber);
    }
    /// <summary>
    /// Устанавливает текущую сцену
    /// </summary>
    /// <param name="number">Порядковый номер сцены в списке</param>
    public void SetScene(int number)
    {
        for (int i = SerialNumber; i < SerialNumber + _menuCount; i++)
        {
            if (i != number)
            {
                _mainCanvas.transform.GetChild(i).gameObject.SetActive(false);
                _choiseGroup.transform.GetChild(i - SerialNumber).GetChild(2).GetComponent<Text>().font = _passive;
                _choiseGroup.transform.GetChild(i - SerialNumber).GetComponent<Toggle>().isOn = false;
            }
            else
            {
                _mainCanvas.transform.GetChild(number).gameObject.SetActive(true);
                _choiseGroup.transform.GetChild(number - SerialNumber).GetChild(2).GetComponent<Text>().font = _active;
                _choiseGroup.transform.GetChild(i - SerialNumber).GetComponent<Toggle>().isOn = true;
            }
        }
    }
}
