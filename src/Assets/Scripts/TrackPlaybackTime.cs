/*
 * Shows the Toolbox AudioSource's playback position and clip length as "mm:ss/mm:ss" in this Text,
 * refreshed every frame while a clip is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackPlaybackTime : MonoBehaviour
{
	private Text _playbackText;
	private AudioSource _music;

	private string _playedTime;
	private string _overallTime;

	void Awake()
	{
		_playbackText = gameObject.GetComponent<Text>();
		_music = GameObject.Find("(singleton) Toolbox").GetComponent<AudioSource>();
	}

    void Update()
    {
		if (_music.clip != null)
		{
			// Minutes below 10 get a leading zero: at 75 seconds, 75/60 is 1.25, so the text
			// becomes "01:".
			if (_music.time / 60 % 60 >= 0 && _music.time / 60 % 60 < 10)
			{
				_playedTime = "0" + Mathf.FloorToInt(_music.time / 60) + ":";
			}
			else
			{
				_playedTime = Mathf.FloorToInt(_music.time / 60) + ":";
			}

			// Seconds are padded the same way and floored after the modulo: 65.4 seconds gives
			// 5.4, so "01:05".
			if (_music.time % 60 >= 0 && _music.time % 60 < 10)
			{
				_playedTime += "0" + Mathf.FloorToInt(_music.time % 60);
			}
			else
			{
				_playedTime += Mathf.FloorToInt(_music.time % 60);
			}

			// The clip length goes through the same minute and second formatting to build the
			// total.
			if (_music.clip.length / 60 % 60 >= 0 && _music.clip.length / 60 % 60 < 10)
			{
				_overallTime = "0" + Mathf.FloorToInt(_music.clip.length / 60) + ":";
			}
			else
			{
				_overallTime = Mathf.FloorToInt(_music.clip.length / 60) + ":";
			}

			if (_music.clip.length % 60 >= 0 && _music.clip.length % 60 < 10)
			{
				_overallTime += "0" + Mathf.FloorToInt(_music.clip.length % 60);
			}
			else
			{
				_overallTime += Mathf.FloorToInt(_music.clip.length % 60);
			}

			_playbackText.text = _playedTime + "/" + _overallTime;
		}
	}
}
