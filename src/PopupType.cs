/// <summary>
/// One value per popup prefab that PopupManager can open.
/// </summary>
public enum PopupType
{
    None,
    PopupEventSpin,
    PopupAdRemove,
    PopupShopEvent,
    PopupSeasonEventPack,
    PopupRewardItems,
    PopupCommonInfo,
    PopupConnectionLost,
    PopupInAppPurchaseFailed,
    PopupLife,
    PopupCoppa,
    PopupNoticeGDPR,
    PopupBoosterPackEnhanced,
    PopupShopLifeUnlimited,
}
