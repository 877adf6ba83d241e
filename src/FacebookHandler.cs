/*
 * Connects the game to Facebook: it initializes the SDK, logs the player in, and after login posts
 * a score, fetches the profile and saves player data to the game's server through LevelManager.
 * Server replies are handled by OnResponseReceived after a save or by OnFriendsRecordsReceived
 * after a records fetch. Both fill LM.fbUsersData, keyed by Facebook user id, with the player's
 * and friends' records, put one map pointer per user on the mission button of their last level,
 * and load avatars only when none is cached. The CONNECT_FACEBOOK preference remembers an earlier
 * login so later scenes log in again without asking, and LM.fbInit marks that the first login
 * round has finished. Each avatar takes two steps: a Graph API call that returns the picture URL,
 * then a coroutine that downloads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

public class FacebookHandler : MonoBehaviour
{
    /// <summary>
    /// Only ever cleared here, in OnLevelWasLoaded.
    /// </summary>
    private bool isSharing;
    /// <summary>
    /// Marks an invite that is waiting for login: InviteFriends sets it, OnLoggedIn reads it to
    /// reopen the invite dialog, and InviteCallback or a scene load clears it.
    /// </summary>
    public bool isInviting;
    public UITexture myAvatar;
    /// <summary>
    /// Records list whose friend rows get rebuilt in updateFriendsUI and whose row avatars are
    /// filled in when a friend's picture arrives.
    /// </summary>
    public RecordsSlide rs;
    /// <summary>
    /// Map whose pointers list holds one pointer per user, with pointers[0] always treated as the
    /// logged-in player's own pointer.
    /// </summary>
    public MapMissions missions;
    /// <summary>
    /// Cached LevelManager.Instance, which holds the state shared across scenes: fbInit,
    /// hasInternet, the popups and the fbUsersData cache of users keyed by Facebook id.
    /// </summary>
    private LevelManager LM;

    /// <summary>
    /// Receives the texture downloaded by LoadPictureEnumerator.
    /// </summary>
    private delegate void LoadPictureCallback(Texture texture);
    /// <summary>
    /// Set by OnRecordsButtonClick so that OnFriendsRecordsReceived opens the records popup when
    /// data arrives; a refresh from OnSliderPopupOpen leaves it false and only updates the list.
    /// </summary>
    private bool recordsPopupOpening;
    private static List<object> scores;
    private static Dictionary<string, Texture> friendImages = new Dictionary<string, Texture>();

    //  called when script is loaded
    private void Awake()
    {
        // LevelManager outlives the scene, so fbInit tells a first launch apart from a later scene
        // where the SDK is already set up.
        LM = LevelManager.Instance;

        // On the first round the component stays disabled until SetInit runs as the SDK init
        // callback. If the SDK is already initialized, only ActivateApp is called and no login is
        // tried here.
        if (LM.fbInit == false)
        {
            enabled = false;

            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(SetInit, OnHideUnity);
            }
        }
        else
        {
            // In later scenes, log in again without asking only if the player connected before
            // (preference value 1) and there is internet.
            if (LM.hasInternet)
            {
                if (FB.IsLoggedIn)
                    OnLoggedIn();
                else if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1)
                    FBLogin();
            }
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        // Sharing and inviting flags belong to the scene that set them, so a new scene starts with
        // both cleared.
        isSharing = false;
        isInviting = false;
    }

    /// <summary>
    /// Callback passed to FB.Init; it re-enables the component that Awake disabled, then resumes a
    /// session or an earlier connection.
    /// </summary>
    private void SetInit()
    {
        enabled = true;

        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1)
            {
                FBLogin();
            }
        }
    }

    //  called when user pressed fb_login button
    public void FBLogin()
    {
        // Does nothing when a session already exists. Otherwise LoginCallback gets the result, and
        // it also hides the loading popup shown here when login fails.
        if (!FB.IsLoggedIn)
        {
            if (LM.popupContainer.loadingPopup != null)
                LM.popupContainer.loadingPopup.show = true;

            List<string> perms = new List<string>();
            perms.Add("public_profile");
            perms.Add("email");
            perms.Add("user_friends");
            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
    }

    public void InviteFriends()
    {
        // Set before the login check so that, when login is needed first, OnLoggedIn sees the flag
        // and calls this method again once the session exists.
        isInviting = true;

        if (FB.IsLoggedIn)
        {
            // InviteCallback hides this loading popup when the request dialog returns.
            LM.popupContainer.loadingPopup.show = true;

            FB.AppRequest(
                Localization.Get("invite_text"),
                null,
                null,
                null,
                null,
                string.Empty,
                Localization.Get("invite_title"),
                InviteCallback);
        }
        else
        {
            FBLogin();
        }
    }

    /// <summary>
    /// Yields until the WWW request finishes and then hands its texture to the callback on the main
    /// thread.
    /// </summary>
    private IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
    {
        var www = new WWW(url);
        yield return www;

        callback(www.texture);
    }

    /// <summary>
    /// Two-step avatar load: the Graph API reply carries the picture URL, which FBUtils pulls out,
    /// and the coroutine then downloads the image. On a Graph error the callback is never invoked,
    /// so callers keep whatever texture they already had.
    /// </summary>
    private void LoadPictureAPI(string url, LoadPictureCallback callback)
    {
        FB.API(url, HttpMethod.GET,
            result =>
            {
                if (result.Error != null)
                {
                    FBUtils.LogError(result.Error);
                    return;
                }

                var imageUrl = FBUtils.DeserializePictureURLString(result.RawResult);
                StartCoroutine(LoadPictureEnumerator(imageUrl, callback));
            });
    }

    // when user is logged in, post the score, request user data and set user picture
    private void OnLoggedIn()
    {
        // Storing 1 makes Awake and SetInit log in automatically in later scenes and unlocks the
        // records features that check this preference.
        if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 0)
        {
            EncryptedPlayerPrefs.SetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 1);
        }

        // Resumes an invite that sent the player to login first.
        if (isInviting)
        {
            InviteFriends();
        }

        var parameters = new Dictionary<string, string>();
        // The score posted to app/scores is the locally stored damage record; the reply is only
        // logged.
        parameters["score"] = EncryptedPlayerPrefs.GetInt(PrefsKeys.RecordsDamageNumber.ToString().ToLower(), 0).ToString();
        FB.API("app/scores", HttpMethod.POST, delegate (IGraphResult r)
        {
            FBUtils.Log("RESULT: " + r.RawResult);
        }, parameters);

        // APICallback parses this reply and starts the server save, so the rest of the login flow
        // goes on from there.
        FB.API("me?fields=id,name,email,picture.width(128).height(128)", HttpMethod.GET, APICallback);

        // Uses a cached avatar for the player's own pointer when one exists; otherwise downloads a
        // 128x128 picture into MyPictureCallback.
        if (LM.fbUsersData.ContainsKey(AccessToken.CurrentAccessToken.UserId) && LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbTexture != null)
        {
            missions.pointers[0].avatar.mainTexture = LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbTexture;
        }
        else
        {
            LoadPictureAPI(FBUtils.GetPictureURL("me", 128, 128), MyPictureCallback);
        }
    }

    /// <summary>
    /// The result object is not read; FB.IsLoggedIn alone decides success.
    /// </summary>
    private void LoginCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            LM.popupContainer.loadingPopup.show = false;

            // The failure message shows only while the first login round is still open; setting
            // fbInit then stops it from showing again.
            if (LM.fbInit == false)
            {
                LM.popupContainer.messagePopup.message.text = Localization.Get("fb_login_failed_text");
                LM.popupContainer.messagePopup.show = true;
                LM.fbInit = true;
            }
        }
    }

    /// <summary>
    /// On error, the loading popup closes and the player is told that the connection failed.
    /// </summary>
    private void APICallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get("fb_login_failed_text");
            LM.popupContainer.messagePopup.show = true;
            return;
        }

        // Profile and friends list are both parsed from the same /me reply.
        LevelManager.profile = FBUtils.DeserializeJSONProfile(result.RawResult);
        LevelManager.friends = FBUtils.DeserializeJSONFriends(result.RawResult);

        // The !LM.fbInit argument is taken before fbInit is set true on the next line, so it is
        // true only for the first successful login round. OnResponseReceived handles the server's
        // reply.
        StartCoroutine(LM.SavePlayerData(OnResponseReceived, !LM.fbInit, true));
        LM.fbInit = true;
    }

    private static void GetScoresCallback(IGraphResult result)
    {
        Debug.Log("GetScoresCallback");
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            return;
        }

        Debug.Log(result.RawResult);
        object scoresData;
        List<object> scoresList = new List<object>();
        // A reply without a "data" key is treated as an empty score list.
        if (result.ResultDictionary.TryGetValue("data", out scoresData))
            scoresList = (List<object>)scoresData;
        HandleScoresData(scoresList);
    }

    /// <summary>
    /// Walks the scores array; for the entry whose user id matches the current session it replaces
    /// "score" with the value FBUtils reads from that entry, as a string, and collects every entry
    /// in a new list.
    /// </summary>
    private static void HandleScoresData(List<object> scoresResponse)
    {
        List<object> newScoresToPost = new List<object>();
        foreach (var entry in scoresResponse)
        {
            // Each entry must be a dictionary with a "user" dictionary holding an "id" string, or
            // the casts throw.
            var currentEntry = (Dictionary<string, object>)entry;
            var userData = (Dictionary<string, object>)currentEntry["user"];
            var userId = (string)userData["id"];
            if (string.Equals(userId, AccessToken.CurrentAccessToken.UserId))
            {
                var localScore = FBUtils.GetScoreFromEntry(currentEntry);
                Debug.Log("NEW SCORE : " + localScore);
                currentEntry["score"] = localScore.ToString();
            }
            newScoresToPost.Add(currentEntry);
        }
    }

    private List<string> ParseInvitedFriends()
    {
        // Invited friends are kept as one comma-separated string, for example "12,34" becomes
        // ["12", "34"]; an empty or missing preference gives an empty list and never a list
        // holding one empty id.
        var invitedFriends = EncryptedPlayerPrefs.GetString(PrefsKeys.InvitedFriends.ToString().ToLower(), string.Empty);
        var invitedFriendsIds = new List<string>();

        if (invitedFriends != string.Empty)
        {
            invitedFriendsIds = new List<string>(invitedFriends.Split(','));
        }

        return invitedFriendsIds;
    }

    public void OnRecordsButtonClick()
    {
        LM.PlaySingleShot(LM.mapLevelData.buttonClick);

        // Fresh records are fetched only for a connected player who is online; otherwise the popup
        // opens at once with whatever data is already cached.
        if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1 && LM.popupContainer.internetChecker.isConnected)
        {
            LM.popupContainer.loadingPopup.infoText = Localization.Get("getting_records_text");
            LM.popupContainer.loadingPopup.show = true;
            // Tells OnFriendsRecordsReceived to hide the loading popup and open the records popup
            // once the fetch ends.
            recordsPopupOpening = true;
            StartCoroutine(LM.GetFriendsRecords(OnFriendsRecordsReceived, false));
        }
        else
        {
            LM.popupContainer.recordsPopup.show = true;
        }
    }

    /// <summary>
    /// Silent refresh with no loading popup; OnFriendsRecordsReceived then only updates the list,
    /// unless a button click is still waiting.
    /// </summary>
    public void OnSliderPopupOpen()
    {
        if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1)
        {
            if (LM.popupContainer.internetChecker.isConnected)
            {
                StartCoroutine(LM.GetFriendsRecords(OnFriendsRecordsReceived, true));
            }
        }
    }

    /// <summary>
    /// With reInit true the records slide gets the sorted list after a full save round;
    /// OnFriendsRecordsReceived passes false.
    /// </summary>
    private void updateFriendsUI(bool reInit = false)
    {
        var sortedTop = GetTopPlayers(LM.fbUsersData);
        rs.updateFriendsUI(sortedTop, reInit);
    }

    private List<KeyValuePair<string, FbUser>> GetTopPlayers(Dictionary<string, FbUser> fbUsersData)
    {
        var pairs = fbUsersData.ToList();
        // Descending by currentMissionScore, because pair2 is compared with pair1: scores 5, 12
        // and 8 come out as 12, 8, 5. List.Sort is not stable, so users with equal scores may come
        // out in any order.
        pairs.Sort((pair1, pair2) => pair2.Value.currentMissionScore.CompareTo(pair1.Value.currentMissionScore));

        return pairs;
    }

    private void MyPictureCallback(Texture texture)
    {
        // A null texture triggers a new request for the same picture, which calls back here again.
        if (texture == null)
        {
            LoadPictureAPI(FBUtils.GetPictureURL("me", 128, 128), MyPictureCallback);
            return;
        }
        //  check for existing user with Id or create new user and than set texture
        if (LM.fbUsersData.ContainsKey(AccessToken.CurrentAccessToken.UserId) == true)
        {
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbTexture = texture;
        }
        else
        {
            var user = new FbUser();
            user.fbId = AccessToken.CurrentAccessToken.UserId;
            user.fbTexture = texture;
            LM.fbUsersData.Add(AccessToken.CurrentAccessToken.UserId, user);
        }

        missions.pointers[0].avatar.mainTexture = texture;
    }

    private void InviteCallback(IAppRequestResult result)
    {
        // Runs whether the invite was sent or cancelled; in both cases the loading popup closes
        // and the pending-invite flag clears.
        LM.popupContainer.loadingPopup.show = false;
        isInviting = false;
    }

    //  response on saved player data: update my record, friends records and their pointers on the map
    private void OnResponseReceived(string response)
    {
        var jsonResult = FBUtils.DeserializeServerResponse(response);

        // Empty replies, error replies and empty inner data all end the same way: the loading
        // popup closes, a message shows and the spinner on any open records slide stops, so the UI
        // never waits forever.
        if (jsonResult == null || jsonResult.Count == 0)
        {
            Debug.Log("Empty server response");
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get("server_error_text");
            LM.popupContainer.messagePopup.show = true;

            var emptySlide = FindObjectOfType<RecordsSlide>();
            if (emptySlide != null)
                emptySlide.loader.gameObject.SetActive(false);
            return;
        }

        var serverAnswerType = jsonResult["status"].ToString();
        if (serverAnswerType == "error")
        {
            Debug.Log("Server answered with error");
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get("save_error_text");
            LM.popupContainer.messagePopup.show = true;

            var errorSlide = FindObjectOfType<RecordsSlide>();
            if (errorSlide != null)
                errorSlide.loader.gameObject.SetActive(false);
            return;
        }

        // The inner records arrive as a JSON string; line breaks are stripped before a second
        // parse. From here on, response holds this inner string, and that string is what
        // SetPlayerData receives.
        response = jsonResult["data"].ToString().Replace("\r\n", string.Empty);
        var data = FBUtils.DeserializeServerResponse(response);

        if (data == null || data.Count == 0)
        {
            Debug.Log("Empty records data");
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get("server_error_text");
            LM.popupContainer.messagePopup.show = true;

            var dataSlide = FindObjectOfType<RecordsSlide>();
            if (dataSlide != null)
                dataSlide.loader.gameObject.SetActive(false);
            return;
        }

        EncryptedPlayerPrefs.SetInt(PrefsKeys.HaveMyDataOnFb.ToString(), 1);

        // The level and taps values are passed on untouched to SetPlayerData together with the
        // data.
        var keyIndex = Convert.ToInt32(jsonResult["level"]);
        string hash = jsonResult["taps"].ToString();
        var friendsRecords = jsonResult["friends"] as List<object>;
        missions.pointers[0].userId = AccessToken.CurrentAccessToken.UserId;

        // On "ok" and "created" the server's records are applied locally and the own pointer
        // follows the server's last level. Any other status keeps the local last level, and
        // "updated" only re-runs the achievement check.
        if (serverAnswerType == "ok")
        {
            StartCoroutine(LM.SetPlayerData(data,
              hash,
              response,
              keyIndex,
              serverAnswerType));

            // Mathf.Max keeps pointers at level 1 or above: a server value of 0 gives 1, and 7
            // stays 7.
            missions.pointers[0].score = Mathf.Max(1, Convert.ToInt32(data[PrefsKeys.LastLevelPointer.ToString().ToLower()]));
        }
        else
        {
            missions.pointers[0].score = Mathf.Max(1, EncryptedPlayerPrefs.GetInt(PrefsKeys.LastLevelPointer.ToString().ToLower(), 1));

            if (serverAnswerType == "created")
            {
                StartCoroutine(LM.SetPlayerData(data,
                  hash,
                  response,
                  keyIndex,
                  serverAnswerType));

                missions.pointers[0].score = Mathf.Max(1, Convert.ToInt32(data[PrefsKeys.LastLevelPointer.ToString().ToLower()]));
            }
            else if (serverAnswerType == "updated")
            {
                LM.InitialCheckAchievements(true);
            }
        }

        //  my own record
        if (LM.fbUsersData.ContainsKey(AccessToken.CurrentAccessToken.UserId) == false)
        {
            var user = new FbUser();
            user.fbId = AccessToken.CurrentAccessToken.UserId;
            user.fbName = jsonResult["fbUserName"].ToString();
            user.lastLevelPointer = Convert.ToInt32(data[PrefsKeys.LastLevelPointer.ToString().ToLower()]);
            user.recordBlocksNumber = Convert.ToInt32(data[PrefsKeys.RecordsBlocksNumber.ToString().ToLower()]);
            user.recordDamageNumber = Convert.ToInt32(data[PrefsKeys.RecordsDamageNumber.ToString().ToLower()]);
            user.recordSurvivalMonsters = Convert.ToInt32(data[PrefsKeys.RecordSurvivalMonsters.ToString().ToLower()]);
            // Mission score is read from a key built from the current level, for example "level3"
            // when currentLevel is 3; without that key an existing value is left as it was.
            if (data.ContainsKey("level" + LM.currentLevel))
            {
                user.currentMissionScore = Convert.ToInt32(data["level" + LM.currentLevel]);
            }
            LM.fbUsersData.Add(AccessToken.CurrentAccessToken.UserId, user);
        }
        else
        {
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbName = jsonResult["fbUserName"].ToString();
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].lastLevelPointer = Convert.ToInt32(data[PrefsKeys.LastLevelPointer.ToString().ToLower()]);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].recordBlocksNumber = Convert.ToInt32(data[PrefsKeys.RecordsBlocksNumber.ToString().ToLower()]);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].recordDamageNumber = Convert.ToInt32(data[PrefsKeys.RecordsDamageNumber.ToString().ToLower()]);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].recordSurvivalMonsters = Convert.ToInt32(data[PrefsKeys.RecordSurvivalMonsters.ToString().ToLower()]);
            if (data.ContainsKey("level" + LM.currentLevel))
            {
                LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].currentMissionScore = Convert.ToInt32(data["level" + LM.currentLevel]);
            }
        }

        //  friends records and their pointers on the map
        foreach (var userRecord in friendsRecords)
        {
            var userRecordData = userRecord as Dictionary<string, object>;
            // userId is declared inside the loop, so each avatar callback below captures its own
            // friend's id.
            var userId = userRecordData["fbId"].ToString();

            if (LM.fbUsersData.ContainsKey(userId) == false)
            {
                var user = new FbUser();
                user.fbId = userId;
                user.fbName = userRecordData["name"].ToString();
                user.lastLevelPointer = Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]);
                user.recordBlocksNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsBlocksNumber.ToString().ToLower()]);
                user.recordDamageNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsDamageNumber.ToString().ToLower()]);
                user.recordSurvivalMonsters = Convert.ToInt32(userRecordData[PrefsKeys.RecordSurvivalMonsters.ToString().ToLower()]);
                if (userRecordData.ContainsKey("level" + LM.currentLevel))
                {
                    user.currentMissionScore = Convert.ToInt32(userRecordData["level" + LM.currentLevel]);
                }
                LM.fbUsersData.Add(userId, user);
            }
            else
            {
                LM.fbUsersData[userId].lastLevelPointer = Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]);
                LM.fbUsersData[userId].recordBlocksNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsBlocksNumber.ToString().ToLower()]);
                LM.fbUsersData[userId].recordDamageNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsDamageNumber.ToString().ToLower()]);
                LM.fbUsersData[userId].recordSurvivalMonsters = Convert.ToInt32(userRecordData[PrefsKeys.RecordSurvivalMonsters.ToString().ToLower()]);
                if (userRecordData.ContainsKey("level" + LM.currentLevel))
                {
                    LM.fbUsersData[userId].currentMissionScore = Convert.ToInt32(userRecordData["level" + LM.currentLevel]);
                }
            }

            var pointer = missions.pointers.Find(p => p.userId == userId);
            if (pointer != null)
            {
                pointer.score = Mathf.Max(1, Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]));
            }
            else
            {
                // New pointers spawn far off to the side at (-5000, 0) and stay there until the
                // button loop below moves one onto a mission button whose iD matches its score.
                pointer = Instantiate(Resources.Load<Pointer>("Map/Guilds_1/Pointer"), new Vector3(-5000, 0), Quaternion.identity);
                pointer.userId = userId;
                pointer.score = Mathf.Max(1, Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]));
                missions.pointers.Add(pointer);
            }

            // Only friends without a cached texture trigger a download; when it arrives, the
            // texture is cached and applied to both the map pointer and any matching row in the
            // records list.
            if (LM.fbUsersData[userId].fbTexture == null)
            {
                LoadPictureAPI(FBUtils.GetPictureURL(userId, 128, 128),
                pictureTexture =>
                {
                    if (pictureTexture != null)
                    {
                        LM.fbUsersData[userId].fbTexture = pictureTexture;
                        missions.pointers.Find(p => p.userId == userId).avatar.mainTexture = pictureTexture;

                        var playerRecord = rs.playerRecords.Find(p => p.userID == userId);
                        if (playerRecord != null)
                        {
                            playerRecord.playerAvatar.mainTexture = pictureTexture;
                        }
                    }
                });
            }
            else
            {
                missions.pointers.Find(p => p.userId == userId).avatar.mainTexture = LM.fbUsersData[userId].fbTexture;
            }
        }

        // Runs through every button and every pointer. The player's own pointer decides which
        // buttons are shown, and any pointer whose score equals a button's iD is attached to that
        // button.
        MissionButton[] buttons = missions.GetComponentsInChildren<MissionButton>();

        for (int i = 0; i < buttons.Length; i++)
        {
            var button = buttons[i];
            foreach (var pointer in missions.pointers)
            {
                if (pointer.userId == AccessToken.CurrentAccessToken.UserId)
                {
                    // Buttons above the player's last level are hidden: with score 4, button 5
                    // loses its sprite and label while buttons 1 to 4 stay visible.
                    if (pointer.score < button.iD)
                    {
                        button.buttonSprite.enabled = false;
                        button.NumberLabel.text = string.Empty;
                    }
                    else
                    {
                        button.buttonSprite.enabled = true;
                        button.NumberLabel.text = button.iD.ToString();

                        if (pointer.score == button.iD)
                        {
                            // At the very start, score 1, the first button gets a red "PIcon1"
                            // sprite sized 35x24.
                            if (button.iD == 1)
                            {
                                button.buttonSprite.spriteName = "PIcon1";
                                button.buttonSprite.color = Color.red;
                                button.buttonSprite.SetDimensions(35, 24);
                            }

                            // The map camera moves only after an "ok" answer, to the negated
                            // position of the world origin in the current button's local space.
                            if (serverAnswerType == "ok")
                            {
                                var pos = -button.transform.InverseTransformPoint(0f, 0f, 0f);
                                button.GetComponentInParent<MapMissions>().uiCamera.transform.localPosition = pos;
                            }
                        }

                        // Buttons below the current level get their sprite from
                        // MapMissions.SetMissionButtonSprite.
                        if (pointer.score > button.iD)
                        {
                            missions.SetMissionButtonSprite(button);
                        }
                    }
                }

                // Applies to every pointer, friends included: the pointer becomes the button's
                // child, 33 units above it at unit scale, so several users on one level share one
                // spot.
                if (pointer.score == button.iD)
                {
                    pointer.transform.parent = button.transform;
                    pointer.transform.localPosition = new Vector3(0, 33, 0);
                    pointer.transform.localScale = Vector3.one;
                }
            }
        }

        LM.popupContainer.storePopup.initStorePopup = false;
        LM.popupContainer.loadingPopup.show = false;

        if (LM.popupContainer.current == PopupsContainer.PopupType.RECORDS_POPUP)
        {
            LM.popupContainer.recordsPopup.initRecordsPopup = false;
        }

        // The first time this handler runs on a device, the invite dialog opens once; the flag
        // lives in plain PlayerPrefs and not in EncryptedPlayerPrefs.
        if (PlayerPrefs.GetInt("visit_tutorial", 0) == 0)
        {
            PlayerPrefs.SetInt("visit_tutorial", 1);
            InviteFriends();
        }

        // Last step, after all fbUsersData entries are filled in, so the sorted list includes the
        // player and every friend.
        updateFriendsUI(true);
    }

    // if we are logged in, we get friends records and pictures and show them on the map and in records popup
    private void OnFriendsRecordsReceived(string response)
    {
        var jsonResult = FBUtils.DeserializeServerResponse(response);

        if (jsonResult == null || jsonResult.Count == 0)
        {
            Debug.Log("Empty server response");
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get("server_error_text");
            LM.popupContainer.messagePopup.show = true;

            var emptySlide = FindObjectOfType<RecordsSlide>();
            if (emptySlide != null)
                emptySlide.loader.gameObject.SetActive(false);
            // Clearing the flag on each failure path keeps a later silent refresh from opening the
            // records popup unasked.
            recordsPopupOpening = false;
            return;
        }

        var serverAnswerType = jsonResult["status"].ToString();
        if (serverAnswerType == "error")
        {
            Debug.Log("Server answered with error");
            LM.popupContainer.loadingPopup.show = false;
            // An "error" status here gets a different message from the one in OnResponseReceived.
            LM.popupContainer.messagePopup.message.text = Localization.Get("nobody_know_me_text");
            LM.popupContainer.messagePopup.show = true;

            var errorSlide = FindObjectOfType<RecordsSlide>();
            if (errorSlide != null)
                errorSlide.loader.gameObject.SetActive(false);
            recordsPopupOpening = false;
            return;
        }

        var friendsRecords = jsonResult["friends"] as List<object>;
        // The map is looked up in the scene instead of through the missions field, and the own
        // pointer gets the local last level with a default of 1 and no Mathf.Max clamp.
        var mapMissions = FindObjectOfType<MapMissions>();
        mapMissions.pointers[0].userId = AccessToken.CurrentAccessToken.UserId;
        mapMissions.pointers[0].score = EncryptedPlayerPrefs.GetInt(PrefsKeys.LastLevelPointer.ToString().ToLower(), 1);

        //  my own record from local data
        if (LM.fbUsersData.ContainsKey(AccessToken.CurrentAccessToken.UserId) == false)
        {
            var user = new FbUser();
            user.fbId = AccessToken.CurrentAccessToken.UserId;
            user.fbName = jsonResult["fbUserName"].ToString();
            user.lastLevelPointer = EncryptedPlayerPrefs.GetInt(PrefsKeys.LastLevelPointer.ToString().ToLower(), 1);
            user.recordBlocksNumber = EncryptedPlayerPrefs.GetInt(PrefsKeys.RecordsBlocksNumber.ToString().ToLower(), 0);
            user.recordDamageNumber = EncryptedPlayerPrefs.GetInt(PrefsKeys.RecordsDamageNumber.ToString().ToLower(), 0);
            user.recordSurvivalMonsters = EncryptedPlayerPrefs.GetInt(PrefsKeys.RecordSurvivalMonsters.ToString().ToLower(), 0);
            user.currentMissionScore = EncryptedPlayerPrefs.GetInt("level" + LM.currentLevel, 0);
            // Local total kills is the sum of three heroes' counters stored under "<hero>_kills"
            // keys; the friends' server records below use "<hero>kills" keys instead.
            user.totalKills = EncryptedPlayerPrefs.GetInt(Hero.Name.BOB.ToString().ToLower() + "_kills", 0)
                + EncryptedPlayerPrefs.GetInt(Hero.Name.HUNTER.ToString().ToLower() + "_kills", 0)
                + EncryptedPlayerPrefs.GetInt(Hero.Name.CRASHGIRL.ToString().ToLower() + "_kills", 0);
            LM.fbUsersData.Add(AccessToken.CurrentAccessToken.UserId, user);
        }
        else
        {
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].lastLevelPointer = EncryptedPlayerPrefs.GetInt(PrefsKeys.LastLevelPointer.ToString().ToLower(), 1);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].recordBlocksNumber = EncryptedPlayerPrefs.GetInt(PrefsKeys.RecordsBlocksNumber.ToString().ToLower(), 0);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].recordDamageNumber = EncryptedPlayerPrefs.GetInt(PrefsKeys.RecordsDamageNumber.ToString().ToLower(), 0);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].recordSurvivalMonsters = EncryptedPlayerPrefs.GetInt(PrefsKeys.RecordSurvivalMonsters.ToString().ToLower(), 0);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].currentMissionScore = EncryptedPlayerPrefs.GetInt("level" + LM.currentLevel, 0);
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].totalKills = EncryptedPlayerPrefs.GetInt(Hero.Name.BOB.ToString().ToLower() + "_kills", 0)
                + EncryptedPlayerPrefs.GetInt(Hero.Name.HUNTER.ToString().ToLower() + "_kills", 0)
                + EncryptedPlayerPrefs.GetInt(Hero.Name.CRASHGIRL.ToString().ToLower() + "_kills", 0);
        }

        // The player's avatar is downloaded only when none is cached, and it is then applied to
        // the own pointer on the map.
        if (LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbTexture == null)
        {
            LoadPictureAPI(FBUtils.GetPictureURL(AccessToken.CurrentAccessToken.UserId, 128, 128),
            pictureTexture =>
            {
                if (pictureTexture != null)
                {
                    LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbTexture = pictureTexture;
                    mapMissions.pointers.Find(p => p.userId == AccessToken.CurrentAccessToken.UserId).avatar.mainTexture = pictureTexture;
                }
            });
        }
        else
        {
            mapMissions.pointers.Find(p => p.userId == AccessToken.CurrentAccessToken.UserId).avatar.mainTexture = LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbTexture;
        }

        //  friends records and their pointers on the map
        foreach (var userRecord in friendsRecords)
        {
            var userRecordData = userRecord as Dictionary<string, object>;
            var userId = userRecordData["fbId"].ToString();

            if (LM.fbUsersData.ContainsKey(userId) == false)
            {
                var user = new FbUser();
                user.fbId = userId;
                user.fbName = userRecordData["name"].ToString();
                user.lastLevelPointer = Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]);
                user.recordBlocksNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsBlocksNumber.ToString().ToLower()]);
                user.recordDamageNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsDamageNumber.ToString().ToLower()]);
                user.recordSurvivalMonsters = Convert.ToInt32(userRecordData[PrefsKeys.RecordSurvivalMonsters.ToString().ToLower()]);
                if (userRecordData.ContainsKey("level" + LM.currentLevel))
                {
                    user.currentMissionScore = Convert.ToInt32(userRecordData["level" + LM.currentLevel]);
                }
                // Each friend record must hold all the record and kill keys, or the lookup throws;
                // only the level score is optional.
                user.totalKills = Convert.ToInt32(userRecordData[Hero.Name.BOB.ToString().ToLower() + "kills"])
                    + Convert.ToInt32(userRecordData[Hero.Name.HUNTER.ToString().ToLower() + "kills"])
                    + Convert.ToInt32(userRecordData[Hero.Name.CRASHGIRL.ToString().ToLower() + "kills"]);
                LM.fbUsersData.Add(userId, user);
            }
            else
            {
                LM.fbUsersData[userId].fbName = userRecordData["name"].ToString();
                LM.fbUsersData[userId].lastLevelPointer = Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]);
                LM.fbUsersData[userId].recordBlocksNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsBlocksNumber.ToString().ToLower()]);
                LM.fbUsersData[userId].recordDamageNumber = Convert.ToInt32(userRecordData[PrefsKeys.RecordsDamageNumber.ToString().ToLower()]);
                LM.fbUsersData[userId].recordSurvivalMonsters = Convert.ToInt32(userRecordData[PrefsKeys.RecordSurvivalMonsters.ToString().ToLower()]);
                if (userRecordData.ContainsKey("level" + LM.currentLevel))
                {
                    LM.fbUsersData[userId].currentMissionScore = Convert.ToInt32(userRecordData["level" + LM.currentLevel]);
                }
                else
                {
                    // Unlike OnResponseReceived, a friend with no score for the current level is
                    // reset to 0, so an old level's score does not leak into the ranking.
                    LM.fbUsersData[userId].currentMissionScore = 0;
                }
                LM.fbUsersData[userId].totalKills = Convert.ToInt32(userRecordData[Hero.Name.BOB.ToString().ToLower() + "kills"])
                    + Convert.ToInt32(userRecordData[Hero.Name.HUNTER.ToString().ToLower() + "kills"])
                    + Convert.ToInt32(userRecordData[Hero.Name.CRASHGIRL.ToString().ToLower() + "kills"]);
            }

            // Pointers are looked up by user id, so a friend who appears again in a later reply
            // reuses their pointer instead of getting a second one.
            var pointer = mapMissions.pointers.Find(p => p.userId == userId);
            if (pointer != null)
            {
                pointer.score = Mathf.Max(1, Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]));
            }
            else
            {
                pointer = Instantiate(Resources.Load<Pointer>("Map/Guilds_1/Pointer"), new Vector3(-5000, 0), Quaternion.identity);
                pointer.userId = userId;
                pointer.score = Mathf.Max(1, Convert.ToInt32(userRecordData[PrefsKeys.LastLevelPointer.ToString().ToLower()]));
                mapMissions.pointers.Add(pointer);
            }

            // Here an arriving picture updates only the cache and the map pointer; records list
            // rows are rebuilt by updateFriendsUI.
            if (LM.fbUsersData[userId].fbTexture == null)
            {
                LoadPictureAPI(FBUtils.GetPictureURL(userId, 128, 128),
                pictureTexture =>
                {
                    if (pictureTexture != null)
                    {
                        LM.fbUsersData[userId].fbTexture = pictureTexture;
                        mapMissions.pointers.Find(p => p.userId == userId).avatar.mainTexture = pictureTexture;
                    }
                });
            }
            else
            {
                mapMissions.pointers.Find(p => p.userId == userId).avatar.mainTexture = LM.fbUsersData[userId].fbTexture;
            }
        }

        // Same button and pointer layout as in OnResponseReceived, except that the camera is never
        // moved here.
        MissionButton[] buttons = mapMissions.GetComponentsInChildren<MissionButton>();

        for (int i = 0; i < buttons.Length; i++)
        {
            var button = buttons[i];
            foreach (var pointer in mapMissions.pointers)
            {
                if (pointer.userId == AccessToken.CurrentAccessToken.UserId)
                {
                    if (pointer.score < button.iD)
                    {
                        button.buttonSprite.enabled = false;
                        button.NumberLabel.text = string.Empty;
                    }
                    else
                    {
                        button.buttonSprite.enabled = true;
                        button.NumberLabel.text = button.iD.ToString();

                        if (pointer.score == button.iD && button.iD == 1)
                        {
                            button.buttonSprite.spriteName = "PIcon1";
                            button.buttonSprite.color = Color.red;
                            button.buttonSprite.SetDimensions(35, 24);
                        }

                        if (pointer.score > button.iD)
                        {
                            mapMissions.SetMissionButtonSprite(button);
                        }
                    }
                }

                if (pointer.score == button.iD)
                {
                    pointer.transform.parent = button.transform;
                    pointer.transform.localPosition = new Vector3(0, 33, 0);
                    pointer.transform.localScale = Vector3.one;
                }
            }
        }

        // A button click opens the popup as soon as the data is in; a silent refresh updates the
        // friends list in place instead.
        if (recordsPopupOpening)
        {
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.recordsPopup.show = true;
            recordsPopupOpening = false;
        }
        else
        {
            updateFriendsUI(false);
        }
    }

    /// <summary>
    /// Registered in FB.Init as the hide-Unity callback: game time stops while a Facebook view
    /// covers the game and resumes when it closes.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (isGameShown)
        {
            Time.timeScale = 1f;
        }
        else
        {
            Time.timeScale = 0f;
        }
    }
}
