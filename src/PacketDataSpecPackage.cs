using System;

/// <summary>
/// A package of the server's table: its dollar price, discount rate and items.
/// </summary>
[Serializable]
public class PacketDataSpecPackage : PacketDataBase
{
    public int sp_idx;
    public float price;
    public int rate;
    public PacketDataSepcPackageItemList[] list;
}

[Serializable]
public class PacketDataSepcPackageItemList : PacketDataBase
{
    public int r_idx;
    public int r_cnt;
}
