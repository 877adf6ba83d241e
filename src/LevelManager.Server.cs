using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class LevelManager : MonoBehaviour {
    // The gold the heroes' hit points are restored with: the same purse as the map's gold label.
    public static readonly string GOLD_PP = GameManager.playerPrefsData[PlayerPrefsItem.KEY_GOLD];
    // Joins the parts of a hero's stored stats. Empty: the hero slide's keys are the hero's name
    // and a suffix such as "_hp", the same keys the hero popup and the game use ("bob_hp").
    public const string STORY_SEPARATOR = "";
    // Prefix, followed by the mission id, of a mission score in a player's server record.
    public readonly string LEVEL_KEY = "level";

    // The saved game being restored by RestorePlayerData.
    private Dictionary<string, object> pData;

    /// <summary>
    /// Coroutine: restores the saved game the server sent back. savedData is the saved text that
    /// hash checks, made with the key at keyIndex and the reply's status; data is that text read.
    /// </summary>
    public IEnumerator SetPlayerData(Dictionary<string, object> data, string hash, string savedData, int keyIndex, string status){
        pData = data;
        // A key index outside the keys cannot have made the check, so nothing is restored.
        if(keyIndex < 0 || keyIndex >= EncryptedPlayerPrefs.keys.Length){
            Debug.Log("Saved game not restored: unknown key " + keyIndex);
            popupContainer.loadingPopup.show = false;
            yield break;
        }
        yield return RestorePlayerData(status, keyIndex, hash, savedData);
    }

    /// <summary>
    /// Reply to the save made after a restore: the server now holds this player's data.
    /// </summary>
    public void OnSavePlayerDataResponse(string response){
        Dictionary<string, object> reply = FBUtils.DeserializeServerResponse(response);
        if(reply == null || !reply.ContainsKey(FBUtils.DICTIONARY_KEY) || reply[FBUtils.DICTIONARY_KEY].ToString() == "error"){
            Debug.Log("Player data not saved: " + response);
            return;
        }
        EncryptedPlayerPrefs.SetInt(PrefsKeys.HaveMyDataOnFb.ToString(), 1);
        Debug.Log("Player data saved: " + reply[FBUtils.DICTIONARY_KEY]);
    }
}
