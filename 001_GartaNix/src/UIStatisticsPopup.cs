/*
 * Statistics popup that fills its labels from the statistics and prestige managers each time Show
 * opens it. The figures are a snapshot taken at opening and do not update while it stays open.
 * Time values arrive as ready strings, large counts go through LargeNumberDisplayer, and the last
 * three counts use plain ToString.
 */
using TMPro;
using UnityEngine;

public class UIStatisticsPopup : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    /// <summary>
    /// Space adds 20 pixels of Inspector spacing above the label fields and has no effect at
    /// runtime.
    /// </summary>
    [Space(20)]
    [SerializeField] private TextMeshProUGUI txtTotalPlayTime;
    [SerializeField] private TextMeshProUGUI txtTimeSinceInstall;
    [SerializeField] private TextMeshProUGUI txtBestWave;
    [SerializeField] private TextMeshProUGUI txtTotalCoinsEarned;
    [SerializeField] private TextMeshProUGUI txtOfflineCoinsEarned;
    [SerializeField] private TextMeshProUGUI txtTotalDamage;
    [SerializeField] private TextMeshProUGUI txtSkillDamage;
    [SerializeField] private TextMeshProUGUI txtTapDamage;
    [SerializeField] private TextMeshProUGUI txtCriticalTaps;
    [SerializeField] private TextMeshProUGUI txtBestDps;
    [SerializeField] private TextMeshProUGUI txtEnemiesKilled;
    [SerializeField] private TextMeshProUGUI txtDamageUpgrade;
    [SerializeField] private TextMeshProUGUI txtSpeedUpgrade;
    [SerializeField] private TextMeshProUGUI txtCoinRate;
    [SerializeField] private TextMeshProUGUI txtPrestigeLevel;
    [SerializeField] private TextMeshProUGUI txtGiftOpened;
    [SerializeField] private TextMeshProUGUI txtBoosterUsed;
    [SerializeField] private TextMeshProUGUI txtReviveUsed;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Show()
    {
        panel.SetActive(true);
        // Refresh runs right after the panel is activated, so the labels are filled in the same
        // call that shows them.
        Refresh();
        TrackingGameEvents.ON_BUTTON_CLICKED.Invoke(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_STATISTICS);
    }

    void Refresh()
    {
        txtTotalPlayTime.text = StatisticsManager.Instance.TotalPlayTime();
        txtTimeSinceInstall.text = StatisticsManager.Instance.PlayTimeSinceInstall();
        // Adds one before display, so a stored best wave of 0 shows as 1.
        txtBestWave.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.BestWave() + 1);
        txtTotalCoinsEarned.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.TotalCoinsEarned());
        txtOfflineCoinsEarned.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.OfflineCoinsEarned());
        txtTotalDamage.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.TotalDamageDealt());
        txtTapDamage.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.TapDamageDealt());
        txtSkillDamage.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.SkillDamageDealt());
        txtCriticalTaps.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.TotalCriticalTaps());
        txtBestDps.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.BestDPS());
        txtEnemiesKilled.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.TotalEnemyKilled());
        txtDamageUpgrade.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.TotalDamageUpgrade());
        txtSpeedUpgrade.text = LargeNumberDisplayer.NumberToString(StatisticsManager.Instance.TotalSpeedUpgrade());
        // The coin rate is the prestige bonus factor printed raw with an x prefix, not passed
        // through LargeNumberDisplayer.
        txtCoinRate.text = "x" + PrestigeManager.Instance.BonusFactor;
        txtPrestigeLevel.text = PrestigeManager.Instance.CurrentPrestigeLevel.ToString();
        // These three counts skip the large-number formatter and print in full.
        txtGiftOpened.text = StatisticsManager.Instance.GiftOpened().ToString();
        txtBoosterUsed.text = StatisticsManager.Instance.BoosterUsed().ToString();
        txtReviveUsed.text = StatisticsManager.Instance.ReviveUsed().ToString();
    }
}
