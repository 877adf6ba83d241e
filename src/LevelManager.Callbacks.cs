/*
 * Holds LevelManager helpers that run after a delay or as result handlers. Two coroutines wait a
 * given number of seconds and then either load the MainMenu scene or play a sound and record when
 * it played. The sound coroutine uses the levelData, mapLevelData and audioClips members shared
 * with the rest of the class. Each static handler takes a bool and writes zero to one or two
 * EncryptedPlayerPrefs keys, each built from an achievement id plus a fixed suffix. The last
 * handler only logs that a response arrived.
 */
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine.UI;


public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Must be run through StartCoroutine. WaitForSeconds counts scaled time, so while timeScale is
    /// 0 the scene load is held back.
    /// </summary>
    IEnumerator WaitLoadScene(float delay)
    {
        yield return new WaitForSeconds(delay);

        SceneManager.LoadScene("MainMenu");
    }

    IEnumerator PlaySfxWithDelay(AudioClip clip, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        // Each non-null source plays the clip, so with both levelData and mapLevelData set the
        // sound plays twice. With neither set, nothing plays but the time is still recorded.
        if (levelData != null)
            levelData.audio.PlayOneShot(clip);
        if (mapLevelData != null)
            mapLevelData.audio.PlayOneShot(clip);

        // Keeps one entry per clip, holding the Time.time of its latest play as taken after the
        // delay. The first play adds the entry and later plays overwrite it.
        if (!audioClips.ContainsKey(clip))
            audioClips.Add(clip, Time.time);
        else
            audioClips[clip] = Time.time;
    }

    /// <summary>
    /// The success flag is never read, so keys 5 and 6 are zeroed whatever value is passed in.
    /// </summary>
    static void OnButcherReset3(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER + "_key5", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER + "_key6", 0);
    }
    
    /// <summary>
    /// Samurai, Bulls Eye, Arrow Destroyer and Combo Master each split their keys into three
    /// handlers by pair: 1 and 2, 3 and 4, 5 and 6.
    /// </summary>
    static void OnSamuraiReset1(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI + "_key1", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI + "_key2", 0);
    }
    
    static void OnSamuraiReset2(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI + "_key3", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI + "_key4", 0);
    }
    
    static void OnSamuraiReset3(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI + "_key5", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI + "_key6", 0);
    }
    
    /// <summary>
    /// Sapper clears its keys 7 and 8 together in a single handler.
    /// </summary>
    static void OnSapperReset(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAPPER + "_key7", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SAPPER + "_key8", 0);
    }
    
    static void OnBullsEyeReset1(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE + "_key1", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE + "_key2", 0);
    }
    
    static void OnBullsEyeReset2(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE + "_key3", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE + "_key4", 0);
    }
    
    static void OnBullsEyeReset3(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE + "_key5", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE + "_key6", 0);
    }
    
    static void OnArrowDestroyerReset1(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER + "_key1", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER + "_key2", 0);
    }
    
    static void OnArrowDestroyerReset2(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER + "_key3", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER + "_key4", 0);
    }
    
    static void OnArrowDestroyerReset3(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER + "_key5", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER + "_key6", 0);
    }
    
    static void OnComboMasterReset1(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER + "_key1", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER + "_key2", 0);
    }
    
    static void OnComboMasterReset2(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER + "_key3", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER + "_key4", 0);
    }
    
    static void OnComboMasterReset3(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER + "_key5", 0);
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER + "_key6", 0);
    }
    
    /// <summary>
    /// On The Edge and Upgraded each clear only their key 7.
    /// </summary>
    static void OnOnTheEdgeReset(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ON_THE_EDGE + "_key7", 0);
    }
    
    static void OnUpgradedReset(bool success)
    {
        EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_UPGRADED + "_key7", 0);
    }

    /// <summary>
    /// Logs a fixed message; the response text itself is neither logged nor parsed.
    /// </summary>
    private static void HandleResponse(string response)
    {
        Debug.Log("Response received");
    }
}
