/*
 * Tests the popup stack held by Popups. Opening a popup hides the one beneath and closing it shows
 * that one again. The back key closes the top popup unless disabled, and the coupon menu follows
 * the current type. A common popup shows its texts and runs its actions.
 */
using UnityEngine;
using Xunit;

public class PopupManagerTests : World
{
    [Fact]
    public void StackHidesTheUnderPopupAndShowsItAgainOnClose()
    {
        var first = Open<Popup>(PopupType.PopupLife);
        var second = Open<Popup>(PopupType.PopupConnectionLost);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(PopupType.PopupConnectionLost, Popups.CurrentPopupType);

        second.OnEventClose();
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal(PopupType.PopupLife, Popups.CurrentPopupType);

        // Passing true opens the popup without hiding the one beneath.
        Popups.Open(PopupType.PopupConnectionLost, true);
        Assert.True(first.gameObject.activeSelf);

        // PopupType.None opens nothing and gives null.
        Assert.Null(Popups.Open(PopupType.None));
    }

    [Fact]
    public void CurrentTypeIsTheNewOneWhenTheSpinHides()
    {
        Open<PopupEventSpin>(PopupType.PopupEventSpin);
        GameLoop.Run(0.5f);
        var ui = MonoSingleton<UIManager>.Instance;
        // The coupon menu stays for the spin and the event shop but hides once PopupLife becomes
        // current.
        Assert.True(ui.ObjCouponCurrencyMenu.activeSelf);

        Open<PopupShopEvent>(PopupType.PopupShopEvent);
        Assert.True(ui.ObjCouponCurrencyMenu.activeSelf);

        Popups.Open(PopupType.PopupLife);
        Assert.False(ui.ObjCouponCurrencyMenu.activeSelf);
    }

    [Fact]
    public void BackKeyClosesTheTopPopupUnlessDisabled()
    {
        Open<Popup>(PopupType.PopupLife);
        Popups.DisableBackCloseEvent();
        GameLoop.PressKey(KeyCode.Escape);
        GameLoop.Frame();
        Assert.Equal(PopupType.PopupLife, Popups.CurrentPopupType);

        Popups.EnableBackCloseEvent();
        GameLoop.PressKey(KeyCode.Escape);
        GameLoop.Frame();
        Assert.Equal(PopupType.None, Popups.CurrentPopupType);
    }

    [Fact]
    public void CommonPopupShowsItsTextsAndRunsItsActions()
    {
        var confirmed = false;
        var closed = false;
        // After the texts come the confirm action, a null second action and the close action;
        // confirming runs both actions and empties the stack.
        var popup = Popups.OpenCommonPopup(PopupType.PopupCommonInfo, "Error", "Purchase error", () => confirmed = true, null, () => closed = true);
        Assert.Equal("Error", popup.textTitle.text);
        Assert.Equal("Purchase error", popup.textMessage.text);

        popup.OnPressConfirm();
        Assert.True(confirmed);
        Assert.True(closed);
        Assert.Equal(PopupType.None, Popups.CurrentPopupType);
    }
}
