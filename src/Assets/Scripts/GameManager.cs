/*
 * Handlers for three UI buttons: one types a fixed phrase into the dialogue text letter by letter,
 * one sets the background to a preset sprite, and one plays a preset clip through this object's
 * AudioSource.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]

public class GameManager : MonoBehaviour
{
	public Canvas _canvas;
	public Text _dialogueText;
	[SerializeField]
	private float _textSpeed;

	public Sprite tempBackground;
	public Image background;

	public AudioClip tempsound;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}




	public void ButtonText()
	{
		StartCoroutine(writeString("Rfrjq ybnm ntrcn"));
	}

	public void ButtonBackground()
	{
		background.sprite = tempBackground;
	}

	public void ButonSound()
	{
		GetComponent<AudioSource>().clip = tempsound;
		GetComponent<AudioSource>().Play();
	}




	IEnumerator writeString(string phrase)
	{

		for (int i = 0; i < phrase.Length; i++)
		{
			// Every letter waits _textSpeed seconds before it appears, so an n-letter phrase takes
			// n × _textSpeed seconds in all.
			yield return new WaitForSeconds(_textSpeed);
			_dialogueText.text = phrase.Substring(0, i + 1);
		}
	}

	void _changeBackground(string backName)
	{
		
	}
}
