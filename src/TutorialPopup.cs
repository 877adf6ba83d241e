/*
 * Runs a paged tutorial popup that scrolls a view between TutorialPage positions using next and
 * previous slider buttons. The show setter either opens the popup on the first page with a bounce,
 * or hides it. Both paths record the current popup type on the level manager. Button slide numbers
 * track the page, and closing happens past either end.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPopup : MonoBehaviour 
{
	/// <summary>
	/// Cached in Awake, so show must not be set before Awake runs.
	/// </summary>
	LevelManager LM;
	
	/*
	 * Handle sliders
	 */
	public UIScrollView scrollView;
	public List<TutorialPage> tuts;
	
	public SliderButton nextButton;
	public SliderButton prevButton;
	
	public GameObject closeButton;
	
	public bool show
	{
		set
		{
			// Next holds 2 and prev holds 0, so the view starts on tuts[0].
			if(value)
			{
				gameObject.SetActive(true);
				nextButton.label.text = Localization.Get("NEXT");
				nextButton.slideNumber = 2;	
				prevButton.slideNumber = 0;
				
				SpringPanel.Begin(scrollView.gameObject, -tuts[0].transform.localPosition, 1000);
				this.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
				LeanTween.scale(gameObject, new Vector3(1f,1f,1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
				
				LM.popupContainer.current = PopupsContainer.PopupType.TUTORIAL_POPUP;
			}
			else
			{
				gameObject.SetActive(false);
				this.transform.localScale = new Vector3(0,0,0);
				LM.popupContainer.current = PopupsContainer.PopupType.NONE;				
				// The first close ends the new player's tutorial; the map then goes on to its promo.
				if(EncryptedPlayerPrefs.GetInt("tutorial" + "_Done", 0) == 0)
				{
					EncryptedPlayerPrefs.SetInt("tutorial" + "_Done", 1);
					LM.Invoke("UnbusyMap", 0f);
				}
			}
		}
	}
	
	public bool initTutorialPopup;
	
	void Awake ()
	{
		LM = LevelManager.Instance;
	}
		
	void Start () 
	{		
	}
	
	void OnEnable ()
	{
		// On the world map the close button is hidden, so only the slider ends close the popup.
		if(Application.loadedLevelName == GameManager.sceneData[SceneItem.WORLD_MAP])
			closeButton.SetActive(false);
		else
			closeButton.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!initTutorialPopup)
			initTutorialPopup = true;
	}
	
	public void OnButtonCloseClick ()
	{
		// Map data supplies the sound when present, otherwise level data does.
		AudioClip sfx = (this.LM.mapLevelData != null)?LM.mapLevelData.popupClose:LM.levelData.popupClose;	
		LM.PlaySingleShot(sfx);
		show = false;
	}
	
	public void OnSliderButtonClick ()
	{
		SliderButton clickedButton = UIButton.current.GetComponent<SliderButton>();
		Vector3 position = new Vector3(0,0,0);
				
		AudioClip sfx = (LM.mapLevelData != null)?LM.mapLevelData.sliderSwipe:LM.levelData.sliderSwipe;
		
		LM.PlaySingleShot(sfx);
		
		// A slide number of 0 (prev on the first page) closes the popup.
		if(clickedButton.slideNumber > 0)
		{
			// Next on the fifth page carries 6 and closes the popup.
			if(clickedButton.slideNumber == 6)	
			{
				show = false;
				return; 
			}
			
			// Slide numbers are one-based: next with 2 scrolls to tuts[1], then the buttons become
			// 3 and 1.
			position = -(tuts[clickedButton.slideNumber-1].transform.localPosition);
			if(clickedButton.direction == SliderButton.Direction.NEXT)
			{ 	
				nextButton.slideNumber ++;
				prevButton.slideNumber ++;
			}
			else if(clickedButton.direction == SliderButton.Direction.PREV)
			{
				nextButton.slideNumber --;
				prevButton.slideNumber --;	
			}
		}
		else
		{
			show = false;
			return;
		}
		
		// Next holds 6 on the last page, so it reads START.
		if(nextButton.slideNumber <= 5)
			nextButton.label.text = Localization.Get("NEXT");
		else
			nextButton.label.text = Localization.Get("START");
		
		SpringPanel.Begin(scrollView.gameObject, position, 8);
	}
}
