using System;

/// <summary>
/// Asks the server to grant a package bought in the store, with the store's receipt.
/// </summary>
[Serializable]
public class ReqPacketControlBuyPackage
{
    public int lid;
    public string product_id;
    public string transaction_id;
    public string receipt;
}

[Serializable]
public class ResPacketControlBuyPackage : ResPacketBase
{
    public PacketDataBuyPackage m_BUY_PACKAGE;
}

[Serializable]
public class PacketDataBuyPackage : PacketDataBase
{
    public PacketDataGamePlayInfo myinfo;
    public PacketDataCohortSale cs;
    public PacketDataSepcPackageItemList[] item;
    public int user_coupon;
}

[Serializable]
public class PacketDataCohortSale : PacketDataBase
{
    public int sp_idx;
    public long end_time;
}
