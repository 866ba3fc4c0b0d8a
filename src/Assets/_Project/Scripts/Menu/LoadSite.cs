/*
 * Hands the string it receives straight to Unity's Application.OpenURL, which opens it with the
 * system's handler.
 */
using UnityEngine;

public class LoadSite : MonoBehaviour
{
    public void OpenSite(string sitename) => Application.OpenURL(sitename);
}
