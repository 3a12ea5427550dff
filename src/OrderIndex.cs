/// <summary>
/// Store product indexes of the season packs: package 8 to 13 plus 9.
/// </summary>
public enum OrderIndex
{
    SEASON_HALLOWEEN_EVENT = 17,
    SEASON_BLACK_FRYDAY_EVENT_2019_1 = 18,
    SEASON_BLACK_FRYDAY_EVENT_2019_2 = 19,
    SEASON_BLACK_FRYDAY_EVENT_2019_3 = 20,
    SEASON_BLACK_FRYDAY_EVENT_2019_4 = 21,
    SEASON_BLACK_FRYDAY_EVENT_2019_5 = 22,
}
