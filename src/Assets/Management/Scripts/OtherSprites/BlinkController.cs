/*
 * Drives a two-part overlay: each public call shows both halves, plays a pair of animator states,
 * then starts a timer that clears the busy flag. Unblink and Blinking also hide the halves when
 * the timer ends, and calls made while busy are ignored.
 */
using UnityEngine;
using System.Collections;

public class BlinkController : MonoBehaviour 
{
    public GameObject up;
    public GameObject down;

    /// <summary>
    /// Indices 0 and 1 must exist, since every public method plays a state on both.
    /// </summary>
    private Animator[] _animators;

    private bool _blinking;

    void Awake()
    {
        // Collected before the halves are deactivated, because GetComponentsInChildren skips
        // inactive objects by default.
        _animators = gameObject.GetComponentsInChildren<Animator>();
        up.SetActive(false);
        down.SetActive(false);
    }

    public void Blink()
    {
        if (!_blinking)
        {
            _blinking = true;
            up.SetActive(true);
            down.SetActive(true);
            _animators[0].Play("blink_down");
            _animators[1].Play("blink_up");
            // The halves stay visible after the 1.5 s timer; only the flag is cleared.
            StartCoroutine(NotBlinkingWithDelay(1.5f));
        }
    }

    public void Unblink()
    {
        if (!_blinking)
        {
            _blinking = true;
            up.SetActive(true);
            down.SetActive(true);
            _animators[0].Play("unblink_up");
            _animators[1].Play("unblink_down");
            StartCoroutine(DisableWithDelay(1.5f));
        }
    }

    public void Blinking()
    {
        if (!_blinking)
        {
            _blinking = true;
            up.SetActive(true);
            down.SetActive(true);
            _animators[0].Play("blinking_down");
            _animators[1].Play("blinking_up");
            // Other calls are ignored for these 5 seconds.
            StartCoroutine(DisableWithDelay(5f));
        }
    }

    IEnumerator DisableWithDelay(float time)
    {
        yield return new WaitForSeconds(time);
        up.SetActive(false);
        down.SetActive(false);
        _blinking = false;
    }

    IEnumerator NotBlinkingWithDelay(float time)
    {
        yield return new WaitForSeconds(time);
        _blinking = false;
    }
}
