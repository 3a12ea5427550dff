using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens popups from their prefabs on a stack. The popup under a new one is hidden unless kept,
/// and shown again when the one above it closes. Escape (Android back) closes the top popup.
/// </summary>
public class PopupManager : MonoSingleton<PopupManager>
{
    public List<Popup> listPopupPrefab = new List<Popup>();

    public PopupType CurrentPopupType = PopupType.None;

    List<Popup> listOpenPopup = new List<Popup>();
    bool isBackCloseEnabled = true;

    public Popup Open(PopupType type, bool keepUnder = false)
    {
        var prefab = listPopupPrefab.Find(p => p.popupType == type);
        if (!prefab)
        {
            Debug.Log("PopupManager: no prefab for " + type);
            return null;
        }

        var under = listOpenPopup.Count > 0 ? listOpenPopup[listOpenPopup.Count - 1] : null;

        // The new type is current before the one under it hides, so its OnDisable can read it.
        CurrentPopupType = type;
        if (under && !keepUnder)
        {
            under.gameObject.SetActive(false);
        }

        var popup = Instantiate(prefab.gameObject).GetComponent<Popup>();
        popup.transform.SetParent(transform);
        listOpenPopup.Add(popup);
        popup.gameObject.SetActive(true);
        return popup;
    }

    public void Close(Popup popup)
    {
        var wasTop = listOpenPopup.Count > 0 && listOpenPopup[listOpenPopup.Count - 1] == popup;
        listOpenPopup.Remove(popup);
        isBackCloseEnabled = true;
        var top = listOpenPopup.Count > 0 ? listOpenPopup[listOpenPopup.Count - 1] : null;

        if (wasTop)
        {
            CurrentPopupType = top ? top.popupType : PopupType.None;
        }
        Destroy(popup.gameObject);
        if (wasTop && top)
        {
            top.gameObject.SetActive(true);
        }
    }

    public PopupCommonInfo OpenCommonPopup(PopupType type, string title, string message,
        Action onConfirm = null, Action onCancel = null, Action onClose = null, bool keepUnder = false)
    {
        var popup = Open(type, keepUnder) as PopupCommonInfo;
        if (popup)
        {
            popup.SetData(title, message, onConfirm, onCancel, onClose);
        }
        return popup;
    }

    public void DisableBackCloseEvent()
    {
        isBackCloseEnabled = false;
    }

    public void EnableBackCloseEvent()
    {
        isBackCloseEnabled = true;
    }

    void Update()
    {
        if (isBackCloseEnabled && listOpenPopup.Count > 0 && Input.GetKeyDown(KeyCode.Escape))
        {
            listOpenPopup[listOpenPopup.Count - 1].OnEventClose();
        }
    }
}
