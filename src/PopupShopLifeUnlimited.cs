/*
 * Sells one unlimited-life package chosen by PlayerDataManager.lifePackIdx. Start maps that index
 * to a store order index and analytics categories, then shows the package's dollar price and its
 * duration. If IAPManager has the product, the store's localized price replaces the dollar price.
 * A button press starts the store purchase. On success the receipt is sent to the server, and
 * WaitNetworkPurchasePackage applies the returned coins and player info, sends analytics, grants
 * the items and swaps this popup for the reward popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
public class PopupShopLifeUnlimited : Popup
{
    public Text textRatedPrice;
    public Text textTime;

    /// <summary>
    /// A PackageType value; it is used to look up package data and is sent as lid.
    /// </summary>
    private int packageIndex;
    /// <summary>
    /// Stays -1 unless SetPackageData matches one of the four unlimited-life values, and is passed
    /// to GetProduct and BuyProduct as it is.
    /// </summary>
    private int packageOrderIndex = -1;
    private PurchaseEventArgs purchaseEvent;
    /// <summary>
    /// Both defaults are overwritten by SetPackageData on a match; the default case changes only
    /// itemEarnedBy.
    /// </summary>
    private AppEventManager.PurchaseTypeOfPopup purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Pack;
    private AppEventManager.ItemEarnedBy itemEarnedBy = AppEventManager.ItemEarnedBy.Unlimited_Life_Pack;
    public override void Start()
    {
        base.Start();
        packageIndex = MonoSingleton<PlayerDataManager>.Instance.lifePackIdx;
        SetPackageData(packageIndex);
        PacketDataSpecPackage package = MonoSingleton<ServerDataTable>.Instance.GetPackageData(packageIndex);
        // With no package data, Start returns and the texts keep their prefab values.
        if (package == null) return;

        // This dollar price is a fallback, replaced below when the store product is found.
        textRatedPrice.text = "US $ " + package.price;

        Product p = MonoSingleton<IAPManager>.Instance.GetProduct(packageOrderIndex);
        if (p != null)
        {
            textRatedPrice.text = MonoSingleton<IAPManager>.Instance.GetPrettyLocalizedPriceString(p.metadata.localizedPriceString);
        }

        // The first item's r_cnt is divided by 60 with integer division, so 1800 shows "30m". This
        // assumes the list has at least one entry.
        textTime.text = package.list[0].r_cnt / 60 + "m";
    }
    
    private void SetPackageData(int packageIndex)
    {
        switch (packageIndex)
        {
            // All four cases set the same categories and differ only in order index: 15m gives 35,
            // 30m gives 36, 60m gives 37 and 120m gives 38.
            case (int)PackageType.UnlimitedLife15m:
                purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Package;
                itemEarnedBy = AppEventManager.ItemEarnedBy.Unlimited_Life_Pack;
                packageOrderIndex = 35;
                break;
            case (int)PackageType.UnlimitedLife30m:
                itemEarnedBy = AppEventManager.ItemEarnedBy.Unlimited_Life_Pack;
                purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Package;
                packageOrderIndex = 36;
                break;
            case (int)PackageType.UnlimitedLife60m:
                itemEarnedBy = AppEventManager.ItemEarnedBy.Unlimited_Life_Pack;
                purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Package;
                packageOrderIndex = 37;
                break;
            case (int)PackageType.UnlimitedLife120m:
                itemEarnedBy = AppEventManager.ItemEarnedBy.Unlimited_Life_Pack;
                purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.Unlimited_Life_Package;
                packageOrderIndex = 38;
                break;
            default:
                itemEarnedBy = AppEventManager.ItemEarnedBy.Other_Reward;
                break;
        }
    }
    
    public void OnPressPackagePurchaseButton()
    {
        // A true result means the purchase started, so loading stays up until
        // WaitNetworkPurchasePackage or OnPackagePurchaseFailed hides it.
        if (MonoSingleton<IAPManager>.Instance.BuyProduct(packageOrderIndex, OnPackagePurchaseSuccess, OnPackagePurchaseFailed))
            MonoSingleton<UIManager>.Instance.ShowLoading();
        else
            MonoSingleton<UIManager>.Instance.HideLoading();
    }
    
    public void OnPackagePurchaseSuccess(PurchaseEventArgs e = null)
    {
        purchaseEvent = e;

        ReqPacketControlBuyPackage reqPacket = new ReqPacketControlBuyPackage();
        // The store receipt is copied into the request, then lid names the package for the server.
        IAPManager.ConvertUnityIAPReceiptToDorteriaServerReceiptData(purchaseEvent, reqPacket);
        reqPacket.lid = packageIndex;

        NetRequestControl.RequestBuyPackage(reqPacket, WaitNetworkPurchasePackage);
    }
    
    public void WaitNetworkPurchasePackage(ResPacketControlBuyPackage res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();
        // Any missing part of the response counts as failure: the coin layer turns off, a generic
        // error popup opens, and nothing is granted.
        if (res == null || res.IsError()
        || res.m_BUY_PACKAGE == null || res.m_BUY_PACKAGE.myinfo == null || res.m_BUY_PACKAGE.cs == null)
        {
            MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);
            MonoSingleton<PopupManager>.Instance.OpenCommonPopup(PopupType.PopupCommonInfo, "Error", "Purchase error");
            return;
        }

        // Read before SetCoin, so rewardCoin is the gain: a balance of 100 becoming 600
        // gives 500.
        int beforeCoin = MonoSingleton<PlayerDataManager>.Instance.Coin;

        MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_BUY_PACKAGE.myinfo.coin);

        int rewardCoin = MonoSingleton<PlayerDataManager>.Instance.Coin - beforeCoin;
        // The game id comes from MapData.main only in the Game scene; elsewhere it is -1.
        int gid = MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Game ? MapData.main.gid : -1;
        // 유료 재화 획득 이벤트 전송
        MonoSingleton<AppEventManager>.Instance.SendAppEventCoinPurchased(gid, beforeCoin, rewardCoin, 0, GetPackagePriceDollar());
        // 재화 소비 (purchase) 이벤트 전송
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchased(gid, beforeCoin, rewardCoin, 0, GetPackagePriceDollar());

        // 재화 획득 이벤트 전송
        MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(gid, beforeCoin, rewardCoin,
            MonoSingleton<PlayerDataManager>.Instance.Coin, itemEarnedBy);

        // Read before myInfo is replaced below, so 0 means the stored info had no payments before
        // this purchase.
        if (MonoSingleton<PlayerDataManager>.Instance.myInfo.pay_cnt == 0)
        {
            MonoSingleton<AppEventManager>.Instance.SendAppEventFirstTimePurchase(gid, beforeCoin, rewardCoin, 0,
                GetPackagePriceDollar(), packageOrderIndex);
        }

        // The final argument is the whole seconds since PurchaseFunnelStepElapsedTime, truncated
        // by the int cast.
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelConfirmed(purchaseTypeOfPopup, beforeCoin
            , 0, GetPackagePriceDollar(),
            (int)(System.DateTime.Now - AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime).TotalSeconds);

        MonoSingleton<PlayerDataManager>.Instance.myInfo = res.m_BUY_PACKAGE.myinfo;
        // Checked on the new info: a count of exactly 1 means this was the first payment, and it
        // stores the cohort sale info.
        if (res.m_BUY_PACKAGE.myinfo.pay_cnt == 1)
        {
            MonoSingleton<ContentsEventManager>.Instance.SetCohortSaleInfo(res.m_BUY_PACKAGE.cs);
        }


        RewardItemData[] rewardInfos = new RewardItemData[res.m_BUY_PACKAGE.item.Length];
        for (int i = 0; i < rewardInfos.Length; i++)
        {
            rewardInfos[i] = new RewardItemData();
            rewardInfos[i].item_index = (ServerItemIndex)res.m_BUY_PACKAGE.item[i].r_idx;
            rewardInfos[i].value = res.m_BUY_PACKAGE.item[i].r_cnt;
            // Every item is granted with Unlimited_Life_Pack as its source, whatever itemEarnedBy
            // holds.
            MonoSingleton<PlayerDataManager>.Instance.RewardServerItem(rewardInfos[i].item_index, rewardInfos[i].value, AppEventManager.ItemEarnedBy.Unlimited_Life_Pack);
        }
        // Closes through the base only, skipping the DelayOpenLifePopup that OnEventClose adds,
        // before the reward popup opens.
        OnEnventCloseOnly();
        if (rewardInfos.Length > 0)
        {
            PopupRewardItems popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRewardItems) as PopupRewardItems;
            if (popup)
                popup.SetData(rewardInfos);
        }
    }

    public void OnPackagePurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();
        // A user cancel closes the loading silently; any other reason opens the failure popup.
        if (reason != PurchaseFailureReason.UserCancelled)
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInAppPurchaseFailed);
    }

    /// <summary>
    /// Package price in dollars for analytics, or 0 when no package data exists.
    /// </summary>
    private float GetPackagePriceDollar()
    {
        PacketDataSpecPackage package = MonoSingleton<ServerDataTable>.Instance.GetPackageData(packageIndex);
        if (package == null) return 0;
        return package.price;
    }

    public void OnEnventCloseOnly()
    {
        base.OnEventClose();
    }

    public override void OnEventClose()
    {
        base.OnEventClose();
        // A normal close also asks UIManager to open the life popup after a delay.
        MonoSingleton<UIManager>.Instance.DelayOpenLifePopup();
    }
}
