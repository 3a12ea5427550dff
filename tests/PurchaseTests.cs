using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests : World
{
    /// <summary>
    /// Runs the press, then runs frames until the loading overlay hides, which marks the store and
    /// server round trip as finished; the extra frame lets the popup react to the answer before the
    /// asserts run.
    /// </summary>
    void Buy(Action press)
    {
        press();
        RunUntil(() => !MonoSingleton<UIManager>.Instance.ObjLoading.activeSelf);
        GameLoop.Frame();
    }

    [Fact]
    public void RemoveAdOfferIsUnpaidByTheStore()
    {
        var popup = Open<PopupRemoveAd>(PopupType.PopupAdRemove);
        Assert.Equal("$2.99", popup.textRatedPrice.text);
        Assert.StartsWith("Remove ads", popup.textDesc.text);
        Assert.True(popup.characterImagObj[0].activeSelf);

        Buy(popup.OnPressPackagePurchaseButton);
        Assert.Equal(PopupType.PopupInAppPurchaseFailed, Popups.CurrentPopupType);
        // Tests treat 100 coins as the starting balance, so an unchanged 100 means nothing was
        // granted.
        Assert.Equal(100, Player.Coin);
        // Relogin reads the record the server stored, so a zero pay count shows the server logged
        // no payment.
        Assert.Equal(0, Relogin().myinfo.pay_cnt);
    }

    [Fact]
    public void RemoveAdOfferFollowsTheOpenCount()
    {
        // The open count picks which character image shows: 3 gives index 1, and 6 gives index 2
        // and also raises the price to $4.99.
        PlayerPrefs.SetInt("REMOVE_AD_POPUP_OPEN_COUNT", 3);
        Assert.True(Open<PopupRemoveAd>(PopupType.PopupAdRemove).characterImagObj[1].activeSelf);
        PlayerPrefs.SetInt("REMOVE_AD_POPUP_OPEN_COUNT", 6);
        var popup = Open<PopupRemoveAd>(PopupType.PopupAdRemove);
        Assert.True(popup.characterImagObj[2].activeSelf);
        Assert.Equal("$4.99", popup.textRatedPrice.text);
    }

    [Fact]
    public void PaidRemoveAdIsGrantedByTheServer()
    {
        StoreStandIn.AnswerPaid = true;
        var popup = Open<PopupRemoveAd>(PopupType.PopupAdRemove);
        var package = MonoSingleton<ServerDataTable>.Instance.GetPackageData(14);
        // The expected coin gain is the sum of the package items with r_idx 1; for example, items
        // of 500 and 200 add 700 to the starting 100.
        var coins = package.list.Where(i => i.r_idx == 1).Sum(i => i.r_cnt);

        Buy(popup.OnPressPackagePurchaseButton);
        Assert.Equal(100 + coins, Player.Coin);
        Assert.Equal(1, Player.myInfo.pay_cnt);
        Assert.NotNull(MonoSingleton<ContentsEventManager>.Instance.cohortSaleInfo);
        Assert.Contains(log, l => l.Contains("FirstTimePurchase"));
        // A destroyed Unity object compares as false, so this checks that the popup closed itself
        // after the grant.
        Assert.False(popup);
        var rewards = Find<PopupRewardItems>();
        Assert.Equal("x" + package.list[0].r_cnt, rewards.textRewardCounts[0].text);
    }

    [Fact]
    public void PaidButUnreachableServerOpensTheErrorPopupAndGrantsNothing()
    {
        StoreStandIn.AnswerPaid = true;
        var popup = Open<PopupShopLifeUnlimited>(PopupType.PopupShopLifeUnlimited);
        // Stopping the server after the popup opens makes the paid purchase's grant request fail,
        // which must end in the error popup with coins unchanged.
        server.Dispose();
        Buy(popup.OnPressPackagePurchaseButton);
        Assert.Equal(PopupType.PopupCommonInfo, Popups.CurrentPopupType);
        Assert.Equal("Purchase error", Find<PopupCommonInfo>().textMessage.text);
        Assert.Equal(100, Player.Coin);
    }

    [Fact]
    public void BoosterPackFollowsPayerAndFailCount()
    {
        var popup = Open<PopupBoosterPackEnhanced>(PopupType.PopupBoosterPackEnhanced);
        var package = MonoSingleton<ServerDataTable>.Instance.GetPackageData(21);
        Assert.Equal("$0.99", popup.textRatedPrice.text);
        Assert.Equal(package.rate + "%", popup.textDiscount.text);
        for (var i = 0; i < package.list.Length; i++)
        {
            var item = package.list[i];
            // Items with r_idx 15 show whole hours from seconds by integer division, so 7200 gives
            // 2h and 5400 gives 1h; other items show x and the count.
            Assert.Equal(item.r_idx == 15 ? item.r_cnt / 3600 + "h" : "x" + item.r_cnt, popup.textRewardCount[i].text);
        }

        // For a payer, the fail count picks the price: 6 gives $2.99 and 5 gives $0.99.
        Player.myInfo.pay_cnt = 1;
        PlayerDataManager.sequenceFailCount = 6;
        Assert.Equal("$2.99", Open<PopupBoosterPackEnhanced>(PopupType.PopupBoosterPackEnhanced).textRatedPrice.text);
        PlayerDataManager.sequenceFailCount = 5;
        popup = Open<PopupBoosterPackEnhanced>(PopupType.PopupBoosterPackEnhanced);
        Assert.Equal("$0.99", popup.textRatedPrice.text);

        Buy(popup.OnPressPackagePurchaseButton);
        Assert.Equal(PopupType.PopupInAppPurchaseFailed, Popups.CurrentPopupType);
    }

    [Fact]
    public void LifePackShowsPriceAndMinutesAndOpensTheLifePopupOnClose()
    {
        var popup = Open<PopupShopLifeUnlimited>(PopupType.PopupShopLifeUnlimited);
        Assert.Equal("$1.99", popup.textRatedPrice.text);
        Assert.Equal("30m", popup.textTime.text);

        Buy(popup.OnPressPackagePurchaseButton);
        Assert.Equal(PopupType.PopupInAppPurchaseFailed, Popups.CurrentPopupType);

        // Find returns the newest popup, here the failure popup. Closing it and then the pack
        // leaves no popup, and the life popup opens after 0.6 seconds.
        Find<Popup>().OnEventClose();
        popup.OnEventClose();
        Assert.Equal(PopupType.None, Popups.CurrentPopupType);
        GameLoop.Run(0.6f);
        Assert.Equal(PopupType.PopupLife, Popups.CurrentPopupType);
    }

    [Fact]
    public void SeasonPackShowsTheEventAndIsUnpaidByTheStore()
    {
        var popup = Open<PopupSeasonEventPack>(PopupType.PopupSeasonEventPack);
        Assert.Equal("Black Friday Event Pack", popup.TextTitle.text);
        Assert.Same(MonoSingleton<UIManager>.Instance.spriteSeasonEventCharacters[1], popup.ImageSeasonEventCharacter.sprite);
        Assert.Equal("$4.99", popup.textRatedPrice.text);
        Assert.StartsWith("Time Left : ", popup.TextRemainTime.text);
        Assert.Same(MonoSingleton<UIManager>.Instance.SpriteRewardCoupons,
            popup.spriteRewards.First(s => s.gameObject.activeSelf && s.sprite.name.Contains("Coupon")).sprite);

        Buy(popup.OnPressButtonBuy);
        Assert.Equal(PopupType.PopupInAppPurchaseFailed, Popups.CurrentPopupType);
    }

    [Fact]
    public void PaidSeasonPackAddsCouponsPlaysTheEffectAndCloses()
    {
        StoreStandIn.AnswerPaid = true;
        var popup = Open<PopupSeasonEventPack>(PopupType.PopupSeasonEventPack);
        // The expected coupons are the sum of package 9's items with r_idx 16, since the player
        // starts with none.
        var coupons = MonoSingleton<ServerDataTable>.Instance.GetPackageData(9).list.Where(i => i.r_idx == 16).Sum(i => i.r_cnt);

        Buy(popup.OnPressButtonBuy);
        Assert.Equal(coupons, Player.Coupon);
        Assert.True(MonoSingleton<UIManager>.Instance.isWaitingToUpdateForCouponEffect);
        Assert.False(Find<SceneLobby>().ObjSeasonEventLobbyIcon.activeSelf);
        Assert.Contains(log, l => l.Contains("PurchaseFunnelConversionRate") && l.Contains("Purchased"));
        GameLoop.Run(1.1f);
        Assert.False(popup);
    }

    [Fact]
    public void ServerRefusesAGrantWithoutAStoreReceipt()
    {
        var popup = Open<PopupSeasonEventPack>(PopupType.PopupSeasonEventPack);
        // Calling the success handler directly skips the store, so no receipt reaches the server;
        // it answers with the common info popup and grants nothing.
        popup.OnPurchaseSuccess();
        RunUntil(() => Popups.CurrentPopupType == PopupType.PopupCommonInfo);
        Assert.Equal(0, Player.Coupon);
        Assert.Equal(0, Relogin().myinfo.pay_cnt);
    }

    [Fact]
    public void SeasonPackClosesAtOnceWithoutARunningEvent()
    {
        // Sets event 1's end time so no event is running, and the pack closes on open without
        // logging a funnel event.
        MonoSingleton<ServerDataTable>.Instance.m_dicTableEvent[1].event_info.end_time = 1600000000;
        var popup = Open<PopupSeasonEventPack>(PopupType.PopupSeasonEventPack);
        Assert.False(popup);
        Assert.DoesNotContain(log, l => l.Contains("PurchaseFunnelConversionRate"));
    }

    [Fact]
    public void SeasonPackReplaysTheEffectOnE()
    {
        var popup = Open<PopupSeasonEventPack>(PopupType.PopupSeasonEventPack);
        // The E key replays the coin effect, logged as +100, and the pack has closed after 1.1
        // seconds.
        GameLoop.PressKey(KeyCode.E);
        GameLoop.Frame();
        Assert.Contains("Coin effect +100", log);
        GameLoop.Run(1.1f);
        Assert.False(popup);
    }
}
