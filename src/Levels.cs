/// <summary>
/// Scene names the restore of a saved game checks against.
/// </summary>
public class Levels {
    // The world map, where the cash and gold labels live.
    public const string MAP = "MainSceneV";
}
