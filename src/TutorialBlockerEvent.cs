using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// First-time explanation shown over a popup; a tap hides it. Each blocker is stored as seen, so it
/// shows once.
/// </summary>
public class TutorialBlockerEvent : MonoBehaviour
{
    public GameObject ObjBlockerEventSpin;

    public void StartBlockerEvent(TutorialBlockerType type)
    {
        switch (type)
        {
            case TutorialBlockerType.EventSpin:
                ObjBlockerEventSpin.SetActive(true);
                ObscuredPrefs.SetInt(PopupEventSpin.EVENT_SPIN_FIRST_TUTORIAL, 1);
                break;
        }
    }

    public void OnTapBlocker()
    {
        ObjBlockerEventSpin.SetActive(false);
    }
}
