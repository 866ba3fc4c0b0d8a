using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Fades a notification panel in and out. Show and Hide both wait while _imageIsLoading is true,
/// and ShowNote always cancels whatever fade is running.
/// </summary>
public class Notify : MonoBehaviour
{
    // Public Поля
    public float _showTime = 1f;                      // Время показа
    public float _hideTime = 1f;                      // Время скрытия
    /// <summary>
    /// Turns true only after a fade-in finishes, and false only after a fade-out finishes.
    /// </summary>
    public bool _visible { get; private set; }        // false, если прозрачно                                                   

    // Private Поля
    private RectTransform _rt;                        // RectTransform окна уведомлений
    private Text _textField;                          // Поле с текстом уведомлений
    private Image _image;                             // Фоновое изображение
    private Notes _notes;                             // Заметки
    private bool _imageIsLoading;                     // Если истина, приостанавливает показ/скрытие до загрузки изображения

    // Вызывается при инициализации класса
    private void Awake()
    {
        // Получаем ссылки на компоненты
        GameObject textField = GameObject.Find ("Canvas/Notify/Text");
        // Загружаем заметки
        _notes = new Notes("text/notes", PlayerPrefs.GetString("language"));
        // The RectTransform and Image must be on this object. The text is found by its scene path,
        // so renaming "Canvas/Notify/Text" breaks Awake.
        _rt = gameObject.GetComponent <RectTransform> ();
        _textField = textField.GetComponent<Text> ();
        _image = gameObject.GetComponent<Image> ();
        // Загружаем фоновое изображение
        ReloadImage();
        // Скрываем
        _textField.enabled = false;
        _image.enabled = false;
    }

    // Показать уведомление
    public void ShowNote(string text)
    {
        // Показать компоненты
        Enable();
        // Изменяем текст
        _textField.text = text;
        // Корутина показа
        StartCoroutine(Show(_showTime));
    }

    // Показать уведомление используя заметки
    public void ShowNoteFromXml(string tag)
    {
        // Показать компоненты
        Enable();
        // Изменяем текст
        _textField.text = _notes.getString(tag).Replace ("\\n", "\n");
        // Если в заметках нашелся текст
        if (_textField.text != "null")
            // Корутина показа
            StartCoroutine(Show(_showTime));
        // Иначе скрываем компоненты
        else
        {
            // Reached when getString returns the literal "null" for a missing tag. The panel stays
            // disabled and no fade starts.
            _textField.text = string.Empty;
            _textField.enabled = false;
            _image.enabled = false;
        }
    }

    // Скрыть уведомление
    public void HideNote() => StartCoroutine(Hide(_hideTime));

    // Перезагрузка игрового уведамление
    public void ReloadImage() => StartCoroutine(LoadImage());

    // Делаем уведомление видимым, для возможности показа
    private void Enable()
    {
        // Cancels a running Show or Hide, so an older fade-out cannot disable the panel after the
        // new text appears.
        StopAllCoroutines();
        // Resetting the flag makes Show always run the fade-in from transparent.
        _visible = false;
        _textField.enabled = true;
        _image.enabled = true;
        // A duration of 0 sets alpha to 0 at once, giving the fade-in a fixed starting point.
        _textField.CrossFadeAlpha (0.0f, 0.0f, false);
        _image.CrossFadeAlpha (0.0f, 0.0f, false);
    }   

    // Корутина показа уведомлеия
    private IEnumerator Show(float time)
    {
        // если в процессе загрузки изображения, приостанавливаем корутину до окончания загрузки
        while (_imageIsLoading) yield return null;

        // Подстраиваем под форму текста
        _rt.sizeDelta = new Vector2(_rt.sizeDelta.x, _textField.preferredHeight + 100);

        // Если уже был показан, то пропустить процедуру
        if (!_visible)
        {
            // A HideNote call during this fade does nothing, because _visible is still false until
            // the wait ends.
            _textField.CrossFadeAlpha (1.0f, time, false);
            _image.CrossFadeAlpha (1.0f, time, false);
            yield return new WaitForSeconds(time);
            _visible = true;
        }
    }

    // Корутина скрытия уведомления
    private IEnumerator Hide(float time)
    {
        // если в процессе загрузки изображения, приостанавливаем корутину до окночания загрузки
        while (_imageIsLoading) yield return null;
        
        // Если уже был скрыт/скрывается, то пропустить процедуру
        if (_visible)
        {
            // A second HideNote during this fade starts another fade, because _visible stays true
            // until the wait ends.
            _textField.CrossFadeAlpha (0.0f, time, false);
            _image.CrossFadeAlpha (0.0f, time, false);
            // ждем скрытия
            yield return new WaitForSeconds(time);
            _visible = false;
            // Скрываем текст и изображение
            _textField.enabled = false;
            // The components are disabled only after the fade, so the fade stays visible to the
            // end.
            _image.enabled = false;
        }
    }

    // Загрузка фонового изображения
    private IEnumerator LoadImage()
    {
        var path = "images/gui/notification";

        // В зависимости происходящего на данный момент действия загружаем подходящее изображение
        switch (Singleton<Toolbox>.Instance.persistent.dayTime)
        {
            // День
            case ((int)DayTime.Day):
                path += "/day/note";
                break;
                
            // Закат
            case ((int)DayTime.Sunset):
                path += "/sunset/note";
                break;

            // Ночь
            case ((int)DayTime.Night):
                path += "/night/note";
                break;

            // Если не выбрано игровоео время
            default:
                // An unknown or unset dayTime falls back to the day image.
                path += "/day/note";
                break;
        }

        // Устанавливаем загруженое изображение
        _image.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;

        // Resources.Load is synchronous, so the sprite is already set before this first yield.
        yield return null;
    }
}
