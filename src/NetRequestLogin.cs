/*
 * Login sends an empty JSON object to the login command and hands the reply to the callback.
 */
using System;

[Serializable]
public class ReqPacketLogin
{
}

public static class NetRequestLogin
{
    public static void Request(Action<ResPacketLogin> callback)
    {
        MonoSingleton<NetManager>.Instance.Send("login", new ReqPacketLogin(), callback);
    }
}
