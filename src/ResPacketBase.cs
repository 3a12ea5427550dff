using System;

/// <summary>
/// Base of the server's replies: a result code, 0 on success.
/// </summary>
[Serializable]
public class ResPacketBase
{
    public int result;

    public bool IsError()
    {
        return result != 0;
    }
}
