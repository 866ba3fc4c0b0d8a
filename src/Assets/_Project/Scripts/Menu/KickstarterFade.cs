/*
 * Fades this object's Image in or out over several frames, with only one fade running at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class KickstarterFade : MonoBehaviour
{
    //Приватные поля
    private Image _main;

    private IEnumerator fadeCor;
   
    void Start()
    {
        _main = GetComponent<Image>();
    }

    public void StartFade(bool show)
    {
        // Stops the fade already running; the try also covers the first call, when no earlier fade
        // exists.
        try { StopCoroutine(fadeCor); } catch {}
        fadeCor = ImageDissolve(show);
        StartCoroutine(fadeCor);
    }

    public IEnumerator ImageDissolve(bool show)
    {
        var tint = _main.color;
        // Starting from the current alpha lets a reversed fade continue smoothly. At 5 per second,
        // a full fade takes about 0.2 seconds.
        float alphaValue = _main.color.a;
        float fadingSpeed = 5f;

        if (show)
            while (alphaValue < 1f)
            {
                alphaValue += Time.deltaTime * fadingSpeed;
                _main.color = StaticFunctions.GetColorWithNewAlpha(tint, alphaValue);
                yield return null;
            }
        else
            while (alphaValue > 0f)
            { 
                alphaValue -= Time.deltaTime * fadingSpeed;
                _main.color = StaticFunctions.GetColorWithNewAlpha(tint, alphaValue);
                yield return null;
            }
    }
}
