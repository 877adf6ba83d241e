/// <summary>
/// Entries of GameManager.playerPrefsData, the stored keys the level manager looks up by name.
/// </summary>
public enum PlayerPrefsItem {
    KEY_CASH,
    KEY_GOLD,
    KEY_LIFE_RESTORE,
    KEY_CHEAT_DIALOG,
    KEY_CHEAT_EXISTS,
    KEY_MAP_PROMO_ACTIVE
}
