/*
 * Holds shared UI objects and sprite tables for popups and effects. It toggles the loading overlay
 * and currency bars, maps server item ids to reward sprites, plays a timed coin effect and opens
 * popups after a delay. The coin effect and the delayed popups run as coroutines on this object,
 * so they stop if its GameObject is deactivated or destroyed. UIOverlayEffectManager sets
 * isWaitingToUpdateForCouponEffect before a coupon effect and clears it after.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Lobby and game UI shared by the popups: loading overlay, currency bars, reward sprites, the coin
/// effect and the popups opened after a delay.
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
    public GameObject ObjLoading;
    public GameObject ObjCoinCurrencyMenu;
    public GameObject ObjCouponCurrencyMenu;
    public GameObject ObjGetCoinEffect;

    // Indexed by server item id.
    public Sprite[] spriteServerRewardItems = new Sprite[19];
    // Indexed by coupon grade 0 to 3.
    public Sprite[] spriteBlackFridayCoupons = new Sprite[4];
    public Sprite[] spriteSeasonEventCharacters = new Sprite[2];
    public Sprite SpriteRewardCoupons;
    public Sprite SpriteRewardCoins;

    public TutorialBlockerEvent tutorialBlockerEvent;

    public bool isWaitingToUpdateForCouponEffect;

    public float coinEffectDuration = 1f;
    public float delayOpenPopup = 0.5f;

    /// <summary>
    /// Compares pixel sizes only, so a square screen counts as landscape.
    /// </summary>
    public ScreenOrientation CurrentOrientationLandscapeOrPortrait
    {
        get { return Screen.height > Screen.width ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft; }
    }

    public void ShowLoading()
    {
        ObjLoading.SetActive(true);
    }

    public void HideLoading()
    {
        ObjLoading.SetActive(false);
    }

    public void SetCoinCurrencyMenuLayer(bool isShow)
    {
        ObjCoinCurrencyMenu.SetActive(isShow);
    }

    public void SetCouponCurrencyMenuLayer(bool isShow)
    {
        ObjCouponCurrencyMenu.SetActive(isShow);
    }

    public void HideCouponCurrentMenuLayer()
    {
        SetCouponCurrencyMenuLayer(false);
    }

    public Sprite GetServerRewardItemTypeSprite(ServerItemIndex index)
    {
        // Out-of-range ids give null instead of throwing: with the default 19 slots, Coin 1 and
        // Coupon 16 fall inside, and id 19 or above gives null.
        return (int)index >= 0 && (int)index < spriteServerRewardItems.Length ? spriteServerRewardItems[(int)index] : null;
    }

    public Sprite GetServerRewardItemTypeSprite(PacketDataSepcPackageItemList item)
    {
        return GetServerRewardItemTypeSprite((ServerItemIndex)item.r_idx);
    }

    public Sprite GetServerRewardBlackFridayCouponSprite(int grade)
    {
        // The grade must lie within the array's range.
        return spriteBlackFridayCoupons[grade];
    }

    public void ShowGetCoinEffect(Transform from, Vector2 offset, Action onComplete, int coin)
    {
        // The Vector2 offset becomes a Vector3 with z 0 and is added to the world position.
        StartCoroutine(ProcessGetCoinEffect(from.position + (Vector3)offset, onComplete, coin));
    }

    /// <summary>
    /// coin is only logged. onComplete runs after the effect hides, coinEffectDuration seconds
    /// later in scaled time.
    /// </summary>
    IEnumerator ProcessGetCoinEffect(Vector3 position, Action onComplete, int coin)
    {
        Debug.Log("Coin effect +" + coin);
        ObjGetCoinEffect.transform.position = position;
        ObjGetCoinEffect.SetActive(true);

        yield return new WaitForSeconds(coinEffectDuration);

        ObjGetCoinEffect.SetActive(false);
        onComplete?.Invoke();
    }

    public void DelayOpenSeasonEventPack()
    {
        StartCoroutine(DelayOpenPopup(PopupType.PopupSeasonEventPack));
    }

    public void DelayOpenLifePopup()
    {
        StartCoroutine(DelayOpenPopup(PopupType.PopupLife));
    }

    IEnumerator DelayOpenPopup(PopupType type)
    {
        // Waits in scaled time, then opens without keepUnder, so whichever popup is on top at that
        // moment is hidden.
        yield return new WaitForSeconds(delayOpenPopup);
        MonoSingleton<PopupManager>.Instance.Open(type);
    }
}
