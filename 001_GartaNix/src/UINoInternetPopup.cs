/*
 * Shows the no-internet panel with a popup sound when ON_SHOW_NO_INTERNET_POPUP is raised. OnClose
 * hides it with a back sound.
 */
using GartaNix;
using UnityEngine;

public class UINoInternetPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;

    void OnEnable()
    {
        // Listens only while enabled. The panel is a separate object, so closing it leaves this
        // listener in place.
        GameEvents.ON_SHOW_NO_INTERNET_POPUP += OnShow;
    }

    void OnDisable()
    {
        GameEvents.ON_SHOW_NO_INTERNET_POPUP -= OnShow;
    }

    private void OnShow()
    {
        Utility.Log("[UINoInternetPopup] Show");
        panel.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void OnClose()
    {
        Utility.Log("[UINoInternetPopup] Close");
        panel.SetActive(false);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_BACK);
    }
}
