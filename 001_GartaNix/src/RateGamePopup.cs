/*
 * Shows the custom rate popup on UI_SHOW_RATE_GAME for the object's lifetime and stores the OK and
 * denied callbacks. The OK button runs the first callback and the denied button runs the second
 * with false. Both then hide Display.
 */
using UnityEngine;

public class RateGamePopup : MonoBehaviour
{
    [SerializeField]
    private GameObject Display;

    private System.Action m_okCallback;
    private System.Action<bool> m_denieCallback;

    private void Awake()
    {
        UIEvent.UI_SHOW_RATE_GAME += OnShow;
    }

    private void OnDestroy()
    {
        UIEvent.UI_SHOW_RATE_GAME -= OnShow;
    }

    private void OnShow(string content, System.Action okCallback, System.Action<bool> deniedCallback, bool shouldShowNotAgain)
    {
        // Each show replaces the callbacks from the previous one.
        m_okCallback = okCallback;
        m_denieCallback = deniedCallback;

        Display.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void OnOKPressed()
    {
        if (m_okCallback != null)
        {
            // Here the callback runs before Display is hidden.
            m_okCallback();
        }
        Display.SetActive(false);
    }

    public void OnDeniedPressed()
    {
        if (m_denieCallback != null)
        {
            m_denieCallback(false);
        }

        Display.SetActive(false);
    }
}
