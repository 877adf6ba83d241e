/*
 * Pause popup that stores music and effects volumes in PlayerPrefs and offers an exit through the
 * shared confirm popup. Awake caches LevelManager and AudioManager, and Start finds
 * MainGameSystem. Once LM reports it is loaded, Update loads the saved slider values a single
 * time. The value-change handlers return until then, so setting the sliders during load writes
 * nothing back. Exit hands OnConfirmedAnswer to the confirm popup, and YES shows the loading popup
 * and calls SaveParamsBeforeExit.
 */
using System;
using UnityEngine;

public class PausePopup : MonoBehaviour
{
	private LevelManager LM;

	private MainGameSystem mgs;

	private AudioManager AM;

	public UISlider musicSlider;

	public UISlider sfxSlider;

	private float musicValue;

	private float sfxValue;

	/// <summary>
	/// Set once in Update; until then both volume handlers ignore slider events.
	/// </summary>
	private bool initSliders;

	public bool show
	{
		set
		{
			if (value)
			{
				LM.popupContainer.current = PopupsContainer.PopupType.PAUSE_POPUP;
				base.gameObject.SetActive(true);
				base.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
				LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
			}
			else
			{
				base.gameObject.SetActive(false);
				LM.popupContainer.current = PopupsContainer.PopupType.NONE;
			}
		}
	}

	private void Awake()
	{
		LM = LevelManager.Instance;
		AM = AudioManager.Instance;
	}

	private void Start()
	{
		mgs = UnityEngine.Object.FindObjectOfType<MainGameSystem>();
	}

	private void Update()
	{
		if (LM.LMLoaded && !initSliders)
		{
			musicSlider.value = PlayerPrefs.GetFloat("music_value", 1f);
			sfxSlider.value = PlayerPrefs.GetFloat("sfx_value", 1f);
			// Kept so the handlers can skip values that did not change after rounding.
			musicValue = musicSlider.value;
			sfxValue = sfxSlider.value;
			initSliders = true;
		}
	}

	public void OnButtonCloseClick()
	{
		LM.PlaySingleShot(LM.levelData.popupClose);
		show = false;
	}

	public void OnExitButtonClick()
	{
		LM.PlaySingleShot(LM.levelData.buttonClick);
		LM.popupContainer.confirmPopup.confirm = OnConfirmedAnswer;
		LM.popupContainer.confirmPopup.messageLabel.text = Localization.Get("UI_Message_AreYouSureYouWanToRestart");
		LM.popupContainer.confirmPopup.show = true;
		show = false;
	}

	private void OnConfirmedAnswer(ConfirmPopup.Answer answer)
	{
		switch (answer)
		{
		// Any answer but YES only closes the confirm popup.
		default:
			LM.popupContainer.confirmPopup.show = false;
			break;
		case ConfirmPopup.Answer.YES:
			LM.popupContainer.confirmPopup.show = false;
			LM.popupContainer.loadingPopup.show = true;
			mgs.SaveParamsBeforeExit();
			break;
		}
	}

	public void OnMusicValueChange()
	{
		if (!initSliders)
		{
			return;
		}
		// Rounds to one decimal, e.g. 0.46 becomes 0.5, so only steps of a tenth are applied and
		// saved; initVolume gets the same value.
		float volume = (float)Math.Round(UIProgressBar.current.value, 1);
		if (musicValue != volume)
		{
			AM.audio.volume = volume;
			AM.initVolume = volume;
			musicValue = volume;
			PlayerPrefs.SetFloat("music_value", volume);
		}
	}

	public void OnSfxValueChange()
	{
		if (!initSliders)
		{
			return;
		}
		float volume = (float)Math.Round(UIProgressBar.current.value, 1);
		if (sfxValue == volume)
		{
			return;
		}
		// Each of hero, monster and bus is checked on its own, so any of them may be missing
		// without skipping the rest.
		MainGameSystem mainGameSystem = UnityEngine.Object.FindObjectOfType<MainGameSystem>();
		if (mainGameSystem != null && mainGameSystem._hero != null)
		{
			mainGameSystem._hero.audio.volume = volume;
		}
		if (mainGameSystem != null && mainGameSystem._monster != null)
		{
			mainGameSystem._monster.audio.volume = volume;
		}
		if (mainGameSystem != null && mainGameSystem._bus != null)
		{
			mainGameSystem._bus.audio.volume = volume;
		}
		LM.levelData.audio.volume = volume;
		sfxValue = volume;
		PlayerPrefs.SetFloat("sfx_value", volume);
	}
}
