/*
 * Drives a gallery menu with four tabs: background images, CG images, music tracks and a
 * character-sprite picker. Awake finds the twelve image slots and the music buttons, takes the
 * lists and unlock flags from the Toolbox singleton, and opens tab 1. ChangeSubmenu stores the tab
 * in _panelType, ChangeCurrentPage moves and bounds the page kept per tab in _currentPage, and
 * UpdatePanel redraws the active tab from those two values. The music buttons call EnterMusic,
 * ExitMusic and PlayTrack, which share _currentTrack as an index counted across pages of 13. The
 * sprite picker chains pop-ups through SetPopUp and SetSpritePart, narrowing the choices by the
 * parts already picked in _spriteParts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GalleryController : MonoBehaviour
{
	[SerializeField] GameObject _choiseGroup;

	#region collectron data
	/// <summary>
	/// Unlock flags that line up by position with _bgList, _cgList, _musicList and _spriteList;
	/// Awake replaces the serialized arrays with the ones held by Toolbox.Instance.collectionOpen.
	/// </summary>
	[SerializeField] bool[] _openedBGs;
	[SerializeField] bool[] _openedCGs;
	bool[] _openedMusic;
	[SerializeField] bool[] _openedSprite;

	/// <summary>
	/// Resource names looked up under images/bg and images/cg; entry i is shown only when flag i of
	/// the matching opened array is set.
	/// </summary>
	string[] _bgList;
	string[] _cgList;
	/// <summary>
	/// Each music entry is a string array: element 0 is the resource name under sounds/music, and
	/// the remaining elements are the words of its title.
	/// </summary>
	string[][] _musicList;
	/// <summary>
	/// After Awake drops element 1, element 0 of a sprite entry is the name matched in
	/// MuthSpriteSlots and each later element is one selectable part, so the entry's length is its
	/// slot count.
	/// </summary>
	string[][] _spriteList;
	#endregion

	#region individual page scripts
	[SerializeField] Font _boldItal;
	[SerializeField] Font _ital;
	[SerializeField] Font _bold;
	#endregion

	/// <summary>
	/// Awake resizes this to three entries, one each for the paged tabs 0 (music), 1 (backgrounds)
	/// and 2 (CGs).
	/// </summary>
	[SerializeField] int[] _currentPage;

	/// <summary>
	/// Music button icons: 0 and 2 mark the loaded track while it plays, 1 and 3 every other state;
	/// 2 and 3 are set by EnterMusic and PlayTrack, 0 and 1 by ExitMusic and UpdatePanel.
	/// </summary>
	[SerializeField] Sprite[] _playImages;

	#region character sprites data
	ChosenParts _chosenParts;
	[SerializeField] GameObject _sprites;
	/// <summary>
	/// Part picked at each pop-up step; SetPopUp empties the step it opens and every later step, so
	/// an earlier pick never survives into a new branch of choices.
	/// </summary>
	[SerializeField] string[] _spriteParts = new string[4];
	/// <summary>
	/// Index of the loaded track counted across pages (page * 13 + button); it stays -1 until
	/// PlayTrack first runs.
	/// </summary>
	[SerializeField] int _currentTrack = -1;

	GameObject _sList;
	List<string> _spriteToShow;
	SpriteRenderer _characterSprite3;
	SpriteRenderer _characterSprite4;
	[SerializeField] PopUpSprite[] _popUps;
	#endregion

	/// <summary>
	/// Element count of the sprite entry picked in MuthSpriteSlots; SetSpritePart stops chaining
	/// pop-ups once a pick fills the last slot.
	/// </summary>
	int _spriteslots;
	/// <summary>
	/// Active tab, matching the UpdatePanel cases: 0 music, 1 backgrounds, 2 CGs, 3 sprite picker.
	/// </summary>
	int _panelType;

	Image[] _imagesPanel;
	Button[] _musicPanel;
	[SerializeField] GameObject _fullScreenBG;
	[SerializeField] GameObject _musicPlayer;
	AudioSource _music;
	Slider _musicProgressBar;
	bool _sliderDragged;
	[SerializeField] GameObject _controlButtons;
	[SerializeField] GameObject _galleryImages;

	const int _trackHeight = 50;

	void Awake()
	{
		_imagesPanel = new Image[12];
		for (int i = 0; i < _imagesPanel.Length; i++)
		{
			// Each slot's Image sits on the first child of the i-th cell under the second child of
			// _galleryImages; the cell's own Image is the frame that UpdatePanel hides for slots
			// past the end of a list.
			_imagesPanel[i] = _galleryImages.transform.GetChild(1).GetChild(i).GetChild(0).GetComponent<Image>();
		}
		_musicPanel = _musicPlayer.transform.GetChild(1).GetComponentsInChildren<Button>();

		_currentPage = new int[3];
		for (int i = 0; i < _currentPage.Length; i++)
		{
			_currentPage[i] = 0;
		}

		_bgList = Toolbox.Instance.collectionOpen._bgList;
		_cgList = Toolbox.Instance.collectionOpen._cgList;
		_musicList = Toolbox.Instance.collectionOpen._musicList;

		_spriteList = SetHelper.ArrayOfStringArray(Toolbox.Instance._globalsFile, "sprites");
		// Removes element 1 from every sprite entry, leaving the name followed by its parts; an
		// entry with fewer than two elements makes RemoveAt throw.
		List<string[]> trimmedSprites = new List<string[]>();
		foreach (var spriteEntry in _spriteList)
		{
			List<string> parts = new List<string>(spriteEntry);
			parts.RemoveAt(1);
			trimmedSprites.Add(parts.ToArray());
		}
		_spriteList = trimmedSprites.ToArray();

	
		_openedBGs = Toolbox.Instance.collectionOpen._openedBGs;
		_openedCGs = Toolbox.Instance.collectionOpen._openedCGs;
		_openedMusic = Toolbox.Instance.collectionOpen._openedMusic;
		_openedSprite = Toolbox.Instance.collectionOpen._openedSprites;

		// The full-screen view is looked up by object name, replacing the serialized reference,
		// and is kept hidden until ShowFullScreenImage.
		_fullScreenBG = GameObject.Find("FullScreenBG");
		_fullScreenBG.SetActive(false);
		_popUps = _sprites.GetComponentsInChildren<PopUpSprite>();
		// Music plays through the AudioSource on the Toolbox singleton object, found by its scene
		// name.
		_music = GameObject.Find("(singleton) Toolbox").GetComponent<AudioSource>();


		// Opening tab 1 has to come last because it redraws the panel from every list set above.
		ChangeSubmenu(1);
	}

	void Update()
	{

	}

	#region change between the galleries
	public void ChangeSubmenu(int submenu)
	{
		// The tab toggles are the first four children of _choiseGroup; the chosen tab gets the
		// bold italic label font and is switched on, the others get italic and are switched off.
		for (int i = 0; i < 4; i++)
		{
			if (i != submenu)
			{
				_choiseGroup.transform.GetChild(i).GetChild(2).GetComponent<Text>().font = _ital;
				_choiseGroup.transform.GetChild(i).GetComponent<Toggle>().isOn = false;
			}
			else
			{
				_choiseGroup.transform.GetChild(i).GetChild(2).GetComponent<Text>().font = _boldItal;
				_choiseGroup.transform.GetChild(i).GetComponent<Toggle>().isOn = true;
			}
		}

		_panelType = submenu;
		// Tab 3 has no pages and is redrawn directly; the other tabs pass through
		// ChangeCurrentPage(0), which keeps the stored page but refreshes the counter and the
		// arrow buttons.
		if (_panelType != 3)
		{
			ChangeCurrentPage(0);
		}
		else
		{
			UpdatePanel();
		}
	}
	#endregion

	#region music gallery
	public void EnterMusic(int musPanel)
	{
		// The track index is page * 13 + button, so button 4 on page 1 is track 17; a locked track
		// gets no icon change.
		if (_openedMusic[_currentPage[0] * 13 + musPanel])
		{
			if (_currentTrack == _currentPage[0] * 13 + musPanel)
			{
				if (_music.isPlaying)
				{
					_musicPanel[musPanel].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[2];
				}
				else
				{
					_musicPanel[musPanel].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[3];
				}
			}
			else
			{
				_musicPanel[musPanel].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[3];

			}
			// Child 2 of a music button is shown here and hidden again by ExitMusic.
			_musicPanel[musPanel].transform.GetChild(2).gameObject.SetActive(true);
		}

	}

	public void ExitMusic(int musPanel)
	{
		// Mirrors EnterMusic but uses the resting icons 0 and 1.
		if (_openedMusic[_currentPage[0] * 13 + musPanel])
		{
			if (_currentTrack == _currentPage[0] * 13 + musPanel)
			{
				if (_music.isPlaying)
				{
					_musicPanel[musPanel].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[0];
				}
				else
				{
					_musicPanel[musPanel].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[1];
				}
			}
			else
			{
				_musicPanel[musPanel].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[1];
			}
			_musicPanel[musPanel].transform.GetChild(2).gameObject.SetActive(false);
		}

	}
	#endregion

	#region full screen image
	public void ShowFullScreenImage(int picturePanelNumber)
	{
		_fullScreenBG.SetActive(true);
		// The second Image under FullScreenBG gets the slot's sprite, so a locked slot, whose
		// sprite is null, opens an empty view.
		_fullScreenBG.GetComponentsInChildren<Image>()[1].sprite = _imagesPanel[picturePanelNumber].sprite;
	}

	public void HideFullScreenImage()
	{
		_fullScreenBG.GetComponentsInChildren<Image>()[1].sprite = null;
		_fullScreenBG.SetActive(false);
	}
	#endregion

	public void ChangeCurrentPage(int changePage)
	{
		// maxPage is the last zero-based page: 30 backgrounds over 12 slots gives ceil(2.5) - 1 =
		// 2, and music counts 13 per page.
		int maxPage = 0;
		switch (_panelType)
		{
			case 1:
				maxPage = Mathf.CeilToInt(_bgList.Length / (float)_imagesPanel.Length) - 1;
				break;
			case 2:
				maxPage = Mathf.CeilToInt(_cgList.Length / (float)_imagesPanel.Length) - 1;
				break;
			case 0:
				maxPage = Mathf.CeilToInt(_musicList.Length / 13f) - 1;
				break;
		}

		// A step that would leave 0..maxPage is ignored with no redraw; an empty list gives
		// maxPage -1, so not even a step of 0 passes.
		if (_currentPage[_panelType] + changePage >= 0 && _currentPage[_panelType] + changePage <= maxPage)
		{
			_currentPage[_panelType] += changePage;

			// Child 0 is the page/total label, and children 1 and 2 are the back and forward
			// buttons; both are shown first, then the one at an edge is hidden.
			_controlButtons.transform.GetChild(0).GetComponent<Text>().text = (_currentPage[_panelType] + 1) + "/" + (maxPage + 1);
			_controlButtons.transform.GetChild(1).gameObject.SetActive(true);
			_controlButtons.transform.GetChild(2).gameObject.SetActive(true);

			// Because of the else-if, a list that fits on one page hides only the back button.
			if (_currentPage[_panelType] == 0)
			{
				_controlButtons.transform.GetChild(1).gameObject.SetActive(false);
			}
			else if (_currentPage[_panelType] == maxPage)
			{
				_controlButtons.transform.GetChild(2).gameObject.SetActive(false);
			}
			UpdatePanel();
		}
	}

	void UpdatePanel()
	{
		switch (_panelType)
		{
			case 1:
				_galleryImages.SetActive(true);
				_controlButtons.SetActive(true);
				_musicPlayer.SetActive(false);
				_sprites.SetActive(false);
				

				// Slot i shows entry page * 12 + i: a slot past the end of the list loses its
				// frame, an unlocked entry loads its sprite from Resources, and a locked one is
				// cleared and hidden through Deactivate.
				for (int i = 0; i < _imagesPanel.Length; i++)
				{
					if (_currentPage[1] * _imagesPanel.Length + i < _bgList.Length)
					{
						if (!_imagesPanel[i].transform.parent.GetComponent<Image>().enabled)
						{
							_imagesPanel[i].transform.parent.GetComponent<Image>().enabled = true;
						}

						if (_openedBGs[_currentPage[1] * _imagesPanel.Length + i])
						{
							_imagesPanel[i].sprite = Resources.Load("images/bg/" + _bgList[_currentPage[1] * _imagesPanel.Length + i], typeof(Sprite)) as Sprite;
							Deactivate(_imagesPanel[i].gameObject, true);
						}
						else
						{
							_imagesPanel[i].sprite = null;
							Deactivate(_imagesPanel[i].gameObject);
						}
					}
					else
					{
						_imagesPanel[i].transform.parent.GetComponent<Image>().enabled = false;
						Deactivate(_imagesPanel[i].gameObject);
					}
				}
				break;

			case 2:
				_galleryImages.SetActive(true);
				_controlButtons.SetActive(true);
				_musicPlayer.SetActive(false);
				_sprites.SetActive(false);


				// Same slot rules as the background case, reading _cgList and _openedCGs and
				// loading from images/cg.
				for (int i = 0; i < _imagesPanel.Length; i++)
				{
					if (_currentPage[2] * _imagesPanel.Length + i < _cgList.Length)
					{
						if (!_imagesPanel[i].transform.parent.GetComponent<Image>().enabled)
						{
							_imagesPanel[i].transform.parent.GetComponent<Image>().enabled = true;
						}

						if (_openedCGs[_currentPage[2] * _imagesPanel.Length + i])
						{
							_imagesPanel[i].sprite = Resources.Load("images/cg/" + _cgList[_currentPage[2] * _imagesPanel.Length + i], typeof(Sprite)) as Sprite;
							Deactivate(_imagesPanel[i].gameObject, true);
						}
						else
						{
							_imagesPanel[i].sprite = null; 
							Deactivate(_imagesPanel[i].gameObject);
						}
					}
					else
					{
						_imagesPanel[i].transform.parent.GetComponent<Image>().enabled = false;
						Deactivate(_imagesPanel[i].gameObject);
					}
				}
				break;

			case 3:
				_sprites.SetActive(true);
				_musicPlayer.SetActive(false);
				_galleryImages.SetActive(false);
				_controlButtons.SetActive(false);

				// Restarts the picker at pop-up 0 with word 0 of every unlocked entry; SetPopUp
				// also empties every picked part.
				SetPopUp(0, 0);
				_controlButtons.transform.GetChild(0).GetComponent<Text>().text = string.Empty;


				break;

			case 0:

				if (!_musicPlayer.activeSelf)
				{
					_musicPlayer.SetActive(true);
				}

				_galleryImages.SetActive(false);
				_controlButtons.SetActive(true);
				_sprites.SetActive(false);
				for (int i = 0; i < _musicPanel.Length; i++)
				{
					if (_currentPage[0] * 13 + i < _musicList.Length)
					{
						if (!_musicPanel[i].gameObject.activeSelf)
						{
							_musicPanel[i].gameObject.SetActive(true);
						}
						// The title is elements 1 onward joined by spaces, with its first and last
						// characters then cut off: "(Main" and "Theme)" become "Main Theme"; the
						// joined text needs at least two characters or Substring throws.
						string tempText = string.Join(" ", _musicList[_currentPage[0] * 13 + i], 1, _musicList[_currentPage[0] * 13 + i].Length - 1);
						_musicPanel[i].GetComponentInChildren<Text>().text = tempText.Substring(1, tempText.Length - 2);
						// A locked track is still listed by title but its button can't be pressed
						// and its icon is hidden.
						if (_openedMusic[_currentPage[0] * 13 + i])
						{
							_musicPanel[i].interactable = true;
							if (_currentTrack == _currentPage[0] * 13 + i)
							{
								_musicPanel[i].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[0];
							}
							else
							{
								_musicPanel[i].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[1];
							}
							_musicPanel[i].transform.GetChild(0).gameObject.SetActive(true);
						}
						else
						{
							_musicPanel[i].interactable = false;
							_musicPanel[i].transform.GetChild(0).gameObject.SetActive(false);
						}	
					}
					else
					{
						_musicPanel[i].gameObject.SetActive(false);
					}
				}
				_controlButtons.transform.GetChild(0).GetComponent<Text>().text = (_currentPage[0] + 1) + "/" + Mathf.CeilToInt(_musicList.Length / 13f);
				break;
		}


	}

	public void PlayTrack(int track)
	{
		// Pressing the loaded track again toggles pause and resume without reloading the clip.
		if (_currentTrack == _currentPage[0] * 13 + track)
		{
			if (_music.isPlaying)
			{
				_music.Pause();
				_musicPanel[track].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[3];
			}
			else
			{
				_music.UnPause();
				_musicPanel[track].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[2];
			}
		}
		else
		{
			if (_currentTrack != -1)
			{
				// Before the switch, the old track's button goes back to icon 1 when its index
				// falls on the shown page; track % 13 gives the button, so track 17 maps to button
				// 4.
				if (_currentTrack >= _currentPage[0] * 13 && _currentTrack <= (_currentPage[0] + 1) * 13)
				{
					_musicPanel[_currentTrack % 13].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[1];
				}
			}

			_currentTrack = _currentPage[0] * 13 + track;
			// The clip is loaded from sounds/music by element 0 and named with the joined title,
			// which here keeps its first and last characters.
			_music.clip = Resources.Load("sounds/music/" + _musicList[_currentPage[0] * 13 + track][0], typeof(AudioClip)) as AudioClip;
			_music.clip.name = string.Join(" ", _musicList[_currentPage[0] * 13 + track], 1, _musicList[_currentPage[0] * 13 + track].Length - 1);

			_music.Play();
			_musicPanel[track].transform.GetChild(0).GetComponent<Image>().sprite = _playImages[2];
		}
	}
	#region deactivate gallery big picture
	//activation of gallery elements and its color deactivation
	void Deactivate(GameObject panel, bool activate = false)
	{

		// With activate the slot image gets full alpha and its children are shown; without it
		// alpha drops to 0 and the children are hidden, so a locked slot shows only its frame.
		if (activate)
		{
			panel.GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);
		}
		else
		{
			panel.GetComponent<Image>().color = new Color(255f, 255f, 255f, 0f);
		}

		foreach (Transform child in panel.transform)
		{
			child.gameObject.SetActive(activate);
		}
	}
	#endregion

	#region sprite gallery
	private void ChangeVolume(float value)
	{
		_music.volume = value;
	}

	public void MuthSpriteSlots(string name)
	{
		// Finds the first entry whose element 0 equals name and maps its slot count to pop-up
		// steps: 3 slots send step 2 to pop-up 3 and mark pop-up 2 unused (-1), 4 slots use
		// pop-ups 2 and 3, and any other count leaves only pop-up 1. The loop bound is
		// _openedSprite.Length, so both arrays have to line up.
		for (int i = 0; i < _openedSprite.Length; i++)
		{
			if (_spriteList[i][0] == name)
			{
				_spriteslots = _spriteList[i].Length;
				_popUps[1].number = 1;
				if (_spriteslots == 3)
				{
					_popUps[2].number = -1;
					_popUps[3].number = 2;
				}
				else if (_spriteslots == 4)
				{
					_popUps[2].number = 2;
					_popUps[3].number = 3;
				}
				else
				{
					_popUps[2].number = -1;
					_popUps[3].number = -1;
				}
				break;
			}
		}
	}

	public void SetSpritePart(string name, int num)
	{
		_spriteParts[num] = name;
		// A pick that fills the last slot ends the chain; otherwise the pop-up numbered with the
		// next step opens, so with 3 slots step 1 leads to pop-up 3, since pop-up 2 holds -1.
		if (num + 1 == _spriteslots)
		{
			Debug.Log("show");
		}
		else
		{
			for (int i = 0; i < _popUps.Length; i++)
			{
				if (_popUps[i].number == num + 1)
				{
					SetPopUp(i, num + 1);
					break;
				}
			}
		}
	}

	public void SetPopUp(int popNum, int wordNum)
	{
		_popUps[popNum].transform.parent.gameObject.SetActive(true);
		_spriteParts[popNum] = string.Empty;
		// Closes every later pop-up and empties its part, so going back to an earlier step throws
		// away the picks made after it.
		for (int i = popNum + 1; i < _popUps.Length; i++)
		{
			_popUps[i].transform.parent.gameObject.SetActive(false);
			_spriteParts[i] = string.Empty;
		}
		List<string> words = new List<string>();
		for (int i = 0; i < _openedSprite.Length; i++)
		{
			// Lists word wordNum of each unlocked entry long enough to have it whose earlier words
			// all equal the parts picked so far.
			if (_openedSprite[i] && wordNum < _spriteList[i].Length)
			{
				// Only the last word added is checked for repeats, so names come out once each
				// only when the matching entries are grouped; entries giving ba, co, ba list ba,
				// co, ba.
				if (words.Count == 0 || _spriteList[i][wordNum] != words[words.Count - 1])
				{
					bool fits = true;
					for (int j = 0; j < wordNum; j++)
					{
						if (_spriteList[i][j] != _spriteParts[j])
						{
							fits = false;
						}
					}
					if (fits)
					{
						words.Add(_spriteList[i][wordNum]);
					}
				}
			}
		}
		_popUps[popNum].SetVariants(words);
	}

	public void Funk() //only for tests
	{
		List<string> bebka = new List<string>();
		for (int i = 0; i < _openedSprite.Length; i++)
		{
			if (_openedSprite[i] && _spriteList[i][0] == "ba")
			{
				if (bebka.Count == 0 || _spriteList[i][2] != bebka[bebka.Count - 1])
				{
					bebka.Add(_spriteList[i][0]);
				}
			}
		}
		for (int i = 0; i < _openedSprite.Length; i++)
		{
			if (_openedSprite[i] && _spriteList[i][0] == "ba")
			{
				if (bebka.Count == 0 || _spriteList[i][2] != bebka[bebka.Count - 1])
				{
					bebka.Add(_spriteList[i][0]);
				}
			}
		}
		
	}
	#endregion
}

// Выбранные части спрайта (пока не используется)
public class ChosenParts
{
}
