using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the one object that lives across scenes and carries the main components (LevelManager,
/// AudioManager), and the tables of stored keys and scene names they share.
/// </summary>
public class GameManager : MonoBehaviour {
    public const string MAIN_OBJECT_NAME = "GameManager";

    /// <summary>
    /// Stored keys by role. Cash and gold use the keys the upgrade and hero screens spend from, so
    /// the map labels show the same purse.
    /// </summary>
    public static Dictionary<PlayerPrefsItem, string> playerPrefsData = new Dictionary<PlayerPrefsItem, string> {
        { PlayerPrefsItem.KEY_CASH, "cash" },
        { PlayerPrefsItem.KEY_GOLD, "gold" },
        // Not a stored key: the level manager invokes this method by name two seconds after it
        // starts, which frees the map and offers the Facebook promo.
        { PlayerPrefsItem.KEY_LIFE_RESTORE, "UnbusyMap" },
        { PlayerPrefsItem.KEY_CHEAT_DIALOG, "cheat_dialog" },
        { PlayerPrefsItem.KEY_CHEAT_EXISTS, "cheat_exists" },
        { PlayerPrefsItem.KEY_MAP_PROMO_ACTIVE, "map_promo_active" }
    };

    /// <summary>
    /// Scene names by role, as the preloader and the audio manager name them.
    /// </summary>
    public static Dictionary<SceneItem, string> sceneData = new Dictionary<SceneItem, string> {
        { SceneItem.WORLD_MAP, Levels.MAP },
        { SceneItem.GAME, "Lotta_Sata" }
    };

    private static GameObject mainObject;

    /// <summary>
    /// Returns the main object's component of type T, adding it on first use. The main object is
    /// created once and kept across scene loads.
    /// </summary>
    public static T AddMainComponent<T>() where T : Component {
        if (mainObject == null) {
            mainObject = new GameObject(MAIN_OBJECT_NAME);
            DontDestroyOnLoad(mainObject);
            mainObject.AddComponent<GameManager>();
        }
        T component = mainObject.GetComponent<T>();
        if (component == null) {
            component = mainObject.AddComponent<T>();
        }
        return component;
    }
}
