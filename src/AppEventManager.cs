/*
 * Each public method sends one Unity Analytics custom event: a fixed event name and a dictionary
 * of named values, all routed through Send. The enums give the values that callers pass, and the
 * values are stored in the dictionary as enum values. Two events also read the static m_TempBox,
 * which every caller shares: CoinPurchased takes its product_type from it and
 * PurchaseFunnelConversionRate takes its coin_category from it. Whatever was last written to those
 * fields is sent, so they must be set before those two methods are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Sends the game's analytics events, one custom event per call with its arguments.
/// </summary>
public class AppEventManager : MonoSingleton<AppEventManager>
{
    /// <summary>
    /// Names the popup a purchase came from; it is sent as "popup" by both purchase funnel events.
    /// </summary>
    public enum PurchaseTypeOfPopup
    {
        Others,
        ADRemove,
        Unlimited_Life_Pack,
        Unlimited_Life_Package,
        PreBooster_Item_Pack,
        Season_Event_Halloween,
        Black_Fryday_Shop,
    }

    /// <summary>
    /// Where earned coins came from; it is sent as "earned_by" in CoinEarned.
    /// </summary>
    public enum ItemEarnedBy
    {
        Other_Reward,
        ADRemove,
        Unlimited_Life_Pack,
        PreBooster_Item_Pack,
        Season_Event_Halloween,
        Black_Friday_Shop,
    }

    /// <summary>
    /// Null is the default value, so an unset TempBox reports Null rather than a category.
    /// </summary>
    public enum CoinCategory { Null, BlackFridaySpin, BlackFridayShop }

    /// <summary>
    /// Read only through m_TempBox.coinProductType in CoinPurchased.
    /// </summary>
    public enum CoinPurchasedProductType { Null, Season_Event_Halloween, Black_Fryday_Shop }

    /// <summary>
    /// The funnel step reached; it is sent as "step" in PurchaseFunnelConversionRate.
    /// </summary>
    public enum PurchaseReachedStep { PopupOpened, Purchased }

    /// <summary>
    /// Values kept between the steps of a purchase.
    /// </summary>
    public class TempBox
    {
        /// <summary>
        /// Starts at construction time; IAPManager.BuyProduct resets it to the current time
        /// whenever a purchase starts.
        /// </summary>
        public DateTime PurchaseFunnelStepElapsedTime = DateTime.Now;
        public CoinCategory coinCategory;
        public CoinPurchasedProductType coinProductType;
    }

    /// <summary>
    /// A single static box shared by every caller; its fields keep their last values until they are
    /// overwritten, including across different purchases.
    /// </summary>
    public static TempBox m_TempBox = new TempBox();

    /// <summary>
    /// Every event method funnels into this one call, so the event name and data go to Analytics
    /// unchanged.
    /// </summary>
    void Send(string eventName, Dictionary<string, object> data)
    {
        Analytics.CustomEvent(eventName, data);
    }

    public void SendAppEventCoinPurchased(int levelNo, int coinBefore, int coinPurchased, int coinBonus, float priceDollar)
    {
        // The product type is not a parameter: it comes from m_TempBox, so a stale value is sent
        // if the box was not updated for this purchase.
        Send("CoinPurchased", new Dictionary<string, object> { { "level", levelNo }, { "coin_before", coinBefore },
            { "coin_purchased", coinPurchased }, { "coin_bonus", coinBonus }, { "price", priceDollar },
            { "product_type", m_TempBox.coinProductType } });
    }

    public void SendAppEventPurchased(int levelNo, int coinBefore, int coinPurchased, int coinBonus, float priceDollar)
    {
        Send("Purchased", new Dictionary<string, object> { { "level", levelNo }, { "coin_before", coinBefore },
            { "coin_purchased", coinPurchased }, { "coin_bonus", coinBonus }, { "price", priceDollar } });
    }

    public void SendAppEventCoinEarned(int levelNo, int coinBefore, int coinEarned, int coinAfter, ItemEarnedBy earnedBy)
    {
        Send("CoinEarned", new Dictionary<string, object> { { "level", levelNo }, { "coin_before", coinBefore },
            { "coin_earned", coinEarned }, { "coin_after", coinAfter }, { "earned_by", earnedBy } });
    }

    public void SendAppEventFirstTimePurchase(int levelNo, int coinBefore, int coinPurchased, int coinBonus, float priceDollar, int orderIndex)
    {
        Send("FirstTimePurchase", new Dictionary<string, object> { { "level", levelNo }, { "coin_before", coinBefore },
            { "coin_purchased", coinPurchased }, { "coin_bonus", coinBonus }, { "price", priceDollar }, { "order_index", orderIndex } });
    }

    public void SendAppEventPurchaseFunnelConfirmed(PurchaseTypeOfPopup popupType, int coinBefore, int coinBonus, float priceDollar, int elapsedSeconds)
    {
        Send("PurchaseFunnelConfirmed", new Dictionary<string, object> { { "popup", popupType }, { "coin_before", coinBefore },
            { "coin_bonus", coinBonus }, { "price", priceDollar }, { "elapsed", elapsedSeconds } });
    }

    public void SendAppEventPurchaseFunnelConversionRate(PurchaseTypeOfPopup popupType, PurchaseReachedStep step, int coinBefore, int coinBonus, float priceDollar, int elapsedSeconds)
    {
        // The coin category comes from m_TempBox, not from a parameter.
        Send("PurchaseFunnelConversionRate", new Dictionary<string, object> { { "popup", popupType }, { "step", step },
            { "coin_before", coinBefore }, { "coin_bonus", coinBonus }, { "price", priceDollar }, { "elapsed", elapsedSeconds },
            { "coin_category", m_TempBox.coinCategory } });
    }

    /// <summary>
    /// itemIndex defaults to -1 when the caller gives no item.
    /// </summary>
    public void SendAppEventCoinConsumed(int coinConsumed, int levelNo, int coinBefore, int coinAfter, CoinCategory category, string detail, int itemIndex = -1)
    {
        Send("CoinConsumed", new Dictionary<string, object> { { "coin_consumed", coinConsumed }, { "level", levelNo },
            { "coin_before", coinBefore }, { "coin_after", coinAfter }, { "category", category }, { "detail", detail },
            { "item_index", itemIndex } });
    }

    public void SendAppEventBlackFridaySpinStart()
    {
        // The event carries its name only, with an empty data dictionary.
        Send("BlackFridaySpinStart", new Dictionary<string, object>());
    }

    public void SendAppEventBlackFridaySpinResult(int amount)
    {
        Send("BlackFridaySpinResult", new Dictionary<string, object> { { "amount", amount } });
    }

    public void SendAppEventBlackFridayShop(int sid, int priceCoupon, int priceCoin)
    {
        Send("BlackFridayShop", new Dictionary<string, object> { { "sid", sid }, { "price_coupon", priceCoupon }, { "price_coin", priceCoin } });
    }

    public void SendAppEventMISCGDPRPopup(bool isClosed, int step)
    {
        Send("MISCGDPRPopup", new Dictionary<string, object> { { "closed", isClosed }, { "step", step } });
    }
}
