using TMPro;
using UnityEngine;

/// <summary>
/// Popup for the reward of a rewarded banner; the reward is paid on OK.
/// </summary>
public class UIBannerRewardPopup : MonoBehaviour
{
    [SerializeField]
    private TMP_Text rewardAmount;

    private double reward;

    public void Open(double reward)
    {
        // The amount is kept so that OK pays exactly the amount shown.
        this.reward = reward;
        rewardAmount.text = LargeNumberDisplayer.NumberToString(reward);
        gameObject.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void OnOkBtnClicked()
    {
        gameObject.SetActive(false);
        GameManager.Instance.UpdateWithReward(reward, true);
        CoinVFX.Instance.CreateCoinVfx();
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_REWARD_COLLECT);
        // This is booked as ad-reward income with no item name.
        TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Raise(reward, TrackingEvents.TRACKING_ITEM_NAME.UNDEFINED,
            TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_AD_REWARD);
    }
}
