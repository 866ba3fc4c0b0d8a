/*
 * Shows a vertical list of choice buttons, records which one the player picks and exposes the
 * script line to jump to. AddChoice fills buttons in queue order, and Show positions and fades in
 * only the filled ones, then waits until MakeChoice clears _makingChoice. Fading out with
 * setInactive refills the queue with every index, so the next round starts again from button 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceBoxController : MonoBehaviour {
	public GameObject buttonPrefab;

	[HideInInspector]
	public bool _makingChoice;

	private ScriptReferencesPool _srp;

	private Button[] _buttons;
	private int[] _jumps;

	/// <summary>
	/// Indices of buttons not yet given a choice. They are queued in order from 0, so the filled
	/// buttons are always the first Count − queue size.
	/// </summary>
	private Queue<int> _emptyButtons;
	private List<Image> _choices = new List<Image>();

	private RectTransform _back;
	private VerticalLayoutGroup _vlg;

	public int jumpTo {get; private set;}

	void Awake () {
		_srp = GameObject.Find ("_GameController").GetComponent<ScriptReferencesPool> ();

		_buttons = gameObject.GetComponentsInChildren<Button> ();

		_emptyButtons = new Queue<int> (_buttons.Length);
		for (int i = 0; i < _buttons.Length; i++) {
			_choices.Add (transform.GetChild (i).GetComponent<Image> ());
			_emptyButtons.Enqueue (i);
		}

		_jumps = new int[_choices.Count];

		_back = gameObject.GetComponent<RectTransform> ();
		_vlg = gameObject.GetComponent<VerticalLayoutGroup> ();

		Reload ();
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Shifts the layout by 60 units for each unused button: with 4 buttons and 3 choices, 1 is
	/// empty, giving y = 30 − 60 = −30. The box is hidden instantly before the fade-in, and the
	/// coroutine ends only after a choice is made.
	/// </summary>
	public IEnumerator Show(float fadeTime){
		_makingChoice = true;

		if (!gameObject.activeSelf) { gameObject.SetActive (true); }

		_back.sizeDelta = new Vector2 (_back.sizeDelta.x, 320);
		_vlg.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (_vlg.transform.GetComponent<RectTransform> ().anchoredPosition.x, 30 - 60 * _emptyButtons.Count);

		yield return StartCoroutine (DissolveChoiceBox (0f, false, false));
		yield return StartCoroutine (DissolveChoiceBox (fadeTime, true, false));
		while (_makingChoice) { yield return null; }
	}

	public IEnumerator DissolveChoiceBox(float time, bool dissolveIn = true, bool setInactive = false){
		if (dissolveIn) { setInactive = false; }
		// Clicks are enabled only after the fade-in and disabled before the fade-out, so a choice
		// can't be picked while the box is partly visible.
		if (dissolveIn) {
			for (int i = 0; i < _choices.Count - _emptyButtons.Count; i++) {
				_choices [i].CrossFadeAlpha (1f, time, false);
				_choices [i].GetComponentInChildren<Text> ().CrossFadeAlpha (1f, time, false);
			}
			yield return new WaitForSeconds (time);

			for (int i = 0; i < _choices.Count - _emptyButtons.Count; i++) {
				_choices [i].raycastTarget = true;
				_choices [i].GetComponentInChildren<Text> ().raycastTarget = true;
			}
		} else {
			for (int i = 0; i < _choices.Count; i++) {
				_choices [i].raycastTarget = false;
				_choices [i].GetComponentInChildren<Text> ().raycastTarget = false;
			}

			for (int i = 0; i < _choices.Count; i++) {
				_choices [i].CrossFadeAlpha (0f, time, false);
				_choices [i].GetComponentInChildren<Text> ().CrossFadeAlpha (0f, time, false);
			}
			yield return new WaitForSeconds (time);

			if (setInactive) {
				_emptyButtons.Clear ();
				for (int i = 0; i < _choices.Count; i++) { _emptyButtons.Enqueue(i); }
				gameObject.SetActive (false);
			}	
		}
	}

	/// <summary>
	/// Trims quotes, colons and whitespace from the first and last words, then joins all words with
	/// spaces; {"\"Go", "home\":"} becomes "Go home". Dequeue throws if there are more choices than
	/// buttons.
	/// </summary>
	public void AddChoice(string[] text, int line){
		string[] newText = new string[text.Length];
		System.Array.Copy(text, newText, text.Length);
		newText[0] = newText[0].Trim('"', ':', ' ', '\t');
		newText[newText.Length - 1] = newText[newText.Length - 1].Trim('"', ':', ' ', '\t');

		string finalString = string.Empty;
		for (int i = 0; i < newText.Length; i++) {
			finalString = finalString + newText [i] + ' ';
		}

		int choice = _emptyButtons.Dequeue();
		_choices [choice].transform.GetChild (0).GetComponent<Text> ().text = finalString.Trim();

		_jumps [choice] = line;
	}

	/// <summary>
	/// The stored choice number is 1-based. Clearing _makingChoice releases the wait in Show.
	/// </summary>
	public void MakeChoice(int index){
		StartCoroutine(DissolveChoiceBox(_srp.variablesPool.defaultDissolveTime, false, true));
		Toolbox.Instance.gameState._choices.Add(index + 1);
		_srp.scenarioPreloader.scenePredictor.MoveNext ();
		jumpTo = _jumps [index];
		_makingChoice = false;
	}

	/// <summary>
	/// Chooses the button folder from the time of day, falling back to day. Sprite 1 is used as the
	/// normal image and sprite 0 as both the pressed and highlighted images.
	/// </summary>
	public void Reload(){
		string path = "images/gui/choice_buttons/";
		switch (Toolbox.Instance.persistent.dayTime) {
			case (int)DayTime.Day:
				path += "day/";
			break;

			case (int)DayTime.Sunset:
				path += "sunset/";
			break;

			case (int)DayTime.Night:
				path += "night/";
			break;
		
			default:
				path += "day/";
			break;
		}

		Sprite[] sprites = Resources.LoadAll<Sprite> (path);

		for (int i = 0; i < _buttons.Length; i++) {
			_buttons[i].image.sprite = sprites[1];
			SpriteState newSpriteState = _buttons[i].spriteState;
			newSpriteState.pressedSprite = sprites[0];
			newSpriteState.highlightedSprite = sprites[0];
			_buttons[i].spriteState = newSpriteState;
		}
	}
}
