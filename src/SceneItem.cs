/// <summary>
/// Entries of GameManager.sceneData, the scenes the level manager loads or checks by name.
/// </summary>
public enum SceneItem {
    WORLD_MAP,
    GAME
}
