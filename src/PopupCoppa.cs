/*
 * Records the player's answer to this popup: each button writes a coppa_status value (2 for yes, 1
 * for no) locally, sends that same value to the server, force-starts the ad network and closes the
 * popup.
 */
using UnityEngine;

public class PopupCoppa : Popup {

	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
	}

    public void OnClickYes()
    {
        MonoSingleton<PlayerDataManager>.Instance.userExtraInfo.coppa_status = 2;
        NetRequestSetUserExtraInfo.Request("coppa_status", MonoSingleton<PlayerDataManager>.Instance.userExtraInfo.coppa_status);

        MonoSingleton<AdNetworkManager>.Instance.ForceStart();
        OnEventClose();
    }

    public void OnClickNo()
    {
        MonoSingleton<PlayerDataManager>.Instance.userExtraInfo.coppa_status = 1;
        NetRequestSetUserExtraInfo.Request("coppa_status", MonoSingleton<PlayerDataManager>.Instance.userExtraInfo.coppa_status);

        MonoSingleton<AdNetworkManager>.Instance.ForceStart();
        OnEventClose();
    }
}
