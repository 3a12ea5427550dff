using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text label mirroring the player's coupon count each frame.
/// </summary>
public class UpdateCoupon : MonoBehaviour {

	private Text text;
	// Use this for initialization
	void Start ()
	{
		text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// Skips updates while a coupon effect animates, so the label does not jump ahead of the
		// animation.
		if(text && !MonoSingleton<UIManager>.Instance.isWaitingToUpdateForCouponEffect)
		{
			text.text = Utils.GetCurrencyNumberString(MonoSingleton<PlayerDataManager>.Instance.Coupon);
		}
	}
}
