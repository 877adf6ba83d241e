/*
 * Restores a saved game from pData into EncryptedPlayerPrefs, but only after an MD5 hash built
 * from the saved data, a key chosen by index, the index and the type matches the hash supplied. On
 * a mismatch nothing is written: the loading popup is hidden and a message is shown instead. A
 * "gh_cash" type whose saved RewardPopupOpened is 0 only adds 10 to the local cash. Otherwise the
 * named keys are copied one by one, cash is written with any bonus, and after a one-second wait
 * the map labels, hero setup flags and achievements are refreshed.
 */
using System;
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class LevelManager : MonoBehaviour {
	/// <summary>
	/// The restore writes the counter and the "_status" key of each achievement in this list; an
	/// achievement left out keeps its current local values.
	/// </summary>
	private static readonly GPGSIds.Achievement[] restoredAchievements = {
		GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER,
		GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK,
		GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED,
		GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD,
		GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT,
		GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL,
		GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE,
		GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR,
		GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE,
		GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER,
		GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER,
		GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT,
		GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER,
		GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE,
		GPGSIds.Achievement.ACHIEVEMENT_BUILDER,
		GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR,
		GPGSIds.Achievement.ACHIEVEMENT_DOCTOR,
		GPGSIds.Achievement.ACHIEVEMENT_FIREMAN,
		GPGSIds.Achievement.ACHIEVEMENT_SUBZERO,
		GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN,
		GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE,
		GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST,
		GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST,
		GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER,
		GPGSIds.Achievement.ACHIEVEMENT_ARCHER,
		GPGSIds.Achievement.ACHIEVEMENT_CRUSADER,
		GPGSIds.Achievement.ACHIEVEMENT_NINJA,
		GPGSIds.Achievement.ACHIEVEMENT_BUTCHER,
		GPGSIds.Achievement.ACHIEVEMENT_SAMURAI,
		GPGSIds.Achievement.ACHIEVEMENT_SAPPER,
		GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE,
		GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER,
		GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER,
		GPGSIds.Achievement.ACHIEVEMENT_ON_THE_EDGE,
		GPGSIds.Achievement.ACHIEVEMENT_UPGRADED
	};

	/// <summary>
	/// Convert.ToInt32 accepts any convertible value, so a boxed long 42 or the string "42" both
	/// store 42; a value outside int range throws OverflowException and the coroutine stops
	/// partway.
	/// </summary>
	private void RestoreSavedInt(string key) {
		EncryptedPlayerPrefs.SetInt(key, Convert.ToInt32(pData[key]));
	}

	/// <summary>
	/// A number saved under a string key is stored as its text, e.g. 7 becomes "7".
	/// </summary>
	private void RestoreSavedString(string key) {
		EncryptedPlayerPrefs.SetString(key, pData[key].ToString());
	}

	/// <summary>
	/// Coroutine that restores a saved game from pData into EncryptedPlayerPrefs once the supplied
	/// hash matches savedData. index selects the key from EncryptedPlayerPrefs.keys and must lie within
	/// that array.
	/// </summary>
	private IEnumerator RestorePlayerData(string type, int index, string hash, string savedData) {
		// The hash covers savedData, the indexed key, the index and type in that order, so changing
		// any of them or their order rejects every existing save.
		if (hash != EncryptedPlayerPrefs.Md5(savedData + EncryptedPlayerPrefs.keys[index] + index + type)) {
			// Returning before any write leaves the player's current local progress untouched.
			Debug.Log("Cheater");
			Instance.popupContainer.loadingPopup.show = false;
			Instance.popupContainer.messagePopup.message.text = Localization.Get("Congratilations!You have started new game of Gun Hero!");
			Instance.popupContainer.messagePopup.show = true;
			yield break;
		}
		// This value is read before the type check, so pData must hold "cash" even when the early
		// bonus path is taken.
		int restoredCash = Convert.ToInt32(pData["cash"]);
		if (type == "gh_cash") {
			if (Convert.ToInt32(pData["RewardPopupOpened"]) == 0) {
				// Bonus only: local cash 250 becomes 260, and none of the other saved values are
				// restored.
				int savedCash = EncryptedPlayerPrefs.GetInt("cash", 0);
				savedCash += 10;
				EncryptedPlayerPrefs.SetInt("cash", savedCash);
				if (SceneManager.GetActiveScene().name == Levels.MAP) {
					// The label is refreshed only on the map scene; in any other scene only the
					// stored value changes.
					Instance.mapUiElms._cashLabel.setNumberTo(savedCash, 10, string.Empty, false);
				}
				yield break;
			}
			// On the full path the bonus goes onto the saved cash instead, e.g. saved 500 is
			// written as 510.
			restoredCash += 10;
		}

		RestoreSavedInt("LevelPassed");
		RestoreSavedInt("GameStarted");
		RestoreSavedInt("gold");
		// Cash is written from restoredCash rather than through RestoreSavedInt so that the bonus
		// is kept.
		EncryptedPlayerPrefs.SetInt("cash", restoredCash);
		RestoreSavedInt("soldier_hp_value");
		// This flag is forced to 1 instead of being copied from the save.
		EncryptedPlayerPrefs.SetInt("RewardPopupOpened", 1);
		RestoreSavedInt("xp2_itemCount");
		RestoreSavedInt("azazazazaz_itemCount");
		RestoreSavedInt("c4_silv_itemCount");
		RestoreSavedInt("hue_itemsCollected");
		RestoreSavedInt("gh_lastCountItemSpeed");
		RestoreSavedInt("camera_angle");
		RestoreSavedInt("ZombieMode");
		RestoreSavedInt("IsEndlessGlobalStatsItem");
		RestoreSavedInt("BirthdayEaster");
		RestoreSavedInt("CertainValue");
		RestoreSavedString("diamonds_timetable_next");
		RestoreSavedInt("key_red");
		RestoreSavedInt("key_blue");
		RestoreSavedInt("key_green");
		RestoreSavedInt("progress_int_1");
		RestoreSavedInt("progress_int_2");
		RestoreSavedString("sensitive_value");
		RestoreSavedInt("progress_int_3");
		RestoreSavedInt("progress_int_4");
		RestoreSavedInt("progress_int_5");
		RestoreSavedInt("progress_int_6");
		RestoreSavedInt("progress_int_7");
		RestoreSavedString("progress_string_1");
		RestoreSavedInt("progress_int_8");
		RestoreSavedInt("progress_int_9");
		RestoreSavedInt("progress_int_10");
		RestoreSavedInt("progress_int_11");
		RestoreSavedInt("progress_int_12");
		RestoreSavedString("progress_string_2");
		RestoreSavedString("progress_string_3");

		string[] weapons = {
			Instance.rifle, Instance.mossberg, Instance.shotgun, Instance.m16, Instance.ak74, Instance.bow, Instance.adv_bow, Instance.crossbow,
			Instance.adv_crossbow, Instance.autocross, Instance.knife_melee, Instance.chainsaw, Instance.katana, Instance.knife_range,
			Instance.shuriken, Instance.axe
		};
		// Each weapon name from Instance forms a key such as name + "_free_ammo", so those names must
		// match the ones used when the save was made.
		foreach (string weapon in weapons) {
			RestoreSavedInt(weapon + "_free_ammo");
		}

		RestoreSavedInt("progress_int_13");
		RestoreSavedInt("progress_int_14");
		RestoreSavedInt("progress_int_15");
		RestoreSavedInt("progress_int_16");
		RestoreSavedInt("progress_int_17");
		RestoreSavedInt("progress_int_18");

		// The first pass writes every counter, and the second writes every matching "_status" key
		// from the same list.
		foreach (GPGSIds.Achievement achievement in restoredAchievements) {
			RestoreSavedInt(achievement.ToString());
		}
		foreach (GPGSIds.Achievement achievement in restoredAchievements) {
			RestoreSavedInt(achievement.ToString() + "_status");
		}

		// Probes CachedPopupValue0 through CachedPopupValue260, which is 261 names, and copies
		// only those present; every other key is read without a presence check.
		for (int i = 0; i <= 260; i++) {
			if (pData.ContainsKey("CachedPopupValue" + i)) {
				RestoreSavedInt("CachedPopupValue" + i);
			}
		}

		// All values are already stored before this pause, so only the UI refresh waits one
		// second.
		yield return new WaitForSeconds(1f);

		if (SceneManager.GetActiveScene().name == Levels.MAP) {
			// Gold shows the saved value, while cash shows restoredCash, which includes any bonus.
			Instance.mapUiElms._goldLabel.setNumberTo(Convert.ToInt32(pData["gold"]), 10, string.Empty, false);
			Instance.mapUiElms._cashLabel.setNumberTo(restoredCash, 10, string.Empty, false);
			Instance.popupContainer.heroPopup.initHeroesParams = false;
			// Only HeroButton objects active in the loaded scene are found and have their init
			// flag cleared.
			HeroButton[] heroButtons = FindObjectsOfType<HeroButton>();
			foreach (HeroButton heroButton in heroButtons) {
				heroButton.initHeroButton = false;
			}
		}
		// Achievements are rechecked in any scene, using the counters just restored.
		Instance.InitialCheckAchievements(true);
		// Unity resumes a coroutine that yields a plain bool on the next frame, and then it ends.
		yield return true;
	}
}
