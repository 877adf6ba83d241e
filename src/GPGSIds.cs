/*
 * Two static tables, goals and rewards, are keyed by the Achievement enum and hold three numbers
 * for each member, matched tier by tier: goals[a][i] is the count that reaches tier i, and
 * rewards[a][i] is what that tier pays. Both tables list all 35 members, and every row has exactly
 * three entries, with the goals rising from left to right. So a tier index from 0 to 2 is valid
 * for any member in either table. AchievementType says how many of the three tiers an achievement
 * uses.
 */
using System.Collections.Generic;

/// <summary>
/// The achievements. Their names are the stored keys of their progress, so they must not change.
/// Each has three tiers: the counts to reach (rising) and the cash each tier pays.
/// </summary>
public class GPGSIds {
    /// <summary>
    /// A new member needs an entry in both goals and rewards, each with three numbers in the same
    /// tier order. Renaming a member leaves the progress saved under its old name behind.
    /// </summary>
    public enum Achievement {
        /// <summary>
        /// A long counter: 100, 1000 and then 10000 kills pay 5, 15 and 30, so 50 in all.
        /// </summary>
        ACHIEVEMENT_ZOMBIE_KILLER,
        ACHIEVEMENT_BYE_BYE_REDNECK,
        ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED,
        ACHIEVEMENT_YOURE_SO_WEIRD,
        ACHIEVEMENT_SLEEP_WELL_SERGANT,
        ACHIEVEMENT_IM_NOT_A_CRIMINAL,
        ACHIEVEMENT_I_LOVE_SCIENCE,
        /// <summary>
        /// With 150 missions done, the first two tiers (10 and 100) are reached and have paid 5 and
        /// 15. The third tier waits for 260.
        /// </summary>
        ACHIEVEMENT_SURVIVOR,
        /// <summary>
        /// The goals grow tenfold from tier to tier, while the rewards only double: 10, 20, then
        /// 40.
        /// </summary>
        ACHIEVEMENT_MILLIONAIRE,
        ACHIEVEMENT_GUN_LOVER,
        ACHIEVEMENT_COLLECTIONER,
        ACHIEVEMENT_GUN_EXPERT,
        ACHIEVEMENT_HEY_HUNTER,
        ACHIEVEMENT_MY_NAME_IS_JADE,
        ACHIEVEMENT_BUILDER,
        ACHIEVEMENT_TERMINATOR,
        ACHIEVEMENT_DOCTOR,
        ACHIEVEMENT_FIREMAN,
        ACHIEVEMENT_SUBZERO,
        ACHIEVEMENT_BOMBERMAN,
        /// <summary>
        /// The first goal is 3 rather than 1 because one strike counts from the start, so the
        /// player must open two more to reach the first tier.
        /// </summary>
        ACHIEVEMENT_KILL_MACHINE,
        /// <summary>
        /// The last goal, 25, is every rank of every strike, so the third tier means the bus is
        /// fully upgraded.
        /// </summary>
        ACHIEVEMENT_BUS_PERFECTIONIST,
        ACHIEVEMENT_SUPPORT_SPECIALIST,
        ACHIEVEMENT_STORM_TROOPER,
        ACHIEVEMENT_ARCHER,
        ACHIEVEMENT_CRUSADER,
        ACHIEVEMENT_NINJA,
        ACHIEVEMENT_BUTCHER,
        ACHIEVEMENT_SAMURAI,
        ACHIEVEMENT_SAPPER,
        /// <summary>
        /// This and the next two share the counter pattern of the hero achievements above, except
        /// ARROW_DESTROYER, whose goals start higher (20, 100, 500).
        /// </summary>
        ACHIEVEMENT_BULLS_EYE,
        ACHIEVEMENT_ARROW_DESTROYER,
        ACHIEVEMENT_COMBO_MASTER,
        ACHIEVEMENT_ON_THE_EDGE,
        /// <summary>
        /// This is the last member; a new one goes after it and also into both tables below.
        /// </summary>
        ACHIEVEMENT_UPGRADED
    }

    /// <summary>
    /// SIMPLE and INCREMENT use the first tier only; the MULTI types show all three.
    /// </summary>
    public enum AchievementType {
        SIMPLE,
        INCREMENT,
        /// <summary>
        /// A MULTI type shows all three rows, so every goal and reward of such an achievement is
        /// visible to the player.
        /// </summary>
        MULTI_SIMPLE,
        MULTI_INCREMENT
    }

    /// <summary>
    /// Read by tier index 0 to 2. The same index in rewards gives that tier's pay, so an
    /// achievement's two rows must stay in step when either is edited.
    /// </summary>
    public static Dictionary<Achievement, int[]> goals = new Dictionary<Achievement, int[]> {
        // Zombies killed by all heroes.
        { Achievement.ACHIEVEMENT_ZOMBIE_KILLER, new int[] { 100, 1000, 10000 } },
        // One-time unlocks: the stored value is 0 until done, then 1.
        { Achievement.ACHIEVEMENT_BYE_BYE_REDNECK, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_YOURE_SO_WEIRD, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_I_LOVE_SCIENCE, new int[] { 1, 2, 3 } },
        // Missions completed, up to all 260.
        { Achievement.ACHIEVEMENT_SURVIVOR, new int[] { 10, 100, 260 } },
        // Gold bought or earned.
        { Achievement.ACHIEVEMENT_MILLIONAIRE, new int[] { 10000, 100000, 1000000 } },
        { Achievement.ACHIEVEMENT_GUN_LOVER, new int[] { 1, 2, 3 } },
        // Weapons owned, of 16; the four starting weapons count.
        { Achievement.ACHIEVEMENT_COLLECTIONER, new int[] { 8, 12, 16 } },
        // Weapons at their top rank, of 16.
        { Achievement.ACHIEVEMENT_GUN_EXPERT, new int[] { 1, 8, 16 } },
        { Achievement.ACHIEVEMENT_HEY_HUNTER, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_MY_NAME_IS_JADE, new int[] { 1, 2, 3 } },
        // Wall rank, of 5.
        { Achievement.ACHIEVEMENT_BUILDER, new int[] { 1, 3, 5 } },
        // First upgrade of each bus power strike.
        { Achievement.ACHIEVEMENT_TERMINATOR, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_DOCTOR, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_FIREMAN, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_SUBZERO, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_BOMBERMAN, new int[] { 1, 2, 3 } },
        // Power strikes opened, of 5; the minigun counts from the start.
        { Achievement.ACHIEVEMENT_KILL_MACHINE, new int[] { 3, 4, 5 } },
        // Power strike upgrades bought, of 5 strikes times 5 ranks.
        { Achievement.ACHIEVEMENT_BUS_PERFECTIONIST, new int[] { 5, 15, 25 } },
        { Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_STORM_TROOPER, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_ARCHER, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_CRUSADER, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_NINJA, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_BUTCHER, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_SAMURAI, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_SAPPER, new int[] { 1, 2, 3 } },
        // Board counters raised on the match-3 board.
        { Achievement.ACHIEVEMENT_BULLS_EYE, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_ARROW_DESTROYER, new int[] { 20, 100, 500 } },
        { Achievement.ACHIEVEMENT_COMBO_MASTER, new int[] { 10, 50, 100 } },
        { Achievement.ACHIEVEMENT_ON_THE_EDGE, new int[] { 1, 2, 3 } },
        { Achievement.ACHIEVEMENT_UPGRADED, new int[] { 1, 2, 3 } }
    };

    /// <summary>
    /// The amounts are matched to goals by index. One-time unlocks pay the same at every tier, 5,
    /// or 10 for ACHIEVEMENT_I_LOVE_SCIENCE. Counting achievements pay more for later tiers, for
    /// example 5, 10 and 20.
    /// </summary>
    public static Dictionary<Achievement, int[]> rewards = new Dictionary<Achievement, int[]> {
        { Achievement.ACHIEVEMENT_ZOMBIE_KILLER, new int[] { 5, 15, 30 } },
        { Achievement.ACHIEVEMENT_BYE_BYE_REDNECK, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_YOURE_SO_WEIRD, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_I_LOVE_SCIENCE, new int[] { 10, 10, 10 } },
        { Achievement.ACHIEVEMENT_SURVIVOR, new int[] { 5, 15, 30 } },
        { Achievement.ACHIEVEMENT_MILLIONAIRE, new int[] { 10, 20, 40 } },
        { Achievement.ACHIEVEMENT_GUN_LOVER, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_COLLECTIONER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_GUN_EXPERT, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_HEY_HUNTER, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_MY_NAME_IS_JADE, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_BUILDER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_TERMINATOR, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_DOCTOR, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_FIREMAN, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_SUBZERO, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_BOMBERMAN, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_KILL_MACHINE, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_BUS_PERFECTIONIST, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_SUPPORT_SPECIALIST, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_STORM_TROOPER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_ARCHER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_CRUSADER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_NINJA, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_BUTCHER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_SAMURAI, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_SAPPER, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_BULLS_EYE, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_ARROW_DESTROYER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_COMBO_MASTER, new int[] { 5, 10, 20 } },
        { Achievement.ACHIEVEMENT_ON_THE_EDGE, new int[] { 5, 5, 5 } },
        { Achievement.ACHIEVEMENT_UPGRADED, new int[] { 5, 5, 5 } }
    };
}
