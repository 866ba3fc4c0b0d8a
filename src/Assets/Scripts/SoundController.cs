using UnityEngine;

// Музыка, фоновые звуки и звуковые эффекты из сценария
public class SoundController : MonoBehaviour
{
    public AudioSource _music;                      // Музыка
    public AudioSource _ambience;                   // Фоновые звуки
    public AudioSource _sfx;                        // Звуковые эффекты

    void Awake()
    {
        _music.loop = true;
        _ambience.loop = true;
    }

    // play music <name>
    public void PlayMusic(string name)
    {
        _music.clip = (AudioClip)Resources.Load("sounds/music/" + name, typeof(AudioClip));
        _music.Play();
    }

    // play ambience <name>
    public void PlayAmbience(string name)
    {
        _ambience.clip = (AudioClip)Resources.Load("sounds/ambience/" + name, typeof(AudioClip));
        _ambience.Play();
    }

    // play sound <name>
    public void PlaySound(string name)
    {
        _sfx.clip = (AudioClip)Resources.Load("sounds/sfx/" + name, typeof(AudioClip));
        _sfx.Play();
    }

    // stop music
    public void StopMusic()
    {
        _music.Stop();
    }

    // stop ambience
    public void StopAmbience()
    {
        _ambience.Stop();
    }
}
