/*
 * Shows one reward image for effectDuration seconds through a coroutine. For coupons, it raises
 * UIManager's isWaitingToUpdateForCouponEffect for that span.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward effect over the UI. While a coupon effect plays, the coupon labels wait for it.
/// </summary>
public class UIOverlayEffectManager : MonoSingleton<UIOverlayEffectManager>
{
    public Image ImageRewardEffect;
    public float effectDuration = 1f;

    public void ShowGetRewardEffect(ServerItemIndex index)
    {
        StartCoroutine(ProcessGetRewardEffect(index));
    }

    IEnumerator ProcessGetRewardEffect(ServerItemIndex index)
    {
        Debug.Log("Reward effect " + index);
        // Only coupons set the flag. The same coroutine lowers it after the wait, so it stays up
        // for effectDuration seconds in scaled time.
        var isCoupon = index == ServerItemIndex.Coupon;
        if (isCoupon)
        {
            MonoSingleton<UIManager>.Instance.isWaitingToUpdateForCouponEffect = true;
        }
        // The sprite comes from UIManager's table indexed by server item id, so an id outside the
        // table leaves the image with no sprite.
        ImageRewardEffect.sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite(index);
        ImageRewardEffect.gameObject.SetActive(true);

        yield return new WaitForSeconds(effectDuration);

        ImageRewardEffect.gameObject.SetActive(false);
        if (isCoupon)
        {
            MonoSingleton<UIManager>.Instance.isWaitingToUpdateForCouponEffect = false;
        }
    }
}
