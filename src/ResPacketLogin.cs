/*
 * Login reply: the player's state, which PlayerDataManager.SetLoginData applies, and the package,
 * event and language tables, which ServerDataTable.SetTableData indexes.
 */
using System;

[Serializable]
public class ResPacketLogin : ResPacketBase
{
    public PacketDataLogin m_LOGIN;
}

/// <summary>
/// The player and every table, sent at login.
/// </summary>
[Serializable]
public class PacketDataLogin : PacketDataBase
{
    public PacketDataGamePlayInfo myinfo;
    public int user_coupon;
    public PacketDataUserExtraInfo user_extra_info;
    public PacketDataSpecPackage[] package;
    /// <summary>
    /// The @ lets the keyword event serve as the field name, so its serialized name is event.
    /// </summary>
    public PacketDataEvent[] @event;
    public PacketDataLang[] lang;
    public int daily_bonus_level_noti_min_day;
}

[Serializable]
public class PacketDataUserExtraInfo : PacketDataBase
{
    public int coppa_status;
    /// <summary>
    /// Unix seconds; PlayerDataManager converts it to local time for the daily bonus date.
    /// </summary>
    public long last_daily_bonus_level_time;
    public int lobby_icon_ux_test;
    public int life_pack_idx;
}

[Serializable]
public class PacketDataLang
{
    public string key;
    public string value;
}
