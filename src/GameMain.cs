using UnityEngine;

/// <summary>
/// The game scene: loads the player's current level and starts its tutorial guide when it has one.
/// </summary>
public class GameMain : MonoBehaviour
{
    public static GameMain main;

    public Camera UIGameCamera;
    public TutorialGuide tutorialGuide;

    void Awake()
    {
        main = this;
        MonoSingleton<SceneControlManager>.Instance.SetCurrentScene(SceneType.Game, this);
    }

    void Start()
    {
        MapData.main.LoadMap(MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo);
        if (MapData.main.CurrentMapBoardData.listTutorialGuide.Count > 0)
        {
            tutorialGuide.StartGuide();
        }
    }
}
