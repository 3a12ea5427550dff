/// <summary>
/// Server package ids of the season packs, the same ids as PackageType.
/// </summary>
public enum PackageIndex
{
    SEASON_HALLOWEEN_EVENT = (int)PackageType.SeasonEvent,
    SEASON_BLACK_FRYDAY_EVENT_2019 = (int)PackageType.BlackFridayEventPack1,
    SEASON_BLACK_FRYDAY_EVENT_2019_3 = (int)PackageType.BlackFridayEventPack2,
    SEASON_BLACK_FRYDAY_EVENT_2019_10 = (int)PackageType.BlackFridayEventPack3,
    SEASON_BLACK_FRYDAY_EVENT_2019_20 = (int)PackageType.BlackFridayEventPack4,
    SEASON_BLACK_FRYDAY_EVENT_2019_30 = (int)PackageType.BlackFridayEventPack5_NoPayer,
}
