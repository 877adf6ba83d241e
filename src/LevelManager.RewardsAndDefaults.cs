/*
 * Computes rewarded-video payouts of gold and zombucks as linear functions of the player's last
 * level, and writes a first-run set of saved preferences. InitPreferences is guarded by an
 * initialized flag that it sets only after every default is written, so defaults are stored once
 * per save.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Gold starts at 185 and gains 10.057693 per level, so level 1 yields round(195.06) = 195 and
    /// level 260 yields about 3200. Any level outside 1 to 260, including 0 or negatives, skips the
    /// loop and gets a flat 200.
    /// </summary>
    public int GetGoldRewardForVideo(int lastLevel)
    {
        float rewardGold = 185;
        for (int i = 1; i <= 260; i++)
        {
            rewardGold += 10.057693f;

            if (lastLevel == i)
            {
                return Mathf.RoundToInt(rewardGold);
            }
        }
        return 200;
    }

    /// <summary>
    /// Same linear scheme: 1.958 plus 0.030930769 per level, so level 1 rounds to 2 and level 260
    /// reaches about 10.0. Levels outside 1 to 260 fall back to 2.
    /// </summary>
    public int GetZombucksRewardForVideo(int lastLevel)
    {
        float rewardZombucks = 1.958f;
        for (int i = 1; i <= 260; i++)
        {
            rewardZombucks += 0.030930769f;

            if (lastLevel == i)
            {
                return Mathf.RoundToInt(rewardZombucks);
            }
        }
        return 2;
    }

    private void InitPreferences()
    {
        // Returns early once the flag below is set, so later calls never overwrite progress with
        // these defaults.
        if (EncryptedPlayerPrefs.GetInt("preferences" + "Initialized", 0) != 0)
        {
            return;
        }

        EncryptedPlayerPrefs.SetInt("giftFromFriend" + "Count", 1);
        EncryptedPlayerPrefs.SetInt("running" + "Enabled", 1);
        EncryptedPlayerPrefs.SetInt("gold" + "Purchased", 500);
        EncryptedPlayerPrefs.SetInt("earlyAccess" + "Mode", 1);
        // Weapon keys are the lowercased enum name, and the rank uses that name plus "_rank", so
        // changing the casing here orphans saved data.
        EncryptedPlayerPrefs.SetString("bob" + "_weapon", Weapon.Name.RIFLE.ToString().ToLower());
        EncryptedPlayerPrefs.SetInt(Weapon.Name.RIFLE.ToString().ToLower() + "_rank", 1);
        EncryptedPlayerPrefs.SetInt("bob" + "Unlocked", 1);
        EncryptedPlayerPrefs.SetInt("minigun" + "_activated", 1);
        EncryptedPlayerPrefs.SetInt("medkit" + "_activated", 1);
        EncryptedPlayerPrefs.SetInt("petMode" + "Sound", 1);
        EncryptedPlayerPrefs.SetInt("offerWallView" + "Flag", 1);
        EncryptedPlayerPrefs.SetInt("idle" + "Earning", 1000);
        EncryptedPlayerPrefs.SetInt("coin" + "lastAdsTime", 0);
        EncryptedPlayerPrefs.SetString("hunter" + "_weapon", Weapon.Name.BOW.ToString().ToLower());
        EncryptedPlayerPrefs.SetInt(Weapon.Name.BOW.ToString().ToLower() + "_rank", 1);
        EncryptedPlayerPrefs.SetInt("pref59706", 1);
        EncryptedPlayerPrefs.SetInt("pref59738", 1);
        EncryptedPlayerPrefs.SetInt("nextLoot" + "Time", 600);
        EncryptedPlayerPrefs.SetInt("tutorial" + "_Done", 0);
        // This character has two weapon slots, melee and range, and each weapon gets its own rank
        // entry.
        EncryptedPlayerPrefs.SetString("crashgirl_melee" + "_weapon", Weapon.Name.KNIFE_MELEE.ToString().ToLower());
        EncryptedPlayerPrefs.SetString("crashgirl_range" + "_weapon", Weapon.Name.KNIFE_RANGE.ToString().ToLower());
        EncryptedPlayerPrefs.SetInt(Weapon.Name.KNIFE_MELEE.ToString().ToLower() + "_rank", 1);
        EncryptedPlayerPrefs.SetInt(Weapon.Name.KNIFE_RANGE.ToString().ToLower() + "_rank", 1);
        EncryptedPlayerPrefs.SetInt("pref59838", 1);
        EncryptedPlayerPrefs.SetInt("dontShow" + "OfferWall", 0);
        EncryptedPlayerPrefs.SetInt("autoStart" + "Map", 0);
        EncryptedPlayerPrefs.SetInt("rated" + "App", 0);
        EncryptedPlayerPrefs.SetInt("idle" + "Angle", 0);
        EncryptedPlayerPrefs.SetString("pref59994", "pref60022Value");
        EncryptedPlayerPrefs.SetInt("pref60040", 0);
        EncryptedPlayerPrefs.SetInt("idle" + "TimeReward", 600);
        EncryptedPlayerPrefs.SetInt("pref59248", 0);
        EncryptedPlayerPrefs.SetInt("pref59414", 0);
        EncryptedPlayerPrefs.SetInt("pref56534", 1);
        EncryptedPlayerPrefs.SetInt("pref60062", 1);
        // Written last, so if the method stops partway, the flag stays 0 and every default is
        // rewritten on the next call.
        EncryptedPlayerPrefs.SetInt("preferences" + "Initialized", 1);
    }
}
