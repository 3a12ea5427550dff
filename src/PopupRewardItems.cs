/*
 * Fills a fixed row of reward slots, each an icon and an "x" count, from granted rewards; the
 * coupon variant puts the dedicated coupon sprite in the first slot.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the rewards just granted, one slot each; slots beyond the rewards are hidden.
/// </summary>
public class PopupRewardItems : Popup
{
    public Image[] imageRewards = new Image[4];
    public Text[] textRewardCounts = new Text[4];

    public void SetData(RewardItemData[] items)
    {
        for (int i = 0; i < imageRewards.Length; i++)
        {
            // The loop runs over the slot count, so with 2 rewards and 4 slots, slots 2 and 3 are
            // hidden, and rewards beyond the last slot are not shown.
            imageRewards[i].gameObject.SetActive(i < items.Length);
            textRewardCounts[i].gameObject.SetActive(i < items.Length);
            if (i < items.Length)
            {
                imageRewards[i].sprite = MonoSingleton<UIManager>.Instance.GetServerRewardItemTypeSprite(items[i].item_index);
                textRewardCounts[i].text = "x" + items[i].value;
            }
        }
    }

    public void SetDataForCoupon(int amount)
    {
        SetData(new RewardItemData[] { new RewardItemData { item_index = ServerItemIndex.Coupon, value = amount } });
        // This runs after SetData, so the coupon sprite replaces the one looked up by item id.
        imageRewards[0].sprite = MonoSingleton<UIManager>.Instance.SpriteRewardCoupons;
    }
}
