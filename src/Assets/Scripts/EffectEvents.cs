/*
 * Fades every AudioSource on the object and its children from its current volume down to zero over
 * time seconds, then stops them. StopAllSounds only starts this fade as a coroutine.
 */
using UnityEngine;
using System.Collections;

// События анимированного фона
public class EffectEvents : MonoBehaviour
{
    // Плавно заглушить и остановить все звуки объекта за время time
    public void StopAllSounds(float time)
    {
        StartCoroutine(FadeSounds(time));
    }

    private IEnumerator FadeSounds(float time)
    {
        AudioSource[] sounds = GetComponentsInChildren<AudioSource>();
        // Starting volumes are captured once, so each frame interpolates from the original level,
        // not from the last faded one.
        float[] volumes = new float[sounds.Length];
        for (int i = 0; i < sounds.Length; i++)
            volumes[i] = sounds[i].volume;

        float elapsedTime = 0f;
        // If time is zero or less the loop is skipped and the sounds stop at once.
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            for (int i = 0; i < sounds.Length; i++)
                sounds[i].volume = Mathf.Lerp(volumes[i], 0f, elapsedTime / time);
            yield return null;
        }

        for (int i = 0; i < sounds.Length; i++)
            sounds[i].Stop();
    }
}
