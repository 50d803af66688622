/*
 * Fills in and animates a commander level-up panel showing the stored commanderLevel plus one and
 * the crit rate before and after. HidePopup only fires the Hide trigger and clears IsShowing, and
 * it never deactivates display itself.
 */
using UnityEngine;
public class CommanderLevelUpPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject display;

    [SerializeField]
    private TMPro.TextMeshProUGUI commanderLevelText;

    [SerializeField]
    private TMPro.TextMeshProUGUI oldCritRateText;

    [SerializeField]
    private TMPro.TextMeshProUGUI newCritRateText;

    [SerializeField]
    private Animator animator;

    public bool IsShowing { get; set; }

    public void ShowPopup()
    {
        display.SetActive(true);
        commanderLevelText.text = (ProfileManager.Instance.userProfile.commanderLevel + 1).ToString();
        // Both rates are fractions shown as percentages with two decimals, so 0.0525 becomes
        // "5.25%".
        oldCritRateText.text = (CommanderLevelManager.Instance.GetOldCritRate() * 100).ToString("0.00") + "%";
        newCritRateText.text = (CommanderLevelManager.Instance.GetCritRate() * 100).ToString("0.00") + "%";
        animator.SetTrigger("Show");
        IsShowing = true;
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void HidePopup()
    {
        animator.SetTrigger("Hide");
        IsShowing = false;
    }
}
