/// <summary>
/// Localization keys, sprite names and power strike names of the map's announcements.
/// </summary>
public class LTypes {
    // Localization keys.
    public const string MISSION = "Map_Mission";
    public const string MISSION_SURVIVAL = "Map_Mission_Survival";
    public const string RECORD = "Map_Survival_Record";
    public const string NOT_AVAILABLE = "Map_Survival_Not_Available";
    public const string NEW = "UI_Message_New";
    public const string NEW_WALL_GET = "UI_Message_New_Wall";
    public const string NEW_POWERSTRIKE = "UI_Message_New_Power_Strike";
    public const string NEW_WEAPON = "UI_Message_New_Weapon";
    public const string SURVIVAL_OPENED = "UI_Message_Survival_Opened";

    // Sprite names; a wall's sprite is this prefix and its rank, as on the wall slide.
    public const string WALL = "btn_wall_";
    public const string SURVIVAL_SPRITE = "survival";

    // Key of a wall's opening mission in Wall.GetWallParameters, as the wall upgrades read it.
    public const string openAtMission = "missionRequirement";

    // Power strikes open in the bus order: minigun (with the medkit) from the start, then
    // flamethrower, icethrower and launcher. The stored name of the last one opened decides
    // which are already past; it starts as the minigun.
    public const string NONE = "minigun";
    public const string ROBOT_LEVEL_1 = "minigun";
    public const string ROBOT_LEVEL_2 = "flamethrower";
    public const string ROBOT_LEVEL_3 = "icethrower";
    public const string ROBOT_LEVEL_MAX = "launcher";
    public const string ROBOT_POWERSTRIKE_1 = "MINIGUN";
    public const string ROBOT_POWERSTRIKE_2 = "FLAMETHROWER";
    public const string ROBOT_POWERSTRIKE_3 = "ICETHROWER";
    // Never announced: the medkit comes with the minigun, and NONE is no strike.
    public const string POWERSTRIKE_EXCLUDED_1 = "MEDKIT";
    public const string POWERSTRIKE_EXCLUDED_2 = "NONE";
}
