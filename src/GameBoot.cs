using UnityEngine;

/// <summary>
/// The program's start: logs in, fills the player data and the tables from the reply, then opens
/// the lobby.
/// </summary>
public class GameBoot : MonoBehaviour
{
    public GameObject ObjLobby;

    void Start()
    {
        NetRequestLogin.Request(OnLogin);
    }

    void OnLogin(ResPacketLogin res)
    {
        if (res == null || res.IsError() || res.m_LOGIN == null)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
            return;
        }

        MonoSingleton<PlayerDataManager>.Instance.SetLoginData(res.m_LOGIN);
        MonoSingleton<ServerDataTable>.Instance.SetTableData(res.m_LOGIN);
        Debug.Log("Logged in: coin " + res.m_LOGIN.myinfo.coin + ", coupon " + res.m_LOGIN.user_coupon);
        ObjLobby.SetActive(true);
    }
}
