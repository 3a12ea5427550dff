using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The lobby scene. Its season event icon shows while an event runs whose pack was not bought
/// this year.
/// </summary>
public class SceneLobby : MonoBehaviour
{
    public GameObject ObjSeasonEventLobbyIcon;

    void Awake()
    {
        MonoSingleton<SceneControlManager>.Instance.SetCurrentScene(SceneType.Lobby, this);
    }

    void Start()
    {
        var seasonEvent = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();
        ObjSeasonEventLobbyIcon.SetActive(seasonEvent != null &&
            ObscuredPrefs.GetInt("SeasonEventBuyYear_" + seasonEvent.event_info.sale_info.sp_idx, 0) != DateTime.Now.Year);
    }
}
