/// <summary>
/// Player settings. Each item is stored under its lower-case name.
/// </summary>
public class SettingsItem {
    public enum ItemType {
        MUSIC_ENABLED,
        SOUND_ENABLED,
        CONNECT_FACEBOOK,
        DONT_REQUEST_TUTORIAL,
        VISIT_TUTORIAL
    }
}
