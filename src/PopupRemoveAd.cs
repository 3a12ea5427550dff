/*
 * Shows a remove-ads offer popup. Start counts how many times it has been opened to choose one of
 * three ad-free packages, then shows that package's art, text and price. A purchase goes through
 * the IAP manager, and on success a receipt is sent to the server. The server's reply updates
 * coins and player info, sends analytics and grants the package's items.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PopupRemoveAd : Popup {
    public Text textRatedPrice;
    public Text textDesc;

    public GameObject[] characterImagObj;

    /// <summary>
    /// Stays -1 until SetPackageData picks a known package; the default case leaves it unchanged.
    /// </summary>
    private int packageOrderIndex = -1;
    private int packageIndex;

    AppEventManager.PurchaseTypeOfPopup purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.ADRemove;
    AppEventManager.ItemEarnedBy itemEarnedBy = AppEventManager.ItemEarnedBy.ADRemove;

    private PurchaseEventArgs purchaseEvent;

    public override void Start() {
        base.Start();

        // The count is kept in player prefs across sessions. Opens 1–3 use ADFree1, opens 4–6 use
        // ADFree2, and later opens use ADFree3.
        var openCount = PlayerPrefs.GetInt("REMOVE_AD_POPUP_OPEN_COUNT", 0);

        openCount++;

        PlayerPrefs.SetInt("REMOVE_AD_POPUP_OPEN_COUNT", openCount);

        if (openCount < 4)
        {
            packageIndex = (int)PackageType.ADFree1;
        }
        else if (openCount < 7)
        {
            packageIndex = (int)PackageType.ADFree2;
        }
        else
        {
            packageIndex = (int)PackageType.ADFree3;
        }

        SetPackageData(packageIndex);

        var tableData = MonoSingleton<ServerDataTable>.Instance.GetPackageData(packageIndex);
        // Without table data the price text is left as it was.
        if (tableData == null) {
            return;
        }

        // Shows the table's dollar price first, then replaces it with the store's localized price
        // when the product is found.
        textRatedPrice.text = "US $ " + tableData.price;

        var product = MonoSingleton<IAPManager>.Instance.GetProduct(packageOrderIndex);
        if (product != null) {
            textRatedPrice.text = MonoSingleton<IAPManager>.Instance.GetPrettyLocalizedPriceString(product.metadata.localizedPriceString);
        }
    }

    private void SetPackageData(int packageIndex)
    {
        // All three character images are hidden, then the chosen package shows one;
        // characterImagObj needs at least three entries.
        for (var i = 0; i < 3; i++)
        {
            characterImagObj[i].SetActive(false);
        }
        
        switch (packageIndex)
        {
            case (int)PackageType.ADFree1:
                purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.ADRemove;
                itemEarnedBy = AppEventManager.ItemEarnedBy.ADRemove;
                packageOrderIndex = 23;
                characterImagObj[0].SetActive(true);
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(textDesc, "Popup_RemoveAd_Desc_1");
                break;

            case (int)PackageType.ADFree2:
                purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.ADRemove;
                itemEarnedBy = AppEventManager.ItemEarnedBy.ADRemove;
                packageOrderIndex = 24;
                characterImagObj[1].SetActive(true);
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(textDesc, "Popup_RemoveAd_Desc_2");
                break;

            case (int)PackageType.ADFree3:
                purchaseTypeOfPopup = AppEventManager.PurchaseTypeOfPopup.ADRemove;
                itemEarnedBy = AppEventManager.ItemEarnedBy.ADRemove;
                packageOrderIndex = 25;
                characterImagObj[2].SetActive(true);
                MonoSingleton<ServerDataTable>.Instance.SetLangValue(textDesc, "Popup_RemoveAd_Desc_3");
                break;

            // For an unknown index only itemEarnedBy changes; the purchase type and
            // packageOrderIndex keep their prior values.
            default: itemEarnedBy =AppEventManager.ItemEarnedBy.Other_Reward; break;
        }
    }

    public void OnPressPackagePurchaseButton() {
        // Loading is shown only when BuyProduct starts a purchase; either callback hides it later.
        if (MonoSingleton<IAPManager>.Instance.BuyProduct(packageOrderIndex, OnPackagePurchaseSuccess,OnPackagePurchaseFailed)) {
            MonoSingleton<UIManager>.Instance.ShowLoading();
        } else {
            MonoSingleton<UIManager>.Instance.HideLoading();
        }


    }

    /// <summary>
    /// e may be null. lid takes the table package index, not the store order index.
    /// </summary>
    public void OnPackagePurchaseSuccess(PurchaseEventArgs e = null) {
        purchaseEvent = e;
        var sendPacket = new ReqPacketControlBuyPackage();
        IAPManager.ConvertUnityIAPReceiptToDorteriaServerReceiptData(purchaseEvent, sendPacket);
        sendPacket.lid = packageIndex;

        NetRequestControl.RequestBuyPackage(sendPacket, WaitNetworkPurchasePackage);
    }

    public void WaitNetworkPurchasePackage(ResPacketControlBuyPackage res) {
        MonoSingleton<UIManager>.Instance.HideLoading();

        // If any part of the reply is missing, a generic error is shown and nothing is granted.
        if (res == null || res.IsError() || res.m_BUY_PACKAGE == null || res.m_BUY_PACKAGE.myinfo == null || res.m_BUY_PACKAGE.cs == null) {
            MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);
            MonoSingleton<PopupManager>.Instance.OpenCommonPopup(PopupType.PopupCommonInfo, "Error", "Purchase error",
                null,
                null, null, true);
            return;
        }

        // beforeCoin is captured before SetCoin, so coinDif is the amount added; for example, 100
        // going to 600 gives 500.
        var beforeCoin = MonoSingleton<PlayerDataManager>.Instance.Coin;

        MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_BUY_PACKAGE.myinfo.coin);

        var coinDif = MonoSingleton<PlayerDataManager>.Instance.Coin - beforeCoin;
        // The level index is the map's gid only in the game scene and -1 elsewhere.
        var levelIndex = MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Game ?
            MapData.main.gid : -1;
        MonoSingleton<AppEventManager>.Instance.SendAppEventCoinPurchased(levelIndex,
            beforeCoin, 
            coinDif, 
            0, 
            GetPackagePriceDollar());
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchased(levelIndex,
            beforeCoin,
            coinDif,
            0,
            GetPackagePriceDollar());

        MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(levelIndex,
            beforeCoin,
            coinDif,
            MonoSingleton<PlayerDataManager>.Instance.Coin,
            itemEarnedBy);

        if (MonoSingleton<PlayerDataManager>.Instance.myInfo.pay_cnt == 0 ) {
            MonoSingleton<AppEventManager>.Instance.SendAppEventFirstTimePurchase(levelIndex,
                beforeCoin, 
                coinDif,
                0, 
                GetPackagePriceDollar(),
                packageOrderIndex);
        }

        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelConfirmed(purchaseTypeOfPopup, 
            beforeCoin, 
            0,
            GetPackagePriceDollar(),
            (int)(System.DateTime.Now- AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime).TotalSeconds);


        MonoSingleton<PlayerDataManager>.Instance.myInfo = res.m_BUY_PACKAGE.myinfo;
        // A new pay_cnt of 1 means this was the first purchase, so the cohort sale info from the
        // reply is stored.
        if (res.m_BUY_PACKAGE.myinfo.pay_cnt == 1) {
            MonoSingleton<ContentsEventManager>.Instance.SetCohortSaleInfo(res.m_BUY_PACKAGE.cs);
        }

        // Each returned item is converted and granted to the player immediately.
        var rewardList = new RewardItemData[res.m_BUY_PACKAGE.item.Length];
        for (var i = 0; i < rewardList.Length; i++) {
            rewardList[i] = new RewardItemData();
            rewardList[i].item_index = (ServerItemIndex) res.m_BUY_PACKAGE.item[i].r_idx;
            rewardList[i].value = res.m_BUY_PACKAGE.item[i].r_cnt;

            MonoSingleton<PlayerDataManager>.Instance.RewardServerItem(rewardList[i].item_index,
                rewardList[i].value, AppEventManager.ItemEarnedBy.ADRemove, -1);
        }
        
        // The popup closes before the reward popup opens, which happens only when items were
        // returned.
        OnEnventCloseOnly();

        if (rewardList.Length > 0) {
            var popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRewardItems)
                as PopupRewardItems;
            if (popup) {
                popup.SetData(rewardList);
            }
        }
    }

    public void OnPackagePurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown) {
        MonoSingleton<UIManager>.Instance.HideLoading();
        // A user cancellation closes the loading quietly; other failures show the purchase-failed
        // popup.
        if (reason != PurchaseFailureReason.UserCancelled) {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInAppPurchaseFailed);
        }
    }

    /// <summary>
    /// Returns 0 when the table has no entry for the package.
    /// </summary>
    private float GetPackagePriceDollar() {
        var data = MonoSingleton<ServerDataTable>.Instance.GetPackageData(packageIndex);

        if (data == null) {
            return 0f;
        }

        return data.price;
    }


    /// <summary>
    /// Closes through the base only.
    /// </summary>
    public void OnEnventCloseOnly() {
        base.OnEventClose();
    }
    public override void OnEventClose() {
        base.OnEventClose();
    }
}
