/// <summary>
/// Chooses which icon LobbyManager.ShowLobbyIcon looks up and shows or hides.
/// </summary>
public enum LobbyIconType
{
    EventSpin,
    RemoveAd,
}
