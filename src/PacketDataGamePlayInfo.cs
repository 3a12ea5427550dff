/*
 * Coin balance and pay count; a pay count above zero marks a paying user.
 */
using System;

[Serializable]
public class PacketDataGamePlayInfo : PacketDataBase
{
    public int coin;
    public int pay_cnt;
}
