/*
 * Shows a mission reward. Open stores the amount, fills the texts and reveals the popup. The OK
 * button hides it and passes the stored amount to GameManager.
 */
using TMPro;
using UnityEngine;

public class UIMissionRewardPopup : MonoBehaviour
{
    [SerializeField]
    private TMP_Text description;

    [SerializeField]
    private TMP_Text rewardAmount;

    private double reward;

    public void Open(double reward, MissionID missionID)
    {
        this.reward = reward;
        // The description is read from MissionManager's active mission.
        MissionID activeMissionID = MissionManager.Instance.ActiveMissionID;
        description.text = MissionManager.Instance.GetMissionDescription(activeMissionID);
        rewardAmount.text = LargeNumberDisplayer.NumberToString(reward);
        gameObject.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void OnOkBtnClicked()
    {
        gameObject.SetActive(false);
        // Grants the amount saved by the last Open call.
        GameManager.Instance.UpdateWithReward(reward, true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_REWARD_COLLECT);
    }
}
