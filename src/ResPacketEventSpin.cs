/*
 * Request and reply shapes for an event spin, with the spin slot number and amount it rewards.
 */
using System;

[Serializable]
public class ReqPacketEventSpin
{
    public string is_free;
}

[Serializable]
public class ResPacketEventSpin : ResPacketBase
{
    public PacketDataEventSpin m_EVENT_SPIN;
}

[Serializable]
public class PacketDataEventSpinReward : PacketDataBase
{
    public int spin_no;
    public int amount;
}
