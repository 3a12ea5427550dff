/// <summary>
/// Scene kinds that a scene's main component passes to SceneControlManager.
/// </summary>
public enum SceneType
{
    Lobby,
    Game,
}
