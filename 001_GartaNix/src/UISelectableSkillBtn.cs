/*
 * One choice in the skill selection panel. It shows its skill's icon and re-checks every frame
 * whether the tower's level unlocks it. On click it sets that skill on the tower's controller and
 * closes the panel through the owning skill button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISelectableSkillBtn : MonoBehaviour {
    [SerializeField] private SkillConfig skillConfig;
    [SerializeField] private SkillType type;
    [SerializeField] private Tower tower;
    [SerializeField] private TowerSkillController skillController;
    [SerializeField] private Button btn;
    [SerializeField] private UISkillBtn skillBtn;
    [SerializeField] private TextMeshProUGUI txtLvlToUnlock;
    public static bool AllSkillUnlocked = false;

    void Start () {
        this.GetComponent<Image>().sprite = this.skillConfig.GetSkill (type).Icon;
    }

    void Update () {
        Refresh ();
    }

    public void Refresh () {
        // A skill unlocks one level past LvlToUnlock. With LvlToUnlock 5, total levels up to 5
        // stay locked with the label "5", and level 6 enables the button.
        if (tower.TotalLevel < skillConfig.GetSkill (type).LvlToUnlock + 1) {
            btn.interactable = false;
            if (!txtLvlToUnlock.gameObject.activeSelf) {
                txtLvlToUnlock.gameObject.SetActive (true);
            }

            txtLvlToUnlock.text = skillConfig.GetSkill (type).LvlToUnlock.ToString ();
        } else {
            btn.interactable = true;
            if (txtLvlToUnlock.gameObject.activeSelf) {
                txtLvlToUnlock.gameObject.SetActive (false);
            }
        }

        // The static flag overrides the level check for every button but leaves the lock label as
        // the check set it.
        if (AllSkillUnlocked) {
            btn.interactable = true;
        }
    }

    public void OnBtnClicked () {
        skillController.SetSkill (type);
        SoundMgr.Instance.PlaySFX (SoundDefine.ID.UI_SKILL_SELECT);
        skillBtn.CloseSelectionPanel ();
    }
}
