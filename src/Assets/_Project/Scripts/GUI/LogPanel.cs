using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LogPanel : MonoBehaviour
{
    // Public поле
    public int _capacity = 20;                       // размер лога
    public int _nameFontSize = 20;                   // размер имени говорящего

    // Private поля
    private ScenarioParser _sp;                      // сценарий
    private GameObject _hideButton;                  // кнопка закрытия лога
    private RectTransform _contentPanel;             // панель, в которой отображается лог
    public bool isShowed { get; private set; }       // показыватся ли лог?
    
    // Вызывается при инициализации объекта
    private void Awake()
    {
        // Инициализируем поля
        _sp = GameObject.Find("_GameController").GetComponent<ScenarioParser>();
        _hideButton = GameObject.Find("Canvas/HideLog");
        _contentPanel = GameObject.Find("Canvas/Log/ScrollView/ContentPanel")
                            .GetComponent<RectTransform>();

        // Скрываем лог и кнопку
        Hide();
    }

    // Перезагрузка лога
    public void ReloadLog()
    {
        // Загружаем спрайты лога
        string way = "images/gui/log/";
        switch (Singleton<Toolbox>.Instance.persistent.dayTime)
        {
            case ((int)DayTime.Day):
                way += "day/";
                break;

            case ((int)DayTime.Sunset):
                way += "sunset/";
                break;

            case ((int)DayTime.Night):
                way += "night/";
                break;

            default:
                way += "day/";
                break;
        }

        // Устанавливаем спрайты
        transform.GetComponent<Image>().sprite = Resources.Load(way + "frame_log",
                                                    typeof(Sprite)) as Sprite;
        transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().sprite = Resources.Load(
          way + "slider", typeof(Sprite)) as Sprite;
    }
    
    // Показать лог
    public void Show()
    {
        gameObject.SetActive(true);
        _hideButton.SetActive(true);

        isShowed = true;
        GetLog();
    }

    // Скрыть лог
    public void Hide()
    {
        gameObject.SetActive(false);
        _hideButton.SetActive(false);

        isShowed = false;
    }

    // Получаем лог
    private void GetLog()
    {
        // Инициализируем переменные
        List<string> log = new List<string>();        // лог-список
        int index = _sp.currentLine - 1;              // индекс в сценарии
        int currentLine = 0;                          // текущая строка в логе
        int choicesIter = Singleton<Toolbox>
                            .Instance.gameState._choices.Count - 1;    // итератор для _gameState._choices
        int ifsIter = Singleton<Toolbox>                 // итератор для _gameState._ifs
                        .Instance.gameState._ifs.Count - 1;
        int jumpsIter = Singleton<Toolbox>.Instance.gameState._jumps.Count - 1;       // итератор для _gameState._jumps
        int skipMin = -1;                            // минимальный индекс для пропуска строк
        int backIndex = -1;                           // возвращаться на этот индекс

        // Если индекс в сценарии не вышел за границы
        while (index > -1 && currentLine < _capacity)
        {
            // Получаем строку из сценария
            string[] scent = _sp.scenario[index];

            // Если пустая строка, то переходим к следующей
            if (scent.Length == 0)
                index--;

            // Если индекс в сценарии равен skipMin
            else if (index == skipMin)
            {
                index = backIndex;
                skipMin = -1;
                backIndex = -1;
            }

            // Если текущая строка - имя метки или меню выбора
            else if (_sp.scenario[index][0] == "{" ||
                    (scent[0][0] == '"' &&
                    scent[scent.Length - 1][scent[scent.Length - 1].Length - 2] == '"' &&
                    scent[scent.Length - 1][scent[scent.Length - 1].Length - 1] == ':'))
            {
                // Ищем метку/меню
                while (scent[0] != "menu:" && scent[0] != "if")
                {
                    --index;
                    scent = _sp.scenario[index];
                }
            }

            else
            {
                // Получаем имя говорящего
                string speakerName = Singleton<Toolbox>.Instance.characterNames.getString(scent[0]);

                // Если текущая строка принадлежит говорящему
                if (speakerName != "null")
                {
                    // Поох, поход и тд обработать отдельно от остальных
                    if (scent[0] == "th")
                        log.Add(" ~ " +
                                _sp.RestoreStringFromStringArray(scent, 1, true, true) +
                                " ~");

                    // Остальные строки просто записать в лог
                    else
                    {
                        // Очищаем строку от кавычек и всякого лишнего
                        log.Add(_sp.RestoreStringFromStringArray(scent, 1, true, true));
                        // Добавляем имя говорящего
                        log.Add("<b><size=" + _nameFontSize.ToString() + ">" +
                                speakerName +
                                "</size></b>");
                    }
                }

                // Если текущая строка - реплика персонажа
                else if (scent[0][0] == '"' && scent[scent.Length - 1][scent[scent.Length - 1].Length - 1] == '"')
                    // Приводим ее в надлежащий вид и запихиваем в лог
                    log.Add(_sp.RestoreStringFromStringArray(scent, 0, true, true));

                // Если текущая строка - конец действий
                else if (scent[0] == "}")
                {
                    int bracketBalance = 1;

                    // Ищем меню/if
                    do
                    {
                        --index;
                        if (_sp.scenario[index][0] == "{")
                            bracketBalance--;
                        else if (_sp.scenario[index][0] == "}")
                            bracketBalance++;
                    }
                    while (bracketBalance != 0);
                    scent = _sp.scenario[index];
                    while (scent[0] != "menu:" && scent[0] != "if")
                    {
                        --index;
                        if (scent.Length > 0) scent = _sp.scenario[index];
                    }

                    // Взависимости от того, что за конструкцию мы нашли, делаем две разные штуки
                    switch (scent[0])
                    {
                        // Если меню
                        case "menu:":
                            // Если мы уже посмотрели все, что нужно
                            if (choicesIter == -1) index = -1;
                            // Иначе
                            else
                            {
                                // Указываем на то, куда вернуться
                                backIndex = index;                            
                                // Ищем нужную строку меню
                                for (int i = 0; i < Singleton<Toolbox>.Instance.gameState._choices[choicesIter]; )
                                {
                                    // Шагаем на следующую строку
                                    scent = _sp.scenario[++index];
                                    // Если встретили имя, считаем это строкой меню
                                    if (scent[0][0] == '"' &&
                                       scent[scent.Length - 1][scent[scent.Length - 1].Length - 2] == '"' &&
                                       scent[scent.Length - 1][scent[scent.Length - 1].Length - 1] == ':')
                                        i++;
                                }
                                // Теперь получили ссылку на строку меню
                                // Указываем диапазон удаляемых из текущей истории строк
                                skipMin = index;
                                // Переходим на следующую строку
                                scent = _sp.scenario[++index];
                                // Ищем конец действий
                                int menuBalance = 1;
                                while (menuBalance != 0)
                                {
                                    // Если это имя, то завершаем
                                    if (scent[0][0] == '"' &&
                                        scent[scent.Length - 1][scent[scent.Length - 1].Length - 2] == '"' &&
                                        scent[scent.Length - 1][scent[scent.Length - 1].Length - 1] == ':')
                                        break;
                                    else
                                    {   
                                        index++;
                                        scent = _sp.scenario[index];
                                        if (scent[0] == "{") menuBalance++;
                                        else if (scent[0] == "}") menuBalance--;
                                    }
                                }
                                // Сдвигаем итератор массива _choices
                                choicesIter--;
                            }
                            break;

                        // Если if
                        case "if":
                            // Если мы достигли конца _ifs, обрываем цикл
                            if (ifsIter == -1) index = -1;
                            // Иначе
                            else
                            {
                                // Указываем на то, куда следует вернуться
                                backIndex = index;

                                // Если было ложное условие, то пропускаем все строки до else и еще на единицу дальше
                                bool skiped = false;
                                if (!Singleton<Toolbox>.Instance.gameState._ifs[ifsIter])
                                {
                                    int ifBalance = 0;
                                    do
                                    {
                                        scent = _sp.scenario[++index];
                                        if (scent[0] == "{") ifBalance++;
                                        else if (scent[0] == "}") ifBalance--;
                                    }
                                    while (ifBalance != 0);

                                    // если не else
                                    scent = _sp.scenario[++index];
                                    if (scent[0] != "else") skiped = true;
                                }

                                // Устанавливаем минимальный индекс для пропуска строк в историю
                                skipMin = index;

                                // Ищем закрывающую скобку для этого блока if <- значит зануляем всякое лишнее
                                if (!skiped)
                                {
                                    int blockBalance = 0;
                                    do
                                    {
                                        scent = _sp.scenario[++index];
                                        if (scent[0] == "{") blockBalance++;
                                        else if (scent[0] == "}") blockBalance--;
                                    }
                                    while (blockBalance != 0);
                                }
                                // Если ложное условие и нет else, то пропускаем еще одну строку
                                else if (!Singleton<Toolbox>.Instance.gameState._ifs[ifsIter]) index++;

                                // Сдвигаем итератор для _ifs
                                ifsIter--;
                            }
                            break;
                    }
                }

                // Если метка
                else if (scent[0] == "label")
                {
                    // Если мы достигли конца _jumps, обрываем цикл
                    if (jumpsIter == -1)
                        break;
                    // Иначе ставим на метку
                    else
                        index = Singleton<Toolbox>.Instance.gameState._jumps[jumpsIter--];
                }

                // Увеличиваем счетчик текущей строки и двигаемся дальше
                currentLine++;
                index--;
            }
        }

        // Реверс массива лога
        log.Reverse();

        // Склеиваем историю и устанавливаем текст
        string[] logReady = log.ToArray();
        for (int line = 0; line < logReady.Length; line++)
            logReady[line] = logReady[line].TrimEnd() + '\n';
        gameObject.GetComponentInChildren<Text>().text =
            _sp.RestoreStringFromStringArray(logReady, 0, false, false).Replace("<w>", string.Empty);

        // Сбрасываем глубину ContentPanel
        _contentPanel.localPosition = new Vector2(_contentPanel.localPosition.x, _contentPanel.localPosition.y);
        // Перемещаем VerticalScrollbar вниз 
        transform.GetChild(0).GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
        // Показываем полосу прокрутки, если текст не помещается
        if (transform.GetChild(0).GetComponent<RectTransform>().rect.height < transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().rect.height)
            transform.GetChild(1).gameObject.SetActive(true);
        else
            transform.GetChild(1).gameObject.SetActive(false);
    }
}
