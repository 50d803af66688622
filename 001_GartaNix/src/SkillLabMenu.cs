/*
 * Builds the skill lab list once in Awake: one SkillLabUpgradeButton per entry in
 * skillConfig.skills, each given that skill's type and icon. OpenSkillLab shows the panel and
 * reports the button click to tracking.
 */
using UnityEngine;

public class SkillLabMenu : MonoBehaviour
{
    [SerializeField] private GameObject Panel;
    [SerializeField] private SkillConfig skillConfig;
    [SerializeField] private SkillLabUpgradeButton upgradeBtnPrefab;
    [SerializeField] private Transform scrollRectTransform;

    void Awake()
    {
        Init();
    }

    private void Init()
    {
        for (int i = 0; i < skillConfig.skills.Length; ++i)
        {
            // Buttons are cloned under scrollRectTransform in config order, set up, then
            // activated; later changes to the config are not reflected.
            var skillLabButton = GameObject.Instantiate(upgradeBtnPrefab.gameObject, scrollRectTransform).GetComponent<SkillLabUpgradeButton>();
            skillLabButton.SetSkillType(skillConfig.skills[i].Type, skillConfig.skills[i].Icon);
            skillLabButton.gameObject.SetActive(true);
        }
    }

    public void OpenSkillLab()
    {
        Panel.SetActive(true);

        TrackingGameEvents.ON_BUTTON_CLICKED.Raise(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_SKILL_LAB);
    }
}
