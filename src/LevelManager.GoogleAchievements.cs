/*
 * Pushes locally saved achievement progress to Google Play Games, reading it from
 * EncryptedPlayerPrefs. SendGoogleAchievements checks that the player is signed in, then walks a
 * fixed list of achievements. For each one, IsAchievementFlagSet decides whether anything is
 * reported, using a key built from the achievement's string form plus a suffix. A set flag either
 * unlocks an ID outright or increments it by a stored count read through GetAchievementScore.
 * Stored values are only read here, never written, so a later call reads and sends the same values
 * again.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Tiered achievements keep a separate flag and progress key per tier, e.g. ZOMBIE_KILLER with
    /// "_step2" and "_progress2" for the second tier, and each tier reports to its own achievement
    /// ID.
    /// </summary>
    private const string TierOneFlagSuffix = "_step1";
    private const string TierOneScoreSuffix = "_progress1";
    private const string TierTwoFlagSuffix = "_step2";
    private const string TierTwoScoreSuffix = "_progress2";
    private const string TierThreeFlagSuffix = "_step3";
    private const string TierThreeScoreSuffix = "_progress3";
    /// <summary>
    /// Suffixes for achievements with a single stage; a set "_doing" flag gates either an unlock or
    /// an increment by the "_progress" value.
    /// </summary>
    private const string FlagSuffix = "_doing";
    private const string ScoreSuffix = "_progress";

    /// <summary>
    /// Each check is independent of the others, so their order only decides the order in which
    /// requests are issued to the platform.
    /// </summary>
    public void SendGoogleAchievements()
    {
        // Without a signed-in user nothing is read or sent, and the saved flags stay as they are
        // for a later call.
        if (!Social.localUser.authenticated)
        {
            return;
        }

        // Three tiers of the same saved achievement go to three IDs; a tier is skipped when its
        // own flag is unset, even if another tier's flag is set.
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_01");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_02");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_03");

        // These all share the "_doing" suffix but differ by achievement, so each reads a distinct
        // key.
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK, FlagSuffix, "ACHIEVEMENT_ID_04");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED, FlagSuffix, "ACHIEVEMENT_ID_05");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD, FlagSuffix, "ACHIEVEMENT_ID_06");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT, FlagSuffix, "ACHIEVEMENT_ID_07");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL, FlagSuffix, "ACHIEVEMENT_ID_08");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE, FlagSuffix, "ACHIEVEMENT_ID_09");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_10");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_11");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_12");

        // This case is written out because the stored value is scaled before sending, which
        // IncrementIfFlagSet cannot do.
        if (IsAchievementFlagSet(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE, FlagSuffix))
        {
            int gold = GetAchievementScore(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE, ScoreSuffix);
            // Integer division drops the remainder: 2550 gold sends 25 steps, and any value under
            // 100 sends 0.
            IncrementGoogleAchievement("ACHIEVEMENT_ID_13", gold / 100);
        }

        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER, FlagSuffix, "ACHIEVEMENT_ID_14");
        // Single-stage counters: the "_doing" flag gates the increment and "_progress" supplies
        // the step count.
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER, FlagSuffix, ScoreSuffix, "ACHIEVEMENT_ID_15");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT, FlagSuffix, ScoreSuffix, "ACHIEVEMENT_ID_16");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER, FlagSuffix, "ACHIEVEMENT_ID_17");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE, FlagSuffix, "ACHIEVEMENT_ID_18");

        // Builder tiers have flags but no progress keys, so each tier is unlocked rather than
        // incremented.
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BUILDER, TierOneFlagSuffix, "ACHIEVEMENT_ID_19");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BUILDER, TierTwoFlagSuffix, "ACHIEVEMENT_ID_20");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BUILDER, TierThreeFlagSuffix, "ACHIEVEMENT_ID_21");

        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR, FlagSuffix, "ACHIEVEMENT_ID_22");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR, FlagSuffix, "ACHIEVEMENT_ID_23");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN, FlagSuffix, "ACHIEVEMENT_ID_24");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO, FlagSuffix, "ACHIEVEMENT_ID_25");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN, FlagSuffix, "ACHIEVEMENT_ID_26");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE, FlagSuffix, ScoreSuffix, "ACHIEVEMENT_ID_27");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST, FlagSuffix, ScoreSuffix, "ACHIEVEMENT_ID_28");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_29");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_30");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_31");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_32");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_33");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_STORM_TROOPER, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_34");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ARCHER, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_35");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ARCHER, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_36");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ARCHER, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_37");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_38");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_39");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_CRUSADER, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_40");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_NINJA, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_41");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_NINJA, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_42");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_NINJA, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_43");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_44");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_45");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BUTCHER, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_46");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_47");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_48");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SAMURAI, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_49");

        // Unlike its tiered neighbours, SAPPER is sent as one single-stage counter.
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_SAPPER, FlagSuffix, ScoreSuffix, "ACHIEVEMENT_ID_50");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_51");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_52");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_BULLS_EYE, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_53");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_54");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_55");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ARROW_DESTROYER, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_56");

        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER, TierOneFlagSuffix, TierOneScoreSuffix, "ACHIEVEMENT_ID_57");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER, TierTwoFlagSuffix, TierTwoScoreSuffix, "ACHIEVEMENT_ID_58");
        IncrementIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_COMBO_MASTER, TierThreeFlagSuffix, TierThreeScoreSuffix, "ACHIEVEMENT_ID_59");

        // These last two are plain unlocks gated by "_doing", like the earlier ones.
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_ON_THE_EDGE, FlagSuffix, "ACHIEVEMENT_ID_60");
        UnlockIfFlagSet(GPGSIds.Achievement.ACHIEVEMENT_UPGRADED, FlagSuffix, "ACHIEVEMENT_ID_61");
    }

    /// <summary>
    /// Only a stored value of exactly 1 counts as set; a missing key reads as the default 0, and
    /// any other number is treated as unset too.
    /// </summary>
    private static bool IsAchievementFlagSet(GPGSIds.Achievement achievement, string flagSuffix)
    {
        return EncryptedPlayerPrefs.GetInt(achievement.ToString() + flagSuffix, 0) == 1;
    }

    /// <summary>
    /// A missing key yields 0, which is then passed on as the step count.
    /// </summary>
    private static int GetAchievementScore(GPGSIds.Achievement achievement, string scoreSuffix)
    {
        return EncryptedPlayerPrefs.GetInt(achievement.ToString() + scoreSuffix, 0);
    }

    /// <summary>
    /// Reads the score only after the flag check passes, so an unset flag never reaches the
    /// platform even when a score is stored.
    /// </summary>
    private static void IncrementIfFlagSet(GPGSIds.Achievement achievement, string flagSuffix, string scoreSuffix, string achievementId)
    {
        if (IsAchievementFlagSet(achievement, flagSuffix))
        {
            int score = GetAchievementScore(achievement, scoreSuffix);
            IncrementGoogleAchievement(achievementId, score);
        }
    }

    /// <summary>
    /// Shared gate for one-shot achievements; unlike IncrementIfFlagSet, no progress value is read.
    /// </summary>
    private static void UnlockIfFlagSet(GPGSIds.Achievement achievement, string flagSuffix, string achievementId)
    {
        if (IsAchievementFlagSet(achievement, flagSuffix))
        {
            UnlockGoogleAchievement(achievementId);
        }
    }

    /// <summary>
    /// Sends the step count through the Play Games platform instance directly rather than through
    /// Unity's Social API.
    /// </summary>
    private static void IncrementGoogleAchievement(string achievementId, int steps)
    {
        PlayGamesPlatform.Instance.IncrementAchievement(achievementId, steps, (bool r) =>
        {

        });
    }

    /// <summary>
    /// Reports 100.0 percent through Unity's Social API, which marks the achievement as fully
    /// completed.
    /// </summary>
    private static void UnlockGoogleAchievement(string achievementId)
    {
        Social.ReportProgress(achievementId, 100.0, (bool r) =>
        {

        });
    }
}
