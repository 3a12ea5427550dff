/*
 * Lobby icon that sets its title and shows its notice at start, then on press opens the event spin
 * popup, or the connection-lost popup while the network status reads disconnected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyIconEventSpin : LobbyIcon
{
    public Text textTitle;
    public GameObject ObjNotice;

    LobbyIconType type = LobbyIconType.EventSpin;

    void Start()
    {
        textTitle.text = "Event Spin";
        ObjNotice.SetActive(true);
    }

    public void OnPressButtonEventSpinReward()
	{
		if (MonoSingleton<IRVManager>.Instance.CurrentNetStatus == NetStatus.DISCONNECTED)
		{
			MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
		}
		else
		{
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupEventSpin);
        }
	}
}
