using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Draws a Live2D model. Five motion queues are applied to it in a fixed order every frame, then
/// the model is updated.
/// </summary>
public class CharacterRenderer : MonoBehaviour
{
    // Поля для спрайта персонажа
    private live2d.Live2DModelUnity live2DModel;
    public TextAsset mocFile;
    public Texture2D textureFiles;

    // Данные для анимации различных движений
    private live2d.Live2DMotion
        motionHands,
        motionBreath,
        motionEye,
        motionOther;

    // Менеджеры анимаций
    private live2d.MotionQueueManager
        EmotManager,
        HandManager,
        BreathManager,
        EyeManager,
        OtherManager;

    // Корутины
    private IEnumerator
        eyeCor,
        breathCor;

    // Данные для анимации movie
    public List<string> keyAnim;
    /// <summary>
    /// Paired by index with keyAnim. Holds each key's current position between movie animations.
    /// </summary>
    public List<float> startKeys;
    /// <summary>
    /// Filled by PlayAnimation and emptied after each key transition.
    /// </summary>
    public List<float> endKeys;

    /// <summary>
    /// 24 is the base rate. PlayKeyAnim waits 0.01 s per step at 24 and 0.005 s at 48.
    /// </summary>
    private float speed = 24f;      // Скорость анимации

    private string characterFolder; // путь к папке персонажа
    private Matrix4x4 live2DCanvasPos;

    // Инициализация компонента
    private void Awake()
    {
        live2d.Live2D.init();
        
        // Запускаем менеджеры анимаций
        EmotManager = new live2d.MotionQueueManager ();
        HandManager = new live2d.MotionQueueManager ();
        BreathManager = new live2d.MotionQueueManager ();
        EyeManager  = new live2d.MotionQueueManager ();
        OtherManager = new live2d.MotionQueueManager ();
    }

    // Загружает спрайт персонажа из папки по директории way
    public void LoadFiles(string[] keys, string[] startkey, string[] handkeys, string[] handstartkey, TextAsset moc, Texture2D tex, string way)
    {
        // Загрузка основных файлов
        mocFile = moc;
        live2DModel = live2d.Live2DModelUnity.loadModel(mocFile.bytes);

        textureFiles = tex;
        live2DModel.setTexture(0, textureFiles);

        // Смещение моделей
        float modelWidth = live2DModel.getCanvasWidth();
        live2DCanvasPos = Matrix4x4.Ortho(0, modelWidth, modelWidth, 0, -50.0f, 50.0f);

        // Смещение в стартовое положение анимации movie
        for (int i = 0; i < keys.Length; ++i)
        {
            // keys and startkey are paired by index, so startkey needs at least keys.Length
            // entries of numeric text.
            live2DModel.setParamFloat(keys[i], Convert.ToSingle(startkey[i]));
            // The lists are appended here, not reset. End clears them, so it must run before
            // loading another model.
            keyAnim.Add(keys[i]);
            startKeys.Add(Convert.ToSingle(startkey[i]));
        }

        if (handkeys != null)
        {
            for (int i = 0; i < handkeys.Length; ++i)
            {
                // Hand keys only get a start value. They are not tracked for PlayKeyAnim.
                live2DModel.setParamFloat(handkeys[i], Convert.ToSingle(handstartkey[i]));
            }
        }

        // Загрузка анимации дыхания и циклическое проигрывание
        TextAsset motionBreathFile = (TextAsset)Resources.Load("images/live2d/" + way + "/anim/dihanie.mtn", typeof(TextAsset));
        if (motionBreathFile != null)
        {
            motionBreath = live2d.Live2DMotion.loadMotion(motionBreathFile.bytes);
            // Breathing repeats with a random pause of 0.8–1.0 s after each play.
            breathCor = LoopAnim(0.8f, 1.0f, motionBreath, BreathManager, breathCor);
            StartCoroutine(breathCor);
        }
        // Загрузка анимации глаз и циклическое проигрывание
        TextAsset motionEyeFile = (TextAsset)Resources.Load("images/live2d/" + way + "/anim/glaza_" + live2DModel.getParamFloat("GLAZA_otkr") + ".mtn", typeof(TextAsset));
        if (motionEyeFile != null)
        {
            motionEye = live2d.Live2DMotion.loadMotion(motionEyeFile.bytes);
            eyeCor = LoopAnim(3.0f, 4.0f, motionEye, EyeManager, eyeCor);
            StartCoroutine(eyeCor);

            // Set only when an eye motion exists. PlayAnimation builds its eye path from this
            // folder.
            characterFolder = way;
        }
    }

    // Процессорное обновление, стандартный способ использования библиотеки live2d
    private void Update()
    {
        if (live2DModel == null) return;
        live2DModel.setMatrix(transform.localToWorldMatrix * live2DCanvasPos);
        EmotManager.updateParam(live2DModel);
        HandManager.updateParam(live2DModel);
        BreathManager.updateParam(live2DModel);
        EyeManager.updateParam(live2DModel);
        OtherManager.updateParam(live2DModel);
        live2DModel.update();
    }

    // Рисование, стандартный способ использования библиотеки live2d
    private void OnRenderObject()
    {
        if (live2DModel == null) return;
        live2DModel.draw();
    }

    // Для запуска анимации movie, где handway - путь к анимации рук, endKeys - движение в конечное положение
    public IEnumerator PlayAnimation(string[] endkey, string handway = null)
    {
        // Останавливаем воспроизведение анимации глаз
        try { StopCoroutine(eyeCor); } catch { }

        if (handway != null)
        {
            // Получаем данные для воспроизведения анимации
            TextAsset other = (TextAsset)Resources.Load(handway, typeof(TextAsset));
            // handway must name an existing TextAsset, or the null result fails here.
            motionHands = live2d.Live2DMotion.loadMotion(other.bytes);
            motionHands.setFadeIn(0);
            motionHands.setFadeOut(0);
            motionHands.setFPS(speed);

            // Проигрываем анимацию
            HandManager.startMotion(motionHands, false);
        }

        // endkey pairs with keyAnim by index and needs at least keyAnim.Count values.
        for (int i = 0; i < endkey.Length; ++i)
            endKeys.Add(Convert.ToSingle(endkey[i]));

        // The eye loop stays stopped until the keys reach their end positions.
        yield return StartCoroutine(PlayKeyAnim());


        // Если играется другая анимация, то ждем, пока она закончится
        if (handway != null)
            while (!HandManager.isFinished()) yield return null;

        // Загрузка анимации глаз и циклическое проигрывание
        TextAsset motionEyeFile = (TextAsset)Resources.Load("images/live2d/" + characterFolder + "/anim/glaza_" + live2DModel.getParamFloat("GLAZA_otkr") + ".mtn", typeof(TextAsset));
        // Reloaded after the move because GLAZA_otkr may now select a different eye file.
        if (motionEyeFile != null)
        {
            motionEye = live2d.Live2DMotion.loadMotion(motionEyeFile.bytes);
            eyeCor = LoopAnim(3.0f, 4.0f, motionEye, EyeManager, eyeCor);
            StartCoroutine(eyeCor);
        }
    }

    // Для перевода персонажей в новое положение
    private IEnumerator PlayKeyAnim()
    {
        int start = 0;
        do
        {
            ++start;
            // Each step waits at least one frame, so the 30 steps take at least 0.3 s at speed 24.
            yield return new WaitForSeconds(0.01f / (speed / 24));
            for (int i = 0; i < keyAnim.Count; ++i)
            {
                // Linear steps of (end - start) / 30. For example, 0 to 3 goes 0.1, 0.2, … and
                // reaches 3.0 on step 30.
                live2DModel.setParamFloat(keyAnim[i], startKeys[i] + ((endKeys[i] - startKeys[i]) / 30) * start);
            }
        } while (start < 30);

        // Запись новых данных в startKeys
        for (int i = 0; i < keyAnim.Count; ++i)
            startKeys[i] = endKeys[i];

        // Cleared so the next PlayAnimation can append a fresh set.
        endKeys.Clear();
    }

    // Циклически воспроизводить анимацию. minWaitTime, maxWaitTime - минимальное и максимальное время между запусками анимации, anim - сама анимация, mng - ее менеджер
    private IEnumerator LoopAnim(float minWaitTime, float maxWaitTime, live2d.Live2DMotion anim, live2d.MotionQueueManager mng, IEnumerator cor)
    {
        // Never exits by itself. It ends only through StopCoroutine or StopAllCoroutines.
        while (true)
        {
            // Проигрывание анимации
            anim.setFadeIn(0);
            anim.setFadeOut(0);
            // FPS is set again on every start, so a ChangeSpeed call applies from the next cycle.
            anim.setFPS(speed);
            mng.startMotion(anim, false);

            // Ждем окончания воспроизведения анимации
            while (!mng.isFinished()) yield return null;

            // Ждем случайное время
            yield return new WaitForSeconds(UnityEngine.Random.Range(minWaitTime, maxWaitTime));
        }
    }

    // Завершение
    public void End()
    {
        // Coroutines go first because they keep driving the model. The try covers End being called
        // before any model was loaded.
        StopAllCoroutines();
        try
        {
            live2DModel.releaseModel();
        }
        catch { }
        live2DModel = null;
        mocFile = null;
        textureFiles = null;
        transform.localScale = new Vector3(9.5f, 9.5f, 1.0f);
        keyAnim.Clear();
        startKeys.Clear();
        motionHands = null;
        motionBreath = null;
        motionEye = null;
    }

    // Изменить скорость анимации
    public void ChangeSpeed(float newSpeed)
    {
        // Also changes the PlayKeyAnim step time and the FPS of motions started later.
        speed = newSpeed;
        if (motionBreath != null) motionBreath.setFPS(newSpeed);
        if (motionEye != null) motionEye.setFPS(newSpeed);
        if (motionHands != null) motionHands.setFPS(newSpeed);
    }

}
