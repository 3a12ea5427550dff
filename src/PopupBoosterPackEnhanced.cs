/*
 * Popup offering a pre-booster item pack whose package depends on payer status and the consecutive
 * fail count. Start picks the server package index, maps it through SetPackageData to a store
 * product index and analytics tags, then fills the reward slots and price from the server package
 * table, preferring the store's localized price. The purchase button asks IAPManager to buy; on
 * success the receipt goes to the server, and WaitNetworkPurchasePackage applies the returned
 * coins, player info and items, sends analytics, closes the popup and shows the rewards.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PopupBoosterPackEnhanced : Popup
{
    AppEventManager.PurchaseTypeOfPopup purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.PreBooster_Item_Pack;
    AppEventManager.ItemEarnedBy itemEarnedBy = AppEventManager.ItemEarnedBy.PreBooster_Item_Pack;

    public Text textRatedPrice;
    public Text textDiscount;

    /// <summary>
    /// Reward slots are filled in the order of the package list.
    /// </summary>
    public Image[] spriteRewards = new Image[3];
    public Text[] textRewardCount = new Text[3];

    /// <summary>
    /// Server package id chosen in Start; it is also sent as lid in the purchase request and used
    /// to look up the dollar price.
    /// </summary>
    int packageIndex;

    /// <summary>
    /// Store product index for IAPManager; it stays -1 when SetPackageData reaches its default
    /// case.
    /// </summary>
    int packageOrderIndex = -1;

    PurchaseEventArgs purchaseEvent = null;

    /// <summary>
    /// Non-payers get the 3-move pack for any fail count. Payers get 4, 5, 6 or 7 moves at exactly
    /// 4, 6, 8 or 10 fails, e.g. 8 fails gives PreBooster6Move, and the 3-move pack for any other
    /// count such as 5.
    /// </summary>
    int GetEnhancedBoosterPackageIndex()
    {
        int index = (int)PackageType.PreBooster3Move;

        if (!MonoSingleton<PlayerDataManager>.Instance.IsPayUser())
        {
            if (PlayerDataManager.sequenceFailCount == 3)
            {
                index = (int)PackageType.PreBooster3Move;
            }
        }
        else
        {
            if (PlayerDataManager.sequenceFailCount == 10)
            {
                index = (int)PackageType.PreBooster7Move;
            }
            else if (PlayerDataManager.sequenceFailCount == 8)
            {
                index = (int)PackageType.PreBooster6Move;
            }
            else if (PlayerDataManager.sequenceFailCount == 6)
            {
                index = (int)PackageType.PreBooster5Move;
            }
            else if (PlayerDataManager.sequenceFailCount == 4)
            {
                index = (int)PackageType.PreBooster4Move;
            }
        }

        return index;
    }

    public override void Start()
    {
        base.Start();

        // SetPackageData must run before the product lookup below, which reads packageOrderIndex.
        packageIndex = GetEnhancedBoosterPackageIndex();
        SetPackageData(packageIndex);

        PacketDataSpecPackage packageData = MonoSingleton<ServerDataTable>.Instance.GetPackageData(packageIndex);

        // Without package data the reward and price texts keep their prefab values.
        if (packageData == null)
            return;

        // Rewards are filled only when the list has one to three entries; otherwise the slots stay
        // as they are while the price is still set.
        if (packageData.list.Length > 0 && packageData.list.Length <= 3)
        {
            for (int i = 0; i < packageData.list.Length; i++)
            {
                if (packageData.list[i].r_idx == (int)ServerItemIndex.RENEWABLE_BOOSTER)
                {
                    // The count is divided by 3600 and shown with an h suffix, e.g. 7200 shows 2h.
                    textRewardCount[i].text = packageData.list[i].r_cnt / 3600 + "h";
                }
                else
                {
                    textRewardCount[i].text = "x" + packageData.list[i].r_cnt;
                }

                spriteRewards[i].sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)packageData.list[i].r_idx);
            }
        }

        // The table price and discount are set first; the store's localized price replaces the
        // price text when the product is found.
        textRatedPrice.text = "$" + packageData.price;
        textDiscount.text = packageData.rate + "%";

        var item = MonoSingleton<IAPManager>.Instance.GetProduct(packageOrderIndex);

        if (item != null)
        {
            textRatedPrice.text = MonoSingleton<IAPManager>.Instance.GetPrettyLocalizedPriceString(item.metadata.localizedPriceString);
        }
    }

    void SetPackageData(int packageIndex)
	{
        // Every pack case sets the same analytics tags and differs only in store product; an
        // unknown index changes only the earned-by tag and leaves the product index at -1.
        switch (packageIndex)
        {
            case (int)PackageType.PreBooster3Move:
                {
                    purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.PreBooster_Item_Pack;
                    itemEarnedBy = AppEventManager.ItemEarnedBy.PreBooster_Item_Pack;
                    packageOrderIndex = (int)Define_PackIndex.INDEX_BOOSTERITEM_BUNDLE_NON_PAYER;
                }
                break;
            case (int)PackageType.PreBooster4Move:
                {
                    purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.PreBooster_Item_Pack;
                    itemEarnedBy = AppEventManager.ItemEarnedBy.PreBooster_Item_Pack;
                    packageOrderIndex = (int)Define_PackIndex.INDEX_BOOSTERITEM_BUNDLE_PAYER_2;
                }
                break;
            case (int)PackageType.PreBooster5Move:
                {
                    purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.PreBooster_Item_Pack;
                    itemEarnedBy = AppEventManager.ItemEarnedBy.PreBooster_Item_Pack;
                    packageOrderIndex = (int)Define_PackIndex.INDEX_BOOSTERITEM_BUNDLE_PAYER_3;
                }
                break;
            case (int)PackageType.PreBooster6Move:
                {
                    purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.PreBooster_Item_Pack;
                    itemEarnedBy = AppEventManager.ItemEarnedBy.PreBooster_Item_Pack;
                    packageOrderIndex = (int)Define_PackIndex.INDEX_BOOSTERITEM_BUNDLE_PAYER_4;
                }
                break;
            case (int)PackageType.PreBooster7Move:
                {
                    purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.PreBooster_Item_Pack;
                    itemEarnedBy = AppEventManager.ItemEarnedBy.PreBooster_Item_Pack;
                    packageOrderIndex = (int)Define_PackIndex.INDEX_BOOSTERITEM_BUNDLE_PAYER_5;
                }
                break;
            default:
                {
                    itemEarnedBy = AppEventManager.ItemEarnedBy.Other_Reward;
                }
                break;
        }
    }

    public void OnPressPackagePurchaseButton()
    {
        // BuyProduct reports whether billing was requested; the loading overlay then stays until
        // the server reply or the failure callback hides it.
        bool isReqBilling = MonoSingleton<IAPManager>.Instance.BuyProduct(packageOrderIndex, OnPackagePurchaseSuccess, OnPackagePurchaseFailed);

		if (isReqBilling)
        {
			MonoSingleton<UIManager>.Instance.ShowLoading();
        }
        else
        {
			MonoSingleton<UIManager>.Instance.HideLoading();
        }
    }

	public void OnPackagePurchaseSuccess(PurchaseEventArgs e = null)
    {
        purchaseEvent = e;

        // The store receipt is converted into the server request and tagged with the server
        // package id; the reply arrives in WaitNetworkPurchasePackage.
        ReqPacketControlBuyPackage reqData = new ReqPacketControlBuyPackage();
        IAPManager.ConvertUnityIAPReceiptToDorteriaServerReceiptData(purchaseEvent, reqData);
        reqData.lid = packageIndex;

        NetRequestControl.RequestBuyPackage(reqData, WaitNetworkPurchasePackage);
    }

    public void WaitNetworkPurchasePackage(ResPacketControlBuyPackage res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();

        // Any missing part of the reply counts as failure: the coin menu layer is turned off and
        // an error popup opens, with no coins or items applied.
        if (res == null || res.IsError() || res.m_BUY_PACKAGE == null || res.m_BUY_PACKAGE.myinfo == null || res.m_BUY_PACKAGE.cs == null)
        {
            MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);
            MonoSingleton<PopupManager>.Instance.OpenCommonPopup(
                PopupType.PopupCommonInfo,
                "Error",
                "Purchase error");
            return;
        }

        // Coin gain is measured across SetCoin, e.g. 100 before and 350 from the server gives 250
        // for the events below.
        int coinBefore = MonoSingleton<PlayerDataManager>.Instance.Coin;

        MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_BUY_PACKAGE.myinfo.coin);

        int coinIncrese = MonoSingleton<PlayerDataManager>.Instance.Coin - coinBefore;

        // The game id is sent only in a game scene, -1 elsewhere.
        int gameID = MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Game ? MapData.main.gid : -1;
        MonoSingleton<AppEventManager>.Instance.SendAppEventCoinPurchased(gameID, coinBefore, coinIncrese, 0, GetPackagePriceDollar());
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchased(gameID, coinBefore, coinIncrese, 0, GetPackagePriceDollar());
		MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(gameID, coinBefore, coinIncrese, MonoSingleton<PlayerDataManager>.Instance.Coin, itemEarnedBy);

        // pay_cnt is read from the old info before myinfo is replaced below, so this sees the
        // count from before this purchase.
        if (MonoSingleton<PlayerDataManager>.Instance.myInfo.pay_cnt == 0)
        {
            MonoSingleton<AppEventManager>.Instance.SendAppEventFirstTimePurchase(gameID, coinBefore, coinIncrese, 0, GetPackagePriceDollar(), packageOrderIndex);
        }

        // Funnel time is the whole seconds since the stored funnel step time.
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelConfirmed(purchaseTypeOfPopup, coinBefore, 0, GetPackagePriceDollar(), (int)(DateTime.Now - AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime).TotalSeconds);

        MonoSingleton<PlayerDataManager>.Instance.myInfo = res.m_BUY_PACKAGE.myinfo;

        // Each returned item becomes a RewardItemData, is granted through PlayerDataManager and is
        // kept for the reward popup.
        RewardItemData[] items = new RewardItemData[res.m_BUY_PACKAGE.item.Length];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = new RewardItemData();
            items[i].item_index = (ServerItemIndex)res.m_BUY_PACKAGE.item[i].r_idx;
            items[i].value = res.m_BUY_PACKAGE.item[i].r_cnt;
            MonoSingleton<PlayerDataManager>.Instance.RewardServerItem(items[i].item_index, items[i].value, AppEventManager.ItemEarnedBy.PreBooster_Item_Pack);
        }

        // The popup closes through the base close first; the reward popup opens only when items
        // were returned.
        OnEnventCloseOnly();

        if (items.Length > 0)
        {
            PopupRewardItems popupReward = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRewardItems) as PopupRewardItems;
            if (popupReward)
            {
                popupReward.SetData(items);
            }
        }
    }

    public void OnPackagePurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();

        // A user cancel only hides loading; any other reason opens the purchase-failed popup.
        if (reason != PurchaseFailureReason.UserCancelled)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInAppPurchaseFailed);
        }
    }

    /// <summary>
    /// Dollar price for analytics from the server table, 0 when the package is not found.
    /// </summary>
    float GetPackagePriceDollar()
    {
        PacketDataSpecPackage packageData = MonoSingleton<ServerDataTable>.Instance.GetPackageData(packageIndex);
        if (packageData == null)
            return 0f;

        return packageData.price;
    }

    /// <summary>
    /// Calls Popup's close directly; the override below does the same.
    /// </summary>
    public void OnEnventCloseOnly()
	{
        base.OnEventClose();
	}

	public override void OnEventClose()
	{
		base.OnEventClose();
	}
}
