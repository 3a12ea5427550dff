/*
 * Tests the spin popup and the event shop with player data that the constructor sets to 500
 * coupons and 60 coins. Each test opens a popup and drives it by its handlers, keys or GameLoop
 * time. It then checks the UI, the balances, the logged analytics events and the current popup.
 * Server results are awaited with RunUntil and compared with a fresh login reply.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class EventTests : World
{
    public EventTests() : base(data => { data["player"]["user_coupon"] = 500; data["player"]["coin"] = 60; })
    {
    }

    [Fact]
    public void SpinPopupShowsSlotsFreeButtonAndTheFirstTutorialOnce()
    {
        var popup = Open<PopupEventSpin>(PopupType.PopupEventSpin);
        var amounts = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData().event_info.spin_info.Select(s => s.amount).ToArray();
        for (var i = 0; i < 8; i++)
        {
            var text = popup.TextRewardItemValues[i].text;
            var a = amounts[i];
            // Amounts of 90 or more, exactly 89, and 70 to 88 each get their own color tag, and
            // others are plain, so 75 must read "<color=#ff9373>x 75</color>" and 12 just "x 12".
            Assert.Equal(a >= 90 ? "<color=#ffe400>x " + a + "</color>" : a >= 89 ? "<color=#e5e5e5>x " + a + "</color>"
                : a >= 70 ? "<color=#ff9373>x " + a + "</color>" : "x " + a, text);
            // The sprite grade uses other cut-offs: 90 and up is 3, 70 to 89 is 2, 20 to 69 is 1,
            // and below that is 0, so 89 takes grade 2 despite its own color.
            var grade = a >= 90 ? 3 : a >= 70 ? 2 : a >= 20 ? 1 : 0;
            Assert.Same(MonoSingleton<UIManager>.Instance.spriteBlackFridayCoupons[grade], popup.ImageRewardItems[i].sprite);
        }
        Assert.True(popup.freeSpinButton.activeSelf);
        Assert.False(popup.coinSpinButton.activeSelf);
        // Hours have no fixed width, followed by two-digit minutes and seconds, such as 47:05:09.
        Assert.Matches(@"^\d+:\d\d:\d\d$", popup.TextRemainTime.text);

        var blocker = MonoSingleton<UIManager>.Instance.tutorialBlockerEvent;
        // 0.4 seconds of frames let the first-time tutorial blocker appear, and showing it stores
        // 1 under the tutorial key, which keeps it hidden on the reopening below.
        GameLoop.Run(0.4f);
        Assert.True(blocker.ObjBlockerEventSpin.activeSelf);
        Assert.Equal(1, ObscuredPrefs.GetInt(PopupEventSpin.EVENT_SPIN_FIRST_TUTORIAL));
        blocker.OnTapBlocker();

        popup.OnEnventCloseOnly();
        Open<PopupEventSpin>(PopupType.PopupEventSpin);
        GameLoop.Run(0.4f);
        Assert.False(blocker.ObjBlockerEventSpin.activeSelf);
    }

    [Fact]
    public void LastFreeSpinGrantsCouponsThroughTheServerAndOpensTheShop()
    {
        var popup = Open<PopupEventSpin>(PopupType.PopupEventSpin);
        GameLoop.Run(0.4f);
        popup.OnPressSpin();
        RunUntil(() => Find<PopupRewardItems>());

        var login = Relogin();
        Assert.Equal(login.user_coupon, Player.Coupon);
        // The count shows the gain over the starting 500: a login total of 590 must read "x90".
        Assert.Equal("x" + (login.user_coupon - 500), Find<PopupRewardItems>().textRewardCounts[0].text);
        Assert.Equal(0, MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData().event_info.free_coin);
        Assert.Contains(log, l => l.Contains("BlackFridaySpinResult"));

        // Escape closes the reward popup, and after one frame the event shop is current.
        GameLoop.PressKey(KeyCode.Escape);
        GameLoop.Frame();
        Assert.Equal(PopupType.PopupShopEvent, Popups.CurrentPopupType);
    }

    [Fact]
    public void PaidSpinWithTooFewCoinsOpensTheSeasonPack()
    {
        // With no free spins and 2 coins, the paid button shows, and the press opens the season
        // pack instead of spinning.
        MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData().event_info.free_coin = 0;
        Player.SetCoin(2);
        var popup = Open<PopupEventSpin>(PopupType.PopupEventSpin);
        Assert.True(popup.coinSpinButton.activeSelf);

        popup.OnPressSpin();
        Assert.Equal(PopupType.PopupSeasonEventPack, Popups.CurrentPopupType);
    }

    [Fact]
    public void SpinWithoutServerOpensConnectionLost()
    {
        var popup = Open<PopupEventSpin>(PopupType.PopupEventSpin);
        // Disposing the test server makes the spin request fail, so the coupons stay at 500 and
        // the looping wheel sound stops.
        server.Dispose();
        popup.OnPressSpin();
        RunUntil(() => Popups.CurrentPopupType == PopupType.PopupConnectionLost);
        Assert.Equal(500, Player.Coupon);
        var wheelSound = Find<AudioSource>();
        Assert.Equal("SR_Lobby_wheel_loop", wheelSound.clip.name);
        Assert.False(wheelSound.isPlaying);
    }

    [Fact]
    public void SpinClosesWhenTheEventEndsAndQueuesThePackOnClose()
    {
        var popup = Open<PopupEventSpin>(PopupType.PopupEventSpin);
        popup.OnEventClose();
        GameLoop.Run(0.6f);
        Assert.Equal(PopupType.PopupSeasonEventPack, Popups.CurrentPopupType);
        Find<Popup>().OnEventClose();

        // end_time is in Unix seconds, so the event ends one second from now; the open spin then
        // closes itself and the lobby spin icon goes too.
        MonoSingleton<ServerDataTable>.Instance.m_dicTableEvent[1].event_info.end_time = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1;
        popup = Open<PopupEventSpin>(PopupType.PopupEventSpin);
        RunUntil(() => !popup, 3);
        Assert.False(popup);
        Assert.False(Find<LobbyIconEventSpin>());
    }

    [Fact]
    public void RKeySpinsTheWheelLocally()
    {
        var popup = Open<PopupEventSpin>(PopupType.PopupEventSpin);
        GameLoop.PressKey(KeyCode.R);
        GameLoop.Run(1f);
        Assert.NotEqual(0f, popup.rouletteBody.transform.localEulerAngles.z);
        // R turns the wheel with no server call, so no spin-start event is logged.
        Assert.DoesNotContain(log, l => l.Contains("BlackFridaySpinStart"));
    }

    [Fact]
    public void ShopShowsSlotsByTierAndTradesThroughTheServer()
    {
        var shop = Open<PopupShopEvent>(PopupType.PopupShopEvent);
        var store = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData().event_info.store_info;
        Assert.True(shop.listNonPayerButtonObj[0].activeSelf);
        Assert.False(shop.listPayerButtonObj[0].activeSelf);
        Assert.Equal(store[1].price_coin.ToString(), shop.listNonPayerGoldPriceText[1].text);
        Assert.Equal(store[1].price_coupon.ToString(), shop.listNonPayerCouponPriceText[1].text);

        // Slot 1 takes both its coupon price and its coin price, starting from 500 coupons and 60
        // coins.
        shop.OnPressPurchaseButton(1);
        RunUntil(() => Find<PopupRewardItems>());
        Assert.Equal(500 - store[1].price_coupon, Player.Coupon);
        Assert.Equal(60 - store[1].price_coin, Player.Coin);
        Assert.Contains(log, l => l.Contains("BlackFridayShop"));
    }

    [Fact]
    public void ShopOpensTheSeasonPackWhenShortAndKeepsStateOnAnErrorReply()
    {
        var shop = Open<PopupShopEvent>(PopupType.PopupShopEvent);
        Player.Coupon = 5;
        shop.OnPressPurchaseButton(0);
        Assert.Equal(PopupType.PopupSeasonEventPack, Popups.CurrentPopupType);
        // Five coupons are too few for slot 0, so the season pack opens while the shop stays
        // active under it.
        Assert.True(shop.gameObject.activeSelf);
        Find<PopupSeasonEventPack>().OnEventClose();

        Player.Coupon = 500;
        Player.SetCoin(1000);
        // With funds raised, slot 4 gets an error reply. Once the loading overlay hides, the
        // unchanged balances and the missing reward popup show that nothing was applied.
        shop.OnPressPurchaseButton(4);
        RunUntil(() => !MonoSingleton<UIManager>.Instance.ObjLoading.activeSelf);
        Assert.Equal(500, Player.Coupon);
        Assert.Equal(1000, Player.Coin);
        Assert.Null(Find<PopupRewardItems>());
    }
}
