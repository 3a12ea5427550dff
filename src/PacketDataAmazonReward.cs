/*
 * Serializable packets for an Amazon reward exchange: one holds integer fields and counts for
 * candy house, daily bonus level and new-player rewards plus a remaining time, the other a
 * notification URL.
 */
using UnityEngine;
using System;

[Serializable]
public class PacketDataAmazonRewardInfo : PacketDataBase
{
    public int is_new_member;
    public int remain_time;
    public int is_reward_candyhouse;
    public int is_reward_dailybonuslevel;
    public int is_reward_newplayer;
    public int candyhouse_count;
    public int dailybonuslevel_count;
    public int newplayer_count;
}

[Serializable]
public class PacketDataAmazonReward : PacketDataBase
{
    public string reward_notification_url;
}
