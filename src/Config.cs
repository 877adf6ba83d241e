/// <summary>
/// Stored keys of the bus power strikes as a mission reads them: the rank bought in the bus
/// upgrades, and the one-shot full charge bought in the mission preparation.
/// </summary>
public class Config {
    public const string PS_MINIGUN_RANK = "minigun_activated";
    public const string PS_MEDKIT_RANK = "medkit_activated";
    public const string PS_FLAMETHROWER_RANK = "flamethrower_activated";
    public const string PS_ICETHROWER_RANK = "icethrower_activated";
    public const string PS_LAUNCHER_RANK = "launcher_activated";

    public const string PS_MINIGUN_AUTO = "minigun_used";
    public const string PS_MEDKIT_AUTO = "medkit_used";
    public const string PS_FLAMETHROWER_AUTO = "flamethrower_used";
    public const string PS_ICETHROWER_AUTO = "icethrower_used";
    public const string PS_LAUNCHER_AUTO = "launcher_used";
}
