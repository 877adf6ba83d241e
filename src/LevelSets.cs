/// <summary>
/// Keys of the badge flags of items opened on the map, for the bus and wall buttons.
/// </summary>
public class LevelSets {
    // Power strikes that can be announced as opened, in bus order; the minigun is there from the
    // start.
    private static readonly string[] busItems = { "medkit", "flamethrower", "icethrower", "launcher" };

    /// <summary>
    /// The badge flag of the bus item at index 0 to 3, as the map writes it when the strike opens.
    /// </summary>
    public static string BusLandItemKey(int index) {
        return busItems[index] + EPPrefs.IS_NEW;
    }

    /// <summary>
    /// The badge flag of the wall at index 0 to 4, that is ranks 1 to 5.
    /// </summary>
    public static string WallLandItemKey(int index) {
        return LTypes.WALL + (index + 1) + EPPrefs.IS_NEW;
    }
}
