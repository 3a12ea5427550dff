using System;
using UnityEngine.UI;

/// <summary>
/// Popup with a title and a message; its confirm and cancel buttons run the given actions and
/// close it, and onClose runs whenever it closes.
/// </summary>
public class PopupCommonInfo : Popup
{
    public Text textTitle;
    public Text textMessage;

    Action onConfirm;
    Action onCancel;
    Action onClose;

    public void SetData(string title, string message, Action onConfirm, Action onCancel, Action onClose)
    {
        textTitle.text = title;
        textMessage.text = message;
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
        this.onClose = onClose;
    }

    public void OnPressConfirm()
    {
        onConfirm?.Invoke();
        OnEventClose();
    }

    public void OnPressCancel()
    {
        onCancel?.Invoke();
        OnEventClose();
    }

    public override void OnEventClose()
    {
        base.OnEventClose();
        onClose?.Invoke();
    }
}
