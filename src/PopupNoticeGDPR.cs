/*
 * Shows a GDPR notice popup. It reports an analytics event with false when it starts and with true
 * when it is destroyed, and its details button opens the policy page.
 */
using UnityEngine;

public class PopupNoticeGDPR : PopupCombination {
    public override void Start() {
        base.Start();
        MonoSingleton<AppEventManager>.Instance.SendAppEventMISCGDPRPopup(false, 2);
    }

    // 팝업이 닫힐 때, GDPR 강제 노출 용도
    private void OnDestroy()
    {
        MonoSingleton<AppEventManager>.Instance.SendAppEventMISCGDPRPopup(true, 2);
    }

    public void OnPressShowDetails() {
        Application.OpenURL("http://policy.example/pp.html");
    }
}
