using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Загрузка надписей интерфейса на выбранном языке
/// </summary>
public class LoadLabels : MonoBehaviour
{
    #region Обработка интерфейса
    /// <summary>
    /// Все надписи интерфейса
    /// </summary>
    [SerializeField]
    private Text[] _allLabels;
    void Awake()
    {
        Lang language = new Lang("text/gui/" + Application.loadedLevelName,PlayerPrefs.GetString("language"));
        for(int i = 0;i < _allLabels.Length;i++)
        {
            _allLabels[i].text = language.getString(i.ToString());
        }
    }
    #endregion
}
