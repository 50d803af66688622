using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISkillNotification : MonoBehaviour {
    [SerializeField] private Image image;
    [SerializeField] private Tower tower;
    [SerializeField] private SkillConfig skillConfig;

    void Update () {

    }

    /// <summary>
    /// Lights the badge when the tower reaches exactly one level past a skill's unlock level. It
    /// checks from index 2 up to and including the last entry.
    /// </summary>
    public void CheckNewSkillAvailable () {
        for (int i = 2; i < skillConfig.skills.Length; i++) {
            if (tower.TotalLevel == skillConfig.skills[i].LvlToUnlock + 1) {
                TurnOn ();
                return;
            }
        }
    }

    public void TurnOn()
    {
        image.gameObject.SetActive(true);
    }

    public void TurnOff()
    {
        image.gameObject.SetActive(false);
    }
}
