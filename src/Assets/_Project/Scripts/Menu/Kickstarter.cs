/*
 * Resets the time scale to normal speed, then shows child 1 when the stored language is Russian
 * and child 2 otherwise, including when no language is stored.
 */
using UnityEngine;

public class Kickstarter : MonoBehaviour
{
    void Awake()
    {
        // Восстановление стандартного времени в Unity
        Time.timeScale = 1f;

        // Загрузка правил

        if (PlayerPrefs.GetString("language", "null") == "Russian")
        {
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(true);
        }
    }
}
