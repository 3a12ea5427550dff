using System;

/// <summary>
/// A season event; start_time and end_time are Unix seconds, and the user_ values are the
/// player's.
/// </summary>
[Serializable]
public class PacketDataEvent : PacketDataBase
{
    public int event_idx;
    public PacketDataEventInfo event_info;
}

[Serializable]
public class PacketDataEventInfo
{
    public long start_time;
    public long end_time;
    public int free_coin;
    public int user_spin_count;
    public int user_coupon;
    public int user_tier;
    public PacketDataEventSaleInfo sale_info;
    public PacketDataEventSpinInfo[] spin_info;
    public PacketDataEventStoreInfo[] store_info;
}
