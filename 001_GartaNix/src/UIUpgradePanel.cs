/*
 * Prices and sells tower damage and speed upgrades. While the panel is enabled, every visual
 * currency change recomputes each next-level cost and shows it. Each button is enabled only when
 * the currency covers its cost. UITowerUpgradeBtn calls the click handlers, which charge both
 * currencies, raise the tower level, and record stats and tracking.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradePanel : MonoBehaviour
{
    [SerializeField]
    private TowerConfig towerConfig;
    [SerializeField]
    private Tower tower;

    [SerializeField]
    private Button btnDamage;
    [SerializeField]
    private TMPro.TextMeshProUGUI txtDamageCost;
    [SerializeField]
    private Button btnSpeed;
    [SerializeField]
    private TMPro.TextMeshProUGUI txtSpeedCost;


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
        // Buttons and cost labels are refreshed only by these events, so they keep their previous
        // state until the currency next changes while the panel is enabled.
        GameEvents.ON_VISUAL_CURRENCY_CHANGE += CheckDamageBtn;
        GameEvents.ON_VISUAL_CURRENCY_CHANGE += CheckSpeedBtn;
    }

    void OnDisable()
    {
        GameEvents.ON_VISUAL_CURRENCY_CHANGE -= CheckDamageBtn;
        GameEvents.ON_VISUAL_CURRENCY_CHANGE -= CheckSpeedBtn;
    }

    public void CheckDamageBtn(double visualCurrency)
    {
        // Costs are for the level after the current one: a DamageLevel of 4 prices level 5.
        // Currency exactly equal to the cost enables the button.
        long damLvl = tower.DamageLevel + 1;
        double nextDamageCost = towerConfig.GetAttDamageCost(damLvl);
        txtDamageCost.text = LargeNumberDisplayer.NumberToString(nextDamageCost);
        if (visualCurrency >= nextDamageCost)
        {
            btnDamage.interactable = true;
        }
        else
        {
            btnDamage.interactable = false;
        }
    }

    public void CheckSpeedBtn(double visualCurrency)
    {
        long speedLvl = tower.SpeedLevel + 1;
        double nextSpeedCost = towerConfig.GetAttSpeedCost(speedLvl);
        txtSpeedCost.text = LargeNumberDisplayer.NumberToString(nextSpeedCost);
        if (visualCurrency >= nextSpeedCost)
        {
            btnSpeed.interactable = true;
        }
        else
        {
            btnSpeed.interactable = false;
        }
    }


    public void OnBtnDamageClicked()
    {
        GameEvents.ON_ANY_SKILL_PANEL_OPEN.Raise();
        // With the cheat flag on, ten levels are added and nothing is charged, counted or tracked.
        if (GameManager.Instance.multipleBuyCheatEnable)
        {
            tower.UpgradeDamage(10, false);
            return;
        }

        long damLvl = tower.DamageLevel + 1;
        double nextDamageCost = towerConfig.GetAttDamageCost(damLvl);
        // The cost is a positive price, charged to both currencies.
        GameManager.Instance.RealCurrency -= nextDamageCost;
        GameManager.Instance.VisualCurrency -= nextDamageCost;
        // The upgrade happens after the charge, and the level passed to tracking is the
        // pre-upgrade next level, cast to int.
        tower.UpgradeDamage(1, false);
        ProfileManager.Instance.userProfile.Stats.AmountOfDamageUpgrade += 1;
        TrackingGameEvents.ON_CURRENCY_SPENT.Raise(TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_TOWER_DAMAGE, nextDamageCost, (int)damLvl);
    }

    public void OnBtnSpeedClicked()
    {
        GameEvents.ON_ANY_SKILL_PANEL_OPEN.Raise();
        if (GameManager.Instance.multipleBuyCheatEnable)
        {
            tower.UpgradeSpeed(10, false);
            return;
        }

        long speedLvl = tower.SpeedLevel + 1;
        double nextSpeedCost = towerConfig.GetAttSpeedCost(speedLvl);
        // Mirrors the damage path: the same charge to both currencies, one level, a stat count and
        // tracking.
        GameManager.Instance.RealCurrency -= nextSpeedCost;
        GameManager.Instance.VisualCurrency -= nextSpeedCost;
        tower.UpgradeSpeed(1, false);
        ProfileManager.Instance.userProfile.Stats.AmountOfSpeedUpgrade += 1;
        TrackingGameEvents.ON_CURRENCY_SPENT.Raise(TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_TOWER_SPEED, nextSpeedCost, (int)speedLvl);
    }
}
