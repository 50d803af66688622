using System.Collections;
using GartaNix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reward popup whose reward can be doubled once through the ad of its location. OK pays it.
/// Players who removed ads get no x2 offer.
/// </summary>
public abstract class UIDoubleRewardPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI rewardText;
    [SerializeField] private Button btnDoubleReward;

    private double reward;
    private bool isFromAds;

    protected abstract AdsLocation DoubleRewardLocation { get; }

    protected abstract IEnumerator CheckDoubleRewardIV();

    private void OnEnable()
    {
        // Subscribed only while shown, so an ad for this location finishing later changes nothing.
        GameEvents.ON_IV_FINISHED += OnWatchAdComplete;
        StartCoroutine(CheckDoubleRewardIV());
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
            btnDoubleReward.interactable = PointcutTrigger.IsIVAvailable(DoubleRewardLocation);
        }
    }

    protected void Show(double reward, bool isAfterAds)
    {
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

        GameEvents.ON_CONFIRM_SHOW_IV.Raise(DoubleRewardLocation);
    }

    /// <summary>
    /// Runs for every finished ad, so it filters by location. The ad button goes away either way.
    /// </summary>
    private void OnWatchAdComplete(AdsLocation adsLocation, bool shouldDeliverReward)
    {
        if (adsLocation != DoubleRewardLocation)
        {
            return;
        }

        if (shouldDeliverReward)
        {
            // Doubled in place; the player still presses OK to collect it.
            reward *= 2;
            isFromAds = true;
            rewardText.text = LargeNumberDisplayer.NumberToString(reward);
        }

        btnDoubleReward.gameObject.SetActive(false);
    }
}
