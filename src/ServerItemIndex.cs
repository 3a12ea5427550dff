/// <summary>
/// Server item ids; amounts of RENEWABLE_BOOSTER are seconds.
/// </summary>
public enum ServerItemIndex
{
    Coin = 1,
    RENEWABLE_BOOSTER = 15,
    Coupon = 16,
}
