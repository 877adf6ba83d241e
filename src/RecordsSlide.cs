using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Records page of the mission preparation slider: the players' scores on the chosen mission,
/// best first. It shows what is known at once and, when connected, asks the FacebookHandler for
/// fresh records, which come back through updateFriendsUI; the loader spins meanwhile.
/// </summary>
public class RecordsSlide : MonoBehaviour {
    private LevelManager LM;

    public UISprite loader;
    public PlayerRecordsGrid grid;
    public UIScrollView scrollView;
    public GameObject playerRecordItem;
    public List<PlayerRecord> playerRecords = new List<PlayerRecord>();
    public bool initRecordsSlide;

    private static Color32 myFrameColor = new Color32(57, 174, 0, 255);

    void Awake() {
        LM = LevelManager.Instance;
    }

    void Update() {
        if (!initRecordsSlide && LM.LMLoaded) {
            initRecordsSlide = true;

            // Known records first, so the page is never empty while the server answers.
            if (LM.fbUsersData.Count > 0) {
                updateFriendsUI(SortByMissionScore(LM.fbUsersData), true);
            } else {
                ShowOwnRecord();
            }

            bool connected = EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1
                && LM.popupContainer.internetChecker.isConnected;
            FacebookHandler fbHandler = FindObjectOfType<FacebookHandler>();
            loader.gameObject.SetActive(connected && fbHandler != null);
            if (connected && fbHandler != null) {
                fbHandler.OnSliderPopupOpen();
            }
        }

        if (loader.gameObject.activeSelf) {
            // Same sweep as the loading popup: the fill runs down and up, half a second each way.
            loader.fillAmount += (loader.invert ? 2f : -2f) * Time.deltaTime;
            if (loader.fillAmount >= 1f || loader.fillAmount <= 0f) {
                loader.invert = !loader.invert;
            }
        }
    }

    /// <summary>
    /// Shows the players in the given order (best first). reInit rebuilds every row; otherwise
    /// rows already shown are updated in place and only new players get a row.
    /// </summary>
    public void updateFriendsUI(List<KeyValuePair<string, FbUser>> sortedUsers, bool reInit) {
        loader.gameObject.SetActive(false);

        if (reInit) {
            ClearRecords(playerRecords);
        } else {
            // A row without a user id is the local "You" row, replaced by the real list.
            List<PlayerRecord> anonymous = playerRecords.FindAll((record) => string.IsNullOrEmpty(record.userID));
            foreach (PlayerRecord record in anonymous) {
                playerRecords.Remove(record);
            }
            ClearRecords(anonymous);
        }

        string myId = MyUserId();
        for (int i = 0; i < sortedUsers.Count; i++) {
            FbUser user = sortedUsers[i].Value;
            PlayerRecord record = playerRecords.Find((r) => r.userID == sortedUsers[i].Key);
            if (record == null) {
                record = AddRecord(grid, playerRecordItem);
                playerRecords.Add(record);
            }
            SetRecord(record, sortedUsers[i].Key, user.fbName, user.currentMissionScore, i + 1, user.fbTexture, sortedUsers[i].Key == myId);
            SetRecordLook(record, i == sortedUsers.Count - 1, sortedUsers[i].Key == myId);
        }

        grid.repositionNow = true;
        if (scrollView != null) {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Users ordered by their score on the current mission, highest first.
    /// </summary>
    public static List<KeyValuePair<string, FbUser>> SortByMissionScore(Dictionary<string, FbUser> users) {
        List<KeyValuePair<string, FbUser>> sorted = new List<KeyValuePair<string, FbUser>>(users);
        sorted.Sort((a, b) => b.Value.currentMissionScore.CompareTo(a.Value.currentMissionScore));
        return sorted;
    }

    /// <summary>
    /// Adds a record row made from the item to the grid.
    /// </summary>
    public static PlayerRecord AddRecord(UIGrid grid, GameObject item) {
        GameObject row = NGUITools.AddChild(grid.gameObject, item);
        row.SetActive(true);
        return row.GetComponent<PlayerRecord>();
    }

    /// <summary>
    /// Fills one record row. The player's own row reads "You" when no name is known.
    /// </summary>
    public static void SetRecord(PlayerRecord record, string userID, string name, int score, int place, Texture avatar, bool isMe) {
        record.userID = userID;
        record.score = score;
        record.place = place;
        record.playerName.text = !string.IsNullOrEmpty(name) ? name : (isMe ? Localization.Get("You") : string.Empty);
        record.playerScore.text = score.ToString();
        record.playerPlace.text = place.ToString();
        if (avatar != null) {
            record.playerAvatar.mainTexture = avatar;
        }
    }

    /// <summary>
    /// The last row has no separator under it, and the player's own row has a green frame.
    /// </summary>
    public static void SetRecordLook(PlayerRecord record, bool isLast, bool isMe) {
        if (record.separator != null) {
            record.separator.gameObject.SetActive(!isLast);
        }
        if (record.playerFrame != null) {
            record.playerFrame.color = isMe ? (Color)myFrameColor : Color.white;
        }
    }

    /// <summary>
    /// Removes the rows from their grid at once, so a reposition in the same frame skips them.
    /// </summary>
    public static void ClearRecords(List<PlayerRecord> records) {
        foreach (PlayerRecord record in records) {
            if (record != null) {
                record.transform.parent = null;
                Destroy(record.gameObject);
            }
        }
        records.Clear();
    }

    /// <summary>
    /// The signed-in player's id, or null when nobody is signed in.
    /// </summary>
    public static string MyUserId() {
        if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null) {
            return AccessToken.CurrentAccessToken.UserId;
        }
        return null;
    }

    private void ShowOwnRecord() {
        ClearRecords(playerRecords);
        int ownScore = EncryptedPlayerPrefs.GetInt("level" + LM.currentLevel, 0);
        PlayerRecord record = AddRecord(grid, playerRecordItem);
        SetRecord(record, string.Empty, null, ownScore, 1, null, true);
        SetRecordLook(record, true, true);
        playerRecords.Add(record);
        grid.repositionNow = true;
    }
}
