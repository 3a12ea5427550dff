using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The lobby scene. Its event spin icon shows while an event runs, and its season event icon while
/// an event runs whose pack was not bought this year.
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
        MonoSingleton<LobbyManager>.Instance.ShowLobbyIcon(LobbyIconType.EventSpin, seasonEvent != null);
        ObjSeasonEventLobbyIcon.SetActive(seasonEvent != null &&
            ObscuredPrefs.GetInt("SeasonEventBuyYear_" + seasonEvent.event_info.sale_info.sp_idx, 0) != DateTime.Now.Year);
    }
}
