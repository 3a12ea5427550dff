/// <summary>
/// Store product indexes of the booster bundles: package 21 to 25 plus 9.
/// </summary>
public enum Define_PackIndex
{
    INDEX_BOOSTERITEM_BUNDLE_NON_PAYER = 30,
    INDEX_BOOSTERITEM_BUNDLE_PAYER_2 = 31,
    INDEX_BOOSTERITEM_BUNDLE_PAYER_3 = 32,
    INDEX_BOOSTERITEM_BUNDLE_PAYER_4 = 33,
    INDEX_BOOSTERITEM_BUNDLE_PAYER_5 = 34,
}
