/*
 * Request and reply shapes for a coupon exchange at store slot sid, with each reward's item id and
 * count.
 */
using System;

[Serializable]
public class ReqPacketExchangeCoupon
{
    public int sid;
}

[Serializable]
public class ResPacketExchangeCoupon : ResPacketBase
{
    public PacketDataExchangeCoupon m_EVENT_EXCHANGE_COUPON;
}

[Serializable]
public class PacketDataExchangeCouponReward : PacketDataBase
{
    public int iid;
    public int count;
}
