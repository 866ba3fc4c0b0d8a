/*
 * Counts the PopUp objects on Awake and deactivates itself once that many have called IsAllFind.
 * SetPopUp calls OpenDrop on ActivePop, which closes the open list.
 */
using UnityEngine;
/// <summary>
/// Закрывает весь поп-лист
/// </summary>
public class PopUpClose : MonoBehaviour
{
    public Transform ActivePop;
    private int _maxPopUp;
    private int _nowPopUp = 0;
    void Awake()
    {
        _maxPopUp = FindObjectsOfType<PopUp>().Length;
    }
    public void SetPopUp()
    {
        ActivePop.GetComponent<PopUp>().OpenDrop();
    }
    public void IsAllFind()
    {
        _nowPopUp++;
        if(_nowPopUp == _maxPopUp)
        {
            gameObject.SetActive(false);
        }
    }
}
