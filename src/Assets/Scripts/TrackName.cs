/*
 * Copies the name of the clip on the Toolbox object's AudioSource into this Text every frame,
 * leaving it blank until a clip is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackName : MonoBehaviour
{
	private AudioSource _as;
	private Text _trackName;

	void Awake()
	{
		_trackName = gameObject.GetComponent<Text>();
		_as = GameObject.Find("(singleton) Toolbox").GetComponent<AudioSource>();
		_trackName.text = string.Empty;
	}

	void Update()
    {
		if (_as.clip != null)
		{
			_trackName.text = _as.clip.name;
		}
	}
}
