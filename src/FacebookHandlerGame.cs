/*
 * Connects the game to Facebook through the Unity SDK, then fills the shared
 * LevelManager.fbUsersData table with the player's and friends' names, current-level scores and
 * 128x128 profile pictures, and passes a score-sorted list to the GameEndPopup. On Awake, if
 * LevelManager already marks Facebook as initialized, the handler reuses the session or logs in;
 * otherwise it disables itself until FB.Init calls SetInit. Every successful login reaches
 * OnLoggedIn, which requests the profile; APICallback then either saves player data or fetches
 * friends' records, and the server reply is handled by OnResponseReceived or
 * OnFriendsRecordsReceived. Each picture takes two steps: a Graph call that yields an image URL,
 * then a WWW download in a coroutine.
 */
using UnityEngine;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public class FacebookHandlerGame : MonoBehaviour
{
    private LevelManager LM;
    /// <summary>
    /// Set by InviteFriends before it checks the session, so OnLoggedIn can reopen the invite
    /// dialog after a login it had to trigger; InviteCallback clears it.
    /// </summary>
    public bool isInviting;
    /// <summary>
    /// Set only by OnFBConnectClick and cleared in APICallback, where it picks SavePlayerData over
    /// GetFriendsRecords.
    /// </summary>
    public bool isManualConnect = false; //Usado para evitar chamada de códico infinita
    private static List<object> scores = null;
    private static Dictionary<string, Texture> friendImages = new Dictionary<string, Texture>();
    /// <summary>
    /// Picture callbacks search its playerRecords by user id to swap in an avatar once a texture
    /// arrives.
    /// </summary>
    public GameEndPopup gep;

    /// <summary>
    /// Receives whatever the download produced; the callers test the texture for null.
    /// </summary>
    private delegate void LoadPictureCallback(Texture texture);

    void Awake()
    {
        LM = LevelManager.Instance;

        // fbInit is set at the end of APICallback, so a handler created after one successful
        // profile fetch skips FB.Init.
        if (LM.fbInit)
        {
            if (LM.hasInternet)
            {
                // Auto-login happens only when the saved CONNECT_FACEBOOK flag is 1; OnLoggedIn
                // writes that flag, so a player who connected once is reconnected without pressing
                // the button.
                if (FB.IsLoggedIn)
                    OnLoggedIn();
                else if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1)
                    FBLogin();
            }
        }
        else
        {
            // Stays disabled until FB.Init reports back through SetInit, which enables it again.
            enabled = false;

            if (false == FB.IsInitialized)
                //Initialize the LogFB SDK
                FB.Init(SetInit, OnHideUnity);
            else
                //Already initialized, signal the app that we're good to go.
                FB.ActivateApp();
        }
    }

    void OnLevelWasLoaded(int level)
    {
    }

    /// <summary>
    /// Makes the same login decision as the connected branch of Awake, but without the internet
    /// check.
    /// </summary>
    void SetInit()
    {
        enabled = true;

        //Login here to save time;
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 1)
                FBLogin();
        }
    }

    /// <summary>
    /// Does nothing when a session already exists; otherwise the SDK answers through LoginCallback,
    /// which continues only if the login worked.
    /// </summary>
    public void FBLogin()
    {
        var perms = new List<string>();
        if (!FB.IsLoggedIn)
        {
            perms = new List<string>() { "public_profile" };
            perms.Add("email");
            perms.Add("user_friends");
            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
    }

    public void InviteFriends()
    {
        // Set before the session check so that, when a login is needed first, OnLoggedIn calls
        // back into this method and the dialog opens then.
        isInviting = true;

        if (FB.IsLoggedIn)
        {
            // InviteCallback hides this popup again, whatever the dialog's result.
            LM.popupContainer.loadingPopup.show = true;
            FB.AppRequest(
               Localization.Get("INVITE_MESSAGE"),
               null,
               null,
               null,
               null,
               string.Empty,
               Localization.Get("INVITE_TITLE_MESSAGE"),
               InviteCallback
            );
        }
        else
        {
            FBLogin();
        }
    }

    private IEnumerator LoadPictureEnumerator(string url, LoadPictureCallback callback)
    {
        WWW www = new WWW(url);
        yield return www;
        callback(www.texture);
    }

    /// <summary>
    /// The Graph reply is JSON from which FBUtils extracts the picture URL; on a Graph error the
    /// method only logs and returns, so the callback is never invoked in that case.
    /// </summary>
    private void LoadPictureAPI(string url, LoadPictureCallback callback = null)
    {
        FB.API(url, HttpMethod.GET, result =>
        {
            string imageUrl;
            if (result.Error == null)
            {
                imageUrl = FBUtils.DeserializePictureURLString(result.RawResult);
            }
            else
            {
                FBUtils.LogError(result.Error);
                return;
            }
            StartCoroutine(this.LoadPictureEnumerator(imageUrl, callback));
        }, null);
    }

    void OnLoggedIn()
    {
        // Writing 1 here is what lets Awake and SetInit log in automatically on later runs.
        if (EncryptedPlayerPrefs.GetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 0) == 0) 
        {
            EncryptedPlayerPrefs.SetInt(SettingsItem.ItemType.CONNECT_FACEBOOK.ToString().ToLower(), 1); //reativa o facebook caso ele tenha sido desativado
        }

        if (isInviting)
            InviteFriends ();

        // APICallback continues the chain once the id and first name arrive.
        FB.API("/me?fields=id,first_name", HttpMethod.GET, APICallback, null);

        // Own picture is requested only if there is no cached entry or it has no texture yet;
        // MyPictureCallback creates the entry if needed.
        if (!LM.fbUsersData.ContainsKey(AccessToken.CurrentAccessToken.UserId) || LM.fbUsersData [AccessToken.CurrentAccessToken.UserId].fbTexture == null)
        {
            LoadPictureAPI(FBUtils.GetPictureURL("me", 128, 128), MyPictureCallback);
        }
    }

    /// <summary>
    /// Reads the "data" array of the Graph reply; if the key is missing, an empty list goes on to
    /// HandleScoresData.
    /// </summary>
    private static void GetScoresCallback(IGraphResult result)
    {

        List<object> scoresList = null;

        Debug.Log("GetScoresCallback");

        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            return;
        }
        else
        {
            Debug.Log(result.RawResult);
            scoresList = new List<object>();
            object scoresData;
            if (result.ResultDictionary.TryGetValue("data", out scoresData))
            {
                scoresList = (List<object>)scoresData;
            }
            HandleScoresData(scoresList);
        }
    }

    /// <summary>
    /// Expects each entry to be a dictionary whose "user" dictionary holds "id"; only the current
    /// player's entry gets its "score" rewritten as the string form of the value FBUtils reads from
    /// it.
    /// </summary>
    private static void HandleScoresData(List<object> scoresResponse)
    {
        List<object> friendFinalScores = new List<object>();

        //This will be used to control if the current player has an highscore entry. Since the player can not have a highscore,
        //we need to make sure to include him in the list.
        foreach (var item in scoresResponse)
        {
            var current_entry = (Dictionary<string, object>)item;
            var score_user = (Dictionary<string, object>)current_entry["user"];
            string userId = (string)score_user["id"];
            if (string.Equals(userId, AccessToken.CurrentAccessToken.UserId))
            {
                var score = FBUtils.GetScoreFromEntry(current_entry);
                Debug.Log("Score: " + score);
                current_entry["score"] = score.ToString();
            }
            friendFinalScores.Add(current_entry);
        }
    }

    /// <summary>
    /// The stored value is a comma-separated id list, so "12,34" gives ["12", "34"] and an empty
    /// string gives an empty list.
    /// </summary>
    private List<string> ParseInvitedFriends()
    {
        string invitedString = EncryptedPlayerPrefs.GetString("invitedfriends", string.Empty);
        List<string> friendsIds = new List<string>(0);

        if (invitedString != string.Empty)
        {
            friendsIds = new List<string>(invitedString.Split(','));
        }

        return friendsIds;
    }

    /// <summary>
    /// The SDK calls this when its dialogs hide or show the game; a timeScale of 0 freezes all
    /// time-scaled updates until the game is shown again.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
            //Pause the game - we will need to hide
        }
        else
        {
            Time.timeScale = 1;
            //Resume the game - we're getting focus again
        }
    }

    /// <summary>
    /// The result object is ignored; FB.IsLoggedIn alone decides, so a cancelled or failed login
    /// simply ends the chain.
    /// </summary>
    void LoginCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
    }

    /// <summary>
    /// Profile and friends are both deserialized from the same raw reply to the /me request.
    /// </summary>
    void APICallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            // On failure the profile is not asked again; the loading popup closes.
            LM.popupContainer.loadingPopup.show = false;
            return;
        }

        LevelManager.profile = FBUtils.DeserializeJSONProfile(result.RawResult);
        LevelManager.friends = FBUtils.DeserializeJSONFriends (result.RawResult);

        // A manual connect saves the player's data, and its reply goes to OnResponseReceived;
        // otherwise only friends' records are fetched.
        if (isManualConnect) {
            StartCoroutine (LM.SavePlayerData (OnResponseReceived, true, true));
        } else {
            StartCoroutine (LM.GetFriendsRecords (OnFriendsRecordsReceived, true));
        }
        isManualConnect = false;

        LM.fbInit = true;
    }

    /// <summary>
    /// The reply is a dictionary with a status under DICTIONARY_KEY and a nested "data" string;
    /// each of the three failure checks below hides the loading popup and shows the same internet
    /// error message.
    /// </summary>
    void OnResponseReceived(string response)
    {
        var metaScore = FBUtils.DeserializeServerResponse (response);

        if (metaScore == null || metaScore.Count == 0)
        { //quando ocorre um erro na comunicação com o playfab
            Debug.Log("There are no friends");
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get("POPUP_INTERNET_ERROR_MESSAGE");
            LM.popupContainer.messagePopup.show = true;
            return;
        }

        string status = metaScore[FBUtils.DICTIONARY_KEY].ToString();

        if (status == "ERROR") {
            Debug.Log("Server returned an error");
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get ("POPUP_INTERNET_ERROR_MESSAGE");
            LM.popupContainer.messagePopup.show = true;
            return;
        }

        // The CONTENT marker is stripped from the nested string before it is parsed a second time,
        // giving the per-level score dictionary.
        var content = metaScore["data"].ToString().Replace(FBUtils.CONTENT, string.Empty);
        var scoreContent = FBUtils.DeserializeServerResponse(content);

        if (scoreContent == null || scoreContent.Count == 0)
        {
            Debug.Log("Empty score content");
            LM.popupContainer.loadingPopup.show = false;
            LM.popupContainer.messagePopup.message.text = Localization.Get("POPUP_INTERNET_ERROR_MESSAGE");
            LM.popupContainer.messagePopup.show = true;
            return;
        }

        EncryptedPlayerPrefs.SetInt(SettingsItem.ItemType.DONT_REQUEST_TUTORIAL.ToString().ToLower(), 1); //Don't request tutorial again

        // Convert.ToInt32 throws if the server sends a non-numeric value here.
        int keyIndex = System.Convert.ToInt32(metaScore[FBUtils.FACEBOOK_KEY]);
        string nickname = metaScore[FBUtils.NAME_KEY].ToString();
        var friendFinalScores = metaScore[FBUtils.FRIENDS_KEY] as List<object>;

        // SUCCESS or CREATED stores the server data and COMPLETED rechecks achievements; any other
        // status does neither, but the user table is still updated below.
        if (status == "SUCCESS" || status == "CREATED")
        {
            StartCoroutine(LM.SetPlayerData(scoreContent, nickname, content, keyIndex, status));
        }
        else if (status == "COMPLETED")
        {
            LM.InitialCheckAchievements(true);
        }

        string myId = AccessToken.CurrentAccessToken.UserId;

        //Use localscores if we have them.
        if (LM.fbUsersData.ContainsKey(myId))
        {
            LM.fbUsersData[myId].fbName = metaScore[FBUtils.NAME_KEY].ToString();

            // The score key is LM.LEVEL_KEY followed by the level number, so level 3 looks up
            // LEVEL_KEY + "3"; without that key the cached score is left as it was.
            if (scoreContent.ContainsKey(LM.LEVEL_KEY + LM.currentLevel))
            {
                LM.fbUsersData[myId].currentMissionScore = System.Convert.ToInt32(scoreContent[LM.LEVEL_KEY + LM.currentLevel]);
            }
        }
        else
        {
            FbUser fbUser = new FbUser();
            fbUser.fbId = myId;
            fbUser.fbName = metaScore[FBUtils.NAME_KEY].ToString();

            if (scoreContent.ContainsKey(LM.LEVEL_KEY + LM.currentLevel))
            {
                fbUser.currentMissionScore = System.Convert.ToInt32(scoreContent[LM.LEVEL_KEY + LM.currentLevel]);
            }

            LM.fbUsersData.Add(myId, fbUser);
        }

        // Friends already cached keep their name and change their score only when the entry has
        // one for this level.
        foreach (var item in friendFinalScores)
        {
            var current_entry = item as Dictionary<string, object>;
            string userId = current_entry[FBUtils.DICTIONARY_ID_KEY].ToString();

            if (LM.fbUsersData.ContainsKey(userId))
            {
                if (current_entry.ContainsKey(LM.LEVEL_KEY + LM.currentLevel))
                {
                    LM.fbUsersData[userId].currentMissionScore = System.Convert.ToInt32(current_entry[LM.LEVEL_KEY + LM.currentLevel]);
                }
            }
            else
            {
                FbUser friendUser = new FbUser();
                friendUser.fbId = userId;
                friendUser.fbName = current_entry[FBUtils.NAME_KEY].ToString();

                if (current_entry.ContainsKey(LM.LEVEL_KEY + LM.currentLevel))
                {
                    friendUser.currentMissionScore = System.Convert.ToInt32(current_entry[LM.LEVEL_KEY + LM.currentLevel]);
                }

                LM.fbUsersData.Add(userId, friendUser);
            }

            // The delegate captures this iteration's userId, so each download writes to its own
            // friend's entry and avatar row.
            if (LM.fbUsersData[userId].fbTexture == null)
            {
                LoadPictureAPI(FBUtils.GetPictureURL(userId, 128, 128),
                    delegate (Texture pictureTexture)
                    {
                        if (pictureTexture != null)
                        {
                            LM.fbUsersData[userId].fbTexture = pictureTexture;
                            // Only a row already shown in the popup is updated; the texture stays
                            // cached for rows built later.
                            PlayerRecord playerRecord = gep.playerRecords.Find(p => p.userID == userId);

                            if (playerRecord != null)
                            {
                                playerRecord.playerAvatar.mainTexture = pictureTexture;
                            }
                        }
                    });
            }
        }

        LM.popupContainer.loadingPopup.show = false;

        // This flag lives in plain PlayerPrefs; the first time it is 0, the invite dialog opens
        // right after connecting.
        if (UnityEngine.PlayerPrefs.GetInt(SettingsItem.ItemType.VISIT_TUTORIAL.ToString().ToLower(), 0) == 0)
        {
            //First game;
            UnityEngine.PlayerPrefs.SetInt(SettingsItem.ItemType.VISIT_TUTORIAL.ToString().ToLower(), 1);
            InviteFriends();
        }

        // The popup is looked up in the scene here, while the picture callbacks use the gep field.
        GameEndPopup popup = UnityEngine.Object.FindObjectOfType<GameEndPopup>();
        popup.initGameEndPopup = false;

        updateFriendsUI();
    }

    /// <summary>
    /// Unlike OnResponseReceived, this sets a missing current-level score to 0, so a friend with no
    /// entry for this level ranks at 0 instead of keeping an earlier value.
    /// </summary>
    void OnFriendsRecordsReceived(string response)
    {
        var metaScore = FBUtils.DeserializeServerResponse(response);

        if (metaScore == null || metaScore.Count == 0)
        {
            Debug.Log("There are no friends");
            LM.popupContainer.messagePopup.message.text = Localization.Get("POPUP_INTERNET_ERROR_MESSAGE");
            LM.popupContainer.messagePopup.show = true;
            return;
        }

        if (metaScore[FBUtils.DICTIONARY_KEY].ToString() == "ERROR")
        {
            Debug.Log("Server returned an error");
            LM.popupContainer.messagePopup.message.text = Localization.Get("POPUP_INTERNET_ERROR_MESSAGE");
            LM.popupContainer.messagePopup.show = true;
            return;
        }

        var friendFinalScores = metaScore[FBUtils.FRIENDS_KEY] as List<object>;
        foreach (var item in friendFinalScores)
        {
            var current_entry = item as Dictionary<string, object>;
            string userId = current_entry[FBUtils.DICTIONARY_ID_KEY].ToString();

            if (LM.fbUsersData.ContainsKey(userId))
            {
                if (current_entry.ContainsKey(LM.LEVEL_KEY + LM.currentLevel))
                {
                    LM.fbUsersData[userId].currentMissionScore = System.Convert.ToInt32(current_entry[LM.LEVEL_KEY + LM.currentLevel]);
                }
                else
                {
                    LM.fbUsersData[userId].currentMissionScore = 0;
                }
            }
            else
            {
                FbUser fbUser = new FbUser();
                fbUser.fbId = userId;
                fbUser.fbName = current_entry[FBUtils.NAME_KEY].ToString();

                if (current_entry.ContainsKey(LM.LEVEL_KEY + LM.currentLevel))
                {
                    fbUser.currentMissionScore = System.Convert.ToInt32(current_entry[LM.LEVEL_KEY + LM.currentLevel]);
                }

                LM.fbUsersData.Add(userId, fbUser);
            }

            if (LM.fbUsersData[userId].fbTexture == null)
            {
                LoadPictureAPI(FBUtils.GetPictureURL(userId, 128, 128),
                        delegate (Texture pictureTexture)
                        {
                            if (pictureTexture != null)
                            {
                                LM.fbUsersData[userId].fbTexture = pictureTexture;
                                PlayerRecord playerRecord = gep.playerRecords.Find(p => p.userID == userId);

                                if (playerRecord != null)
                                {
                                    playerRecord.playerAvatar.mainTexture = pictureTexture;
                                }
                            }
                        });
            }
        }

        updateFriendsUI();
    }

    /// <summary>
    /// A null texture triggers another request; an entry created here holds only the id and
    /// texture, and OnResponseReceived fills in the name later.
    /// </summary>
    void MyPictureCallback(Texture texture)
    {
        if (texture == null)
        {
            //Try Again Until life as we know ends
            LoadPictureAPI(FBUtils.GetPictureURL("me", 128, 128), MyPictureCallback);
        }
        else if (LM.fbUsersData.ContainsKey(AccessToken.CurrentAccessToken.UserId))
        {
            LM.fbUsersData[AccessToken.CurrentAccessToken.UserId].fbTexture = texture;
        }
        else
        {
            FbUser fbUser = new FbUser();
            fbUser.fbId = AccessToken.CurrentAccessToken.UserId;
            fbUser.fbTexture = texture;
            LM.fbUsersData.Add(AccessToken.CurrentAccessToken.UserId, fbUser);
        }
    }

    /// <summary>
    /// Clearing isInviting whatever the result means a cancelled dialog is not reopened at the next
    /// login.
    /// </summary>
    void InviteCallback(IAppRequestResult result)
    {
        LM.popupContainer.loadingPopup.show = false;

        isInviting = false;
    }

    /// <summary>
    /// Example: scores 50, 120 and 0 come out as 120, 50, 0; List.Sort is not stable, so players
    /// with equal scores can appear in any order.
    /// </summary>
    private List<KeyValuePair<string, FbUser>> GetTopPlayers(Dictionary<string, FbUser> fbUsersData)
    {
        List<KeyValuePair<string, FbUser>> topPlayers = fbUsersData.ToList();

        // Here you are sorting the comparison in descending order. So Value of 'pair1' comes first if this value is higher,
        // else value of pair 2 comes first.
        topPlayers.Sort((pair1, pair2) => pair2.Value.currentMissionScore.CompareTo(pair1.Value.currentMissionScore));

        return topPlayers;
    }

    private void updateFriendsUI()
    {
        List<KeyValuePair<string, FbUser>> fullList = GetTopPlayers(LM.fbUsersData);
        gep.updateFriendsUI(fullList);
    }

    /// <summary>
    /// If a session already exists, FBLogin does nothing and this flag stays set until the next
    /// APICallback.
    /// </summary>
    public void OnFBConnectClick()
    {
        isManualConnect = true;
        FBLogin();
    }
}
