/*
 * Shows a message popup whose sprite and caption depend on messageType, and turns its action
 * button into a jump to another popup or the map camera. Callers set messageType, plus wallRank or
 * hero and heroWeapon where used, before setting show to true. The setter then lays out the sprite
 * label for that type and tweens the scale from 0.7 to 1. Setting show to false clears texts and
 * sprite, resets messageType to NONE and frees the container's current slot only when it was
 * TUTORIAL_POPUP.
 */
using UnityEngine;

public class MessagePopup : MonoBehaviour
{
	public enum MessageType
	{
		NONE,
		BUY_GOLD,
		BUY_CASH,
		BUS_NEW,
		WALL_NEW,
		WEAPON_NEW,
		SURVIVAL_OPEN
	}

	/// <summary>
	/// Filled in OnEnable, and only while still null; both the hide path and the button handlers go
	/// through it.
	/// </summary>
	private LevelManager LM;

	public UILabel message;

	public UILabel title;

	public UISprite sprite;

	public UILabel spriteLabel;

	public MessageType messageType;

	/// <summary>
	/// Passed to the wall popup as openWallNumber when a WALL_NEW message's button is pressed.
	/// </summary>
	public int wallRank;

	/// <summary>
	/// Used together with heroWeapon only for WEAPON_NEW, to open the hero page at that weapon.
	/// </summary>
	public Hero.Name hero;

	public string heroWeapon;

	private Color32 darkGold = new Color32(110, 91, 50, byte.MaxValue);

	private Color32 darkGreen = new Color32(16, 79, 50, byte.MaxValue);

	private Color32 black = new Color32(37, 37, 37, byte.MaxValue);

	public bool show
	{
		set
		{
			// Hiding restores every sprite and label setting the show path may change, so the next
			// message type starts from the same state.
			if (!value)
			{
				message.text = string.Empty;
				title.text = string.Empty;
				sprite.color = Color.white;
				sprite.spriteName = string.Empty;
				sprite.gameObject.SetActive(false);
				spriteLabel.transform.localPosition = Vector3.zero;
				spriteLabel.effectStyle = UILabel.Effect.None;
				messageType = MessageType.NONE;
				// Other popup types keep the container's current value; only a tutorial entry is
				// cleared.
				if (LM.popupContainer.current == PopupsContainer.PopupType.TUTORIAL_POPUP)
				{
					LM.popupContainer.current = PopupsContainer.PopupType.NONE;
				}
				base.gameObject.SetActive(false);
				return;
			}
			base.gameObject.SetActive(true);
			// Starts at 0.7 so the tween at the end grows it to full size over 0.3 seconds with a
			// bounce.
			base.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			switch (messageType)
			{
			// All four "new" types share the Bus_New caption, outlined and 80 units below centre;
			// spriteName is not set here, so the sprite shows whatever name the caller assigned,
			// which is empty after a hide.
			case MessageType.BUS_NEW:
			case MessageType.WALL_NEW:
			case MessageType.WEAPON_NEW:
			case MessageType.SURVIVAL_OPEN:
				spriteLabel.effectStyle = UILabel.Effect.Outline8;
				spriteLabel.color = black;
				spriteLabel.text = Localization.Get("Bus_New");
				spriteLabel.transform.localPosition = new Vector3(0f, -80f, 0f);
				spriteLabel.gameObject.SetActive(true);
				sprite.gameObject.SetActive(true);
				break;
			case MessageType.BUY_GOLD:
				// In the "shared" scene the currency sprite and its label stay hidden.
				if (Application.loadedLevelName != "shared")
				{
					spriteLabel.color = darkGold;
					spriteLabel.text = Localization.Get("UI_Message_TooFewCoins");
					spriteLabel.gameObject.SetActive(true);
					sprite.spriteName = "coins";
					sprite.gameObject.SetActive(true);
				}
				else
				{
					spriteLabel.gameObject.SetActive(false);
					sprite.gameObject.SetActive(false);
				}
				break;
			// Same as BUY_GOLD but green and with the gem sprite; the caption key is the same.
			case MessageType.BUY_CASH:
				if (Application.loadedLevelName != "shared")
				{
					spriteLabel.color = darkGreen;
					spriteLabel.text = Localization.Get("UI_Message_TooFewCoins");
					spriteLabel.gameObject.SetActive(true);
					sprite.spriteName = "gem_idle";
					sprite.gameObject.SetActive(true);
				}
				else
				{
					spriteLabel.gameObject.SetActive(false);
					sprite.gameObject.SetActive(false);
				}
				break;
			// NONE shows neither the sprite nor its label.
			default:
				spriteLabel.gameObject.SetActive(false);
				sprite.gameObject.SetActive(false);
				break;
			}
			// Runs for every type, sizing the sprite to the current sprite name.
			sprite.MakePixelPerfect();
			LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
		}
	}

	private void OnEnable()
	{
		if (LM == null)
		{
			LM = LevelManager.Instance;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnMessagePopupOpen()
	{
		show = true;
	}

	public void OnButtonCloseClick()
	{
		// Uses the map level's close sound when map data exists, otherwise the level's own.
		LM.PlaySingleShot((LM.mapLevelData != null) ? LM.mapLevelData.popupClose : LM.levelData.popupClose);
		show = false;
	}

	public void OnMessageButtonClick()
	{
		// As on close, the map-level sound is used when map data exists, otherwise the level's own.
		LM.PlaySingleShot((LM.mapLevelData != null) ? LM.mapLevelData.buttonClick : LM.levelData.buttonClick);
		// NONE has no case, so for it the button only plays the sound and the popup stays open.
		switch (messageType)
		{
		case MessageType.WEAPON_NEW:
			show = false;
			LM.popupContainer.heroPopup.InvokeHeroPageClick(hero, heroWeapon);
			break;
		case MessageType.BUS_NEW:
			show = false;
			LM.popupContainer.busPopup.show = true;
			break;
		case MessageType.WALL_NEW:
			show = false;
			LM.popupContainer.wallPopup.openWallNumber = wallRank;
			LM.popupContainer.wallPopup.show = true;
			break;
		case MessageType.BUY_GOLD:
			show = false;
			// Gold opens the store at position 1; the cash case leaves storePos as it was.
			LM.popupContainer.storePopup.storePos = 1;
			LM.popupContainer.storePopup.show = true;
			break;
		case MessageType.BUY_CASH:
			show = false;
			LM.popupContainer.storePopup.show = true;
			break;
		case MessageType.SURVIVAL_OPEN:
		{
			show = false;
			MapMissions mapMissions = Object.FindObjectOfType<MapMissions>();
			if (mapMissions != null)
			{
				mapMissions.survivalButton.buttonSprite.enabled = true;
				mapMissions.survivalButton.pointer.gameObject.SetActive(true);
				// Negating the world origin expressed in the button's local space gives the camera
				// position used to bring the survival button into view.
				Vector3 cameraPosition = -mapMissions.survivalButton.transform.InverseTransformPoint(0f, 0f, 0f);
				mapMissions.uiCamera.GetComponent<UIViewport>().fullSize = 0.7f;
				mapMissions.uiCamera.transform.localPosition = cameraPosition;
			}
			break;
		}
		}
	}
}
