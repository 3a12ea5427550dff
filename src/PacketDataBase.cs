using System;

/// <summary>
/// Base of the data carried in the server's replies.
/// </summary>
[Serializable]
public class PacketDataBase
{
}
