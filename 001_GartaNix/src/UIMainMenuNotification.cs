/*
 * Each frame, shows or hides a main-menu badge. It is visible when a skill-lab unlock is pending
 * acknowledgement or when the current wave has reached the prestige required wave.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenuNotification : MonoBehaviour
{
    [SerializeField]
    private Image image;

    bool showSkillLabNoti;

    void Awake()
    {
        showSkillLabNoti = false;
        GameEvents.ON_SKILL_LAB_UNLOCKED += OnSkillLabUnlocked;
    }

    void OnDestroy()
    {
        GameEvents.ON_SKILL_LAB_UNLOCKED -= OnSkillLabUnlocked;
    }

    // Update is called once per frame
    void Update()
    {
        // The activeSelf checks mean SetActive is called only when the badge actually has to
        // change.
        if (showSkillLabNoti || SpawnManager.Instance.CurrentWave >= PrestigeManager.Instance.RequiredWave)
        {
            if (!image.gameObject.activeSelf)
            {
                image.gameObject.SetActive(true);
            }
        }
        else
        {
            if (image.gameObject.activeSelf)
            {
                image.gameObject.SetActive(false);
            }
        }
    }

    void OnSkillLabUnlocked()
    {
        // The badge is raised only while the PlayerPrefs value "SkillLabNoti" is 0 or missing.
        // TurnOffSkillLabNoti clears just the in-memory flag.
        if (PlayerPrefs.GetInt("SkillLabNoti", 0) == 0)
        {
            showSkillLabNoti = true;
        }

    }

    public void TurnOffSkillLabNoti()
    {
        showSkillLabNoti = false;
    }
}
