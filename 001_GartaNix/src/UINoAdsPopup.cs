/*
 * Opens the no-ads popup content with a popup sound when ON_SHOW_NO_ADS_POPUP is raised. OnClose
 * hides the content again.
 */
using GartaNix;
using UnityEngine;

public class UINoAdsPopup : MonoBehaviour
{
    [SerializeField]
    GameObject content;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        // The handler is attached only while this component is enabled. The popup is shown by
        // toggling the separate content object, so the listener itself stays active.
        GameEvents.ON_SHOW_NO_ADS_POPUP += OnShow;
    }

    void OnDisable()
    {
        GameEvents.ON_SHOW_NO_ADS_POPUP -= OnShow;
    }

    private void OnShow()
    {
        Utility.Log("[UINoAdsPopup] Show");
        content.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void OnClose()
    {
        content.SetActive(false);
    }
}
