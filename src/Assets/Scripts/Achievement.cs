using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Всплывающая надпись о полученном достижении
public class Achievement : MonoBehaviour
{
    public float _showTime = 3f;                    // Время показа
    public float _fadeTime = 0.5f;                  // Время появления и скрытия

    private Text _textField;                        // Поле с названием достижения

    void Awake()
    {
        _textField = gameObject.GetComponentInChildren<Text>();
        _textField.enabled = false;
    }

    // achievement <name>: открываем достижение один раз и сохраняем
    public void Unlock(string name)
    {
        if (!Singleton<Toolbox>.Instance.persistent.unlockedAchievements.Contains(name))
        {
            Singleton<Toolbox>.Instance.persistent.unlockedAchievements.Add(name);
            Singleton<Toolbox>.Instance.persistent.SaveAchievements();
            if (PlayerPrefs.GetInt("showAchivments") == 1)
            {
                StopAllCoroutines();
                StartCoroutine(Show(name));
            }
        }
    }

    // Показываем название на время, затем скрываем
    private IEnumerator Show(string name)
    {
        _textField.text = name;
        _textField.enabled = true;
        _textField.CrossFadeAlpha(0f, 0f, false);
        _textField.CrossFadeAlpha(1f, _fadeTime, false);
        yield return new WaitForSeconds(_fadeTime + _showTime);
        _textField.CrossFadeAlpha(0f, _fadeTime, false);
        yield return new WaitForSeconds(_fadeTime);
        _textField.enabled = false;
    }
}
