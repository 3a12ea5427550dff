/*
 * Tests the lobby scene that World has loaded: clipboard text, the season decoration and icons,
 * the remove-ad notice, the coupon label and the parsing of the season pack option. Stored
 * preferences are changed, and the lobby is reloaded with Program.LoadScene and one frame, so each
 * check sees the scene rebuilt from those values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : World
{
    [Fact]
    public void ClipboardKeepsTextInTheEditorBoard()
    {
        UniClipboard.SetText("coupon code 42");

        Assert.Equal("coupon code 42", UniClipboard.GetText());
        Assert.Equal("coupon code 42", GUIUtility.systemCopyBuffer);
    }

    [Fact]
    public void DecorationStaysOnlyWhileTheStoredSeasonEventIsOne()
    {
        Assert.Equal(1, PlayerPrefs.GetInt("LAST_SEASON_EVENT_INDEX"));
        Assert.True(Find<BlackFridayDecoRoot>());

        PlayerPrefs.SetInt("LAST_SEASON_EVENT_INDEX", 2);
        Program.LoadScene("lobby", 0);
        GameLoop.Frame();
        Assert.Null(Find<BlackFridayDecoRoot>());
    }

    [Fact]
    public void EventSpinIconOpensTheSpinOrConnectionLostOffline()
    {
        var icon = Find<LobbyIconEventSpin>();
        Assert.Equal("Event Spin", icon.textTitle.text);
        Assert.True(icon.ObjNotice.activeSelf);

        icon.OnPressButtonEventSpinReward();
        Assert.Equal(PopupType.PopupEventSpin, Popups.CurrentPopupType);

        Application.internetReachability = NetworkReachability.NotReachable;
        icon.OnPressButtonEventSpinReward();
        Assert.Equal(PopupType.PopupConnectionLost, Popups.CurrentPopupType);

        MonoSingleton<ServerDataTable>.Instance.m_dicTableEvent[1].event_info.end_time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
        Program.LoadScene("lobby", 0);
        GameLoop.Frame();
        Assert.False(Find<LobbyIconEventSpin>());
    }

    [Fact]
    public void RemoveAdIconSetsTheDailyBonusNoticeAndOpensTheOffer()
    {
        var icon = Find<LobbyIconRemoveAd>();
        // The notice flag is private, so it is read through reflection.
        var noti = typeof(LobbyIconRemoveAd).GetField("isActiveNoti", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        Assert.True((bool)noti.GetValue(icon));

        icon.OnPressButton();
        Assert.Contains("AudioSource.Play: ButtonClick", log);
        Assert.Equal(PopupType.PopupAdRemove, Popups.CurrentPopupType);
        Assert.True(Find<PopupRemoveAd>());
    }

    [Fact]
    public void SeasonEventIconHidesOnceThePackIsBoughtThisYear()
    {
        Assert.True(Find<SceneLobby>().ObjSeasonEventLobbyIcon.activeSelf);

        // A buy year equal to the current year, stored under this obscured key, hides the season
        // icon after the reload.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SeasonEventBuyYear_9", DateTime.Now.Year);
        Program.LoadScene("lobby", 0);
        GameLoop.Frame();
        Assert.False(Find<SceneLobby>().ObjSeasonEventLobbyIcon.activeSelf);
    }

    [Fact]
    public void CouponLabelShowsTheCountButWaitsForTheCouponEffect()
    {
        var label = Find<UpdateCoupon>().GetComponent<Text>();
        Player.Coupon = 1234;
        GameLoop.Frame();
        Assert.Equal("1,234", label.text);

        // While the coupon reward effect plays, the label keeps the old count of 1,234; 1.1
        // seconds of frames let the effect end, and the label then catches up to 1,300.
        MonoSingleton<UIOverlayEffectManager>.Instance.ShowGetRewardEffect(ServerItemIndex.Coupon);
        Player.Coupon = 1300;
        GameLoop.Frame();
        Assert.Equal("1,234", label.text);

        GameLoop.Run(1.1f);
        Assert.Equal("1,300", label.text);
    }

    [Fact]
    public void SeasonPackOptionParsesItsFields()
    {
        // The fields are an enabled flag, a package index, and a start and end as month-day. A
        // start of 12-20 after an end of 01-05 puts the start in the previous year, and the end
        // becomes January 6, the day after the stored end.
        var data = new SeasonEventPackData("1,9,12-20,01-05");
        Assert.True(data.enabled);
        Assert.Equal(9, data.packageIndex);
        Assert.Equal(new DateTime(data.endDate.Year - 1, 12, 20), data.startDate);
        Assert.Equal(new DateTime(data.endDate.Year, 1, 6), data.endDate);

        // A range that crossed New Year and runs through today holds today.
        var today = DateTime.Today;
        // As above, the end moves to the day after today, so the current time lies inside the
        // range.
        var running = new SeasonEventPackData($"1,9,{today.AddDays(2):MM-dd},{today:MM-dd}");
        Assert.InRange(DateTime.Now, running.startDate, running.endDate);

        // A non-numeric first field disables the option without throwing, while fewer than four
        // fields throws on indexing.
        Assert.False(new SeasonEventPackData("x,y,01-01,01-31").enabled);
        Assert.Throws<IndexOutOfRangeException>(() => new SeasonEventPackData("1,9"));
    }
}
