/*
 * Groups A to D valued 0 to 3, plus None at -1.
 */
namespace Segment.Moment.Scripts.Model
{
    public enum InterstitalADTestGroup
    {
        None = -1,
        A = 0,
        B = 1,
        C = 2,
        D = 3,
    }
}
