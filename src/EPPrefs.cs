/// <summary>
/// Stored keys and key suffixes of the map's mission progress and unlock announcements.
/// </summary>
public class EPPrefs {
    // The furthest mission reached: the player's pointer on the map, as the Facebook records name it.
    public const string SEASON_LEVEL = "lastlevelpointer";
    // The mission the pointer walks to next.
    public const string ACHIEVED_LEVEL = "achieved_level";
    // Best survival wave, as the Facebook records name it.
    public const string SURVIVAL_RECORD = "recordsurvivalmonsters";
    // Prefix, followed by the mission id, of a mission's story dialog having been shown.
    public const string LEVEL_HINT = "level_hint_";
    // The wall rank, as the wall upgrades write it.
    public const string WALL_LEVEL = "current_wall";
    // The power strike opened last, as the bus upgrades read it.
    public const string ROBOT = "elementalPowerActual";

    // Suffix of the badge flag of a newly opened item, as the hero buttons read it.
    public const string IS_NEW = "New";
    // Suffix of the highest rank of an item announced as opened.
    public const string OPENED_RANK = "_activated";
    // Sprite name suffix of a power strike's full picture.
    public const string FULL = "_full";

    // Achievement report flags, as the bus upgrades write them for the same achievement.
    public const string ACHIEVEMENTS_UPDATED = "new_player";
    public const string IS_REPORTED = "_unaccessed";
    public const string IS_OPENED = "_achievementUnlockNotyfication";
    public const string IS_COMPLITE = "_increment";
}
