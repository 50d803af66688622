/*
 * Skill-lab badge that lights when the lab unlocks, unless the SkillLabNoti pref is already 1.
 * TurnOffIcon hides the badge and sets that pref, so later unlocks leave the badge off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillLabNotification : MonoBehaviour
{
    [SerializeField] private Image image;
    // Use this for initialization
    void Awake()
    {
        GameEvents.ON_SKILL_LAB_UNLOCKED += OnSkillLabUnlocked;
    }

    void OnDestroy()
    {
        GameEvents.ON_SKILL_LAB_UNLOCKED -= OnSkillLabUnlocked;
    }

    public void TurnOnIcon()
    {
        image.gameObject.SetActive(true);
    }

    public void TurnOffIcon()
    {
        image.gameObject.SetActive(false);
        PlayerPrefs.SetInt("SkillLabNoti", 1);
    }

    void OnSkillLabUnlocked()
    {
        if (PlayerPrefs.GetInt("SkillLabNoti", 0) == 0)
        {
            TurnOnIcon();
        }
    }
}
