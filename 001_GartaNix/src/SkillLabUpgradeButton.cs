using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the skill lab: icon, info, price and level bar of a skill, and its upgrade button.
/// The row is refreshed every frame while shown, so coins, unlocks and upgrades show at once.
/// </summary>
public class SkillLabUpgradeButton : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI txtInfo;
    [SerializeField] private TextMeshProUGUI txtPrice;
    [SerializeField] private Image progressBar;
    [SerializeField] private Button btnUpgrade;
    [SerializeField] private GameObject lockedPanel;

    private SkillType skillType;

    public void SetSkillType(SkillType type, Sprite sprite)
    {
        skillType = type;
        icon.sprite = sprite;
    }

    void Update()
    {
        UpgradeSkillUIData data = SkillLabManager.Instance.GetUpgradeSkillUIData(skillType);
        txtInfo.text = data.SkillInfoText;
        txtPrice.text = data.UpgradePriceText;
        progressBar.fillAmount = data.ProgressBarPercentage;
        lockedPanel.SetActive(!data.IsUnlocked);
        // IsEnoughMoney stays false at the maximum level, so a maxed skill cannot be pressed.
        btnUpgrade.interactable = data.IsUnlocked && data.IsEnoughMoney;
    }

    public void OnUpgradeBtnClicked()
    {
        if (SkillLabManager.Instance.UpgradeSkill(skillType))
        {
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_UPGRADE);
        }
    }
}
