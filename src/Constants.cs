/// <summary>
/// Names shared by the bus: its animations and its volume setting.
/// </summary>
public class Constants {
    // The sound effects volume, as the pause screen stores it.
    public const string SOUND_VOLUME = "sfx_value";
    public const string IDLE = "idle";
    public const string WALK = "walk";
}
