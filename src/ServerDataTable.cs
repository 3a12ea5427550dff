/*
 * Indexes the login reply's package, event and language tables by their keys and answers lookups
 * from them. Each SetTableData call clears the old contents before filling. The current season
 * event is found by comparing each event's Unix start and end times with UTC now. SetTableData
 * also saves that index, or -1 when no event runs, to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tables the server sends at login: packages, season events and the language table.
/// </summary>
public class ServerDataTable : MonoSingleton<ServerDataTable>
{
    public Dictionary<int, PacketDataSpecPackage> m_dicTablePackage = new Dictionary<int, PacketDataSpecPackage>();
    public Dictionary<int, PacketDataEvent> m_dicTableEvent = new Dictionary<int, PacketDataEvent>();
    Dictionary<string, string> m_dicLang = new Dictionary<string, string>();

    public int DailyBonusLevelNotiMinDay;

    public void SetTableData(PacketDataLogin data)
    {
        m_dicTablePackage.Clear();
        // A later entry with the same sp_idx overwrites an earlier one; the same holds for
        // event_idx and language keys below.
        foreach (var package in data.package)
        {
            m_dicTablePackage[package.sp_idx] = package;
        }
        m_dicTableEvent.Clear();
        foreach (var seasonEvent in data.@event)
        {
            m_dicTableEvent[seasonEvent.event_idx] = seasonEvent;
        }
        m_dicLang.Clear();
        foreach (var lang in data.lang)
        {
            m_dicLang[lang.key] = lang.value;
        }
        DailyBonusLevelNotiMinDay = data.daily_bonus_level_noti_min_day;

        // This runs after the event table is filled, so the saved index reflects the events just
        // received.
        PlayerPrefs.SetInt("LAST_SEASON_EVENT_INDEX", GetCurrentSeaonEventDataIndex());
    }

    public PacketDataSpecPackage GetPackageData(int packageIndex)
    {
        PacketDataSpecPackage package;
        return m_dicTablePackage.TryGetValue(packageIndex, out package) ? package : null;
    }

    /// <summary>
    /// The event whose start and end times (Unix seconds) hold now, else -1.
    /// </summary>
    public int GetCurrentSeaonEventDataIndex()
    {
        var now = DateTime.UtcNow;
        foreach (var pair in m_dicTableEvent)
        {
            // Start is inclusive and end is exclusive: with start 100 and end 200, second 200 is
            // already outside. When events overlap, the first match in dictionary enumeration
            // order is returned.
            if (Utils.UnixTimeStampToDateTime(pair.Value.event_info.start_time) <= now &&
                now < Utils.UnixTimeStampToDateTime(pair.Value.event_info.end_time))
            {
                return pair.Key;
            }
        }
        return -1;
    }

    public PacketDataEvent GetCurrentSeaonEventData()
    {
        var index = GetCurrentSeaonEventDataIndex();
        return index == -1 ? null : m_dicTableEvent[index];
    }

    public void SetLangValue(Text text, string key)
    {
        string value;
        // A key missing from the table shows the key itself as the text.
        text.text = m_dicLang.TryGetValue(key, out value) ? value : key;
    }
}
