using System;
using UnityEngine;

/// <summary>
/// Base of every popup. PopupManager opens it from the prefab of its popupType and closes it.
/// </summary>
public class Popup : MonoBehaviour
{
    public PopupType popupType;

    public DateTime PopupOpenDateTime;

    public virtual void Start()
    {
        PopupOpenDateTime = DateTime.Now;
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnEventClose()
    {
        MonoSingleton<PopupManager>.Instance.Close(this);
    }
}
