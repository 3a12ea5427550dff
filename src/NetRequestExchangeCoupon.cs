/*
 * Asks the exchange_coupon command to exchange item sid; the callback gets the reply, or null on
 * failure.
 */
using System;

public static class NetRequestExchangeCoupon
{
    public static void Request(int sid, Action<ResPacketExchangeCoupon> callback)
    {
        MonoSingleton<NetManager>.Instance.Send("exchange_coupon", new ReqPacketExchangeCoupon { sid = sid }, callback);
    }
}
