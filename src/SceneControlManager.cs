using UnityEngine;

/// <summary>
/// Knows the loaded scene; each scene's main component registers itself when it wakes.
/// </summary>
public class SceneControlManager : MonoSingleton<SceneControlManager>
{
    public SceneType CurrentSceneType;
    public MonoBehaviour CurrentScene;

    public void SetCurrentScene(SceneType type, MonoBehaviour scene)
    {
        CurrentSceneType = type;
        CurrentScene = scene;
    }
}
