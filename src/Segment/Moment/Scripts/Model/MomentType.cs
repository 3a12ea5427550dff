/*
 * Moment kinds; OneCoin takes the value 2 implicitly, following DailyBonusLevel.
 */
namespace Segment.Moment.Scripts.Model
{
    public enum MomentType
    {
        Clear30Level = 0,
        DailyBonusLevel = 1,
        OneCoin,
    }
}
