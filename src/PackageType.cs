/// <summary>
/// Package kinds with fixed integer values from 1 to 29. Code elsewhere compares plain int package
/// indexes against these values, for example UnlimitedLife15m through UnlimitedLife120m (26 to 29),
/// so renumbering a member changes which package matches.
/// </summary>
public enum PackageType//기획서 기준
{
    StarterPack = 1,
    UnlimitedLifePack = 2,
    BoosterHammerPack = 3,
    BoosterCandyCranePack = 4,
    BoosterCandyBombPack = 5,
    BuybackPack1 = 6,
    BuybackPack2 = 7,
    SeasonEvent = 8,
    BlackFridayEventPack1 = 9,
    BlackFridayEventPack2 = 10,
    BlackFridayEventPack3 = 11,
    BlackFridayEventPack4 = 12,
    BlackFridayEventPack5_NoPayer = 13,
    ADFree1 = 14,
    ADFree2 = 15,
    ADFree3 = 16,
    CoinStoreStarterPack1 = 17,
    CoinStoreStarterPack2 = 18,
    CoinStoreStarterPack3 = 19,
    CoinStoreStarterPack4 = 20,
    PreBooster3Move = 21,
    PreBooster4Move = 22,
    PreBooster5Move = 23,
    PreBooster6Move = 24,
    PreBooster7Move = 25,
    UnlimitedLife15m =26,
    UnlimitedLife30m =27,
    UnlimitedLife60m =28,
    UnlimitedLife120m =29
};
