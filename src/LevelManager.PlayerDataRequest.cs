/*
 * Gathers the player's locally stored progress from EncryptedPlayerPrefs into one flat dictionary
 * and serializes it to JSON. It signs that JSON with an MD5 digest built from a randomly chosen
 * entry of EncryptedPlayerPrefs.keys, then posts it as a form together with the friend list, the
 * Facebook identity and the client version. SavePlayerData is a coroutine, so it only runs when
 * started through StartCoroutine; it yields first for a fixed delay and then until the web request
 * finishes. Its result reaches the caller only as the string handed to the callback: the server's
 * reply text, or the literal "error" when the request fails. The callback is also left in the
 * static LevelManager.responseCallback, which all LevelManager instances share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;
using Facebook.MiniJSON;

public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Coroutine: posts the player's progress to the game server and hands its reply to callback.
    /// showLoader shows the loading popup meanwhile; getMissionRecord also asks for the current
    /// mission's records.
    /// </summary>
    public IEnumerator SavePlayerData(OnResponse callback, bool showLoader, bool getMissionRecord)
    {
        // infoText is set whatever showLoader is, and nothing in this method sets show back to
        // false after the request ends.
        popupContainer.loadingPopup.infoText = "UPDATING";
        popupContainer.loadingPopup.show = showLoader;

        // WaitForSeconds counts scaled game time, so this step does not finish while
        // Time.timeScale is 0. Every value below is read only after the wait, so prefs written
        // during these two seconds are included in the upload.
        yield return new WaitForSeconds(2.0f);

        // The integer overload of Random.Range excludes its upper bound, so with 8 keys keyIndex
        // is 0 to 7. The index is sent in plain form as requestIndex and is also mixed into the
        // hash below.
        int keyIndex = Random.Range(0, EncryptedPlayerPrefs.keys.Length);

        Dictionary<string, object> data = new Dictionary<string, object>();

        // The stored count is capped at 260 when deriving the next value: 5 gives 6, while 260 or
        // anything above stays unchanged. Both values are only sent here; this method does not
        // write nextRequestCount back to the prefs.
        int requestCount = EncryptedPlayerPrefs.GetInt("requestCount", 0);
        int nextRequestCount = requestCount >= 260 ? requestCount : requestCount + 1;

        // Needs a logged-in Facebook session, because CurrentAccessToken is dereferenced here and
        // again for the token string further down. Dictionary.Add throws on a repeated key, so
        // every key added below must be distinct.
        data.Add("facebookId", AccessToken.CurrentAccessToken.UserId);
        data.Add("requestCount", requestCount);
        data.Add("nextRequestCount", nextRequestCount);

        // The second argument is the value sent when the pref was never stored. Most stats fall
        // back to 0, but stat10, 15, 17, 18, 20, 22, 25, 27, 34 and 35 fall back to 1.
        data.Add("stat1", EncryptedPlayerPrefs.GetInt("stat1", 0));
        data.Add("stat2", EncryptedPlayerPrefs.GetInt("stat2", 0));
        data.Add("stat3", EncryptedPlayerPrefs.GetInt("stat3", 0));
        data.Add("stat4", EncryptedPlayerPrefs.GetInt("stat4", 0));
        data.Add("stat5", EncryptedPlayerPrefs.GetInt("stat5", 0));
        data.Add("stat6", EncryptedPlayerPrefs.GetInt("stat6", 0));
        data.Add("stat7", EncryptedPlayerPrefs.GetInt("stat7", 0));
        data.Add("stat8", EncryptedPlayerPrefs.GetInt("stat8", 0));
        data.Add("stat9", EncryptedPlayerPrefs.GetInt("stat9", 0));
        data.Add("stat10", EncryptedPlayerPrefs.GetInt("stat10", 1));
        data.Add("stat11", EncryptedPlayerPrefs.GetInt("stat11", 0));
        data.Add("stat12", EncryptedPlayerPrefs.GetInt("stat12", 0));
        data.Add("stat13", EncryptedPlayerPrefs.GetInt("stat13", 0));
        data.Add("stat14", EncryptedPlayerPrefs.GetInt("stat14", 0));
        // String prefs are sent under the same key they are stored under; this one falls back to
        // the text "shotgun".
        data.Add("setShotgun", EncryptedPlayerPrefs.GetString("setShotgun", "shotgun"));
        data.Add("stat15", EncryptedPlayerPrefs.GetInt("stat15", 1));
        data.Add("stat16", EncryptedPlayerPrefs.GetInt("stat16", 0));
        data.Add("stat17", EncryptedPlayerPrefs.GetInt("stat17", 1));
        data.Add("stat18", EncryptedPlayerPrefs.GetInt("stat18", 1));
        data.Add("stat19", EncryptedPlayerPrefs.GetInt("stat19", 0));
        // The fallback is the enum member name in lower case; for example, RIFLE becomes "rifle"
        // and KNIFE_MELEE becomes "knife_melee".
        data.Add("conflictRifleDepleted", EncryptedPlayerPrefs.GetString("conflictRifleDepleted", Weapon.Name.RIFLE.ToString().ToLower()));
        data.Add("stat20", EncryptedPlayerPrefs.GetInt("stat20", 1));
        data.Add("stat21", EncryptedPlayerPrefs.GetInt("stat21", 0));
        data.Add("stat22", EncryptedPlayerPrefs.GetInt("stat22", 1));
        data.Add("stat23", EncryptedPlayerPrefs.GetInt("stat23", 0));
        data.Add("stat24", EncryptedPlayerPrefs.GetInt("stat24", 0));
        data.Add("conflictBowDepleted", EncryptedPlayerPrefs.GetString("conflictBowDepleted", Weapon.Name.BOW.ToString().ToLower()));
        data.Add("stat25", EncryptedPlayerPrefs.GetInt("stat25", 1));
        data.Add("stat26", EncryptedPlayerPrefs.GetInt("stat26", 0));
        data.Add("stat27", EncryptedPlayerPrefs.GetInt("stat27", 1));
        data.Add("stat28", EncryptedPlayerPrefs.GetInt("stat28", 0));
        data.Add("stat29", EncryptedPlayerPrefs.GetInt("stat29", 0));
        data.Add("conflictMeleeDepleted", EncryptedPlayerPrefs.GetString("conflictMeleeDepleted", Weapon.Name.KNIFE_MELEE.ToString().ToLower()));
        data.Add("conflictKnifeDepleted", EncryptedPlayerPrefs.GetString("conflictKnifeDepleted", Weapon.Name.KNIFE_RANGE.ToString().ToLower()));

        // These keys are built from the weapon-name fields plus the "-sold10onDeath" suffix, so
        // the fields must differ from one another or Add throws. The rifle, bow, knife_melee and
        // knife_range entries default to 1, and the rest default to 0.
        data.Add(rifle + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(rifle + "-sold10onDeath", 1));
        data.Add(mossberg + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(mossberg + "-sold10onDeath", 0));
        data.Add(shotgun + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(shotgun + "-sold10onDeath", 0));
        data.Add(m16 + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(m16 + "-sold10onDeath", 0));
        data.Add(ak74 + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(ak74 + "-sold10onDeath", 0));
        data.Add(bow + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(bow + "-sold10onDeath", 1));
        data.Add(adv_bow + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(adv_bow + "-sold10onDeath", 0));
        data.Add(crossbow + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(crossbow + "-sold10onDeath", 0));
        data.Add(adv_crossbow + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(adv_crossbow + "-sold10onDeath", 0));
        data.Add(autocross + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(autocross + "-sold10onDeath", 0));
        data.Add(knife_melee + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(knife_melee + "-sold10onDeath", 1));
        data.Add(chainsaw + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(chainsaw + "-sold10onDeath", 0));
        data.Add(katana + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(katana + "-sold10onDeath", 0));
        data.Add(knife_range + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(knife_range + "-sold10onDeath", 1));
        data.Add(shuriken + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(shuriken + "-sold10onDeath", 0));
        data.Add(axe + "-sold10onDeath", EncryptedPlayerPrefs.GetInt(axe + "-sold10onDeath", 0));

        data.Add("stat30", EncryptedPlayerPrefs.GetInt("stat30", 0));
        data.Add("stat31", EncryptedPlayerPrefs.GetInt("stat31", 0));
        data.Add("stat32", EncryptedPlayerPrefs.GetInt("stat32", 0));
        data.Add("stat33", EncryptedPlayerPrefs.GetInt("stat33", 0));
        data.Add("stat34", EncryptedPlayerPrefs.GetInt("stat34", 1));
        data.Add("stat35", EncryptedPlayerPrefs.GetInt("stat35", 1));

        // Each achievement's progress is read from a pref keyed by the enum member's name, e.g.
        // "ACHIEVEMENT_SURVIVOR", and is sent under a "set..." key. The same 35 achievements
        // appear in the Percent block below, in the same order.
        data.Add("setZombieKiller", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString(), 0));
        data.Add("setByeByeRedneck", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK.ToString(), 0));
        data.Add("setYourVisaHasExpired", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED.ToString(), 0));
        data.Add("setYoureSoWeird", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD.ToString(), 0));
        data.Add("setSleepWellSergant", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT.ToString(), 0));
        data.Add("setImNotACriminal", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL.ToString(), 0));
        data.Add("setILoveScience", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE.ToString(), 0));
        data.Add("setSurvivor", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString(), 0));
        data.Add("setMillionaire", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), 0));
        data.Add("setGunLover", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString(), 0));
        data.Add("setCollectioner", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString(), 0));
        data.Add("setGunExpert", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString(), 0));
        data.Add("setHeyHunter", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER.ToString(), 0));
        data.Add("setMyNameIsJade", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE.ToString(), 0));
        data.Add("setBuilder", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString(), 0));
        data.Add("setTerminator", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString(), 0));
        data.Add("setDoctor", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString(), 0));
        data.Add("setFireMan", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString(), 0));
        data.Add("setSubZero", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString(), 0));
        data.Add("setBomberman", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString(), 0));
        data.Add("setKillMachine", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString(), 0));
        data.Add("setBusPerfectionist", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString(), 0));
        data.Add("setSupportSpecialist", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString(), 0));
        data.Add("setStormTrooper", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString(), 0));
        data.Add("setArcher", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString(), 0));
        data.Add("setCrusader", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString(), 0));
        data.Add("setNinja", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString(), 0));
        data.Add("setButcher", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER.ToString(), 0));
        data.Add("setSamurai", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI.ToString(), 0));
        data.Add("setSapper", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SAPPER.ToString(), 0));
        data.Add("setBulls_Eye", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE.ToString(), 0));
        data.Add("setArrowDestroyer", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER.ToString(), 0));
        data.Add("setComboMaster", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER.ToString(), 0));
        data.Add("setOnTheEdge", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ON_THE_EDGE.ToString(), 0));
        data.Add("setUpgraded", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_UPGRADED.ToString(), 0));

        // The Percent variants read a second pref per achievement whose key is the member name
        // with "Percent" appended, e.g. "ACHIEVEMENT_SURVIVORPercent", and default to 0.
        data.Add("setZombieKillerPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString() + "Percent", 0));
        data.Add("setByeByeRedneckPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK.ToString() + "Percent", 0));
        data.Add("setYourVisaHasExpiredPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED.ToString() + "Percent", 0));
        data.Add("setYoureSoWeirdPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD.ToString() + "Percent", 0));
        data.Add("setSleepWellSergantPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT.ToString() + "Percent", 0));
        data.Add("setImNotACriminalPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL.ToString() + "Percent", 0));
        data.Add("setILoveSciencePercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE.ToString() + "Percent", 0));
        data.Add("setSurvivorPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString() + "Percent", 0));
        data.Add("setMillionairePercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "Percent", 0));
        data.Add("setGunLoverPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString() + "Percent", 0));
        data.Add("setCollectionerPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "Percent", 0));
        data.Add("setGunExpertPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "Percent", 0));
        data.Add("setHeyHunterPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER.ToString() + "Percent", 0));
        data.Add("setMyNameIsJadePercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE.ToString() + "Percent", 0));
        data.Add("setBuilderPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + "Percent", 0));
        data.Add("setTerminatorPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString() + "Percent", 0));
        data.Add("setDoctorPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString() + "Percent", 0));
        data.Add("setFireManPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString() + "Percent", 0));
        data.Add("setSubZeroPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString() + "Percent", 0));
        data.Add("setBombermanPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString() + "Percent", 0));
        data.Add("setKillMachinePercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + "Percent", 0));
        data.Add("setBusPerfectionistPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + "Percent", 0));
        data.Add("setSupportSpecialistPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString() + "Percent", 0));
        data.Add("setStormTrooperPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString() + "Percent", 0));
        data.Add("setArcherPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString() + "Percent", 0));
        data.Add("setCrusaderPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString() + "Percent", 0));
        data.Add("setNinjaPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString() + "Percent", 0));
        data.Add("setButcherPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER.ToString() + "Percent", 0));
        data.Add("setSamuraiPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI.ToString() + "Percent", 0));
        data.Add("setSapperPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SAPPER.ToString() + "Percent", 0));
        data.Add("setBulls_EyePercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE.ToString() + "Percent", 0));
        data.Add("setArrowDestroyerPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER.ToString() + "Percent", 0));
        data.Add("setComboMasterPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER.ToString() + "Percent", 0));
        data.Add("setOnTheEdgePercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_ON_THE_EDGE.ToString() + "Percent", 0));
        data.Add("setUpgradedPercent", EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_UPGRADED.ToString() + "Percent", 0));

        // The bound is inclusive, so 261 entries are added, record0 through record260, each
        // defaulting to 0 when unset.
        for (int i = 0; i <= 260; i++)
        {
            data.Add("record" + i, EncryptedPlayerPrefs.GetInt("record" + i, 0));
        }

        // MiniJSON turns the dictionary into one JSON object. This exact string is both posted as
        // "data" and hashed, so it must not be rebuilt or altered between here and the form.
        string json = Json.Serialize(data);
        // The static friend list is serialized separately and is not part of the hash.
        string friendsJson = Json.Serialize(LevelManager.friends);
        // The digest covers the JSON, then the chosen key, then the index as decimal text; with
        // keyIndex 2 it is Md5(json + keys[2] + "2"). The friends, version, token and mission
        // fields are outside it.
        string hash = EncryptedPlayerPrefs.Md5(json + EncryptedPlayerPrefs.keys[keyIndex] + keyIndex);

        string url = "https://game-server.example/FusionBladeServer/unityWWW.php";

        WWWForm form = new WWWForm();
        form.AddField("data", json);
        form.AddField("friends", friendsJson);

        // The mission field is added only on request, so when getMissionRecord is false the form
        // has no getMissionRecord entry at all.
        if (getMissionRecord)
        {
            form.AddField("getMissionRecord", currentLevel);
        }

        // requestIndex has to be the same keyIndex that was used to build the hash just above.
        form.AddField("requestIndex", keyIndex);
        form.AddField("md5Str", hash);
        form.AddField("version", ver);
        form.AddField("facebookAccessToken", AccessToken.CurrentAccessToken.TokenString);

        // A WWW built with a form sends a POST request; yielding it suspends the coroutine until
        // the transfer completes or fails.
        WWW www = new WWW(url, form);
        yield return www;

        string response;
        // Any reply without a transport error is passed on as raw text, so the callback has to
        // parse it and tell server-side refusals from success itself.
        if (string.IsNullOrEmpty(www.error))
        {
            response = www.text;
        }
        else
        {
            Debug.Log("Www error " + www.error);
            // Failures collapse to the fixed string "error", so callbacks can test for that exact
            // value; the specific error text only goes to the log.
            response = "error";
        }

        // The callback is stored in the shared static field before it is invoked. A later
        // SavePlayerData call therefore replaces whatever callback an earlier call left there.
        LevelManager.responseCallback = callback;
        LevelManager.responseCallback(response);
    }
}
