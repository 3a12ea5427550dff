/*
 * Sends the package purchase to the buy_package command and hands the reply to the callback.
 */
using System;

public static class NetRequestControl
{
    public static void RequestBuyPackage(ReqPacketControlBuyPackage req, Action<ResPacketControlBuyPackage> callback)
    {
        MonoSingleton<NetManager>.Instance.Send("buy_package", req, callback);
    }
}
