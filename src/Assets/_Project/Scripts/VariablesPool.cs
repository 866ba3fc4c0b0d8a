using UnityEngine;
using System.Collections;

// Данный класс предназначен для хранения переменных, используемых в классе Linrary
public class VariablesPool : MonoBehaviour
{
    // Public Поля
    
    public float defaultDissolveTime = 0.5f;        // Стандартное время растворения
    public float defaultPauseTime = 2f;             // Стандартное время паузы

    // Приостанавливает код, который читает сценарий
    [HideInInspector] public bool pause
    {
        get => _pause;
        set
        {
            if (!hardPause) // Этот блок кода НЕ ВЫПОЛНЯЕТСЯ при HardPause == true
                _pause = value;
        }

    }

    // Переменные, которые выполняют некоторые действия 

    [HideInInspector] public bool waitingForClick;  // Ожидание щелчка мыши
    [HideInInspector] public bool waitingForProcess;// Ожидание процесса для продолжения работы кода из сценария
    [HideInInspector] public bool typing;           // Если истина, то текст печатается
    [HideInInspector] public bool typeAllText;      // Если истина, то текст печатается мгновенно

    // Private Поля

    private bool _pause;                            // Внутренняя пауза
    private bool hardPause = false;                 // Полная пауза

    // Отстранение от процесса чтения сценария
    // hard запрещает снимать паузу до истечения времени
    public IEnumerator Pause(float time, bool hard = false)
    {
        if (hard)
            hardPause = true;
        _pause = true;

        StartCoroutine(PauseDelay(time));

        while (pause)
        {
            yield return null;
        }

        _pause = false;
        hardPause = false;
    }

    private IEnumerator PauseDelay(float time)
    {
        yield return new WaitForSeconds(time);
        _pause = false;
        hardPause = false;
    }
}
