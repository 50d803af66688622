using GartaNix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for the action-phase gift. OK pays it; a reward that did not already come from an ad can
/// be doubled once through an ad. Players who removed ads get no x2 offer.
/// </summary>
public class UIApRewardPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI rewardText;
    [SerializeField] private Button btnDoubleReward;

    private double reward;
    private bool isFromAds;

    private void OnEnable()
    {
        GameEvents.ON_IV_FINISHED += OnWatchAdComplete;
        StartCoroutine(ActionPhaseAdsManager.Instance.CheckDoubleApIV());
    }

    private void OnDisable()
    {
        GameEvents.ON_IV_FINISHED -= OnWatchAdComplete;
        StopAllCoroutines();
    }

    private void Update()
    {
        if (btnDoubleReward.gameObject.activeSelf)
        {
            btnDoubleReward.interactable = PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE);
        }
    }

    public void Open(double reward, bool isAfterAds)
    {
        Utility.Log("[UIApRewardPopup] Open() reward:" + reward + " isAfterAds:" + isAfterAds);
        this.reward = reward;
        isFromAds = isAfterAds;
        rewardText.text = LargeNumberDisplayer.NumberToString(reward);
        btnDoubleReward.gameObject.SetActive(!isAfterAds && !ProfileManager.Instance.userProfile.isRemovedAds
            && Singleton<LoopWrapper>.Instance.IsOnline);
        gameObject.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void OnOkBtnClicked()
    {
        GameManager.Instance.UpdateWithReward(reward, true);
        CoinVFX.Instance.CreateCoinVfx();
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_REWARD_COLLECT);
        TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Raise(reward, TrackingEvents.TRACKING_ITEM_NAME.UNDEFINED,
            isFromAds ? TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_AD_REWARD : TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_FREE_REWARD);
        reward = 0;
        gameObject.SetActive(false);
    }

    public void OnWatchAdBtnClicked()
    {
        if (!Singleton<LoopWrapper>.Instance.IsOnline)
        {
            GameEvents.ON_SHOW_NO_INTERNET_POPUP.Raise();
            return;
        }

        GameEvents.ON_CONFIRM_SHOW_IV.Raise(AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE);
    }

    /// <summary>
    /// Runs for every finished ad, so it filters by location. The ad button goes away either way.
    /// </summary>
    private void OnWatchAdComplete(AdsLocation adsLocation, bool shouldDeliverReward)
    {
        if (adsLocation != AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE)
        {
            return;
        }

        if (shouldDeliverReward)
        {
            reward *= 2;
            isFromAds = true;
            rewardText.text = LargeNumberDisplayer.NumberToString(reward);
        }

        btnDoubleReward.gameObject.SetActive(false);
    }
}
