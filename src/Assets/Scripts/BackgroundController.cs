/*
 * Swaps the scene background between static sprites and animated prefab backgrounds, and runs the
 * screen transitions around each swap. The next background is first staged by LoadTempBackground,
 * either as a sprite on the temp Image or as an inactive "TempBG" object under the Effects parent.
 * SceneTransition then picks an effect, and each effect coroutine ends by calling SetBG, which
 * promotes the staged background to the live one. The flags isAnim and isAnimTemp record whether
 * the live and the staged backgrounds are animated, and every step branches on them. After each
 * swap the transitions advance the scene predictor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundController : MonoBehaviour {
	public Image _background;
	public Image _tempBackground;

	public RawImage _backgroundAnim;
	public RawImage _tempBackgroundAnim;

	private Transform _animBGParent;

	private Animator _backgroundAnimator;

	private Image _fadeImage;
	private bool _loadingInTempBackground;

	private Animator[] _screenAnimator;
	private Animator _backgroundCameraAnimator;

	private SpriteController _srpiteCtrl;
	private ScriptReferencesPool _srp;

	public bool isAnim;
	public bool isAnimTemp;

	public bool canShowAnim;

	/// <summary>
	/// Order of lookups matters: the first Image and RawImage among the children are the live
	/// background, and the second of each is the temp layer. Both animated RawImages start hidden,
	/// and the fade overlay starts transparent and disabled.
	/// </summary>
	void Awake(){
		_srp = GameObject.Find ("_GameController").GetComponent<ScriptReferencesPool>();

		_animBGParent = GameObject.Find("Effects").transform;

		_background = gameObject.GetComponentsInChildren<Image>()[0];
		_tempBackground = gameObject.GetComponentsInChildren<Image>()[1];
		_backgroundAnim = gameObject.GetComponentsInChildren<RawImage>()[0];
		_tempBackgroundAnim = gameObject.GetComponentsInChildren<RawImage>()[1];

		_backgroundAnim.gameObject.SetActive(false);
		_tempBackgroundAnim.gameObject.SetActive(false);
		_backgroundAnimator = transform.GetChild(0).GetComponent<Animator>();

		_fadeImage = GameObject.Find ("Canvas/FadeImage").GetComponent<Image>();
		_fadeImage.color = StaticFunctions.GetColorWithNewAlpha(_fadeImage.color, 0);
		_fadeImage.enabled = false;

		_backgroundCameraAnimator = GameObject.Find 	("Cameras/Background").GetComponent<Animator>();
		// Index 0 shakes the cameras and index 1 shakes the dialogue box; ShakeScreen drives both
		// together.
		_screenAnimator =			new Animator[2];
		_screenAnimator[0] = 		GameObject.Find ("Cameras").GetComponent<Animator>();
		_screenAnimator[1] = 		GameObject.Find ("Canvas/DialogueBox").GetComponent<Animator>();
	}

	/// <summary>
	/// Stages the next background without showing it; the word count selects the form. With 2 or 4
	/// words, words[1] is loaded from images/bg. With 3 or 5 words, words[1] is a folder and
	/// words[2] a name, and the folder "animbg" instantiates a prefab instead of loading a sprite.
	/// Any other count loads nothing.
	/// </summary>
	public IEnumerator LoadTempBackground(string[] words){
		_tempBackground.enabled = true;

		switch (words.Length) {
			case 2:
			case 4:
				if (isAnimTemp) {
					_tempBackgroundAnim.gameObject.SetActive (false); _tempBackground.gameObject.SetActive (true);
					isAnimTemp = false;
				}

				_tempBackground.sprite = Resources.Load ("images/bg/" + words [1], typeof(Sprite)) as Sprite;
				if(_tempBackground.sprite == null){
					Debug.Log ("There is no image " + words[1] + " in folder bg");
				}
			break;

			case 3:
			case 5:
				if (words [1] == "animbg") {
					if (!isAnimTemp) {_tempBackgroundAnim.gameObject.SetActive(true); _tempBackground.gameObject.SetActive(false); isAnimTemp = true;}	// es animation

					// The prefab stays inactive and named "TempBG" at y = 100 until a transition
					// activates it and SetBG renames it to "BG".
					GameObject animBG = Instantiate(Resources.Load("effects/" + words[1] + "/" + words[2])) as GameObject;
					animBG.SetActive(false);
					animBG.name = "TempBG";
					animBG.transform.SetParent(_animBGParent);
					animBG.transform.position = new Vector3(0, 100, 7);
				} else {
					if (isAnimTemp) {
						_tempBackgroundAnim.gameObject.SetActive(false);
						_tempBackground.gameObject.SetActive(true);
						isAnimTemp = false;
					}
						
					_tempBackground.sprite = Resources.Load ("images/" + words [1] + "/" + words [2], typeof(Sprite)) as Sprite;
					if (_tempBackground.sprite == null) {
						Debug.Log ("There is no image \"" + words [2] + "\" in folder \"" + words [1] + "\".");
					}
				}
			break;
		}

		// The temp Image is enabled only while loading; SceneTransition enables it again when the
		// swap actually runs.
		_tempBackground.enabled = false;
		yield return null;
	}

	/// <summary>
	/// With no toShow list, effect[0] selects the transition. With a list, "show" lines are
	/// gathered until a "with" line; that line's effect replaces the effect argument and runs with
	/// the gathered sprites. Dissolve receives the "with" line itself, while the other effects
	/// append {"with","none"} so the sprites appear without their own effect.
	/// </summary>
	public IEnumerator SceneTransition(string pathToImage, string[] effect, List<string[]> toShow = null){
		if(isAnimTemp){ _tempBackgroundAnim.enabled = true; } else {_tempBackground.enabled = true;}
		_backgroundAnimator.enabled = false;

		if (toShow == null)	{
			switch (effect [0]){
				case "dissolve":
					yield return StartCoroutine(DissolveScreen	(effect, null, true));
				break;

				case "fade":
					yield return StartCoroutine(FadeScreen		(effect, true));
				break;

				case "vpunch":
					yield return StartCoroutine(ReplaceBackground());
					yield return StartCoroutine(ShakeScreen(true));
				break;

				case "hpunch":
					yield return StartCoroutine(ReplaceBackground());
					yield return StartCoroutine(ShakeScreen(false));
				break;

				case "shake":
					// Shake hides the character sprites first and reads the shake state name and
					// dissolve time from effect[1] and effect[2].
					yield return StartCoroutine(_srp.spriteController.HideAll(_srp.variablesPool.defaultDissolveTime));
					yield return StartCoroutine(BackgroundShake(effect[1], effect[2]));
				break;

				case "none":
				default:
					yield return StartCoroutine(ReplaceBackground());
				break;
			}
		} else {
			List<string[]> imagesToShow = new List<string[]>();
			foreach (string[] words in toShow) {
				switch (words[0]) {
					case "show":
						imagesToShow.Add(words);
					break;

					case "with":
						effect = Toolbox.Instance.effects.GetEffect(words[1]);
						switch (effect [0]){
							case "dissolve":
								imagesToShow.Add(words);
								yield return StartCoroutine	(DissolveScreen	(effect, imagesToShow, true));
							break;

							case "fade":
								imagesToShow.Add(new string[] {"with", "none"});
								yield return StartCoroutine	(FadeScreen		(effect, true, imagesToShow));
							break;

							case "vpunch":
								imagesToShow.Add(new string[] {"with", "none"});
								yield return StartCoroutine	(ReplaceBackground(imagesToShow));
								yield return StartCoroutine	(ShakeScreen(true));
							break;

							case "hpunch":
								imagesToShow.Add(new string[] {"with", "none"});
								yield return StartCoroutine	(ReplaceBackground(imagesToShow));
								yield return StartCoroutine	(ShakeScreen(false));
							break;

							case "shake":
								yield return StartCoroutine(_srp.spriteController.HideAll(_srp.variablesPool.defaultDissolveTime));
								imagesToShow.Add(new string[] {"with", "none"});
								yield return StartCoroutine	(BackgroundShake(effect[1], effect[2], imagesToShow));
							break;

							case "none":
							default:
								imagesToShow.Add(new string[] {"with", "none"});
								yield return StartCoroutine(ReplaceBackground(imagesToShow));
							break;
						}
					break;
				}
			}
		}

		// Disables whichever temp layer this call enabled, because isAnimTemp may have been
		// changed by SetBG in between.
		if (isAnimTemp) {
			_tempBackgroundAnim.enabled = false;
		} else {
			_tempBackground.enabled = false;
		}
	}

	/// <summary>
	/// Expects effect[1] as fade-in seconds, effect[2] as hold seconds, effect[3] as fade-out
	/// seconds and effect[4] as an RRGGBB hex colour. Speed is 1 / seconds, so "0.5" gives 2 alpha
	/// per second, which is about half a second from 0 to 1. When the screen is covered, changeBG
	/// swaps the background; otherwise a non-null bgIsAnimation plays that state on the background
	/// animator instead.
	/// </summary>
	public IEnumerator FadeScreen(string[] effect, bool changeBG = true, List<string[]> toShow = null, string bgIsAnimation = null, bool waitForPredictor = false){
		_fadeImage.enabled = true;
		float alphaValue  = _fadeImage.color.a;
		float fadingSpeed = 1 / Convert.ToSingle (effect[1], CultureInfo.InvariantCulture);
		// Only RGB comes from the hex, so "FF0000" gives (1, 0, 0) while the overlay keeps its
		// current alpha.
		_fadeImage.color = new Color(Convert.ToUInt32(effect[4].Substring(0, 2), 16) / 255f, Convert.ToUInt32(effect[4].Substring(2, 2), 16) / 255f, Convert.ToUInt32(effect[4].Substring(4, 2), 16) / 255f, _fadeImage.color.a);
		
		// Stops the sounds of the outgoing animated background over the same time the fade-in
		// takes.
		if(isAnim) {
			for (int i = 0; i < _animBGParent.childCount; i++) {
				if (_animBGParent.GetChild (i).name == "BG") {
					EffectEvents[] eventsS = _animBGParent.GetChild (i).GetComponentsInChildren<EffectEvents> ();
					if (eventsS != null) {
						for (int j = 0; j < eventsS.Length; j++) {
							eventsS [j].StopAllSounds (Convert.ToSingle (effect [1], CultureInfo.InvariantCulture));
						}
					}
				}
			}
		}

		while (alphaValue < 1f){
			alphaValue += Time.deltaTime * fadingSpeed;
			_fadeImage.color = StaticFunctions.GetColorWithNewAlpha(_fadeImage.color, alphaValue);
			yield return null;
		}

		if (changeBG){
			// Sprites are hidden and the staged prefab is activated while the overlay is opaque,
			// so neither change is seen.
			yield return StartCoroutine(_srp.spriteController.HideAll(0f));
			_backgroundAnimator.enabled = false;
			if (isAnimTemp) {
				for (int i = 0; i < _animBGParent.childCount; i++) {
					if (_animBGParent.GetChild(i).name == "TempBG") {_animBGParent.GetChild(i).gameObject.SetActive(true); }
				}
			}
			SetBG();
			// Both branches step the predictor once; the first also hands its result to the
			// coroutine runner.
			if (waitForPredictor) { yield return _srp.scenarioPreloader.scenePredictor.MoveNext (); }
			else { _srp.scenarioPreloader.scenePredictor.MoveNext(); }
		} else if (bgIsAnimation != null) {
			yield return StartCoroutine(_srp.spriteController.HideAll(0f));
			_backgroundAnimator.enabled = true;
			_backgroundAnimator.Play(bgIsAnimation);
			if (waitForPredictor) { yield return _srp.scenarioPreloader.scenePredictor.MoveNext (); }
			else { _srp.scenarioPreloader.scenePredictor.MoveNext(); }
		}

		// Waits until the sprite creator finishes before the new sprites are shown.
		while(_srp.spriteCreator.creating){ yield return null; }

		// Not awaited, so the hold and fade-out start while the sprites are still appearing.
		if (toShow != null) {StartCoroutine(_srp.spriteController.Show(toShow));}

		yield return new WaitForSeconds(Convert.ToSingle (effect[2], CultureInfo.InvariantCulture));
		canShowAnim = true;

		fadingSpeed = 1 / Convert.ToSingle (effect[3], CultureInfo.InvariantCulture);
		while (alphaValue > 0f){
			alphaValue -= Time.deltaTime * fadingSpeed;
			_fadeImage.color = StaticFunctions.GetColorWithNewAlpha(_fadeImage.color, alphaValue);
			yield return null;
		}

		_fadeImage.enabled = false;
	}

	/// <summary>
	/// Works like the other overload, but instead of swapping the background it hides and shows
	/// sprite slots instantly while the screen is covered; the same effect[1] to effect[4] layout
	/// applies.
	/// </summary>
	public IEnumerator FadeScreen(string[] effect, List<int> toShow = null, List<int> toHide = null, bool waitForPredictor = false){
		_fadeImage.enabled = true;
		float alphaValue  = _fadeImage.color.a;
		float fadingSpeed = 1 / Convert.ToSingle (effect[1], CultureInfo.InvariantCulture);
		_fadeImage.color = new Color(Convert.ToUInt32(effect[4].Substring(0, 2), 16) / 255f, Convert.ToUInt32(effect[4].Substring(2, 2), 16) / 255f, Convert.ToUInt32(effect[4].Substring(4, 2), 16) / 255f, _fadeImage.color.a);

		while (alphaValue < 1f){
			alphaValue += Time.deltaTime * fadingSpeed;
			_fadeImage.color = StaticFunctions.GetColorWithNewAlpha(_fadeImage.color, alphaValue);
			yield return null;
		}

		if (toHide != null) { 
			foreach (int slot in toHide) {
				yield return StartCoroutine(_srp.spriteController.ImageDissolve(0, slot));
			}
		}

		if (waitForPredictor) { yield return _srp.scenarioPreloader.scenePredictor.MoveNext (); }
		else { _srp.scenarioPreloader.scenePredictor.MoveNext(); }

		while(_srp.spriteCreator.creating){ yield return null; }

		if (toShow != null) {
			foreach (int slot in toShow) {
				yield return StartCoroutine(_srp.spriteController.ImageDissolve(0, slot, true));
			}
		}

		yield return new WaitForSeconds(Convert.ToSingle (effect[2], CultureInfo.InvariantCulture));

		fadingSpeed = 1 / Convert.ToSingle (effect[3], CultureInfo.InvariantCulture);
		while (alphaValue > 0f){
			alphaValue -= Time.deltaTime * fadingSpeed;
			_fadeImage.color = StaticFunctions.GetColorWithNewAlpha(_fadeImage.color, alphaValue);
			yield return null;
		}

		_fadeImage.enabled = false;
	}

	/// <summary>
	/// Plays "vpunch" or "hpunch" on both screen animators for a fixed 0.4 s. Rebind then resets
	/// the animated objects before the animators are turned off, so nothing stays displaced.
	/// </summary>
	public IEnumerator ShakeScreen(bool vertical = true){
		for(int i = 0; i < _screenAnimator.Length; i++){
			_screenAnimator[i].enabled = true;
		}

		if (vertical) {
			for(int i = 0; i < _screenAnimator.Length; i++){
				_screenAnimator[i].Play("vpunch");
			}
		} else {
			for(int i = 0; i < _screenAnimator.Length; i++){
				_screenAnimator[i].Play("hpunch");
			}
		}

		yield return new WaitForSeconds(0.4f);

		for(int i = 0; i < _screenAnimator.Length; i++){
			_screenAnimator[i].Rebind();
			_screenAnimator[i].enabled = false;
		}
	}

	/// <summary>
	/// The dissolve runs alongside the shake without being awaited and does not wait for the
	/// dialogue box. The wait uses the length of the clip whose name equals shakeName; if no clip
	/// matches, the camera animator is turned off immediately.
	/// </summary>
	public IEnumerator BackgroundShake(string shakeName, string dissolveTime, List<string[]> imagesToShow = null){
		_backgroundCameraAnimator.enabled = true;
		StartCoroutine(DissolveScreen(new string[]{"dissolve", dissolveTime}, imagesToShow, false));


		_backgroundCameraAnimator.Play(shakeName);
		foreach (AnimationClip ac in _backgroundCameraAnimator.runtimeAnimatorController.animationClips){
			if (ac.name == shakeName){
				yield return new WaitForSeconds (ac.length);
				break;
			}
		}

		_backgroundCameraAnimator.enabled = false;
	}

	/// <summary>
	/// Cross-fades the staged background in over effect[1] seconds, then promotes it with SetBG.
	/// alphaValue starts from the static temp Image's alpha even when the animated layer is the one
	/// being faded.
	/// </summary>
	IEnumerator DissolveScreen(string[] effect, List<string[]> imagesToShow = null, bool waitForDB = true){
		float alphaValue  = _tempBackground.color.a;
		float fadingSpeed = 1 / Convert.ToSingle (effect[1], CultureInfo.InvariantCulture);

		yield return StartCoroutine(_srp.spriteController.HideAll(_srp.variablesPool.defaultDissolveTime));

		// The dialogue box is faded out over 0.5 s; waitForDB decides whether this coroutine waits
		// for that fade.
		if (_srp.dialogueBoxController.dialogueBoxIsVisible) { 
			if (waitForDB) { yield return StartCoroutine(_srp.dialogueBoxController.DialogueBoxDissolve(0.5f, false, true)); }
			else { StartCoroutine(_srp.dialogueBoxController.DialogueBoxDissolve(0.5f, false, true)); }
		}

		while(_srp.spriteCreator.creating){ yield return null; }
		if (imagesToShow != null) { StartCoroutine(_srp.spriteController.Show(imagesToShow)); }

		// The staged prefab is activated before its layer fades in. In both branches, an animated
		// outgoing background has its sounds stopped over the dissolve time.
		if (isAnimTemp) {
			for (int i = 0; i < _animBGParent.childCount; i++) {
				if (_animBGParent.GetChild(i).name == "TempBG") { _animBGParent.GetChild(i).gameObject.SetActive(true);	}
			}
			if (isAnim) {
				for (int i = 0; i < _animBGParent.childCount; i++) {
					if (_animBGParent.GetChild (i).name == "BG") {
						EffectEvents[] eventsS = _animBGParent.GetChild (i).GetComponentsInChildren<EffectEvents> ();
						if (eventsS != null) {
							for (int j = 0; j < eventsS.Length; j++) {
								eventsS [j].StopAllSounds (Convert.ToSingle (effect [1], CultureInfo.InvariantCulture));
							}
						}
					}
				}
			}

			while (alphaValue < 1f){
				alphaValue += Time.deltaTime * fadingSpeed;
				_tempBackgroundAnim.color = StaticFunctions.GetColorWithNewAlpha(_tempBackgroundAnim.color, alphaValue);
				yield return null;
			}

			canShowAnim = true;
		} else {
			if (isAnim) {
				for (int i = 0; i < _animBGParent.childCount; i++) {
					if (_animBGParent.GetChild (i).name == "BG") {
						EffectEvents[] eventsS = _animBGParent.GetChild (i).GetComponentsInChildren<EffectEvents> ();
						if (eventsS != null) {
							for (int j = 0; j < eventsS.Length; j++) {
								eventsS [j].StopAllSounds (Convert.ToSingle (effect [1], CultureInfo.InvariantCulture));
							}
						}
					}
				}
			}

			while (alphaValue < 1f){
				alphaValue += Time.deltaTime * fadingSpeed;
				_tempBackground.color = StaticFunctions.GetColorWithNewAlpha(_tempBackground.color, alphaValue);
				yield return null;
			}
		}

		SetBG();

		// Resets the temp layer to transparent so the next transition starts its fade from alpha
		// 0.
		if (isAnimTemp) {
			_tempBackgroundAnim.color = StaticFunctions.GetColorWithNewAlpha(_tempBackgroundAnim.color, 0);
		} else {
			_tempBackground.color = StaticFunctions.GetColorWithNewAlpha(_tempBackground.color, 0);
		}

		yield return _srp.scenarioPreloader.scenePredictor.MoveNext ();
	}

	/// <summary>
	/// Swaps with no visible transition: the temp layer is made opaque, promoted and cleared again
	/// in the same frame. The sprites are then shown with false passed to Show.
	/// </summary>
	IEnumerator ReplaceBackground(List<string[]> imagesToShow = null, bool waitForPredictor = false){
		yield return StartCoroutine(_srp.spriteController.HideAll(0));
		if (isAnimTemp) {
			for (int i = 0; i < _animBGParent.childCount; i++) {
				if (_animBGParent.GetChild (i).name == "TempBG") {_animBGParent.GetChild (i).gameObject.SetActive (true); }
			}
			_tempBackgroundAnim.color = StaticFunctions.GetColorWithNewAlpha(_tempBackgroundAnim.color, 1f);
		} else {
			_tempBackground.color = StaticFunctions.GetColorWithNewAlpha(_tempBackground.color, 1f);
		}

		SetBG();

		if (isAnimTemp) {
			_tempBackgroundAnim.color = StaticFunctions.GetColorWithNewAlpha(_tempBackgroundAnim.color, 0);
		} else {
			_tempBackground.color = StaticFunctions.GetColorWithNewAlpha(_tempBackground.color, 0);
		}

		if (imagesToShow != null) { StartCoroutine(_srp.spriteController.Show(imagesToShow, false)); }
		if (waitForPredictor) { yield return _srp.scenarioPreloader.scenePredictor.MoveNext (); }
		else { _srp.scenarioPreloader.scenePredictor.MoveNext(); }
	}

	/// <summary>
	/// Promotes the staged background to the live one in four cases. Animated to animated destroys
	/// the old "BG" and renames "TempBG" to "BG" at y = 50. Static to animated does the same, hides
	/// the static Image and sets isAnim. Animated to static destroys "BG", shows the static Image
	/// and clears isAnim. Every change to static copies the temp sprite.
	/// </summary>
	void SetBG(){
		if (isAnimTemp) {
			if (isAnim) {
				for (int i = 0; i < _animBGParent.childCount; i++) {
					if (_animBGParent.GetChild(i).name == "BG") { Destroy(_animBGParent.GetChild(i).gameObject); }
				}

				for (int i = 0; i < _animBGParent.childCount; i++) {
					if (_animBGParent.GetChild(i).name == "TempBG") { _animBGParent.GetChild(i).position = new Vector3(0, 50, 7); _animBGParent.GetChild (i).name = "BG"; }
				}
			} else {
				_background.gameObject.SetActive(false); _backgroundAnim.gameObject.SetActive(true);
				for (int i = 0; i < _animBGParent.childCount; i++) {
					if (_animBGParent.GetChild(i).name == "TempBG") { _animBGParent.GetChild(i).position = new Vector3(0, 50, 7); _animBGParent.GetChild (i).name = "BG"; }
				}
				isAnim = true;
			}
		} else {
			if (isAnim) { 
				_background.gameObject.SetActive(true); _backgroundAnim.gameObject.SetActive(false);
				for (int i = 0; i < _animBGParent.childCount; i++) {
					if (_animBGParent.GetChild(i).name == "BG") { Destroy(_animBGParent.GetChild(i).gameObject); }
				}
				isAnim = false;
				_background.sprite = _tempBackground.sprite;
			} else {
				_background.sprite = _tempBackground.sprite;
			}
		}
	}
}
