/*
 * Captures the screen into a reusable texture. Grab raises a flag; the next OnPostRender of this
 * camera reads the whole screen into the texture, applies it and sets isReady for callers to poll.
 */
using UnityEngine;

public class CaptureScreenshot : MonoBehaviour
{
    public Texture2D screenshot { get; private set; }
    public bool isReady { get; private set; }

    private bool _grab;
    void Awake()
    {
        screenshot = new Texture2D(Screen.width, Screen.height);
    }
    void OnPostRender()
    {
        if (_grab)
        {
            _grab = false;
            screenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();
            isReady = true;
        }
    }
    public void Grab()
    {
        isReady = false;
        _grab = true;
    }
}
