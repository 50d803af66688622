/*
 * Raises the open-settings event, which the settings popup answers by showing itself.
 */
using UnityEngine;

public class UISettingsBtn : MonoBehaviour {

    public void OpenSettings()
    {
        UIEvent.UI_OPEN_SETTINGS_POPUP.Raise();
    }
}
