/*
 * Runs a popup with five score tabs, each pairing a tab sprite, a scroll view and a grid of player
 * rows. Opening the popup clears initRecordsPopup. The next Update after LevelManager reports
 * loaded then calls ClearTabsContent, picks which Facebook button to show, resets the per-tab
 * flags and builds the mission tab. Each tab button recolors the tabs, shows its own scroll view
 * and builds that tab's rows the first time it is visited after that reset. Rows whose friend
 * avatar has not arrived are kept in userTex, and Update fills them in as the textures appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class RecordsPopup : MonoBehaviour
{
	/// <summary>
	/// Taken from the singleton in OnEnable, so every method that reads it relies on the object
	/// having been enabled at least once.
	/// </summary>
	private LevelManager LM;

	public UIScrollView missionSV;
	public UIScrollView chainSV;
	public UIScrollView damageSV;
	public UIScrollView killsSV;
	public UIScrollView survivalSV;

	public RecordsGrid missionGrid;
	public RecordsGrid chainGrid;
	public RecordsGrid damageGrid;
	public RecordsGrid killsGrid;
	public RecordsGrid survivalGrid;

	public UISprite missionTab;
	public UISprite chainTab;
	public UISprite damageTab;
	public UISprite killsTab;
	public UISprite survivalTab;

	public GameObject fbConnectButton;
	public GameObject fbInviteButton;

	private Color32 activeColor;
	private Color32 notactiveColor;

	/// <summary>
	/// False means the next Update must rebuild the popup; Update sets it true once the rebuild is
	/// done, so the rebuild happens once per opening.
	/// </summary>
	public bool initRecordsPopup;
	public GameObject playerItem;

	private GameObject newItem;
	private PlayerItem pItem;
	private RecordsGrid grid;

	/// <summary>
	/// Each flag is set when its tab's rows are built and cleared on every rebuild, so switching
	/// back to a tab does not add its rows a second time.
	/// </summary>
	private bool missionTabInit;
	private bool chainTabInit;
	private bool damageTabInit;
	private bool killsTabInit;
	private bool survivalTabInit;

	/// <summary>
	/// Holds rows created while their friend's texture was still null, mapped to the friend's id;
	/// an entry is removed once Update copies the texture in.
	/// </summary>
	private Dictionary<PlayerItem, string> userTex = new Dictionary<PlayerItem, string>();

	public bool show {
		set {
			if (value) {
				// Clearing the flag makes Update rebuild all content on every opening, which picks
				// up scores that changed while the popup was closed.
				initRecordsPopup = false;
				// Activating the object triggers OnEnable, which sets LM before the last step of
				// this setter uses it.
				gameObject.SetActive(true);
				missionSV.gameObject.SetActive(true);
				chainSV.gameObject.SetActive(false);
				damageSV.gameObject.SetActive(false);
				killsSV.gameObject.SetActive(false);
				survivalSV.gameObject.SetActive(false);
				missionTab.color = activeColor;
				chainTab.color = notactiveColor;
				damageTab.color = notactiveColor;
				killsTab.color = notactiveColor;
				survivalTab.color = notactiveColor;
				// The popup starts at 70% size and bounces up to full size over 0.3 seconds.
				transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
				LeanTween.scale(gameObject, new Vector3(1, 1, 1), 0.3f).setEase(LeanTweenType.easeOutBounce);
				LM.popupContainer.current = PopupsContainer.PopupType.RECORDS_POPUP;
			} else {
				gameObject.SetActive(false);
				LM.popupContainer.current = PopupsContainer.PopupType.NONE;
			}
		}
	}

	void OnEnable()
	{
		LM = LevelManager.Instance;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Content is built only after LevelManager is loaded, because the rows read its friend
		// data.
		if (LM.LMLoaded && !initRecordsPopup) {
			ClearTabsContent();

			// A stored value of 1 shows the invite button; a missing key reads as 0 and shows the
			// connect button.
			if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1) {
				fbConnectButton.SetActive(false);
				fbInviteButton.SetActive(true);
			} else {
				fbConnectButton.SetActive(true);
				fbInviteButton.SetActive(false);
			}

			// The flags are reset after the old content is cleared, so each tab builds fresh rows
			// on its first visit.
			missionTabInit = false;
			chainTabInit = false;
			damageTabInit = false;
			killsTabInit = false;
			survivalTabInit = false;

			GenerateTabContent(TabType.MISSION);
			initRecordsPopup = true;
		}

		if (userTex.Count > 0) {
			// The loop walks a snapshot copy because it removes entries from userTex while
			// iterating.
			foreach (var item in userTex.ToList()) {
				if (LM.fbUsersData[item.Value].fbTexture != null) {
					item.Key.avatarTex.mainTexture = LM.fbUsersData[item.Value].fbTexture;
					userTex.Remove(item.Key);
				}
			}
		}
	}

	public void OnRecordsPopupOpen()
	{
		show = true;
	}

	public void OnButtonCloseClick()
	{
		LM.PlaySingleShot(LM.mapLevelData.popupClose);
		show = false;
	}

	//Tabs buttons
	public void OnMissionTabButtonClick()
	{
		LM.PlaySingleShot(LM.mapLevelData.buttonClick);
		missionTab.color = activeColor;
		chainTab.color = notactiveColor;
		damageTab.color = notactiveColor;
		killsTab.color = notactiveColor;
		survivalTab.color = notactiveColor;
		missionSV.gameObject.SetActive(true);
		chainSV.gameObject.SetActive(false);
		damageSV.gameObject.SetActive(false);
		killsSV.gameObject.SetActive(false);
		survivalSV.gameObject.SetActive(false);
		// Returns at once if this tab was already built since the last rebuild.
		GenerateTabContent(TabType.MISSION);
	}

	public void OnChainTabButtonClick()
	{
		LM.PlaySingleShot(LM.mapLevelData.buttonClick);
		missionTab.color = notactiveColor;
		chainTab.color = activeColor;
		damageTab.color = notactiveColor;
		killsTab.color = notactiveColor;
		survivalTab.color = notactiveColor;
		missionSV.gameObject.SetActive(false);
		chainSV.gameObject.SetActive(true);
		damageSV.gameObject.SetActive(false);
		killsSV.gameObject.SetActive(false);
		survivalSV.gameObject.SetActive(false);
		GenerateTabContent(TabType.CHAIN);
	}

	public void OnDamageTabButtonClick()
	{
		LM.PlaySingleShot(LM.mapLevelData.buttonClick);
		missionTab.color = notactiveColor;
		chainTab.color = notactiveColor;
		damageTab.color = activeColor;
		killsTab.color = notactiveColor;
		survivalTab.color = notactiveColor;
		missionSV.gameObject.SetActive(false);
		chainSV.gameObject.SetActive(false);
		damageSV.gameObject.SetActive(true);
		killsSV.gameObject.SetActive(false);
		survivalSV.gameObject.SetActive(false);
		GenerateTabContent(TabType.DAMAGE);
	}

	public void OnKillsTabButtonClick()
	{
		LM.PlaySingleShot(LM.mapLevelData.buttonClick);
		missionTab.color = notactiveColor;
		chainTab.color = notactiveColor;
		damageTab.color = notactiveColor;
		killsTab.color = activeColor;
		survivalTab.color = notactiveColor;
		missionSV.gameObject.SetActive(false);
		chainSV.gameObject.SetActive(false);
		damageSV.gameObject.SetActive(false);
		killsSV.gameObject.SetActive(true);
		survivalSV.gameObject.SetActive(false);
		GenerateTabContent(TabType.KILLS);
	}

	public void OnSurvivalTabButtonClick()
	{
		LM.PlaySingleShot(LM.mapLevelData.buttonClick);
		missionTab.color = notactiveColor;
		chainTab.color = notactiveColor;
		damageTab.color = notactiveColor;
		killsTab.color = notactiveColor;
		survivalTab.color = activeColor;
		missionSV.gameObject.SetActive(false);
		chainSV.gameObject.SetActive(false);
		damageSV.gameObject.SetActive(false);
		killsSV.gameObject.SetActive(false);
		survivalSV.gameObject.SetActive(true);
		GenerateTabContent(TabType.SURVIVAL);
	}

	public void OnFbConnectClick()
	{
		// The handler is looked up on each click rather than cached.
		FindObjectOfType<FacebookHandler>().FBLogin();
	}

	public void OnInviteClick()
	{
		FindObjectOfType<FacebookHandler>().InviteFriends();
	}

	private void GenerateTabContent(TabType type)
	{
		// Mission is the starting choice, so the MISSION case only has to set the grid; the chosen
		// grid goes in the shared grid field.
		UIScrollView scrollView = missionSV;
		int ownScore = 0;
		switch (type) {
		case TabType.MISSION:
			if (missionTabInit) {
				return;
			}
			grid = missionGrid;
			// This is the only saved value here that defaults to 1 rather than 0.
			ownScore = EncryptedPlayerPrefs.GetInt("lastlevelpointer", 1);
			missionTabInit = true;
			break;
		case TabType.CHAIN:
			if (chainTabInit) {
				return;
			}
			scrollView = chainSV;
			grid = chainGrid;
			ownScore = EncryptedPlayerPrefs.GetInt("recordsblocksnumber", 0);
			chainTabInit = true;
			break;
		case TabType.DAMAGE:
			if (damageTabInit) {
				return;
			}
			scrollView = damageSV;
			grid = damageGrid;
			ownScore = EncryptedPlayerPrefs.GetInt("recordsdamagenumber", 0);
			damageTabInit = true;
			break;
		case TabType.KILLS:
			if (killsTabInit) {
				return;
			}
			scrollView = killsSV;
			grid = killsGrid;
			// The kills score is the total over the three heroes; for example 10, 5 and a missing
			// key add up to 15.
			ownScore = 
				EncryptedPlayerPrefs.GetInt(Hero.Name.BOB.ToString().ToLower() +"_kills", 0) + 
				EncryptedPlayerPrefs.GetInt(Hero.Name.HUNTER.ToString().ToLower() +"_kills", 0) +
				EncryptedPlayerPrefs.GetInt(Hero.Name.CRASHGIRL.ToString().ToLower() +"_kills", 0);
			killsTabInit = true;
			break;
		case TabType.SURVIVAL:
			if (survivalTabInit) {
				return;
			}
			scrollView = survivalSV;
			grid = survivalGrid;
			ownScore = EncryptedPlayerPrefs.GetInt("recordsurvivalmonsters", 0);
			survivalTabInit = true;
			break;
		default:
			break;
		}

		// With any friend data, one row is added per friend and ownScore goes unused; with none, a
		// single "You" row shows ownScore.
		if (LM.fbUsersData.Count > 0) {
			foreach (FbUser user in LM.fbUsersData.Values) {
				int score = 0;
				switch (type) {
				case TabType.MISSION:
					score = user.lastLevelPointer;
					break;
				case TabType.CHAIN:
					score = user.recordBlocksNumber;
					break;
				case TabType.DAMAGE:
					score = user.recordDamageNumber;
					break;
				case TabType.KILLS:
					score = user.totalKills;
					break;
				case TabType.SURVIVAL:
					score = user.recordSurvivalMonsters;
					break;
				default:
					break;
				}
				// Rows are added in the order the friend data is enumerated.
				newItem = NGUITools.AddChild(grid.gameObject, playerItem);
				pItem = newItem.GetComponent<PlayerItem>();
				pItem.score = score;
				pItem.nameLabel.text = user.fbName;
				pItem.scoreLabel.text = score.ToString();
				pItem.avatarTex.mainTexture = user.fbTexture;
				if (user.fbTexture == null) {
					// Keyed by the row, so a friend's rows on several tabs each wait for the
					// avatar.
					userTex.Add(pItem, user.fbId);
				}
			}
		} else {
			newItem = NGUITools.AddChild(grid.gameObject, playerItem);
			pItem = newItem.GetComponent<PlayerItem>();
			pItem.score = ownScore;
			pItem.nameLabel.text = Localization.Get("You");
			pItem.scoreLabel.text = ownScore.ToString();
		}
		// The grid is flagged to lay out its new children, and the scroll view is reset so the
		// list starts at its first row.
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}

	/// <summary>
	/// One value for each tab; GenerateTabContent uses it to pick the scroll view, grid, saved key
	/// and friend field.
	/// </summary>
	private enum TabType {
		MISSION,
		CHAIN,
		DAMAGE,
		KILLS,
		SURVIVAL
	}
}
