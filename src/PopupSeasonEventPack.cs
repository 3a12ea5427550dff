/*
 * Sells the current season event package. Start looks up the running season event, and
 * SetSeasonData maps its package index to a title, a sprite, analytics categories and an IAP order
 * index. If there is no event or no matching package, the popup closes before base.Start.
 * Otherwise Start fills in the price and reward slots. Buying goes through IAPManager, whose
 * success callback sends the receipt to the server. The server's reply updates coins, items,
 * coupons and player info, sends analytics, and plays a reward effect whose callback closes the
 * popup. Funnel progress is kept in purchaseReachedStep so that OnEventClose reports it only when
 * no purchase completed.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PopupSeasonEventPack : Popup, IAppEventPurchaseFunnel
{
    /// <summary>
    /// Set from the package's list in Start; entry i drives spriteRewards[i] and
    /// textRewardCount[i], so the list must not be longer than those arrays.
    /// </summary>
    private PacketDataSepcPackageItemList[] ListReward;
    public GameObject ObjReward;
    /// <summary>
    /// Stays -1 until SetSeasonData matches a known package; it is the id used for the store
    /// product lookup, the purchase and the first-purchase event.
    /// </summary>
    int orderIndex = -1;
    /// <summary>
    /// Start sets this to PopupOpened and a successful server reply sets it to Purchased;
    /// OnEventClose reports the step only when it is not Purchased.
    /// </summary>
    private AppEventManager.PurchaseReachedStep purchaseReachedStep;
    private PacketDataSpecPackage packageData = new PacketDataSpecPackage();

    /// <summary>
    /// Key into m_dicTablePackage. SetSeasonData replaces the initial value with the event's
    /// sp_idx, and it also forms the saved preference key after a purchase.
    /// </summary>
    private int packageIndex = 9;

    public Text textRatedPrice;

    public Text TextTitle;

    public Image ImageSeasonEventCharacter;

    /// <summary>
    /// Four slots set in the inspector; Start hides them all and then shows only those whose reward
    /// has a sprite.
    /// </summary>
    public Image[] spriteRewards = new Image[4];

    public Text[] textRewardCount = new Text[4];

    public Text TextRemainTime;
    /// <summary>
    /// These Halloween values are defaults that SetSeasonData overwrites; the default case there
    /// changes only purchaseTypeForEvent, so the other two keep whatever they held.
    /// </summary>
    AppEventManager.PurchaseTypeOfPopup purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Season_Event_Halloween;
    AppEventManager.CoinPurchasedProductType coinPurchaseProductType = AppEventManager.CoinPurchasedProductType.Season_Event_Halloween;

    AppEventManager.ItemEarnedBy itemEarnedBy = AppEventManager.ItemEarnedBy.Season_Event_Halloween;

    /// <summary>
    /// Kept from the store callback so its receipt can be copied into the server request.
    /// </summary>
    PurchaseEventArgs purchaseEvent = null;
    /// <summary>
    /// Event end converted from its Unix timestamp; Update subtracts DateTime.UtcNow from it every
    /// frame.
    /// </summary>
    DateTime endDateTime;
    /// <summary>
    /// Reads the event's sale package index and end time from the event table, then picks the
    /// title, character sprite, analytics types and IAP order index for that package.
    /// </summary>
    void SetSeasonData( int dataIndex )
    {
        packageIndex = MonoSingleton<ServerDataTable>.Instance.m_dicTableEvent[dataIndex].event_info.sale_info.sp_idx;
        endDateTime = Utils.UnixTimeStampToDateTime(MonoSingleton<ServerDataTable>.Instance.m_dicTableEvent[dataIndex].event_info.end_time);
        switch (packageIndex)
        {
            case ( int )PackageIndex.SEASON_HALLOWEEN_EVENT:
                {
                    TextTitle.text = "Halloween Event";

                    ImageSeasonEventCharacter.sprite = MonoSingleton<UIManager>.Instance.spriteSeasonEventCharacters[0];
                    
                    purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Season_Event_Halloween;
                    coinPurchaseProductType = AppEventManager.CoinPurchasedProductType.Season_Event_Halloween;

                    itemEarnedBy = AppEventManager.ItemEarnedBy.Season_Event_Halloween;

                    orderIndex = (int)OrderIndex.SEASON_HALLOWEEN_EVENT;
                }
                break;
            // The five Black Friday cases share the title key, sprite slot 1 and analytics types,
            // and differ only in their order index: 2019 maps to _1, 2019_3 to _2, 2019_10 to _3,
            // 2019_20 to _4 and 2019_30 to _5.
            case ( int )PackageIndex.SEASON_BLACK_FRYDAY_EVENT_2019:    //  찬스 패키지 2019 '// 기존 ( int )PackageIndex.SHOP_BLACK_FRYDAY_2018의 인덱스를 그대로 재활용.
                {
                    MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextTitle, "Black_Friday_Event_Pack");
                    //  MarketServerRule에서 이 이벤트 팝업에서는 이미지 타입이 필요없으로 로컬 배너를 가리켜도 됌.
                    ImageSeasonEventCharacter.sprite = MonoSingleton<UIManager>.Instance.spriteSeasonEventCharacters[1];

                    purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Black_Fryday_Shop;
                    coinPurchaseProductType = AppEventManager.CoinPurchasedProductType.Black_Fryday_Shop;

                    itemEarnedBy = AppEventManager.ItemEarnedBy.Black_Friday_Shop;

                    orderIndex = (int)OrderIndex.SEASON_BLACK_FRYDAY_EVENT_2019_1;
                }
                break;

            case (int)PackageIndex.SEASON_BLACK_FRYDAY_EVENT_2019_3:    //  찬스 패키지 2019 '// 기존 ( int )PackageIndex.SHOP_BLACK_FRYDAY_2018_2의 인덱스를 그대로 재활용.
                {
                    MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextTitle, "Black_Friday_Event_Pack");
                    //  MarketServerRule에서 이 이벤트 팝업에서는 이미지 타입이 필요없으로 로컬 배너를 가리켜도 됌.
                    ImageSeasonEventCharacter.sprite = MonoSingleton<UIManager>.Instance.spriteSeasonEventCharacters[1];

                    purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Black_Fryday_Shop;
                    coinPurchaseProductType = AppEventManager.CoinPurchasedProductType.Black_Fryday_Shop;

                    itemEarnedBy = AppEventManager.ItemEarnedBy.Black_Friday_Shop;

                    orderIndex = (int)OrderIndex.SEASON_BLACK_FRYDAY_EVENT_2019_2;
                }
                break;

            case (int)PackageIndex.SEASON_BLACK_FRYDAY_EVENT_2019_10:   //  찬스 패키지 2019 '// 기존 ( int )PackageIndex.SHOP_BLACK_FRYDAY_2018_3의 인덱스를 그대로 재활용.
                {
                    MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextTitle, "Black_Friday_Event_Pack");
                    //  MarketServerRule에서 이 이벤트 팝업에서는 이미지 타입이 필요없으로 로컬 배너를 가리켜도 됌.
                    ImageSeasonEventCharacter.sprite = MonoSingleton<UIManager>.Instance.spriteSeasonEventCharacters[1];

                    purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Black_Fryday_Shop;
                    coinPurchaseProductType = AppEventManager.CoinPurchasedProductType.Black_Fryday_Shop;

                    itemEarnedBy = AppEventManager.ItemEarnedBy.Black_Friday_Shop;

                    orderIndex = (int)OrderIndex.SEASON_BLACK_FRYDAY_EVENT_2019_3;
                }
                break;

            case (int)PackageIndex.SEASON_BLACK_FRYDAY_EVENT_2019_20:   //  찬스 패키지 2019 '// 기존 ( int )PackageIndex.SHOP_BLACK_FRYDAY_2018_4의 인덱스를 그대로 재활용.
                {
                    MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextTitle, "Black_Friday_Event_Pack");
                    //  MarketServerRule에서 이 이벤트 팝업에서는 이미지 타입이 필요없으로 로컬 배너를 가리켜도 됌.
                    ImageSeasonEventCharacter.sprite = MonoSingleton<UIManager>.Instance.spriteSeasonEventCharacters[1];

                    purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Black_Fryday_Shop;
                    coinPurchaseProductType = AppEventManager.CoinPurchasedProductType.Black_Fryday_Shop;

                    itemEarnedBy = AppEventManager.ItemEarnedBy.Black_Friday_Shop;

                    orderIndex = (int)OrderIndex.SEASON_BLACK_FRYDAY_EVENT_2019_4;
                }
                break;

            case (int)PackageIndex.SEASON_BLACK_FRYDAY_EVENT_2019_30:   //  찬스 패키지 2019 '// 기존 ( int )PackageIndex.SHOP_BLACK_FRYDAY_2018_5의 인덱스를 그대로 재활용.
                {
                    MonoSingleton<ServerDataTable>.Instance.SetLangValue(TextTitle, "Black_Friday_Event_Pack");
                    //  MarketServerRule에서 이 이벤트 팝업에서는 이미지 타입이 필요없으로 로컬 배너를 가리켜도 됌.
                    ImageSeasonEventCharacter.sprite = MonoSingleton<UIManager>.Instance.spriteSeasonEventCharacters[1];

                    purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Black_Fryday_Shop;
                    coinPurchaseProductType = AppEventManager.CoinPurchasedProductType.Black_Fryday_Shop;

                    itemEarnedBy = AppEventManager.ItemEarnedBy.Black_Friday_Shop;

                    orderIndex = (int)OrderIndex.SEASON_BLACK_FRYDAY_EVENT_2019_5;
                }
                break;

            // An unknown package leaves the title, sprite and orderIndex as they were, so on a
            // first call orderIndex stays -1.
            default:
                purchaseTypeForEvent = AppEventManager.PurchaseTypeOfPopup.Others;
                break;
        }
    }

    void Update()
    {
        // Pressing E plays the same effects as ShowEffect with a fixed 100 coins, and the coin
        // effect's callback closes the popup.
        if (Input.GetKeyUp(KeyCode.E))
        {
            MonoSingleton<UIManager>.Instance.ShowGetCoinEffect(ObjReward.transform, Vector2.zero, OnEventClose, 100);
            MonoSingleton<UIOverlayEffectManager>.Instance.ShowGetRewardEffect(ServerItemIndex.Coupon);
        }

        // With 3725 seconds left, 3725 goes to GetTimeFormat; at zero or below, the timer's parent
        // is hidden, and nothing in this class shows it again.
        TimeSpan ts = endDateTime - System.DateTime.UtcNow;
        if( ts.TotalSeconds > 0 )
            TextRemainTime.text = "Time Left : " + Utils.GetTimeFormat((int)ts.TotalSeconds);
        else
            TextRemainTime.transform.parent.gameObject.SetActive( false );
    }
    public override void OnEnable()
    {
        base.OnEnable();
        // The coupon currency layer is shown after the delay rather than immediately on enable.
        StartCoroutine(OnEnableCoroutine());
    }

    public IEnumerator OnEnableCoroutine()
    {
        // WaitForSeconds uses scaled time, so this never completes while Time.timeScale is 0.
        yield return new WaitForSeconds(0.3f);

        MonoSingleton<UIManager>.Instance.SetCouponCurrencyMenuLayer(true);
    }
    /// <summary>
    /// SetSeasonData must run before the dictionary check because it sets packageIndex. Both early
    /// exits close the popup and return before base.Start runs.
    /// </summary>
    public override void Start()
    {
        int dataIdx = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventDataIndex();
        if (dataIdx != -1)
            SetSeasonData( dataIdx );
        else
        {
            base.OnEventClose();
            return;
        }

        if (!MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage.ContainsKey (packageIndex))
        {
            base.OnEventClose ();
            return;
        }

        //  AppEventManager PurchaseFunnel 초기화.
        AppEventManager.m_TempBox.coinCategory = AppEventManager.CoinCategory.Null;
        // The funnel starts at PopupOpened, so closing without buying reports this step.
        purchaseReachedStep = AppEventManager.PurchaseReachedStep.PopupOpened;

        base.Start();

        packageData = MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage [packageIndex];
        if (packageData != null)
        {
            ListReward = packageData.list;
        }
        
        // The server's dollar price is shown first as a fallback, and it is replaced by the
        // store's localized string when IAPManager returns a product for orderIndex.
        textRatedPrice.text = "US $ " + packageData.price;

        Product prod = MonoSingleton<IAPManager>.Instance.GetProduct(this.orderIndex);

        if (prod != null)
            this.textRatedPrice.text = MonoSingleton<IAPManager>.Instance.GetPrettyLocalizedPriceString(prod.metadata.localizedPriceString);

        // Every slot is hidden first so that slots beyond the reward list stay hidden.
        for (int i = 0; i < spriteRewards.Length; i++)
        {
            spriteRewards[i].gameObject.SetActive (false);
        }

        // Coupons get the dedicated coupon sprite instead of the item-type sprite. The count text
        // is set even when no sprite was found; for example, r_cnt 5 shows "x5".
        for (int i = 0; i < ListReward.Length; i++)
        {
            if (MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite (ListReward [i]) != null)
            {
                spriteRewards [i].gameObject.SetActive (true);

                if( ListReward[i].r_idx == (int)ServerItemIndex.Coupon)
                    spriteRewards[i].sprite = MonoSingleton<UIManager>.Instance.SpriteRewardCoupons;
                else
                    spriteRewards[i].sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite(ListReward[i]);

                spriteRewards [i].SetNativeSize ();
            }

            textRewardCount [i].text = "x" + ListReward [i].r_cnt;
        }
    }
    /// <summary>
    /// When BuyProduct returns false the purchase did not start, so loading is hidden. Otherwise
    /// loading stays up until WaitNetworkPurchasePackage or OnPurchaseFailed hides it.
    /// </summary>
    public void OnPressButtonBuy()
    {
        SoundSFX.Play(SFXIndex.ButtonClick);

        if (!MonoSingleton<IAPManager>.Instance.BuyProduct(this.orderIndex, OnPurchaseSuccess, OnPurchaseFailed))
        {
            MonoSingleton<UIManager>.Instance.HideLoading();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.ShowLoading();
        }
    }

    /// <summary>
    /// Called by IAPManager after a store purchase; the receipt is copied into the request, the
    /// package's sp_idx is sent as lid, and the reply goes to WaitNetworkPurchasePackage.
    /// </summary>
    public void OnPurchaseSuccess(PurchaseEventArgs e = null)
    {
        this.purchaseEvent = e;
        ReqPacketControlBuyPackage req = new ReqPacketControlBuyPackage ();
        IAPManager.ConvertUnityIAPReceiptToDorteriaServerReceiptData (purchaseEvent, req);

        req.lid = packageData.sp_idx;

        NetRequestControl.RequestBuyPackage (req, WaitNetworkPurchasePackage);
    }

    public void WaitNetworkPurchasePackage(ResPacketControlBuyPackage res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();

        // On any missing part of the reply, an error popup is shown and the method returns. The
        // popup stays open and purchaseReachedStep is not Purchased, so a later close still
        // reports the funnel step.
        if (res == null || res.IsError() || res.m_BUY_PACKAGE == null || res.m_BUY_PACKAGE.myinfo == null || res.m_BUY_PACKAGE.cs == null)
        {
            MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);
            MonoSingleton<PopupManager>.Instance.OpenCommonPopup(PopupType.PopupCommonInfo, "Error", "Purchase error");
            return;
        }

        // Items are rewarded before the coin total is replaced; the coin difference below covers
        // only the server's coin value.
        if (res.m_BUY_PACKAGE.item != null)
        {
            for ( int i = 0; i < res.m_BUY_PACKAGE.item.Length; i++ )
                MonoSingleton<PlayerDataManager>.Instance.RewardServerItem(res.m_BUY_PACKAGE.item[i], itemEarnedBy);
        }

        AppEventManager.m_TempBox.coinProductType = coinPurchaseProductType;

        int beforeCoin = MonoSingleton<PlayerDataManager>.Instance.Coin;

        MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_BUY_PACKAGE.myinfo.coin);

        // rewardCoin is the server's total minus the local total before the update; with 1200
        // before and 1700 from the server, it is 500. It feeds the analytics calls and ShowEffect.
        int rewardCoin = MonoSingleton<PlayerDataManager>.Instance.Coin - beforeCoin;
        //  App2 Defined Events.
        int _stageNo = MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Game ? MapData.main.gid : -1;
        // _stageNo is the current map's gid only in the Game scene and -1 elsewhere. The prices
        // reported come from the server table through GetPriceDollar, not from the store string.
        MonoSingleton<AppEventManager>.Instance.SendAppEventCoinPurchased(_stageNo, beforeCoin, rewardCoin, 0, GetPriceDollar());
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchased(_stageNo, beforeCoin, rewardCoin, 0, GetPriceDollar());

        MonoSingleton<AppEventManager>.Instance.SendAppEventCoinEarned(_stageNo, beforeCoin, rewardCoin, MonoSingleton<PlayerDataManager>.Instance.Coin, itemEarnedBy);

        // pay_cnt is read before myinfo is replaced, so 0 here means this is the player's first
        // purchase.
        if (MonoSingleton<PlayerDataManager>.Instance.myInfo.pay_cnt == 0)
            MonoSingleton<AppEventManager>.Instance.SendAppEventFirstTimePurchase(_stageNo, beforeCoin, rewardCoin, 0, GetPriceDollar(), orderIndex);
        //  Purchase Funnel Step Step : Purchased
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelConfirmed(purchaseTypeForEvent, beforeCoin, 0, GetPriceDollar(), (int)(DateTime.Now - AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime).TotalSeconds);

        PacketDataEvent eventData = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();
        // The coupon count from the reply is written to both the player data and the current
        // event's data.
        MonoSingleton<PlayerDataManager>.Instance.Coupon = eventData.event_info.user_coupon = res.m_BUY_PACKAGE.user_coupon;

        //  AppEventManager PurchaseFunnel 
        purchaseReachedStep = AppEventManager.PurchaseReachedStep.Purchased;
        // purchaseReachedStep is set to Purchased first, so the OnEventClose triggered later by
        // ShowEffect does not send the funnel event a second time.
        SendAppEventPurchaseFunnel(beforeCoin, AppEventManager.PurchaseReachedStep.Purchased);

        MonoSingleton<PlayerDataManager>.Instance.myInfo = res.m_BUY_PACKAGE.myinfo;
        // The local current year is saved under a key built from the package index.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("SeasonEventBuyYear_" + packageIndex, System.DateTime.Now.Year);
        if (MonoSingleton<SceneControlManager>.Instance.CurrentSceneType == SceneType.Lobby)
        {
            // The season event icon is hidden only when the current scene really is a SceneLobby.
            SceneLobby currentScene = MonoSingleton<SceneControlManager>.Instance.CurrentScene as SceneLobby;
            if (currentScene)
                currentScene.ObjSeasonEventLobbyIcon.SetActive(false);
        }

        // This checks the new myinfo, so a count of 1 means this purchase was the player's first.
        if (res.m_BUY_PACKAGE.myinfo.pay_cnt == 1)
            MonoSingleton<ContentsEventManager>.Instance.SetCohortSaleInfo(res.m_BUY_PACKAGE.cs);

        ShowEffect(rewardCoin);
    }

    /// <summary>
    /// The coin effect gets OnEventClose as its callback, so the popup closes once the effect
    /// finishes.
    /// </summary>
    public void ShowEffect(int getCoin)
    {
        MonoSingleton<UIManager>.Instance.ShowGetCoinEffect(ObjReward.transform, Vector2.zero, OnEventClose, getCoin);
        MonoSingleton<UIOverlayEffectManager>.Instance.ShowGetRewardEffect(ServerItemIndex.Coupon);
    }

    /// <summary>
    /// A user cancellation only hides loading; any other reason opens the purchase-failed popup.
    /// </summary>
    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();
        if (reason != PurchaseFailureReason.UserCancelled)
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupInAppPurchaseFailed);
    }

    /// <summary>
    /// base.OnEventClose runs first. The currency layers are then hidden unless PopupManager
    /// reports PopupShopEvent as its current popup type.
    /// </summary>
    public override void OnEventClose()
    {
        base.OnEventClose();


        if (MonoSingleton<PopupManager>.Instance.CurrentPopupType != PopupType.PopupShopEvent)
        {
            MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);
            MonoSingleton<UIManager>.Instance.HideCouponCurrentMenuLayer();
        }

        //  AppEventManager PurchaseFunnel 
        if (purchaseReachedStep != AppEventManager.PurchaseReachedStep.Purchased)
            SendAppEventPurchaseFunnel(MonoSingleton<PlayerDataManager>.Instance.Coin, purchaseReachedStep);
    }

    /// <summary>
    /// The elapsed time is measured in whole seconds from PopupOpenDateTime, while the confirmed
    /// event in WaitNetworkPurchasePackage measures from the shared temp box time instead.
    /// </summary>
    public void SendAppEventPurchaseFunnel(int beforeCoin, AppEventManager.PurchaseReachedStep step)
    {
        MonoSingleton<AppEventManager>.Instance.SendAppEventPurchaseFunnelConversionRate(purchaseTypeForEvent, step, beforeCoin, 0, GetPriceDollar(), (int)(DateTime.Now - PopupOpenDateTime).TotalSeconds);
    }

    /// <summary>
    /// Returns 0 when packageIndex is not in the package table, so analytics then report a zero
    /// price.
    /// </summary>
    private float GetPriceDollar()
    {
        float priceDollar = 0;

        if (MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage.ContainsKey(packageIndex))
        {
            priceDollar = MonoSingleton<ServerDataTable>.Instance.m_dicTablePackage[packageIndex].price;
        }
        return priceDollar;
    }
}
