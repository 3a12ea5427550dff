/*
 * Serializable packet shapes for event sale, event store, event spin and coupon exchange data. A
 * store entry holds three item id and amount pairs with a coin and a coupon price. The exchange
 * and spin responses carry the player's updated info and coupon balance, and the spin response
 * also its spin count and free coins.
 */
using UnityEngine;

[System.Serializable]
public class PacketDataEventSaleInfo
{
    public int sp_idx;
    public string sp_name;
    public int org_price;
    public int price;
}

[System.Serializable]
public class PacketDataEventStoreInfo
{
    public int sid;
    public int tier;
    public int iid_1;
    public int amount_1;
    public int iid_2;
    public int amount_2;
    public int iid_3;
    public int amount_3;
    public int price_coin;
    public int price_coupon;
}

[System.Serializable]
public class PacketDataEventSpinInfo
{
    public int spin_no;
    public int amount;
}

[System.Serializable]
public class PacketDataExchangeCoupon : PacketDataBase
{
    public PacketDataExchangeCouponReward[] reward_info;
    public PacketDataGamePlayInfo myinfo;
    public int user_coupon;
}

[System.Serializable]
public class PacketDataEventSpin : PacketDataBase
{
    public PacketDataEventSpinReward spin_reward;
    public PacketDataGamePlayInfo myinfo;
    public int user_coupon;
    public int user_spin_count;
    public int free_coin;
}
