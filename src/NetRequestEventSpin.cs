using System;

public static class NetRequestEventSpin
{
    /// <summary>
    /// isFree is "y" for a free spin, "n" for one paid with coins.
    /// </summary>
    public static void Request(string isFree, Action<ResPacketEventSpin> callback)
    {
        MonoSingleton<NetManager>.Instance.Send("event_spin", new ReqPacketEventSpin { is_free = isFree }, callback);
    }
}
