/*
 * Builds and runs a five-slot season event shop that exchanges coins and coupons for items. Start
 * reads the current season event from ServerDataTable once. It shows either the payer or the
 * non-payer button per slot, writes the prices, and adds up to three reward icons per slot. A
 * purchase press checks the local coin and coupon balances, stores the slot in sendOrderIndex, and
 * sends an exchange request. The response handler uses sendOrderIndex to find the slot again,
 * takes the balances the server returns, sends analytics, grants the rewards and opens the reward
 * popup.
 */
#region

using System.Collections;
using System.Collections.Generic;
using DorteRiaPlugin;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

#endregion

public class PopupShopEvent : Popup
{
    /// <summary>
    /// Entry i is the card for store_info[i], and reward icons go into its child GridLayoutGroup.
    /// </summary>
    public List<GameObject> listItem = new List<GameObject>();
    public GameObject rewardItemPrefab;
    /// <summary>
    /// Static, so it outlives this popup; OnDestroy sets it back to false.
    /// </summary>
    public static bool IsBuyCoinTutorial;
    public static bool isNewUser;
    private ResPacketIAPPurchase TempResPacket;
    /// <summary>
    /// Only OnPurchaseSuccess writes this.
    /// </summary>
    private PurchaseEventArgs purchaseEvent;
    /// <summary>
    /// One-based slot of the latest exchange request; the response handler subtracts 1. For
    /// example, pressing slot 2 stores 3 and reads store_info[2]. A second press before the
    /// response arrives overwrites it.
    /// </summary>
    private int sendOrderIndex = 1;

    [Header("Ad")] public AdRewardButton adRewardButton;

    public GameObject PrefabGetCoinEffect1;
    public GameObject PrefabGetCoinEffect2;

    /// <summary>
    /// The payer and non-payer lists are indexed 0 to 4, in parallel with store_info, so each needs
    /// at least five entries.
    /// </summary>
    public List<GameObject> listPayerButtonObj = new List<GameObject>();

    public List<Text> listPayerPriceText = new List<Text>();

    public List<GameObject> listNonPayerButtonObj = new List<GameObject>();

    public List<Text> listNonPayerGoldPriceText = new List<Text>();
    public List<Text> listNonPayerCouponPriceText = new List<Text>();

    public override void OnEnable()
    {
        base.OnEnable();
        // Start also turns the layers on, so on first activation they are set both at once and
        // again after the delay.
        StartCoroutine(OnEnableCoroutine());
    }

    public IEnumerator OnEnableCoroutine()
    {
        // The currency menu layers are switched on 0.3 seconds after enabling.
        yield return new WaitForSeconds(0.3f);
        MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(true);
        MonoSingleton<UIManager>.Instance.SetCouponCurrencyMenuLayer(true);
    }

    public void OnDisable()
    {
        MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(false);
        // The coupon layer is hidden through its own method, not through
        // SetCouponCurrencyMenuLayer(false).
        MonoSingleton<UIManager>.Instance.HideCouponCurrentMenuLayer();
    }

    public override void Start()
    {
        base.Start();


        // 텍스트 등 값 가져오기
        InitViewMain();

        MonoSingleton<UIManager>.Instance.SetCoinCurrencyMenuLayer(true);
        MonoSingleton<UIManager>.Instance.SetCouponCurrencyMenuLayer(true);
    }

    private void InitViewMain()
    {
        // Assumes a current season event exists and that its store_info has at least five entries.
        PacketDataEvent mSeasonEvent = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();

        for (var i = 0; i < 5; i++)
        {
            // A user_tier above 1 shows the payer button. For example, tier 2 gets the payer
            // button, while tiers 0 and 1 get the non-payer one.
            if (mSeasonEvent.event_info.user_tier > 1)
            {
                listPayerButtonObj[i].SetActive(true);
                listNonPayerButtonObj[i].SetActive(false);
            }
            else
            {
                listPayerButtonObj[i].SetActive(false);
                listNonPayerButtonObj[i].SetActive(true);
            }

            // The payer button shows only the coupon price, and the non-payer button shows both
            // coin and coupon prices.
            listPayerPriceText[i].text = mSeasonEvent.event_info.store_info[i].price_coupon.ToString();
            listNonPayerGoldPriceText[i].text = mSeasonEvent.event_info.store_info[i].price_coin.ToString();
            listNonPayerCouponPriceText[i].text = mSeasonEvent.event_info.store_info[i].price_coupon.ToString();


            // Each store entry has three fixed reward slots, taken from iid_1..3 and amount_1..3.
            var iidArray = new int[3];
            var iAmountArray = new int[3];
            iidArray[0] = mSeasonEvent.event_info.store_info[i].iid_1;
            iidArray[1] = mSeasonEvent.event_info.store_info[i].iid_2;
            iidArray[2] = mSeasonEvent.event_info.store_info[i].iid_3;

            iAmountArray[0] = mSeasonEvent.event_info.store_info[i].amount_1;
            iAmountArray[1] = mSeasonEvent.event_info.store_info[i].amount_2;
            iAmountArray[2] = mSeasonEvent.event_info.store_info[i].amount_3;

            var gridLayout = listItem[i].GetComponentInChildren<GridLayoutGroup>();

            for (var j = 0; j < 3; j++)
            {
                // An item id of 0 or below marks an empty slot, and no icon is made for it.
                if (iidArray[j] > 0)
                {
                    var rewardItemGo = Instantiate(rewardItemPrefab);
                    rewardItemGo.SetActive(true);

                    rewardItemGo.transform.SetParent(gridLayout.transform);
                    rewardItemGo.transform.Find("IconImage").GetComponent<Image>().sprite =
                        MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite((ServerItemIndex)iidArray[j]);
                    // Local position is reset after reparenting so the icon starts at the grid's
                    // origin.
                    rewardItemGo.transform.localPosition = Vector3.zero;

                    // Slots 3 and 4 get icons scaled to 1.2, and their coin rewards use
                    // SpriteRewardCoins instead of the per-type sprite.
                    if (i >= 3 && i <= 4)
                    {
                        rewardItemGo.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                        if (iidArray[j] == (int)ServerItemIndex.Coin)
                            rewardItemGo.transform.Find("IconImage").GetComponent<Image>().sprite =
                                MonoSingleton<UIManager>.Instance.SpriteRewardCoins;
                    }
                    else
                    {
                        rewardItemGo.transform.localScale = Vector3.one;
                    }

                    // RENEWABLE_BOOSTER amounts are divided into whole hours by integer division:
                    // 7200 shows "2h" and 5400 shows "1h". Other items show "x" plus the amount,
                    // such as "x5".
                    if (iidArray[j] == (int)ServerItemIndex.RENEWABLE_BOOSTER)
                        rewardItemGo.GetComponentInChildren<Text>().text =
                            iAmountArray[j] / (60 * 60) + "h";
                    else
                        rewardItemGo.GetComponentInChildren<Text>().text =
                            "x" + iAmountArray[j];
                }
            }
        }
    }

    /// <summary>
    /// orderIndex is the zero-based slot. Both the coin and the coupon price are checked for every
    /// slot, whichever button is visible.
    /// </summary>
    public void OnPressPurchaseButton(int orderIndex)
    {
        PacketDataEvent mSeasonEvent = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();

        // not enough coin..
        if (MonoSingleton<PlayerDataManager>.Instance.Coin < mSeasonEvent.event_info.store_info[orderIndex].price_coin)
        {
            // When either balance is short, the season event pack popup opens and no request is
            // sent.
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupSeasonEventPack, true);
            return;
        }

        if (MonoSingleton<PlayerDataManager>.Instance.Coupon < mSeasonEvent.event_info.store_info[orderIndex].price_coupon)
        {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupSeasonEventPack, true);
            return;
        }

        // The loading indicator stays up until waitNetworkClaim hides it.
        MonoSingleton<UIManager>.Instance.ShowLoading();

        sendOrderIndex = orderIndex + 1;
        NetRequestExchangeCoupon.Request(mSeasonEvent.event_info.store_info[orderIndex].sid, waitNetworkClaim);
    }

    private void waitNetworkClaim(ResPacketExchangeCoupon res)
    {
        MonoSingleton<UIManager>.Instance.HideLoading();

        // A null response, a missing payload or reward list, or an error only hides loading, and
        // nothing is granted.
        if (res != null)
            if (res.m_EVENT_EXCHANGE_COUPON != null)
                if (res.m_EVENT_EXCHANGE_COUPON.reward_info != null)
                    if (!res.IsError())
                    {
                        var seasonEvent = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();

                        // Prices are read again from the season data current at response time, not
                        // from the press.
                        var priceCoin = seasonEvent.event_info.store_info[sendOrderIndex - 1].price_coin;
                        var priceCoupon = seasonEvent.event_info.store_info[sendOrderIndex - 1].price_coupon;

                        // Sent before SetCoin, so PlayerDataManager.Coin still holds the balance
                        // before the exchange, while the response holds the new one.
                        MonoSingleton<AppEventManager>.Instance
                            .SendAppEventCoinConsumed(
                                3,
                                MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo,
                                MonoSingleton<PlayerDataManager>.Instance.Coin,
                                res.m_EVENT_EXCHANGE_COUPON.myinfo.coin,
                                AppEventManager.CoinCategory.BlackFridayShop,
                                "Black Friday Spin : " + seasonEvent.event_info.store_info[sendOrderIndex - 1].sid);

                        MonoSingleton<PlayerDataManager>.Instance.SetCoin(res.m_EVENT_EXCHANGE_COUPON.myinfo.coin);
                        // The server's coupon count goes into both PlayerDataManager and the
                        // cached season event info.
                        MonoSingleton<PlayerDataManager>.Instance.Coupon =
                            seasonEvent.event_info.user_coupon = res.m_EVENT_EXCHANGE_COUPON.user_coupon;

                        MonoSingleton<AppEventManager>.Instance.SendAppEventBlackFridayShop(
                            seasonEvent.event_info.store_info[sendOrderIndex - 1].sid,
                            priceCoupon,
                            priceCoin);

                        // Each reward entry is converted and granted right away. An empty reward
                        // list grants nothing and opens no popup.
                        var rewardInfos = new RewardItemData[res.m_EVENT_EXCHANGE_COUPON.reward_info.Length];
                        for (var i = 0; i < rewardInfos.Length; i++)
                        {
                            rewardInfos[i] = new RewardItemData();
                            rewardInfos[i].item_index =
                                (ServerItemIndex)res.m_EVENT_EXCHANGE_COUPON.reward_info[i].iid;
                            rewardInfos[i].value = res.m_EVENT_EXCHANGE_COUPON.reward_info[i].count;
                            MonoSingleton<PlayerDataManager>.Instance.RewardServerItem(rewardInfos[i].item_index,
                                rewardInfos[i].value, AppEventManager.ItemEarnedBy.Black_Friday_Shop);
                        }

                        //리워드 팝업 오픈 처리
                        if (rewardInfos.Length > 0)
                        {
                            var popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRewardItems) as
                                PopupRewardItems;
                            // The as cast gives null if the opened popup is another type, so
                            // SetData is skipped then.
                            if (popup)
                                popup.SetData(rewardInfos);
                        }
                    }
    }

    public void OnPurchaseSuccess(PurchaseEventArgs e = null)
    {
        purchaseEvent = e;
    }

    public void OnPurchaseFailed(PurchaseFailureReason reason = PurchaseFailureReason.Unknown)
    {
        // Only hides loading; no failure popup is shown here.
        MonoSingleton<UIManager>.Instance.HideLoading();
    }

    public override void OnEventClose()
    {
        base.OnEventClose();
    }

    private void OnDestroy()
    {
        // Clears the static tutorial flag so it does not carry into the next shop instance.
        IsBuyCoinTutorial = false;
    }
}
