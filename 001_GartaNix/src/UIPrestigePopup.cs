/*
 * Runs the prestige confirmation panel. ShowComfirmation opens it, fills it through Refresh, fires
 * the ENTER_SECTION_TIME_WRAP ad pointcut and logs a tracking event. Refresh shows the current
 * wave, total tower level and current and next bonus factors. It enables the confirm button only
 * once the required wave is reached and otherwise shows the requirement text. While the component
 * is enabled, each wave start refreshes the open panel. OnConfirm closes the panel and hands over
 * to the rank-up popup event.
 */
using GartaNix;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIPrestigePopup : MonoBehaviour
{
    [SerializeField]
    private PrestigeConfig prestigeConfig;

    [SerializeField]
    private GameObject panelConfirm;

    [SerializeField]
    private TextMeshProUGUI txtCurrentWave;

    [SerializeField]
    private TextMeshProUGUI txtTotalLevel;

    [SerializeField]
    private TextMeshProUGUI txtCurrentRate;

    [SerializeField]
    private TextMeshProUGUI txtNextRate;

    [SerializeField]
    private TextMeshProUGUI txtLevelUp;

    [SerializeField]
    private TextMeshProUGUI txtRequiredWave;

    [SerializeField]
    private Button btnConfirm;

    private void OnEnable()
    {
        // Keeps the wave number and confirm button current while the panel is open. Refresh
        // ignores wave starts while the panel is closed.
        GameEvents.ON_WAVE_START += this.Refresh;
    }

    private void OnDisable()
    {
        GameEvents.ON_WAVE_START -= this.Refresh;
    }

    public void ShowComfirmation()
    {
        panelConfirm.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
        // Must come after the panel is activated, because Refresh returns early while the panel is
        // inactive.
        Refresh();
        PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_TIME_WRAP);
        TrackingGameEvents.ON_BUTTON_CLICKED.Raise(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_PRESTIGE);
    }

    void Refresh(bool restart = false)
    {
        if (!panelConfirm.activeSelf)
        {
            return;
        }

        // Waves are counted from 0 and shown from 1, as the required wave below.
        txtCurrentWave.text = (SpawnManager.Instance.CurrentWave + 1).ToString();
        txtTotalLevel.text = TowerManager.Instance.CurrentTotalLevel.ToString();
        // Bonus factors are prefixed with "x", so a factor of 2 shows as "x2".
        txtCurrentRate.text = "x" + PrestigeManager.Instance.BonusFactor;
        txtNextRate.text = "x" + PrestigeManager.Instance.NextBonusFactor;

        // Example: with RequiredWave 9 and CurrentWave 8, the panel shows wave 9, keeps confirm
        // disabled and asks for wave 10. At CurrentWave 9, confirm becomes enabled.
        if (SpawnManager.Instance.CurrentWave >= PrestigeManager.Instance.RequiredWave)
        {
            btnConfirm.interactable = true;
            txtLevelUp.gameObject.SetActive(true);
            txtRequiredWave.gameObject.SetActive(false);
        }
        else
        {
            btnConfirm.interactable = false;
            txtLevelUp.gameObject.SetActive(false);
            txtRequiredWave.gameObject.SetActive(true);
            txtRequiredWave.text = Localization.Instance.GetString("UI_PRESTIGE_BUTTON_NOT_ENOUGH_CONDITION") + " " + (PrestigeManager.Instance.RequiredWave + 1);
        }
    }

    public void OnConfirm()
    {
        // Closes this panel before raising the rank-up popup event.
        panelConfirm.SetActive(false);
        UIEvent.UI_OPEN_RANK_UP_POPUP.Raise();
    }
}
