/*
 * Stores one named integer in the player's server-side extra info; no callback is given, so the
 * ResPacketBase reply is parsed and then dropped.
 */
using System;

[Serializable]
public class ReqPacketSetUserExtraInfo
{
    public string key;
    public int value;
}

public static class NetRequestSetUserExtraInfo
{
    public static void Request(string key, int value)
    {
        MonoSingleton<NetManager>.Instance.Send<ResPacketBase>("set_user_extra_info", new ReqPacketSetUserExtraInfo { key = key, value = value }, null);
    }
}
