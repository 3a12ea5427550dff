/*
 * Drives the consent popups through the World fixture. A COPPA yes or no is checked on the
 * player's data, on the ads service and on the server's login reply, and the GDPR notice is
 * checked through the analytics events and the opened link it logs.
 */
using UnityEngine.Advertisements;
using Xunit;

public class ConsentTests : World
{
    [Theory]
    [InlineData(true, 2)]
    [InlineData(false, 1)]
    public void CoppaAnswerIsStoredSentAndStartsAds(bool yes, int status)
    {
        var popup = Open<PopupCoppa>(PopupType.PopupCoppa);
        if (yes) popup.OnClickYes(); else popup.OnClickNo();

        Assert.Equal(status, Player.userExtraInfo.coppa_status);
        Assert.True(Advertisement.isInitialized);
        Assert.False(popup);
        // Frames run until a fresh login reply holds the same status, which shows the answer
        // reached the server and was not only kept locally.
        RunUntil(() => Relogin().user_extra_info.coppa_status == status);
    }

    [Fact]
    public void GdprNoticeSendsEventsOnOpenAndCloseAndOpensThePolicy()
    {
        var popup = Open<PopupNoticeGDPR>(PopupType.PopupNoticeGDPR);
        Assert.Contains(log, l => l.Contains("MISCGDPRPopup") && l.Contains("closed=False"));

        popup.OnPressShowDetails();
        Assert.Contains(log, l => l.Contains("http://policy.example/pp.html"));

        popup.OnEventClose();
        Assert.Contains(log, l => l.Contains("MISCGDPRPopup") && l.Contains("closed=True"));
    }
}
