using GartaNix;
using UnityEngine;

/// <summary>
/// The action-phase gift button. ActionPhaseAdsManager shows it in ad or direct mode; pressing it
/// watches the ad or claims the gift at once. Left alone for displayDuration seconds of game time
/// it closes and counts as refused, which rearms the manager's cooldown.
/// </summary>
public class UIActionPhaseAdsController : MonoBehaviour
{
    public enum RewardType
    {
        WatchAdsForReward,
        DirectReward,
    }

    [SerializeField] private GameObject giftButton;
    [SerializeField] private GameObject adIcon;
    [SerializeField] private float displayDuration = 10f;

    private RewardType rewardType;
    private float timer;
    private bool isShowing;

    void Awake()
    {
        // Subscribed in Awake, so the button is shown even while this object is inactive.
        UIEvent.UI_SHOW_AP_ADS_REWARD_BUTTON += Show;
    }

    void OnDestroy()
    {
        UIEvent.UI_SHOW_AP_ADS_REWARD_BUTTON -= Show;
    }

    void Update()
    {
        if (!isShowing)
        {
            return;
        }

        // Scaled time, so the countdown stops while the game is paused.
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            Hide();
            GameEvents.ON_REFUSE_SHOW_AP_ADS.Raise();
        }
    }

    private void Show(RewardType type)
    {
        Utility.Log("[UIActionPhaseAdsController] Show() type:" + type);
        rewardType = type;
        timer = displayDuration;
        isShowing = true;
        adIcon.SetActive(type == RewardType.WatchAdsForReward);
        giftButton.SetActive(true);
    }

    private void Hide()
    {
        isShowing = false;
        giftButton.SetActive(false);
    }

    public void OnGiftBtnClicked()
    {
        Hide();
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_SELECT);

        if (rewardType == RewardType.WatchAdsForReward)
        {
            // ActionPhaseAdsManager pays through the reward popup once the ad has finished.
            GameEvents.ON_CONFIRM_SHOW_IV.Raise(AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE);
        }
        else
        {
            UIEvent.UI_OPEN_AP_REWARD_CONTROLLER.Raise(ActionPhaseAdsManager.Instance.GetActionPhaseReward(false), false);
            GameEvents.ON_CLAIM_AP_REWARD_DIRECTLY.Raise();
        }
    }
}
