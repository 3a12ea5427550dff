/*
 * Lobby icon whose press plays a click sound and opens the ad-removal popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LobbyIconRemoveAd : LobbyIcon
{
	bool isActiveNoti = false;

	LobbyIconType type = LobbyIconType.RemoveAd;

	// Use this for initialization
	void Start ()
	{
		if (!MonoSingleton<LobbyManager>.Instance.IsLobbyIconUXTest())
		{
			var daySpan = DateTime.Now.Date - MonoSingleton<PlayerDataManager>.Instance.GetLastPlayedDailyBonusLevelDate().Date;

			// Compares calendar dates only, so time of day is ignored; with a minimum of 3 and the
			// last daily bonus level played 3 days ago this is true. It is not computed during the
			// lobby icon UX test.
			isActiveNoti = daySpan.TotalDays >= MonoSingleton<ServerDataTable>.Instance.DailyBonusLevelNotiMinDay;
		}
	}

	public void OnPressButton()
	{
		SoundSFX.Play(SFXIndex.ButtonClick);
		MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupAdRemove);
	}
}
