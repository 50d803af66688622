/*
 * Sets a panel's vertical position from the device type and the remove-ads state. It runs once at
 * Start and again whenever ON_REMOVE_ADS_ACTIVATED fires.
 */
using GartaNix;
using UnityEngine;

public class UIPanelAdPlaceholder : MonoBehaviour
{
    [SerializeField]
    private RectTransform rect;

    void Start()
    {
        GameEvents.ON_REMOVE_ADS_ACTIVATED += this.ChangeTopBarPosition;
        this.ChangeTopBarPosition();
    }

    void OnDestroy()
    {
        GameEvents.ON_REMOVE_ADS_ACTIVATED -= this.ChangeTopBarPosition;
    }

    /// <summary>
    /// Uses four fixed y values and keeps x unchanged. On iPhone X the y is 490 with ads removed
    /// and 250 with ads. On other devices it is 640 and 400. Removing ads raises the panel by 240,
    /// and iPhone X places it 150 lower, matching the shift in UIMainMenu.
    /// </summary>
    void ChangeTopBarPosition()
    {
        if (Singleton<LoopWrapper>.Instance.IsIPhoneX)
        {
            if (ProfileManager.Instance.userProfile.isRemovedAds)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 490);
            }
            else
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 250);
            }
        }
        else
        {
            if (ProfileManager.Instance.userProfile.isRemovedAds)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 640);
            }
            else
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 400);
            }
        }
    }
}
