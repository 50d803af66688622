/*
 * Skill-lab button that starts greyed out and disabled. It becomes white and clickable when the
 * skill-lab-unlocked event fires, and it listens for that event from Awake until OnDestroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISkillLabBtn : MonoBehaviour {

    [SerializeField] private Button button;
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI text;

	// Use this for initialization
	void Awake () {
        button.interactable = false;
        icon.color = Color.gray;
        text.color = Color.gray;
        GameEvents.ON_SKILL_LAB_UNLOCKED += OnSkillLabUnlocked;
	}

    void OnDestroy()
    {
        GameEvents.ON_SKILL_LAB_UNLOCKED -= OnSkillLabUnlocked;
    }

    void OnSkillLabUnlocked()
    {
        button.interactable = true;
        icon.color = Color.white;
        text.color = Color.white;
    }
}
