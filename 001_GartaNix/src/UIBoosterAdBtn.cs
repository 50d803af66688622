using System;
using GartaNix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main-menu booster button. Players with ads watch a booster ad; players who removed ads get the
/// booster directly, once per RewardConfig.BoosterCooldownRemovedAds seconds. It cannot be pressed
/// while a booster is running.
/// </summary>
public class UIBoosterAdBtn : MonoBehaviour
{
    [SerializeField] private RewardConfig rewardConfig;
    [SerializeField] private Button button;
    [SerializeField] private GameObject adIcon;
    [SerializeField] private TextMeshProUGUI txtTime;

    void Awake()
    {
        // Subscribed in Awake, so the ad result arrives even if the menu was hidden meanwhile.
        GameEvents.ON_IV_FINISHED += OnWatchAdComplete;
    }

    void OnDestroy()
    {
        GameEvents.ON_IV_FINISHED -= OnWatchAdComplete;
    }

    void Update()
    {
        bool isRemovedAds = ProfileManager.Instance.userProfile.isRemovedAds;
        adIcon.SetActive(!isRemovedAds);

        double cooldownLeft = isRemovedAds ? GetCooldownLeft() : 0;
        txtTime.gameObject.SetActive(cooldownLeft > 0);
        if (cooldownLeft > 0)
        {
            TimeSpan left = TimeSpan.FromSeconds(cooldownLeft);
            txtTime.text = left.Hours + ":" + left.Minutes + ":" + left.Seconds;
        }

        button.interactable = !GameManager.Instance.IsInBoostAdEffect && cooldownLeft <= 0;
    }

    /// <summary>
    /// long.MaxValue in LastBoosterDate means no booster was taken yet, so there is no cooldown.
    /// </summary>
    private double GetCooldownLeft()
    {
        long lastBoosterDate = ProfileManager.Instance.userProfile.LastBoosterDate;
        if (lastBoosterDate == long.MaxValue)
        {
            return 0;
        }

        double spent = (DateTime.Now - DateTime.FromBinary(lastBoosterDate)).TotalSeconds;
        return rewardConfig.BoosterCooldownRemovedAds - spent;
    }

    public void OnBoosterBtnClicked()
    {
        TrackingGameEvents.ON_BUTTON_CLICKED.Raise(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_BOOSTER);

        if (ProfileManager.Instance.userProfile.isRemovedAds)
        {
            if (GetCooldownLeft() <= 0)
            {
                ActivateBooster(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_FREE_REWARD);
            }
            return;
        }

        if (!Singleton<LoopWrapper>.Instance.IsOnline)
        {
            GameEvents.ON_SHOW_NO_INTERNET_POPUP.Raise();
            return;
        }

        GameEvents.ON_CONFIRM_SHOW_IV.Raise(AdsLocation.ENTER_SECTION_BOOSTER);
    }

    private void OnWatchAdComplete(AdsLocation adsLocation, bool shouldDeliverReward)
    {
        if (adsLocation != AdsLocation.ENTER_SECTION_BOOSTER)
        {
            return;
        }

        if (shouldDeliverReward)
        {
            ActivateBooster(TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_AD_REWARD);
        }

        // Loads the next booster ad.
        ActionPhaseAdsManager.Instance.StartCheckBoosterIV(0f);
    }

    private void ActivateBooster(TrackingEvents.TRACKING_INCOME_SOURCE incomeSource)
    {
        Utility.Log("[UIBoosterAdBtn] ActivateBooster()");
        GameManager.Instance.TriggerBoosterAdEffect();
        ProfileManager.Instance.userProfile.Stats.BoosterUsed++;
        ProfileManager.Instance.userProfile.LastBoosterDate = DateTime.Now.ToBinary();
        GameEvents.ON_BOOSTER_ACTIVATED.Raise();
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_REWARD_COLLECT);
        TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Raise(0, TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_BOOSTER, incomeSource);
    }
}
