/*
 * The UX test is on only when the player's extra info flag equals 1. ShowLobbyIcon finds the first
 * loaded icon of the chosen type and sets it active or inactive, and does nothing when no such
 * icon exists.
 */
using UnityEngine;

public class LobbyManager : MonoSingleton<LobbyManager>
{
    public bool IsLobbyIconUXTest()
    {
        return MonoSingleton<PlayerDataManager>.Instance.userExtraInfo.lobby_icon_ux_test == 1;
    }

    public void ShowLobbyIcon(LobbyIconType type, bool isShow)
    {
        LobbyIcon icon = null;
        switch (type)
        {
            case LobbyIconType.EventSpin: icon = FindObjectOfType<LobbyIconEventSpin>(); break;
            case LobbyIconType.RemoveAd: icon = FindObjectOfType<LobbyIconRemoveAd>(); break;
        }
        if (icon)
        {
            icon.gameObject.SetActive(isShow);
        }
    }
}
