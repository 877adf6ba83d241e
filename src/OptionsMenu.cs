/// <summary>
/// Stored keys of the options screens.
/// </summary>
public class OptionsMenu {
    public class Key {
        // The wall rank, as the wall upgrades write it.
        public const string CURRENTWALLRANK = "current_wall";
    }
}
