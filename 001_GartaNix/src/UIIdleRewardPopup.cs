/*
 * Shows idle earnings and lets the player collect or double them. Open adds each reward to
 * cachedReward, fills the texts, picks the ad-based or removed-ads double button, then activates
 * the popup, and OnEnable subscribes OnWatchAdComplete to ON_IV_FINISHED. On the ad path,
 * OnWatchAdBtnClicked requests the ad, OnWatchAdComplete doubles cachedReward, and OnOkBtnClicked
 * pays it. The removed-ads path pays twice cachedReward at once and starts a cooldown that Update
 * counts down each frame. cachedReward and isWaitingForDoubleReward are shared by all these steps,
 * and disabling the object zeroes cachedReward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaNix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIIdleRewardPopup : MonoBehaviour
{
    [SerializeField] private RewardConfig rewardConfig;

    [SerializeField] private TextMeshProUGUI rewardText;
    [SerializeField] private Button btnDoubleEarningNormal;
    [SerializeField] private TextMeshProUGUI txtDoubleEarning;
    [SerializeField] private TextMeshProUGUI txtWatchAd;
    [SerializeField] private Transform loadingIcon;
    [SerializeField] private Image imgAd;
    [SerializeField] private Button btnDoubleEarningRemovedAds;
    [SerializeField] private TextMeshProUGUI txtTime;
    [SerializeField] private GameObject panelWaveProgress;
    [SerializeField] private TextMeshProUGUI txtWaveProgress;
    [SerializeField] private TextMeshProUGUI txtDesc;

    /// <summary>
    /// Sum of every reward passed to Open since the last payout, e.g. Open(100) then Open(50) gives
    /// 150; zeroed by OnOkBtnClicked and by OnDisable.
    /// </summary>
    private double cachedReward = 0;
    /// <summary>
    /// Set when an ad is requested and cleared only by Start and OnOkBtnClicked; while set, Open
    /// ignores new rewards and SetWatchAdInteractable leaves the loading icon as it is.
    /// </summary>
    private bool isWaitingForDoubleReward;
    /// <summary>
    /// Last state applied by SetWatchAdInteractable, so the per-frame calls from Update repaint
    /// only on a change; Open forces a repaint because this may already match.
    /// </summary>
    private bool oldWatchAdInteractable = false;
    /// <summary>
    /// Enabled colour of the watch-ad text and icon; the disabled look keeps its RGB with alpha
    /// 120/255.
    /// </summary>
    private Color oldWatchAdColor = new Color(253f / 255, 254f / 255, 21f / 255);

    void Start()
    {
        isWaitingForDoubleReward = false;
    }

    private void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so ad results reach the popup only while it is
        // active and the handler is not added twice across reopenings.
        GameEvents.ON_IV_FINISHED += OnWatchAdComplete;
        StartCoroutine(ActionPhaseAdsManager.Instance.CheckDoubleIdleIV());
    }

    void OnDisable()
    {
        GameEvents.ON_IV_FINISHED -= OnWatchAdComplete;
        cachedReward = 0;
        // Stops the CheckDoubleIdleIV coroutines this component started once the popup closes.
        StopAllCoroutines();
    }

    void Update()
    {
        // Removed-ads players with that button visible get the cooldown display; otherwise, only
        // while online, the ad button follows ad availability, and offline without removed ads
        // nothing is refreshed.
        if (ProfileManager.Instance.userProfile.isRemovedAds && btnDoubleEarningRemovedAds.gameObject.activeSelf)
        {
            // Int64.MaxValue marks that no cooldown has been recorded: the button is free until
            // its first use starts one.
            if (ProfileManager.Instance.userProfile.LastDoubleIdleDate == Int64.MaxValue)
            {
                btnDoubleEarningRemovedAds.interactable = true;
                txtTime.gameObject.SetActive(false);
            }
            else
            {
                DateTime startTime = DateTime.FromBinary(ProfileManager.Instance.userProfile.LastDoubleIdleDate);

                TimeSpan spentTime = DateTime.Now - startTime;

                double seconds = spentTime.TotalSeconds;

                // Remaining cooldown. Example: with a 3600 s cooldown used 1000 s ago, seconds is
                // 1000, below 3600, so the button stays locked and the 2600 s diff shows as
                // 0:43:20.
                var diff = startTime + TimeSpan.FromSeconds(rewardConfig.IapDoubleIdleCooldownDuration) -
                           DateTime.Now;

                if (seconds >= rewardConfig.IapDoubleIdleCooldownDuration) 
                {
                    btnDoubleEarningRemovedAds.interactable = true;
                    txtTime.gameObject.SetActive(false);
                }
                else
                {
                    btnDoubleEarningRemovedAds.interactable = false;
                    txtTime.gameObject.SetActive(true);
                    txtTime.text = diff.Hours + ":" + diff.Minutes + ":" + diff.Seconds;
                }
            }
        }
        else if (Singleton<LoopWrapper>.Instance.IsOnline)
        {
            
            if (!PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING))
            {
                SetWatchAdInteractable(false);
            }
            else
            {
                SetWatchAdInteractable(true);
            }

            if (loadingIcon.gameObject.activeInHierarchy)
            {
                // Unscaled time keeps the icon spinning at 500 degrees per second even when
                // Time.timeScale is zero.
                loadingIcon.Rotate(Vector3.back, Time.unscaledDeltaTime * 500);
            }
        }
    }

    /// <summary>
    /// The loading icon is shown while the button is disabled, except during a pending double;
    /// forceSet repaints even when the cached state already matches.
    /// </summary>
    private void SetWatchAdInteractable(bool value, bool forceSet = false)
    {
        if (oldWatchAdInteractable != value || forceSet)
        {
            oldWatchAdInteractable = value;
            btnDoubleEarningNormal.interactable = value;
            if (!isWaitingForDoubleReward)
                loadingIcon.gameObject.SetActive(!value);
            if (value)
            {
                txtDoubleEarning.color = Color.white;
                txtWatchAd.color = oldWatchAdColor;
                imgAd.color = oldWatchAdColor;
            }
            else
            {
                var txtWatchAdColor = new Color(199f / 255, 199f / 255, 199f / 255, 120f / 255);
                var imgAdColor = new Color(oldWatchAdColor.r, oldWatchAdColor.g, oldWatchAdColor.b,
                    (float) 120 / 255);
                txtDoubleEarning.color = txtWatchAdColor;
                txtWatchAd.color = imgAdColor;
                imgAd.color = imgAdColor;
            }
        }
    }
    
    /// <summary>
    /// Being a coroutine, it acts only when run through StartCoroutine. A waveAdvanced of -1 means
    /// no wave info; otherwise the panel shows the next wave, e.g. 4 shows 5.
    /// </summary>
    public IEnumerator Open(double reward, long waveAdvanced = -1)
    {
        GartaNix.Utility.Log("[UIRewardPopup] Open() reward:" + reward);
        if (!isWaitingForDoubleReward)
        {
            cachedReward += reward;
            rewardText.text = LargeNumberDisplayer.NumberToString(cachedReward);

            if (waveAdvanced != -1)
            {
                txtDesc.text = Localization.Instance.GetString("UI_POPUP_IDLE_WAVE_REWARD_DES");
                panelWaveProgress.SetActive(true);
                txtWaveProgress.text = (waveAdvanced + 1).ToString();
            }
            else
            {
                txtDesc.text = Localization.Instance.GetString("UI_POPUP_IDLE_REWARD_DES");
                panelWaveProgress.SetActive(false);
            }

            if (ProfileManager.Instance.userProfile.isRemovedAds)
            {
                btnDoubleEarningNormal.gameObject.SetActive(false);
                btnDoubleEarningRemovedAds.gameObject.SetActive(true);
            }
            else
            {
                btnDoubleEarningRemovedAds.gameObject.SetActive(false);

                if (Singleton<LoopWrapper>.Instance.IsOnline)
                {
                    // Online players without removed ads see the popup only after this five-second
                    // scaled-time wait; offline there is no wait and the double button is hidden
                    // below.
                    yield return new WaitForSeconds(5f);
                }

                btnDoubleEarningNormal.gameObject.SetActive(true);

                // Connectivity is checked again because it can change during the wait.
                if (!Singleton<LoopWrapper>.Instance.IsOnline)
                {
                    btnDoubleEarningNormal.gameObject.SetActive(false);
                }
                else if (!PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING))
                {
                    SetWatchAdInteractable(false, true);
                }
                else
                {
                    SetWatchAdInteractable(true, true);
                }
            }

            // Activating an inactive popup runs OnEnable, which subscribes to ad results.
            gameObject.SetActive(true);
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
        }
    }

    /// <summary>
    /// Pays cachedReward, already doubled if an ad delivered, and clears the pending flag so Open
    /// accepts rewards again.
    /// </summary>
    public void OnOkBtnClicked()
    {
        GameManager.Instance.UpdateWithReward(cachedReward, true);
        CoinVFX.Instance.CreateCoinVfx();
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_REWARD_COLLECT);
        TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Invoke(cachedReward, 0,
            TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_FREE_REWARD);
        cachedReward = 0;
        isWaitingForDoubleReward = false;
        gameObject.SetActive(false);
    }

    public void OnWatchAdBtnClicked()
    {
        if (!Singleton<LoopWrapper>.Instance.IsOnline)
        {
            ActionExt.Raise(GameEvents.ON_SHOW_NO_INTERNET_POPUP);
            return;
        }

        // An unavailable ad is only logged; the ad request below is still raised.
        if (!PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING))
        {
            Utility.LogWarning("[UIRewardPopup] OnWatchAdBtnClicked() Ads is not available");
        }

        GartaNix.Utility.Log("[UIRewardPopup] OnWatchAdBtnClicked() Showing ads");
        GameEvents.ON_CONFIRM_SHOW_IV.Invoke(GartaNix.AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING);
        // Keeps the undoubled amount in PlayerPrefs before the ad shows, for an ad that never
        // comes back; OnWatchAdComplete clears it.
        PlayerPrefs.SetString("PriorAdsReward", cachedReward.ToString());
        isWaitingForDoubleReward = true;
    }

    public void OnBtnComfirmRemovedAdsClicked()
    {
        // Starts the cooldown read in Update. The payout doubles without changing cachedReward,
        // e.g. 150 pays 300, and the deactivation below zeroes it through OnDisable.
        ProfileManager.Instance.userProfile.LastDoubleIdleDate = DateTime.Now.ToBinary();
        GameManager.Instance.UpdateWithReward(cachedReward * 2, true);
        CoinVFX.Instance.CreateCoinVfx();
        ActionExt.Raise(GameEvents.ON_RECEIVE_DOUBLE_IDLE_REWARD);

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_REWARD_COLLECT);
        TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Invoke(cachedReward * 2, 0,
            TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_FREE_REWARD);
        gameObject.SetActive(false);
    }

    private void OnWatchAdComplete(AdsLocation adsLocation, bool shouldDeliverReward)
    {
        // Results for other ad locations are ignored.
        if (adsLocation == AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING)
        {
            PlayerPrefs.SetString("PriorAdsReward", string.Empty);
            // The reward is doubled only when the ad says to deliver. Either way the double button
            // is hidden, the player still presses OK to collect, and tracking reports the amount
            // as it stands.
            if (shouldDeliverReward)
            {
                cachedReward *= 2;
            }

            rewardText.text = LargeNumberDisplayer.NumberToString(cachedReward);
            btnDoubleEarningNormal.gameObject.SetActive(false);
            TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Invoke(cachedReward,
                TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_DOUBLE_IDLE_EARNING,
                TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_AD_REWARD);
            
            StartCoroutine(ActionPhaseAdsManager.Instance.CheckDoubleIdleIV());
        }
    }
}
