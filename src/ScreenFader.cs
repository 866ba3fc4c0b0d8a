/*
 * On Awake, fades the attached Image from opaque black to transparent over time seconds, a step
 * per frame, then disables it and clears _isFading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// Плавное появление сцены из черного
public class ScreenFader : MonoBehaviour
{
    public float time = 1f;
    [HideInInspector]
    public bool _isFading = true;

    private Image _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        _isFading = true;
        _image.enabled = true;
        _image.color = new Color(0f, 0f, 0f, 1f);

        float alphaValue = 1f;
        while (alphaValue > 0f)
        {
            // With time = 1 at 50 frames a second, alpha falls 0.02 per frame, so the fade takes
            // about 50 frames.
            alphaValue -= Time.deltaTime / time;
            _image.color = _image.color.GetColorWithNewAlpha(alphaValue);
            yield return null;
        }

        _image.enabled = false;
        _isFading = false;
    }
}
