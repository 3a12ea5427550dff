/*
 * Runs an eight-slot event roulette popup. Start fills each slot's coupon label and sprite from
 * the current season event data. Pressing spin starts an idle looping rotation while a spin
 * request goes to the server. When the reply arrives, waitNetworkClaim replaces the idle rotation
 * with a slowing spin that lands on the server's slot, and its completion applies the returned
 * free spins, coupons and coins, then reopens this popup and shows the reward. Static flags carry
 * state across that close and reopen, and Update closes the popup once the event end time has
 * passed.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class PopupEventSpin : Popup{
    /// <summary>
    /// Slot count. The 45-degree step per slot used by the landing rotations equals 360 / 8.
    /// </summary>
    private static readonly int MaxItem = 8;

    public RectTransform BGRectTransform;

    /// <summary>
    /// Seconds taken by the final slowing rotation in waitNetworkClaim and by the R-key spin.
    /// </summary>
    public float duration = 5f;

    public Image[] ImageRewardItems = new Image[MaxItem];

    /// <summary>
    /// Full turns added before the wheel lands on its slot; it also sets how many ticks the
    /// selector bar makes.
    /// </summary>
    public int numOfRotation = 10;

    private AudioSource loopSound;

    // For network
    private bool enableButton = true;
    /// <summary>
    /// True while a spin request is outstanding; TweenLoopRotateCallback restarts the idle spin
    /// only while it is set.
    /// </summary>
    private bool onNetwork;
    /// <summary>
    /// Held so waitSpinResult can apply the server result after the landing tween completes.
    /// </summary>
    private ResPacketEventSpin resultNetData;

    public GameObject rouletteBody;
    public GameObject selectBar;
    /// <summary>
    /// Scratch buffers that Update fills from the background's offsets and writes back every frame.
    /// </summary>
    private Vector2 resizePosMax = Vector2.zero;

    private Vector2 resizePosMin = Vector2.zero;
    private Tweener tweenBody;
    private Tweener tweenSelectBar;
    public Text[] TextRewardItemValues = new Text[MaxItem];

    public GameObject spinButton;

    public GameObject eventShopButton;

    private DateTime endDateTime;
    public Text TextRemainTime;

    public GameObject freeSpinButton;
    public GameObject coinSpinButton;


    public const string EVENT_SPIN_FIRST_TUTORIAL = "EVENT_SPIN_FIRST_TUTORIAL";

    /// <summary>
    /// Static, so it persists across popup instances; it is true for a whole spin and makes
    /// OnClickEventShop ignore presses.
    /// </summary>
    public static bool isSpin;
    /// <summary>
    /// Set after a result is applied so the reopened popup shows the coupon reward effect in
    /// OnEnableCoroutine.
    /// </summary>
    public static bool isAfterEventSpin;
    /// <summary>
    /// Set when a spin uses the last free spin, so waitSpinResult also opens the event shop
    /// afterwards.
    /// </summary>
    public static bool isLastFreeSpin;

    public override void Start() {
        // The end time is a Unix timestamp from the event at the current season index; Update
        // counts down to it against DateTime.UtcNow.
        endDateTime = Utils.UnixTimeStampToDateTime(MonoSingleton<ServerDataTable>.Instance.m_dicTableEvent[
            MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventDataIndex()].event_info.end_time);

        var eventInfo = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();

        // Shows the free-spin button when any free spins remain and the coin button otherwise.
        if (eventInfo.event_info.free_coin > 0) {
            freeSpinButton.SetActive(true);
            coinSpinButton.SetActive(false);
        } else {
            freeSpinButton.SetActive(false);
            coinSpinButton.SetActive(true);
        }

        // i runs from 1 to MaxItem, so every access uses i - 1; spin_info and both UI arrays need
        // at least eight entries.
        for (var i = 1; i <= MaxItem; i++) {
            var amountText = "x " + eventInfo.event_info.spin_info[i - 1].amount;

            var rate = 1f;
            // The grade sets both the sprite and the label style. For example, an amount of 95
            // gives grade 3, yellow text and a 1.4 scale, while an amount of 30 gives grade 1 and
            // plain text at scale 1.
            var couponGrade = GetCouponImageGrade(eventInfo.event_info.spin_info[i - 1].amount);

            switch (couponGrade)
            {
                case 0: break;
                case 1: break;
                case 2:

                    // Grade 2 covers amounts 70 to 89, so this light colour applies only to an
                    // amount of exactly 89.
                    if(eventInfo.event_info.spin_info[i - 1].amount >= 89)
                    {
                        amountText = "<color=#e5e5e5>" +  amountText + "</color>";
                    }
                    else
                    {
                        amountText = "<color=#ff9373>" + amountText + "</color>";
                    }
                    
                    rate = 1.2f;
                    break;
                case 3:
                    amountText = "<color=#ffe400>" + amountText + "</color>";
                    rate = 1.4f;
                    break;
            }

            TextRewardItemValues[i - 1].text = amountText;
            TextRewardItemValues[i - 1].transform.localScale = new Vector3(rate, rate, rate);

            ImageRewardItems[i - 1].sprite = MonoSingleton<UIManager>.Instance.GetServerRewardBlackFridayCouponSprite(couponGrade);
            // SetNativeSize resizes each image to its grade's sprite, since the sprites can differ
            // in size.
            ImageRewardItems[i - 1].SetNativeSize();
        }

        base.Start();
    }

    /// <summary>
    /// Thresholds: 90 and above gives 3, 70–89 gives 2, 20–69 gives 1, and anything below 20,
    /// including zero or negative amounts, gives 0.
    /// </summary>
    private int GetCouponImageGrade(int amount)
    {
        if (amount >= 90)
        {
            return 3;
        }
        else if (amount >= 70)
        {
            return 2;
        }
        else if (amount >= 20)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public override void OnEnable() {
        base.OnEnable();

        // isSpin is static, so it is reset each time the popup is shown in case a previous
        // instance left it set.
        isSpin = false;
        StartCoroutine(OnEnableCoroutine());
    }

    public void OnDisable() {
        isSpin = false;

        // Keeps the coupon currency layer when the current popup is the event shop, and hides it
        // otherwise.
        if (MonoSingleton<PopupManager>.Instance.CurrentPopupType != PopupType.PopupShopEvent) {
            MonoSingleton<UIManager>.Instance.HideCouponCurrentMenuLayer();
        }
    }

    public IEnumerator OnEnableCoroutine() {
        // Waits 0.3 s after enabling before showing the tutorial or the reward effect.
        yield return new WaitForSeconds(0.3f);

        // A stored value of 0 means the tutorial has not been seen. The tutorial takes precedence
        // over the reward effect, and the flags below are cleared in either case.
        if (ObscuredPrefs.GetInt(EVENT_SPIN_FIRST_TUTORIAL, 0) == 0) {
            MonoSingleton<UIManager>.Instance.tutorialBlockerEvent.StartBlockerEvent(TutorialBlockerType.EventSpin);
        } else if (isAfterEventSpin) {
            MonoSingleton<UIOverlayEffectManager>.Instance.ShowGetRewardEffect(ServerItemIndex.Coupon);
        }

        // Clearing both flags here means a later reopen from elsewhere shows no reward effect.
        isAfterEventSpin = false;
        isLastFreeSpin = false;
        MonoSingleton<UIManager>.Instance.SetCouponCurrencyMenuLayer(true);
    }

    public void OnClickEventShop() {
        if(isSpin) return; // 광클 방지

        MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupShopEvent);
    }

    public void OnPressSpin() {
        // enableButton stays false from a press onward and is restored only by a failed reply.
        if (!enableButton) {
            return;
        }

        var eventInfo = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();

        // Spins cost 3 coins, the same figure waitSpinResult reports as consumed. With fewer coins
        // and no free spin, the pack popup opens instead.
        if (MonoSingleton<PlayerDataManager>.Instance.Coin < 3 && eventInfo.event_info.free_coin == 0) {
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupSeasonEventPack);
            return;
        }

        // The flags are locked and onNetwork is set before the request goes out, so the idle tween
        // keeps looping until the reply arrives.
        isSpin = true;
        MonoSingleton<PopupManager>.Instance.DisableBackCloseEvent();
        enableButton = false;
        DoRotateBoardTween();
        onNetwork = true;

        MonoSingleton<AppEventManager>.Instance.SendAppEventBlackFridaySpinStart();

        // A free_coin of exactly 1 means this spin uses the last free spin.
        if ( eventInfo.event_info.free_coin == 1)
        {
            isLastFreeSpin = true;
        }

        // Sends "y" when a free spin is available and "n" otherwise; the reply arrives in
        // waitNetworkClaim.
        NetRequestEventSpin.Request(eventInfo.event_info.free_coin > 0 ? "y" : "n", waitNetworkClaim);
    }

    void waitNetworkClaim(ResPacketEventSpin res) {
        onNetwork = false;
        // A spin counts only if the response, its spin data and its reward are all present and the
        // response is not an error.
        if (res != null && res.m_EVENT_SPIN != null && res.m_EVENT_SPIN.spin_reward != null && !res.IsError()) {
            resultNetData = res;
            enableButton = false;
            // spin_no is 1-based. For example, spin_no 3 gives slotIndex 2, so with the default
            // settings the body turns 360 * 10 + 2 * 45 = 3690 degrees.
            var slotIndex = res.m_EVENT_SPIN.spin_reward.spin_no - 1;
            StopRouletteTween();

            if (rouletteBody && selectBar) {
                // Both rotations are reset to identity so the additive rotations below are
                // measured from zero.
                rouletteBody.transform.localRotation = Quaternion.identity;
                selectBar.transform.localRotation = Quaternion.identity;

                Ease ease = Ease.OutCirc;
                // This landing tween is not stored in tweenBody; its completion starts
                // doSpinResult.
                rouletteBody.transform.DOLocalRotate(
                    new Vector3(0, 0, (360 * numOfRotation) + slotIndex * 45), duration, RotateMode.LocalAxisAdd)
                    .SetEase(ease)
                    .OnComplete(doSpinResult);

                var sequence = DOTween.Sequence();
                // Each loop turns the bar -36 degrees over 0.0625 s. It runs numOfRotation *
                // MaxItem + slotIndex times (82 with the defaults and slot index 2), and one +36
                // degree step follows it.
                sequence.Append(
                    selectBar.transform.DOLocalRotate(new Vector3(0, 0, -36f), 0.0625f, RotateMode.LocalAxisAdd)
                        .SetLoops(numOfRotation * MaxItem + slotIndex));
                // The OutCirc ease applies to the whole sequence, so the ticks slow down along
                // with the wheel.
                sequence.SetEase(ease)
                    .Append(selectBar.transform.DOLocalRotate(new Vector3(0, 0, 36f), 0.0625f,
                        RotateMode.LocalAxisAdd))
                    .Play();

                SoundSFX.Play("SR_Lobby_wheel_end");
            }
        } else {
            // On failure, the lock, back-close handling and button are restored so the player can
            // retry.
            StopRouletteTween();
            isSpin = false;
            MonoSingleton<PopupManager>.Instance.EnableBackCloseEvent();
            enableButton = true;
            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupConnectionLost);
        }
    }

    private void doSpinResult() {
        StartCoroutine(waitSpinResult());
    }

    private IEnumerator waitSpinResult() {
        // Pauses 0.5 s after the wheel stops before applying the result.
        yield return new WaitForSeconds(0.5f);
        if (resultNetData != null) {
            var eventInfo = MonoSingleton<ServerDataTable>.Instance.GetCurrentSeaonEventData();
            // A free spin spends no coins.
            var coinConsumed = eventInfo.event_info.free_coin > 0 ? 0 : 3;

            // free_coin is overwritten only after coinConsumed has been computed from its old
            // value.
            eventInfo.event_info.free_coin = resultNetData.m_EVENT_SPIN.free_coin;
            eventInfo.event_info.user_spin_count = resultNetData.m_EVENT_SPIN.user_spin_count;
            // The server's coupon total is written to both the player data and the event info.
            MonoSingleton<PlayerDataManager>.Instance.Coupon = eventInfo.event_info.user_coupon =
                resultNetData.m_EVENT_SPIN.user_coupon;

            // Sent before SetCoin, so the Coin argument is still the balance before the spin and
            // the server's value is the balance after it.
            MonoSingleton<AppEventManager>.Instance.SendAppEventCoinConsumed(
                coinConsumed,
                MonoSingleton<PlayerDataManager>.Instance.CurrentLevelNo,
                MonoSingleton<PlayerDataManager>.Instance.Coin,
                resultNetData.m_EVENT_SPIN.myinfo.coin,
                AppEventManager.CoinCategory.BlackFridaySpin,
                "Black Friday Spin",
                -1);
            MonoSingleton<PlayerDataManager>.Instance.SetCoin(resultNetData.m_EVENT_SPIN.myinfo.coin);

            MonoSingleton<AppEventManager>.Instance.SendAppEventBlackFridaySpinResult(resultNetData.m_EVENT_SPIN.spin_reward.amount);

            // Closes without scheduling the pack popup, then reopens with isAfterEventSpin set so
            // the reopened popup can show the reward effect.
            OnEnventCloseOnly();
            isAfterEventSpin = true;
            isSpin = false;

            MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupEventSpin);

            // On the last free spin, the effect is shown here and the flag is cleared so the
            // reopened popup does not repeat it; the event shop then opens.
            if (isLastFreeSpin)
            {
                if(isAfterEventSpin)
                {
                    MonoSingleton<UIOverlayEffectManager>.Instance.ShowGetRewardEffect(ServerItemIndex.Coupon);
                    isAfterEventSpin = false;
                }
                
                MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupShopEvent);
            }
            
            // The reward popup opens last and shows the amount won in coupons.
            var popup = MonoSingleton<PopupManager>.Instance.Open(PopupType.PopupRewardItems)
                as PopupRewardItems;
            if (popup) {
                popup.SetDataForCoupon(resultNetData.m_EVENT_SPIN.spin_reward.amount);
            }
        }
    }


    /// <summary>
    /// Kills only the idle tweens stored in tweenBody and tweenSelectBar, and only if they are
    /// playing. It also stops the loop sound.
    /// </summary>
    void StopRouletteTween() {
        if (tweenBody != null) {
            if (tweenBody.IsPlaying()) {
                tweenBody.Kill();
            }
        }

        if (tweenSelectBar != null) {
            if (tweenSelectBar.IsPlaying()) {
                tweenSelectBar.Kill();
            }
        }

        if (loopSound) {
            loopSound.Stop();
        }
    }
    /// <summary>
    /// The body makes 8 linear turns in 1 s. The bar yoyos through 64 loops of 1/64 s each, so both
    /// finish together after 1 s.
    /// </summary>
    private void DoRotateBoardTween() {
        StopRouletteTween();
        var idleTurns = 8;
        rouletteBody.transform.localRotation = Quaternion.identity;
        // On completion, TweenLoopRotateCallback starts another cycle while the request is still
        // pending.
        tweenBody = rouletteBody.transform.DOLocalRotate(new Vector3(0, 0, 360 * idleTurns), 1, RotateMode.LocalAxisAdd)
            .SetEase(Ease.Linear)
            .OnComplete(TweenLoopRotateCallback)
            .SetDelay(0.01f);
        selectBar.transform.localRotation = Quaternion.identity;
        tweenSelectBar = selectBar.transform.DOLocalRotate(new Vector3(0, 0, -36f), 1f / (idleTurns * MaxItem))
            .SetLoops(idleTurns * MaxItem, LoopType.Yoyo)
            .SetEase(Ease.Linear)
            .SetDelay(0.01f);

        // The handle is kept so StopRouletteTween can stop the loop sound.
        loopSound = SoundSFX.Play("SR_Lobby_wheel_loop");
    }

    /// <summary>
    /// Once the reply has cleared onNetwork, the cycle is not restarted.
    /// </summary>
    private void TweenLoopRotateCallback() {
        if (onNetwork) {
            DoRotateBoardTween();
        }
    }

    void Update() {
        // Counts down each frame. At or past the end time, the popup hides the lobby icon, closes
        // without scheduling the pack popup, and skips the layout code below.
        var remainTime = endDateTime - DateTime.UtcNow;
        if (remainTime.TotalSeconds > 0) {
            TextRemainTime.text = Utils.GetTimeFormat((int)remainTime.TotalSeconds);
        } else {
            MonoSingleton<LobbyManager>.Instance.ShowLobbyIcon(LobbyIconType.EventSpin, false);
            
            OnEnventCloseOnly();
            return;
        }

        resizePosMin = BGRectTransform.offsetMin;
        resizePosMax = BGRectTransform.offsetMax;

        // In landscape the background's horizontal offsets are zero; in portrait it extends 100
        // units past each side.
        if (Screen.width > Screen.height) {
            resizePosMin.x = 0;
            resizePosMax.x = 0;
        } else {
            resizePosMin.x = -100;
            resizePosMax.x = 100;
        }

        BGRectTransform.offsetMin = resizePosMin;
        BGRectTransform.offsetMax = resizePosMax;

        // Pressing R plays the landing animation on a random slot locally; no request is sent and
        // no reward is applied.
        if (Input.GetKeyDown(KeyCode.R)) {
            var randomIndex = UnityEngine.Random.Range(0, MaxItem);
            Ease ease = Ease.OutCirc;
            rouletteBody.transform.DOLocalRotate(
                new Vector3(0, 0, transform.localRotation.z + 360 * numOfRotation + randomIndex * 45), duration, RotateMode.LocalAxisAdd)
                .SetEase(ease);

            var sequence = DOTween.Sequence();
            sequence.Append(
                selectBar.transform.DOLocalRotate(new Vector3(0, 0, -36f), 0.0625f, RotateMode.LocalAxisAdd)
                    .SetLoops(numOfRotation * MaxItem + randomIndex));
            sequence.SetEase(ease)
                .Append(selectBar.transform.DOLocalRotate(new Vector3(0, 0, 36f), 0.0625f,
                    RotateMode.LocalAxisAdd))
                .Play();
        }
    }

    /// <summary>
    /// Closes through the base only, without scheduling the season event pack popup.
    /// </summary>
    public void OnEnventCloseOnly() {
        base.OnEventClose();
    }

    /// <summary>
    /// A normal close also asks the UI manager to open the season event pack popup after a delay.
    /// </summary>
    public override void OnEventClose() {
        base.OnEventClose();

        MonoSingleton<UIManager>.Instance.DelayOpenSeasonEventPack();
    }
}
