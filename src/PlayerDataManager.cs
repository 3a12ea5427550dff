using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's state from the server: coins and pay count in myInfo, coupons, extra info and the
/// items granted.
/// </summary>
public class PlayerDataManager : MonoSingleton<PlayerDataManager>
{
    public PacketDataGamePlayInfo myInfo = new PacketDataGamePlayInfo();
    public PacketDataUserExtraInfo userExtraInfo = new PacketDataUserExtraInfo();

    public static int sequenceFailCount;

    public int lifePackIdx;
    public int CurrentLevelNo;

    public int Coupon { get; set; }

    public Dictionary<ServerItemIndex, int> dicItem = new Dictionary<ServerItemIndex, int>();

    public int Coin
    {
        get { return myInfo.coin; }
    }

    public void SetCoin(int coin)
    {
        myInfo.coin = coin;
    }

    public void SetLoginData(PacketDataLogin data)
    {
        myInfo = data.myinfo;
        userExtraInfo = data.user_extra_info;
        Coupon = data.user_coupon;
        lifePackIdx = data.user_extra_info.life_pack_idx;
    }

    public bool IsPayUser()
    {
        return myInfo.pay_cnt > 0;
    }

    public DateTime GetLastPlayedDailyBonusLevelDate()
    {
        return Utils.UnixTimeStampToDateTime(userExtraInfo.last_daily_bonus_level_time).ToLocalTime();
    }

    /// <summary>
    /// Adds granted items. Coin and coupon balances come from the server's reply instead, which the
    /// callers apply through SetCoin and Coupon.
    /// </summary>
    public void RewardServerItem(ServerItemIndex index, int count, AppEventManager.ItemEarnedBy earnedBy, int levelNo = -1)
    {
        Debug.Log("Reward item " + index + " x" + count + " (" + earnedBy + ")");
        if (index == ServerItemIndex.Coin || index == ServerItemIndex.Coupon)
        {
            return;
        }
        int have;
        dicItem.TryGetValue(index, out have);
        dicItem[index] = have + count;
    }

    public void RewardServerItem(PacketDataSepcPackageItemList item, AppEventManager.ItemEarnedBy earnedBy)
    {
        RewardServerItem((ServerItemIndex)item.r_idx, item.r_cnt, earnedBy);
    }
}
