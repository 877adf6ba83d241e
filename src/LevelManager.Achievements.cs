/*
 * Rebuilds local achievement state from saved progress and queues any newly earned achievements
 * for submission. InitialCheckAchievements reads kill counts, level pointer, money, weapon ranks,
 * wall count, hero item levels and health ranks from EncryptedPlayerPrefs. It writes
 * per-achievement keys (the value itself plus "_doing", "_sent", "_stepN" and "_progress"
 * variants) and raises the shared "achievements_pending" flag whenever something newly qualifies.
 * Flags such as "achievements_checked", "achievements_restored", "achievements_loaded" and
 * "achievements_recheck" decide whether the method runs at all and which blocks rewrite progress.
 * After the checks it calls SendGoogleAchievements and, when isFB is true, saves player data.
 */
using System;
using System.Linq;
using Completed;
using DalneNex;
using Proyecto26;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public partial class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Walks each achievement group in a fixed order and compares current saved stats against the
    /// stored achievement values, so each unlock is flagged only once. When isFB is true, items
    /// that count as owned by default are left out of the unlock counts and a fixed offset is added
    /// back. It also marks restored and loaded, so later calls return early and skip the progress
    /// rewrites.
    /// </summary>
    public void InitialCheckAchievements(bool isFB = false)
    {
        // Shared counter, reset to zero before each of the four counting blocks (collection, gun
        // expert, kill machine, bus perfectionist).
        var count = 0;

        // Gate: the first call always runs. After "achievements_checked" is set, later calls run
        // only while "achievements_restored" is still 0 and "achievements_recheck" equals exactly
        // 1.
        if (EncryptedPlayerPrefs.GetInt("achievements_checked", 0) != 0)
        {
            if (EncryptedPlayerPrefs.GetInt("achievements_restored", 0) != 0) return;

            if (EncryptedPlayerPrefs.GetInt("achievements_recheck", 0) != 1) return;
        }

        // Zombie kills of all heroes
        var zombieKills = EncryptedPlayerPrefs.GetInt((Hero.Name.BOB).ToString().ToLower() + "_kills", 0) + EncryptedPlayerPrefs.GetInt((Hero.Name.HUNTER).ToString().ToLower() + "_kills", 0) + EncryptedPlayerPrefs.GetInt((Hero.Name.CRASHGIRL).ToString().ToLower() + "_kills", 0);

        // With no kills across the three heroes the zombie achievement keys are left untouched.
        if (zombieKills > 0)
        {
            var zombieKiller = GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER.ToString();
            // The goals entry is indexed 0 to 2 here, so it must hold at least three tiers.
            var zombieKillerGoals = GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_ZOMBIE_KILLER];
            var savedZombieKills = EncryptedPlayerPrefs.GetInt(zombieKiller, 0);

            // True only when a tier lies between the stored count and the current one. For
            // example, with hypothetical tiers 100, 500 and 1000, a stored 80 and current 120
            // crosses the first tier; a stored 120 and current 300 crosses none.
            if ((savedZombieKills < zombieKillerGoals[0] && zombieKills >= zombieKillerGoals[0]) || (savedZombieKills < zombieKillerGoals[1] && zombieKills >= zombieKillerGoals[1]) || (savedZombieKills < zombieKillerGoals[2] && zombieKills >= zombieKillerGoals[2]))
            {
                // Clearing "_sent" together with the pending flag marks this achievement as
                // needing another submission.
                EncryptedPlayerPrefs.SetInt(zombieKiller + "_sent", 0);
                EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            }

            // The stored count is always overwritten with the current total, so a crossed tier is
            // not detected again on later calls.
            EncryptedPlayerPrefs.SetInt(zombieKiller, zombieKills);

            // Progress and step keys are seeded from the current total only while
            // "achievements_loaded" is still 0; once loaded, they are left as they are.
            if (EncryptedPlayerPrefs.GetInt("achievements_loaded", 0) == 0)
            {
                EncryptedPlayerPrefs.SetInt(zombieKiller + "_step1", 1);
                EncryptedPlayerPrefs.SetInt(zombieKiller + "_step2", 1);
                EncryptedPlayerPrefs.SetInt(zombieKiller + "_step3", 1);
                EncryptedPlayerPrefs.SetInt(zombieKiller + "_progress1", zombieKills);
                EncryptedPlayerPrefs.SetInt(zombieKiller + "_progress2", zombieKills);
                EncryptedPlayerPrefs.SetInt(zombieKiller + "_progress3", zombieKills);
            }
        }

        // Experience achievements
        var xp = EncryptedPlayerPrefs.GetInt("lastlevelpointer", 0);

        // Each experience achievement is a one-shot flag: once its key is 1, the block never fires
        // again. Thresholds are compared against the value read from "lastlevelpointer".
        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK.ToString(), 0) == 0 && xp >= 50)
        {
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BYE_BYE_REDNECK.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED.ToString(), 0) == 0 && xp >= 100)
        {
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_YOUR_VISA_HAS_EXPIRED.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD.ToString(), 0) == 0 && xp >= 150)
        {
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_YOURE_SO_WEIRD.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT.ToString(), 0) == 0 && xp >= 210)
        {
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SLEEP_WELL_SERGANT.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL.ToString(), 0) == 0 && xp >= 250)
        {
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_IM_NOT_A_CRIMINAL.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE.ToString(), 0) == 0 && xp >= 260)
        {
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_I_LOVE_SCIENCE.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
        }

        // Completed missions
        var missions = EncryptedPlayerPrefs.GetInt("lastlevelpointer", 0);

        // This uses the same "lastlevelpointer" value as the experience checks, now treated as a
        // graduated three-tier count.
        if (missions > 0)
        {
            var survivor = GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR.ToString();
            var survivorGoals = GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_SURVIVOR];
            var savedMissions = EncryptedPlayerPrefs.GetInt(survivor, 0);

            // Same tier-crossing test as for zombie kills, but "_sent" is not cleared here, only
            // the pending flag is raised.
            if ((savedMissions < survivorGoals[0] && missions >= survivorGoals[0]) || (savedMissions < survivorGoals[1] && missions >= survivorGoals[1]) || (savedMissions < survivorGoals[2] && missions >= survivorGoals[2]))
            {
                EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            }

            // Overwritten on every pass, so the next call compares against this count.
            EncryptedPlayerPrefs.SetInt(survivor, missions);

            if (EncryptedPlayerPrefs.GetInt("achievements_loaded", 0) == 0)
            {
                EncryptedPlayerPrefs.SetInt(survivor + "_step1", 1);
                EncryptedPlayerPrefs.SetInt(survivor + "_step2", 1);
                EncryptedPlayerPrefs.SetInt(survivor + "_step3", 1);
                EncryptedPlayerPrefs.SetInt(survivor + "_progress1", missions);
                EncryptedPlayerPrefs.SetInt(survivor + "_progress2", missions);
                EncryptedPlayerPrefs.SetInt(survivor + "_progress3", missions);
            }
        }

        // Money
        var money = Mathf.Max(EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), 0), EncryptedPlayerPrefs.GetInt("money", 0) - 600);

        // Money only counts above 600, and the stored value never decreases. Stored 0 with money
        // 500 gives max(0, -100) = 0 and the block is skipped; money 1000 gives 400.
        if (money > 0)
        {
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString(), money);

            if (EncryptedPlayerPrefs.GetInt("achievements_loaded", 0) == 0)
            {
                // Only the first goal tier is checked for the pending flag, and only while
                // achievements are not yet loaded.
                if (money >= GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE][0])
                {
                    EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
                }

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_doing", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MILLIONAIRE.ToString() + "_progress", money);
            }
        }

        // Weapon levels
        var rifleLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.RIFLE).ToString().ToLower() + "_rank", 1);
        // Rifle, bow, melee knife and ranged knife default to rank 1, so they count as unlocked
        // even with no saved rank; the other weapons default to 0.
        var mossbergLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.MOSSBERG).ToString().ToLower() + "_rank", 0);
        var shotgunLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.SHOTGUN).ToString().ToLower() + "_rank", 0);
        var m16Level = EncryptedPlayerPrefs.GetInt((Weapon.Name.M16).ToString().ToLower() + "_rank", 0);
        var ak74Level = EncryptedPlayerPrefs.GetInt((Weapon.Name.AK74).ToString().ToLower() + "_rank", 0);
        var bowLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.BOW).ToString().ToLower() + "_rank", 1);
        var advancedBowLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.ADVANCED_BOW).ToString().ToLower() + "_rank", 0);
        var crossbowLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.CROSSBOW).ToString().ToLower() + "_rank", 0);
        var advancedCrossbowLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.ADVANCED_CROSSBOW).ToString().ToLower() + "_rank", 0);
        var autocrossbowLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.AUTOCROSSBOW).ToString().ToLower() + "_rank", 0);
        var knifeMeleeLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.KNIFE_MELEE).ToString().ToLower() + "_rank", 1);
        var knifeRangeLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.KNIFE_RANGE).ToString().ToLower() + "_rank", 1);
        var shurikenLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.SHURIKEN).ToString().ToLower() + "_rank", 0);
        var axeLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.AXE).ToString().ToLower() + "_rank", 0);
        var chainsawLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.CHAINSAW).ToString().ToLower() + "_rank", 0);
        var katanaLevel = EncryptedPlayerPrefs.GetInt((Weapon.Name.KATANA).ToString().ToLower() + "_rank", 0);

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString(), 0) == 0)
        {
            // Any single weapon at rank exactly 5 earns this one-shot achievement.
            if (rifleLevel == 5 || mossbergLevel == 5 || shotgunLevel == 5 || m16Level == 5 || ak74Level == 5 || bowLevel == 5 || advancedBowLevel == 5 || crossbowLevel == 5 || advancedCrossbowLevel == 5 || autocrossbowLevel == 5 || knifeMeleeLevel == 5 || knifeRangeLevel == 5 || shurikenLevel == 5 || axeLevel == 5 || chainsawLevel == 5 || katanaLevel == 5)
            {
                EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString(), 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_LOVER.ToString() + "_doing", 1);
            }
        }

        // Unlocked weapons
        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString(), 0) <= 4)
        {
            // Keeps recounting while the stored collection value is 4 or less. When isFB is true,
            // the four default-rank weapons are skipped here and added back as a flat 4 below.
            count = 0;
            if (!isFB && rifleLevel > 0) count++;
            if (mossbergLevel > 0) count++;
            if (shotgunLevel > 0) count++;
            if (m16Level > 0) count++;
            if (ak74Level > 0) count++;
            if (!isFB && bowLevel > 0) count++;
            if (advancedBowLevel > 0) count++;
            if (crossbowLevel > 0) count++;
            if (advancedCrossbowLevel > 0) count++;
            if (autocrossbowLevel > 0) count++;
            if (!isFB && knifeMeleeLevel > 0) count++;
            if (!isFB && knifeRangeLevel > 0) count++;
            if (shurikenLevel > 0) count++;
            if (axeLevel > 0) count++;
            if (chainsawLevel > 0) count++;
            if (katanaLevel > 0) count++;

            if (EncryptedPlayerPrefs.GetInt("achievements_loaded", 0) == 0)
            {
                // All 16 weapons owned triggers the pending flag. With isFB true and 12
                // non-default weapons unlocked, 12 + 4 = 16.
                if ((!isFB ? count : count + 4) == 16) EncryptedPlayerPrefs.SetInt("achievements_pending", 1);

                // The stored value includes the offset of 4, but "_progress" on the next lines
                // gets the raw count without it.
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString(), !isFB ? count : count + 4);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_doing", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_COLLECTIONER.ToString() + "_progress", count);
            }
        }

        // Fully upgraded weapons
        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString(), 0) == 0)
        {
            // This block runs only while the stored value is 0. Once a nonzero count is written
            // below, later calls skip the block.
            count = 0;
            if (rifleLevel == 5) count++;
            if (mossbergLevel == 5) count++;
            if (shotgunLevel == 5) count++;
            if (m16Level == 5) count++;
            if (ak74Level == 5) count++;
            if (bowLevel == 5) count++;
            if (advancedBowLevel == 5) count++;
            if (crossbowLevel == 5) count++;
            if (advancedCrossbowLevel == 5) count++;
            if (autocrossbowLevel == 5) count++;
            if (knifeMeleeLevel == 5) count++;
            if (knifeRangeLevel == 5) count++;
            if (shurikenLevel == 5) count++;
            if (axeLevel == 5) count++;
            if (chainsawLevel == 5) count++;
            if (katanaLevel == 5) count++;

            if (EncryptedPlayerPrefs.GetInt("achievements_loaded", 0) == 0)
            {
                // Pending is raised only when all 16 weapons are at rank 5.
                if (count == 16) EncryptedPlayerPrefs.SetInt("achievements_pending", 1);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString(), count);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_doing", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_GUN_EXPERT.ToString() + "_progress", count);
            }
        }

        // These two experience checks run later in the method than the others but follow the same
        // one-shot pattern, at thresholds 70 and 121.
        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER.ToString(), 0) == 0 && xp >= 70)
        {
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_HEY_HUNTER.ToString() + "_doing", 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE.ToString(), 0) == 0 && xp >= 121)
        {
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE.ToString(), 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_MY_NAME_IS_JADE.ToString() + "_doing", 1);
        }

        // Buildings
        var buildings = EncryptedPlayerPrefs.GetInt("current_wall", 0);
        var builder = GPGSIds.Achievement.ACHIEVEMENT_BUILDER.ToString();
        var builderGoals = GPGSIds.goals[GPGSIds.Achievement.ACHIEVEMENT_BUILDER];
        var savedBuildings = EncryptedPlayerPrefs.GetInt(builder, 0);

        // Same tier-crossing test as the other graduated achievements, but here the stored value
        // is updated only when a tier is crossed.
        if ((savedBuildings < builderGoals[0] && buildings >= builderGoals[0]) || (savedBuildings < builderGoals[1] && buildings >= builderGoals[1]) || (savedBuildings < builderGoals[2] && buildings >= builderGoals[2]))
        {
            EncryptedPlayerPrefs.SetInt(builder + "_sent", 0);
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);

            EncryptedPlayerPrefs.SetInt(builder + "_step1", 1);
            EncryptedPlayerPrefs.SetInt(builder + "_step2", 1);
            // The third step is marked only once the count reaches 5; the first two are marked on
            // any crossing.
            if (buildings >= 5) EncryptedPlayerPrefs.SetInt(builder + "_step3", 1);

            EncryptedPlayerPrefs.SetInt(builder, buildings);
        }

        // Hero levels
        var terminatorLevel = EncryptedPlayerPrefs.GetInt("minigun_activated", 0);
        var doctorLevel = EncryptedPlayerPrefs.GetInt("medkit_activated", 0);
        var firemanLevel = EncryptedPlayerPrefs.GetInt("flamethrower_activated", 0);
        var subzeroLevel = EncryptedPlayerPrefs.GetInt("icethrower_activated", 0);
        var bombermanLevel = EncryptedPlayerPrefs.GetInt("launcher_activated", 0);

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString(), 0) == 0 && terminatorLevel > 1)
        {
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_TERMINATOR.ToString(), 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString(), 0) == 0 && doctorLevel > 1)
        {
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_DOCTOR.ToString(), 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString(), 0) == 0 && firemanLevel > 1)
        {
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_FIREMAN.ToString(), 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString(), 0) == 0 && subzeroLevel > 1)
        {
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_SUBZERO.ToString(), 1);
        }

        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString(), 0) == 0 && bombermanLevel > 1)
        {
            EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString() + "_doing", 1);
            EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BOMBERMAN.ToString(), 1);
        }

        // Recounts while the stored value is 1 or less. When isFB is true, the terminator item is
        // left out and replaced by a flat +1, so the total still tops out at 5.
        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString(), 0) <= 1)
        {
            count = 0;
            if (!isFB && terminatorLevel > 0) count++;
            if (doctorLevel > 0) count++;
            if (firemanLevel > 0) count++;
            if (subzeroLevel > 0) count++;
            if (bombermanLevel > 0) count++;

            if (EncryptedPlayerPrefs.GetInt("achievements_loaded", 0) == 0)
            {
                // The pending flag is raised when all five items are owned, counting the +1 offset
                // when isFB is true.
                if ((!isFB ? count : count + 1) == 5) EncryptedPlayerPrefs.SetInt("achievements_pending", 1);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString(), !isFB ? count : count + 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + "_doing", 1);
                // As with the collection achievement, "_progress" stores the count without the
                // isFB offset.
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_KILL_MACHINE.ToString() + "_progress", count);
            }
        }

        // The block runs only while the stored value is 0; the pending flag needs all five items
        // at level 5.
        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString(), 0) == 0)
        {
            count = 0;
            if (terminatorLevel == 5) count++;
            if (doctorLevel == 5) count++;
            if (firemanLevel == 5) count++;
            if (subzeroLevel == 5) count++;
            if (bombermanLevel == 5) count++;

            if (EncryptedPlayerPrefs.GetInt("achievements_loaded", 0) == 0)
            {
                if (count == 5) EncryptedPlayerPrefs.SetInt("achievements_pending", 1);

                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString(), count);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + "_doing", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_BUS_PERFECTIONIST.ToString() + "_progress", count);
            }
        }

        // Upgrades
        if (EncryptedPlayerPrefs.GetInt(GPGSIds.Achievement.ACHIEVEMENT_UPGRADED.ToString(), 0) == 0)
        {
            // Hero health ranks default to 1, and any single hero at exactly 50 earns the one-shot
            // upgrade achievement.
            var firstUpgrade = EncryptedPlayerPrefs.GetInt("bob_hp_rank", 1);
            var secondUpgrade = EncryptedPlayerPrefs.GetInt("hunter_hp_rank", 1);
            var thirdUpgrade = EncryptedPlayerPrefs.GetInt("crashgirl_hp_rank", 1);

            if (firstUpgrade == 50 || secondUpgrade == 50 || thirdUpgrade == 50)
            {
                EncryptedPlayerPrefs.SetInt("achievements_pending", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_UPGRADED.ToString() + "_doing", 1);
                EncryptedPlayerPrefs.SetInt(GPGSIds.Achievement.ACHIEVEMENT_UPGRADED.ToString(), 1);
            }
        }

        // Setting this flag makes the gate at the top apply on every later call.
        EncryptedPlayerPrefs.SetInt("achievements_checked", 1);

        if (isFB)
        {
            // With restored and loaded both set, later calls stop at the early return, and the
            // loaded-gated blocks above stop rewriting progress.
            EncryptedPlayerPrefs.SetInt("achievements_restored", 1);
            EncryptedPlayerPrefs.SetInt("achievements_loaded", 1);
        }

        if (SceneManager.GetActiveScene().name == "Menu")
        {
            // Resets the init field on the GPGSAuthenticate found in the scene, only when the
            // active scene is named "Menu".
            FindObjectOfType<GPGSAuthenticate>().init = false;
        }

        // This call is made on every pass that gets past the gate, whether or not
        // "achievements_pending" was raised.
        SendGoogleAchievements();

        if (isFB)
        {
            // Persists the values written above through the SavePlayerData coroutine, with
            // OnSavePlayerDataResponse as the callback. This happens only when isFB is true.
            StartCoroutine(SavePlayerData(OnSavePlayerDataResponse, false, false));
        }
    }
}
