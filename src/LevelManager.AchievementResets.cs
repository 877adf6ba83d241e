/*
 * Static LevelManager handlers that write zero into EncryptedPlayerPrefs for achievement progress
 * keys. Each handler takes a bool, ignores it, and for one achievement builds each key by
 * appending a short suffix to that achievement's GPGSIds string form, then stores 0 under it.
 * Achievements with a single handler clear the "54" key, some also "76". Achievements with
 * numbered handlers clear "4C"/"56" in the first, "2C"/"32" in the second and "6"/"8" in the
 * third; Builder clears only the first suffix of each pair, and Butcher has no third handler.
 * Every write stores 0, so the order and repetition of calls never change the end state.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Xml.Serialization;

public partial class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Each callback clears the saved counters for one achievement. The success flag is never read,
	/// so the counters go to zero even when the reset on the game service fails.
	/// </summary>
	private static void OnZombieKillerReset1(bool success)
	{
		// The key is the achievement's string form followed directly by the suffix, with no
		// separator between them. ToString on a string literal and string.Intern both give back
		// the same text, so the suffix here is simply "4C". The value -1 + 1 is a compile-time
		// constant 0, as is every paired sum or difference in this file, so this write and all the
		// others store 0.
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString() + string.Intern("4C".ToString()), -1 + 1);
		// The second key of the pair has to be written separately; clearing only "4C" would leave
		// the "56" value at whatever it last held.
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString() + string.Intern("56".ToString()), 0 - 0);
	}
	/// <summary>
	/// The second handler covers a different pair of suffixes than the first. Running only the
	/// first handler leaves the "2C" and "32" values untouched, so all three numbered handlers must
	/// run before all six ZombieKiller keys written here read 0. Order among them doesn't matter
	/// because none reads what another writes.
	/// </summary>
	private static void OnZombieKillerReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString() + string.Intern("2C".ToString()), 9 - 9);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString() + string.Intern("32".ToString()), 8 - 8);
	}
	/// <summary>
	/// The third handler finishes the set with the one-character suffixes "6" and "8". For example,
	/// -8 + 8 and 1 - 1 below both evaluate to 0.
	/// </summary>
	private static void OnZombieKillerReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString() + string.Intern("6".ToString()), -8 + 8);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString() + string.Intern("8".ToString()), 1 - 1);
	}
	/// <summary>
	/// Each handler from here through OnILoveScienceReset clears exactly one key: the achievement
	/// string plus "54". For example, OnSleepWellSergantReset stores 113 - 113, which is 0, like
	/// the rest.
	/// </summary>
	private static void OnByeByeRedneckReset(bool success)
	{
		// This stores a literal 0, the same value the arithmetic forms elsewhere produce.
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK.ToString() + string.Intern("54".ToString()), 0);
	}
	private static void OnYourVisaHasExpiredReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED.ToString() + string.Intern("54".ToString()), 8 - 8);
	}
	private static void OnYoureSoWeirdReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD.ToString() + string.Intern("54".ToString()), 7 - 7);
	}
	private static void OnSleepWellSergantReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT.ToString() + string.Intern("54".ToString()), 113 - 113);
	}
	private static void OnImNotACriminalReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL.ToString() + string.Intern("54".ToString()), 0 - 0);
	}
	private static void OnILoveScienceReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE.ToString() + string.Intern("54".ToString()), 0 - 0);
	}
	/// <summary>
	/// Survivor uses the same three-handler split and the same six suffixes as the ZombieKiller
	/// handlers, with keys built from ACHIEVEMENT_SURVIVOR instead. Only the prefix differs, so the
	/// six values are cleared the same way.
	/// </summary>
	private static void OnSurvivorReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString() + string.Intern("4C".ToString()), 49 - 49);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString() + string.Intern("56".ToString()), 38 - 38);
	}
	private static void OnSurvivorReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString() + string.Intern("2C".ToString()), 0 - 0);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString() + string.Intern("32".ToString()), 5 - 5);
	}
	private static void OnSurvivorReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString() + string.Intern("6".ToString()), 2 - 2);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString() + string.Intern("8".ToString()), 3 - 3);
	}
	/// <summary>
	/// Millionaire clears two keys, "54" and "76". The same pair is cleared for Collectioner,
	/// GunExpert, KillMachine and BusPerfectionist, while every other single-handler achievement
	/// clears "54" alone.
	/// </summary>
	private static void OnMillionaireReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + string.Intern("54".ToString()), -2 + 2);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + string.Intern("76".ToString()), -8 + 8);
	}
	private static void OnGunLoverReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString() + string.Intern("54".ToString()), 46 - 46);
	}
	private static void OnCollectionerReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + string.Intern("54".ToString()), -3 + 3);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + string.Intern("76".ToString()), -3 + 3);
	}
	private static void OnGunExpertReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + string.Intern("54".ToString()), -9 + 9);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + string.Intern("76".ToString()), 7 - 7);
	}
	private static void OnHeyHunterReset(bool success)
	{
		// A literal 0 again, as in OnByeByeRedneckReset; the effect is the same as the zero-sum
		// forms.
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER.ToString() + string.Intern("54".ToString()), 0);
	}
	private static void OnMyNameIsJadeReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE.ToString() + string.Intern("54".ToString()), 3 - 3);
	}
	/// <summary>
	/// Builder is split into three handlers like ZombieKiller, but each writes one key, the first
	/// suffix of each pair: "4C", then "2C", then "6". No handler here writes Builder keys ending
	/// "56", "32" or "8".
	/// </summary>
	private static void OnBuilderReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + string.Intern("4C".ToString()), 2 - 2);
	}
	private static void OnBuilderReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + string.Intern("2C".ToString()), 1 - 1);
	}
	private static void OnBuilderReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString() + string.Intern("6".ToString()), 8 - 8);
	}
	/// <summary>
	/// Terminator, Doctor, Fireman, Subzero and Bomberman each follow the single-key pattern,
	/// clearing only the achievement string plus "54".
	/// </summary>
	private static void OnTerminatorReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString() + string.Intern("54".ToString()), 3 - 3);
	}
	private static void OnDoctorReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString() + string.Intern("54".ToString()), 7 - 7);
	}
	private static void OnFiremanReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString() + string.Intern("54".ToString()), 4 - 4);
	}
	private static void OnSubzeroReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString() + string.Intern("54".ToString()), 8 - 8);
	}
	private static void OnBombermanReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString() + string.Intern("54".ToString()), 6 - 6);
	}
	/// <summary>
	/// KillMachine writes both "54" and "76"; the result is two zero values under keys that share
	/// the KillMachine prefix.
	/// </summary>
	private static void OnKillMachineReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + string.Intern("54".ToString()), 8 - 8);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + string.Intern("76".ToString()), 3 - 3);
	}
	private static void OnBusPerfectionistReset(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + string.Intern("54".ToString()), 1 - 1);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + string.Intern("76".ToString()), 3 - 3);
	}
	/// <summary>
	/// SupportSpecialist follows the full three-handler pattern, pairs "4C"/"56", "2C"/"32" and
	/// "6"/"8", and needs all three handlers to run before all six keys hold 0.
	/// </summary>
	private static void OnSupportSpecialistReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString() + string.Intern("4C".ToString()), -6 + 6);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString() + string.Intern("56".ToString()), -4 + 4);
	}
	private static void OnSupportSpecialistReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString() + string.Intern("2C".ToString()), 6 - 6);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString() + string.Intern("32".ToString()), -1 + 1);
	}
	private static void OnSupportSpecialistReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString() + string.Intern("6".ToString()), -9 + 9);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST.ToString() + string.Intern("8".ToString()), 5 - 5);
	}
	/// <summary>
	/// StormTrooper uses the same three handlers and six suffixes, so a partial run leaves some of
	/// its keys at their earlier values.
	/// </summary>
	private static void OnStormTrooperReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString() + string.Intern("4C".ToString()), -5 + 5);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString() + string.Intern("56".ToString()), 0 - 0);
	}
	private static void OnStormTrooperReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString() + string.Intern("2C".ToString()), 9 - 9);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString() + string.Intern("32".ToString()), -8 + 8);
	}
	private static void OnStormTrooperReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString() + string.Intern("6".ToString()), 2 - 2);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER.ToString() + string.Intern("8".ToString()), 4 - 4);
	}
	/// <summary>
	/// Archer follows the same split. In the third handler, 29 - 29 is still 0.
	/// </summary>
	private static void OnArcherReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString() + string.Intern("4C".ToString()), 2 - 2);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString() + string.Intern("56".ToString()), 2 - 2);
	}
	private static void OnArcherReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString() + string.Intern("2C".ToString()), 0 - 0);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString() + string.Intern("32".ToString()), 6 - 6);
	}
	private static void OnArcherReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString() + string.Intern("6".ToString()), 0 - 0);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_ARCHER.ToString() + string.Intern("8".ToString()), 29 - 29);
	}
	/// <summary>
	/// Crusader repeats the three-handler, six-key pattern with its own prefix.
	/// </summary>
	private static void OnCrusaderReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString() + string.Intern("4C".ToString()), -3 + 3);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString() + string.Intern("56".ToString()), -2 + 2);
	}
	private static void OnCrusaderReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString() + string.Intern("2C".ToString()), 1 - 1);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString() + string.Intern("32".ToString()), 9 - 9);
	}
	private static void OnCrusaderReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString() + string.Intern("6".ToString()), 3 - 3);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER.ToString() + string.Intern("8".ToString()), 5 - 5);
	}
	/// <summary>
	/// Ninja repeats the pattern as well; each handler writes its two keys independently of the
	/// others.
	/// </summary>
	private static void OnNinjaReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString() + string.Intern("4C".ToString()), 8 - 8);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString() + string.Intern("56".ToString()), -8 + 8);
	}
	private static void OnNinjaReset2(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString() + string.Intern("2C".ToString()), 8 - 8);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString() + string.Intern("32".ToString()), 2 - 2);
	}
	private static void OnNinjaReset3(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString() + string.Intern("6".ToString()), -9 + 9);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_NINJA.ToString() + string.Intern("8".ToString()), 0 - 0);
	}
	/// <summary>
	/// Butcher has only two numbered handlers. After both run, the keys ending "4C", "56", "2C" and
	/// "32" hold 0, and no handler here writes Butcher keys ending "6" or "8".
	/// </summary>
	private static void OnButcherReset1(bool success)
	{
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER.ToString() + string.Intern("4C".ToString()), 6 - 6);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER.ToString() + string.Intern("56".ToString()), 7 - 7);
	}
	private static void OnButcherReset2(bool success)
	{
		// This is the last write in the file: -5 + 5 and -3 + 3 are both 0, completing the second
		// Butcher pair.
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER.ToString() + string.Intern("2C".ToString()), -5 + 5);
		EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER.ToString() + string.Intern("32".ToString()), -3 + 3);
	}
}
