using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Mission result: won or lost, the mission score, each hero's experience (HeroItem), the gold
/// won by heroes ranking up, and the friends' scores on this mission. Continue saves the
/// experience and the gold and goes back to the map. Buttons do nothing while freezeButtons is
/// set, which the loading popup does while it shows.
/// </summary>
public class GameEndPopup : MonoBehaviour {
    private LevelManager LM;

    public MainGameSystem mgs;

    public UILabel titleLabel;
    public GameObject wonGo;
    public GameObject lostGo;
    public NumberLabel scoreLabel;
    public NumberLabel goldLabel;
    public NumberLabel levelUpLabel;
    public GameObject levelUpGo;

    public HeroesGrid heroesGrid;
    public List<HeroItem> heroItems = new List<HeroItem>();

    public PlayerRecordsGrid friendsGrid;
    public UIScrollView friendsScrollView;
    public GameObject playerRecordItem;
    public List<PlayerRecord> playerRecords = new List<PlayerRecord>();
    public GameObject fbConnectButton;
    public GameObject fbInviteButton;

    public bool freezeButtons;
    public bool initGameEndPopup;

    /// <summary>
    /// Gold paid when the player goes back to the map; HeroItems add their level-up bonus here.
    /// </summary>
    public int totalGoldResult;

    /// <summary>
    /// The part of totalGoldResult won by heroes ranking up.
    /// </summary>
    public int levelUpResult;

    private bool resultsSaved;
    private int shownGold = -1;
    private int shownLevelUp = -1;
    private List<HeroItem> expShown = new List<HeroItem>();

    public bool show {
        set {
            if (value) {
                gameObject.SetActive(true);
                transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutBounce);
                LM.popupContainer.current = PopupsContainer.PopupType.GAME_END_POPUP;
                initGameEndPopup = false;
                FindGameSystem();
                LM.PlaySingleShot(mgs.isLevelWon ? LM.levelData.missionWon : LM.levelData.missionFailed);
            } else {
                gameObject.SetActive(false);
                LM.popupContainer.current = PopupsContainer.PopupType.NONE;
            }
        }
    }

    void Awake() {
        LM = LevelManager.Instance;
        if (heroItems.Count == 0) {
            heroItems.AddRange(GetComponentsInChildren<HeroItem>());
        }
    }

    void Update() {
        if (!initGameEndPopup) {
            initGameEndPopup = true;
            InitPopup();
        }

        // HeroItems fill in over the next frames; the totals and each hero's experience count up
        // as they arrive.
        if (totalGoldResult != shownGold) {
            shownGold = totalGoldResult;
            goldLabel.setNumberTo(totalGoldResult, 10, string.Empty, false);
        }
        if (levelUpResult != shownLevelUp) {
            shownLevelUp = levelUpResult;
            levelUpLabel.setNumberTo(levelUpResult, 10, string.Empty, false);
            if (levelUpGo != null) {
                levelUpGo.SetActive(levelUpResult > 0);
            }
        }
        foreach (HeroItem item in heroItems) {
            if (item.initHeroItem && item.expLabel != null && !expShown.Contains(item)) {
                expShown.Add(item);
                item.expLabel.setNumberTo(item.earnedExp, 10, string.Empty, false);
            }
        }
    }

    /// <summary>
    /// Shows the players in the given order, best first, with their score on this mission.
    /// </summary>
    public void updateFriendsUI(List<KeyValuePair<string, FbUser>> sortedUsers) {
        RecordsSlide.ClearRecords(playerRecords);
        string myId = RecordsSlide.MyUserId();
        for (int i = 0; i < sortedUsers.Count; i++) {
            FbUser user = sortedUsers[i].Value;
            PlayerRecord record = RecordsSlide.AddRecord(friendsGrid, playerRecordItem);
            RecordsSlide.SetRecord(record, sortedUsers[i].Key, user.fbName, user.currentMissionScore, i + 1, user.fbTexture, sortedUsers[i].Key == myId);
            RecordsSlide.SetRecordLook(record, i == sortedUsers.Count - 1, sortedUsers[i].Key == myId);
            playerRecords.Add(record);
        }
        friendsGrid.repositionNow = true;
        if (friendsScrollView != null) {
            friendsScrollView.ResetPosition();
        }
        ShowFbButtons();
    }

    /// <summary>
    /// Saves the results and loads the map.
    /// </summary>
    public void OnButtonContinueClick() {
        if (freezeButtons) {
            return;
        }
        LM.PlaySingleShot(LM.levelData.buttonClick);
        SaveResults();
        LM.popupContainer.loadingPopup.show = true;
        freezeButtons = true;
        SceneManager.LoadScene(GameManager.sceneData[SceneItem.WORLD_MAP]);
    }

    public void OnFBConnectClick() {
        if (freezeButtons) {
            return;
        }
        LM.PlaySingleShot(LM.levelData.buttonClick);
        FacebookHandlerGame fbHandler = FindObjectOfType<FacebookHandlerGame>();
        if (fbHandler != null) {
            fbHandler.OnFBConnectClick();
        }
    }

    public void OnInviteClick() {
        if (freezeButtons) {
            return;
        }
        LM.PlaySingleShot(LM.levelData.buttonClick);
        FacebookHandlerGame fbHandler = FindObjectOfType<FacebookHandlerGame>();
        if (fbHandler != null) {
            fbHandler.InviteFriends();
        }
    }

    /// <summary>
    /// Adds each hero's earned experience to the saved one, raising the rank it reaches, and pays
    /// the gold. Runs once, however often continue is pressed.
    /// </summary>
    public void SaveResults() {
        if (resultsSaved) {
            return;
        }
        resultsSaved = true;

        foreach (HeroItem item in heroItems) {
            if (!item.gameObject.activeSelf || !item.initHeroItem || item.earnedExp <= 0) {
                continue;
            }
            string hero = item.heroName.ToString().ToLower();
            int exp = EncryptedPlayerPrefs.GetInt(hero + "_exp", 0) + item.earnedExp;
            int rank = Mathf.Max(EncryptedPlayerPrefs.GetInt(hero + "_rank", 1), Hero.GetRankByExperience(exp));
            EncryptedPlayerPrefs.SetInt(hero + "_exp", exp);
            EncryptedPlayerPrefs.SetInt(hero + "_rank", rank);
        }

        if (totalGoldResult > 0) {
            string goldKey = GameManager.playerPrefsData[PlayerPrefsItem.KEY_GOLD];
            EncryptedPlayerPrefs.SetInt(goldKey, EncryptedPlayerPrefs.GetInt(goldKey, 0) + totalGoldResult);
        }
    }

    private void InitPopup() {
        FindGameSystem();
        bool won = mgs.isLevelWon;
        titleLabel.text = Localization.Get(won ? "MISSION_COMPLETE" : "MISSION_FAILED");
        if (wonGo != null) {
            wonGo.SetActive(won);
        }
        if (lostGo != null) {
            lostGo.SetActive(!won);
        }
        scoreLabel.setNumberTo(mgs.missionRecord, 50, string.Empty, true);

        if (!resultsSaved) {
            InitHeroItems();
        }

        if (LM.fbUsersData.Count > 0) {
            updateFriendsUI(RecordsSlide.SortByMissionScore(LM.fbUsersData));
        } else {
            // Without friends' data the list is the player alone, with this run's score.
            RecordsSlide.ClearRecords(playerRecords);
            PlayerRecord record = RecordsSlide.AddRecord(friendsGrid, playerRecordItem);
            RecordsSlide.SetRecord(record, string.Empty, null, mgs.missionRecord, 1, null, true);
            RecordsSlide.SetRecordLook(record, true, true);
            playerRecords.Add(record);
            friendsGrid.repositionNow = true;
            ShowFbButtons();
        }
    }

    private void InitHeroItems() {
        // The HeroItems add their bonuses again from zero.
        totalGoldResult = 0;
        levelUpResult = 0;
        expShown.Clear();

        Hero[] heroes = FindObjectsOfType<Hero>();
        foreach (HeroItem item in heroItems) {
            Hero heroParams = null;
            foreach (Hero hero in heroes) {
                if (hero._name == item.heroName) {
                    heroParams = hero;
                }
            }
            item.gameEndPopup = this;
            item.heroParams = heroParams;
            // A hero that was not in the mission has no result to show.
            item.gameObject.SetActive(heroParams != null);
            item.order = SliderPage.GetHeroOrder(item.heroName);
            item.initHeroItem = false;
        }
        if (heroesGrid != null) {
            heroesGrid.sorting = UIGrid.Sorting.Custom;
            heroesGrid.repositionNow = true;
        }
    }

    private void ShowFbButtons() {
        bool connected = EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1;
        if (fbConnectButton != null) {
            fbConnectButton.SetActive(!connected);
        }
        if (fbInviteButton != null) {
            fbInviteButton.SetActive(connected);
        }
    }

    private void FindGameSystem() {
        if (mgs == null) {
            mgs = FindObjectOfType<MainGameSystem>();
        }
    }
}
