/*
 * Schedules and routes the game's incentivized and interstitial ad placements during the action
 * phase. Update counts down a random cooldown and then offers a reward button; a random roll
 * against a threshold decides whether that button asks for an ad or pays directly, and the
 * player's accept and refuse choices move both the threshold and the delay range. Player
 * confirmations arrive on ON_CONFIRM_SHOW_IV, are checked for connectivity and availability, and
 * go to a Show method that builds a LoopWrapper pointcut request whose callbacks raise
 * ON_IV_FINISHED. Coroutines wait for the ad libraries to initialize before firing each location,
 * some repeating until an ad is available, while wave events drive revive prefetching, banners and
 * the wave-end interstitial.
 */
using GartaNix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionPhaseAdsManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static ActionPhaseAdsManager Instance;

    [SerializeField]
    RewardConfig rewardConfig;
    /// <summary>
    /// Seconds left before the next reward button appears; Update counts it down only while no
    /// reward is available.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    float coolDown;
    /// <summary>
    /// Chance, compared against a roll in 0..1, that the reward button asks for an ad; accepting or
    /// refusing an ad replaces it with the matching config value.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    float adsThreshold;
    /// <summary>
    /// Last roll made by ShouldShowAdsReward, kept in a serialized field so it shows in the
    /// inspector.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    float adsRate;

    /// <summary>
    /// Range the cooldown is drawn from on every Reset; OnConfirmShowAds and OnRefuseShowAds change
    /// it, so the next Reset uses the new range.
    /// </summary>
    float minDelay;
    float maxDelay;

    bool isRewardAvailable;

    /// <summary>
    /// Waves passed since the last wave-end interstitial; refusing ads often enough lowers it by 2,
    /// so it can go below zero and delay the next one.
    /// </summary>
    int nivAdsDelayCounter;
    int adsSkipCounter;
    /// <summary>
    /// Number of ShowAdsBanner runs past the entry guard and not yet finished; see ShowAdsBanner
    /// for how it limits firing.
    /// </summary>
    int triggerBannerCount;
    /// <summary>
    /// Built from scaled Time.deltaTime, so it stops while the time scale is zero.
    /// </summary>
    float timeSinceStarted;

    bool isGameFirstLaunch;
    bool isFirstTimeTriggerBanner = true;

    #region Implementation
    /// <summary>
    /// Raises the pause before the confirm event; OnConfirmShowIV may return early (offline, fake
    /// ads, no ad), and in that case nothing here resumes the game.
    /// </summary>
    public void OnConfirmWatchReviveAds()
    {
        GameEvents.ON_GAME_PAUSED.Raise();
        GameEvents.ON_CONFIRM_SHOW_IV(AdsLocation.ENTER_SECTION_REVIVE);
    }

    /// <summary>
    /// Writes the shorter delays into the shared config itself, so every later read of these config
    /// values sees them, and redraws the current cooldown at once, between 5 and 15 seconds,
    /// instead of waiting for the next Reset.
    /// </summary>
    public void ReduceActionPhaseRewardTime()
    {
        rewardConfig.DefaultMinDelay = 5f;
        rewardConfig.DefaultMaxDelay = 15f;
        rewardConfig.MinDelayIfRefuse = 10f;
        rewardConfig.MaxDelayIfAccept = 10f;

        minDelay = rewardConfig.DefaultMinDelay;
        maxDelay = rewardConfig.DefaultMaxDelay;
        coolDown = UnityEngine.Random.Range(minDelay, maxDelay);
    }

    public double GetActionPhaseReward(bool byWatchingAds)
    {
        // Base reward is one eighth of the total upgrade cost; e.g. a cost of 400 gives 50, and a
        // multiplier of 2 makes it 100.
        double actionPhaseReward = TowerManager.Instance.TotalUpgradeCost / 8d;

        actionPhaseReward *= byWatchingAds ? rewardConfig.AdsRewardMultiplier : rewardConfig.DirectRewardMultiplier;

        // Floor of 1, so a tiny upgrade cost still pays something: a cost of 4 gives 0.5 times the
        // multiplier, which becomes 1 if it stays below 1.
        if (actionPhaseReward < 1)
        {
            actionPhaseReward = 1;
        }

        return actionPhaseReward;
    }

    public void StartCheckBoosterIV(float delay)
    {
        // Starts the retry loop only while no booster ad is ready; once one is ready the loop
        // would exit at once anyway.
        if (!PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_BOOSTER))
        {
            StartCoroutine(CheckBoosterIV(delay));
        }
    }
    #endregion

    #region Initialize
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The delay range must be set before Reset, which draws the first cooldown from it.
        minDelay = rewardConfig.DefaultMinDelay;
        maxDelay = rewardConfig.DefaultMaxDelay;
        
        // Reset also starts the first action-phase reward fire; adsThreshold is only set below,
        // after that coroutine has been started.
        Reset();

        adsThreshold = rewardConfig.AdsThresholdDefault;
        nivAdsDelayCounter = 0;
        adsSkipCounter = 0;

        Utility.Log("[ActionPhaseAdsManager] adsRate:" + adsThreshold);

        // Each of these first waits for the ad libraries, so they may fire well after Start
        // returns.
        StartCoroutine(ShowLaunchInterstitial());
        StartCoroutine(CheckDoubleIdleIV());
        StartCoroutine(CheckBoosterIV(0.2f));
        StartCoroutine(CheckDoubleBossIV());
        StartCoroutine(CheckDoubleApIV());
        StartCoroutine(CheckTimewrapIV());

        // The flag persists through PlayerPrefs, so isGameFirstLaunch is true only in the session
        // that first writes it; OnWavePass uses it to hold back early interstitials.
        if (PlayerPrefs.GetInt("IsGameFirstLaunch", 0) == 0)
        {
            isGameFirstLaunch = true;
            PlayerPrefs.SetInt("IsGameFirstLaunch", 1);
        }
    }
    #endregion

    #region Update
    void Update()
    {
        // Counts down once per reward cycle: after the button is shown, isRewardAvailable stays
        // true until Reset clears it, so the button is raised only once per cycle.
        if(!isRewardAvailable)
        {
            coolDown -= Time.deltaTime;
            if (coolDown < 0)
            {
                isRewardAvailable = true;
                ShowActionPhaseRewardButton();
            }
        }

        // Polled every frame, because a banner reward is read from LoopWrapper rather than
        // delivered through an event.
        CheckRewardAdsBanner();
        timeSinceStarted += Time.deltaTime;
    }
    #endregion

    #region Register & Unregister
    void OnEnable()
    {
        GameEvents.ON_CONFIRM_SHOW_IV += OnConfirmShowIV;
        GameEvents.ON_IV_FINISHED += OnIVFinished;
        // Two handlers share this event: OnIVFinished deals with the action-phase reward and
        // OnWatchReviveAdComplete with revive; each ignores the other's location.
        GameEvents.ON_IV_FINISHED += OnWatchReviveAdComplete;
        GameEvents.ON_REFUSE_SHOW_AP_ADS += OnRefuseShowAds;
        // A direct claim restarts the cooldown with the delay range as it currently stands.
        GameEvents.ON_CLAIM_AP_REWARD_DIRECTLY += Reset;
        GameEvents.ON_WAVE_START += OnWaveStart;
        GameEvents.ON_WAVE_COMPLETE += OnWavePass;

        // Unlike the GameEvents subscriptions, these LoopWrapper callbacks are not removed in
        // OnDisable.
        Singleton<LoopWrapper>.Instance.RegisterShowAdInterstitialCallback(OnShowAdInterstitial);
        Singleton<LoopWrapper>.Instance.RegisterOnAdInterstitialErrorCallback(OnAdInterstitialError);
        Singleton<LoopWrapper>.Instance.RegisterOnAdInterstitialFinishedCallback(OnAdInterstitialFinished);
    }

    void OnDisable()
    {
        GameEvents.ON_CONFIRM_SHOW_IV -= OnConfirmShowIV;
        GameEvents.ON_IV_FINISHED -= OnIVFinished;
        GameEvents.ON_IV_FINISHED -= OnWatchReviveAdComplete;
        GameEvents.ON_REFUSE_SHOW_AP_ADS -= OnRefuseShowAds;
        GameEvents.ON_CLAIM_AP_REWARD_DIRECTLY -= Reset;
        GameEvents.ON_WAVE_START -= OnWaveStart;
        GameEvents.ON_WAVE_COMPLETE -= OnWavePass;
    }
    #endregion

    #region Functionality
    void OnApplicationPause(bool isPaused)
    {
        // Only the resume side of a pause fires the resume interstitial.
        if (isPaused == false)
        {
            StartCoroutine(ShowResumeInterstitial());
        }
    }

    void Reset()
    {
        isRewardAvailable = false;
        // UnityEngine.Random.Range with floats can return either end; e.g. a 10 to 20 range gives
        // a cooldown anywhere from 10 to 20 seconds.
        coolDown = UnityEngine.Random.Range(minDelay, maxDelay);
        // Fires the action-phase reward location again for the new cycle, after the libraries are
        // ready.
        StartCoroutine(CheckActionPhaseRewardIV());
    }

    bool ShouldShowAdsReward()
    {
        // With a threshold of 0.3 about three rolls in ten offer the ad; a threshold of 1 or more
        // always offers it, and a negative one never does.
        adsRate = UnityEngine.Random.Range(0f, 1f);

        return adsRate <= adsThreshold;
    }

    void ShowActionPhaseRewardButton()
    {
        // Fake ads count as available, so in that mode the ad button depends on the roll alone.
        var isAvailable = GameManager.Instance.UseFakeAds || PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE);
        // Rolled even when no ad is available, so adsRate updates every cycle.
        var shouldShowAds = ShouldShowAdsReward();

        if (isAvailable && shouldShowAds)
        {
            UIEvent.UI_SHOW_AP_ADS_REWARD_BUTTON.Raise(UIActionPhaseAdsController.RewardType.WatchAdsForReward);
        }
        else
        {
            UIEvent.UI_SHOW_AP_ADS_REWARD_BUTTON.Raise(UIActionPhaseAdsController.RewardType.DirectReward);
        }

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_REWARD_APPEAR);

    }

    void OnConfirmShowAds()
    {
        // Runs before the ad is shown, so the Reset in OnIVFinished already draws from the accept
        // range and the new threshold applies to the next cycle.
        minDelay = rewardConfig.DefaultMinDelay;
        maxDelay = rewardConfig.MaxDelayIfAccept;
        adsThreshold = rewardConfig.AdsThresholdIfAccepted;
    }

    void OnIVFinished(AdsLocation adsLocation, bool shouldDeliverReward)
    {
        var isDisplay = false;
        // Hides the loading indicator for every location, including those this switch does not
        // handle.
        UIEvent.UI_SHOW_LOADING.Raise(isDisplay);

        switch (adsLocation)
        {
            case AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE:

                // GiftOpened rises and the ad reward opens only on success; a failed or skipped ad
                // still restarts the cycle below.
                if (shouldDeliverReward)
                {
                    ProfileManager.Instance.userProfile.Stats.GiftOpened++;
                    var reward = GetActionPhaseReward(true);
                    UIEvent.UI_OPEN_AP_REWARD_CONTROLLER.Raise(reward, true);
                }

                Reset();
                
                break;
        }

    }

    void OnRefuseShowAds()
    {
        // Delays are set before Reset so the new cooldown comes from the refuse range; the
        // threshold change right after only matters for the next roll.
        minDelay = rewardConfig.MinDelayIfRefuse;
        maxDelay = rewardConfig.DefaultMaxDelay;

        Reset();

        adsThreshold = rewardConfig.AdsThresholdIfRefused;

        adsSkipCounter += 1;

        Utility.Log("[ActionPhaseAdsManager] OnRefuseShowAds() adsSkipCounter:" + adsSkipCounter);

        // E.g. with MaxAdsSkipCounter 3, every third refusal fires the skip-video location, clears
        // the count and sets the wave counter back by two waves.
        if(adsSkipCounter >= rewardConfig.MaxAdsSkipCounter)
        {
            Utility.Log("[ActionPhaseAdsManager] OnRefuseShowAds() EXIT_SECTION_SKIP_VIDEO");

            adsSkipCounter = 0;
            nivAdsDelayCounter -= 2;
            PointcutTrigger.Fire(AdsLocation.EXIT_SECTION_SKIP_VIDEO);
        }
    }

    void OnWaveStart(bool isRestart)
    {
        // The revive ad is prefetched at every wave start, before any failure can call for it.
        StartCoroutine(CheckReviveIV());
        StartCoroutine(ShowAdsBanner());
    }

    void OnWavePass()
    {
        nivAdsDelayCounter += 1;

        Utility.Log("[ActionPhaseAdsManager] OnWavePass() nivAdsDelay:" + nivAdsDelayCounter);

        // E.g. with DefaultNIVAdsDelay 3, the third wave passed fires the interstitial and clears
        // the counter; during the first 120 seconds of a first launch the counter keeps rising, so
        // the first wave passed after that fires.
        if (nivAdsDelayCounter >= rewardConfig.DefaultNIVAdsDelay)
        {
            if(!isGameFirstLaunch || timeSinceStarted > 120f)
            {
                Utility.Log("[ActionPhaseAdsManager] OnWavePass() Show NIV");
                PointcutTrigger.Fire(AdsLocation.EXIT_SECTION_ENEMY_WAVE);
                nivAdsDelayCounter = 0;
            }
        }
    }

    void OnWatchReviveAdComplete(AdsLocation adsLocation, bool shouldDeliverReward)
    {
        // Both IV handlers receive every finish; this one only acts on revive.
        if(adsLocation != AdsLocation.ENTER_SECTION_REVIVE)
        {
            return;
        }

        if (shouldDeliverReward)
        {
            Utility.Log("[ActionPhaseAdsManager] OnWatchReviveAd Completed");
            SpawnManager.Instance.OnWaveRevive();
        }
        else
        {
            Utility.Log("[ActionPhaseAdsManager] OnWatchReviveAd FAILED");
            SpawnManager.Instance.OnWaveFail();
        }

        // Resumes after either outcome, matching the pause raised in OnConfirmWatchReviveAds.
        GameEvents.ON_GAME_RESUMED.Raise();
    }

    IEnumerator WaitForLibsInitializing()
    {
        // Set only when at least one frame had to be waited, so the extra WAIT_A_SEC delay applies
        // only right after initialization and not when the libraries were already ready.
        bool libsHasJustInitialized = false;

        while (!Singleton<LoopWrapper>.Instance.IsAllLibsInitialized)
        {
            libsHasJustInitialized = true;
            yield return null;
        }

        if (libsHasJustInitialized)
        {
            Utility.Log("[ActionPhaseAdsManager] WaitForLibsInitializing...");
            yield return DelayUtils.Scaled.WAIT_A_SEC;
        }
    }

    IEnumerator ShowAdsBanner()
    {
        // With no ad on screen, the banner is hidden and there is a short wait before the location
        // is fired again.
        if(!Singleton<LoopWrapper>.Instance.IsAdsOnScreen())
        {
            Singleton<LoopWrapper>.Instance.HideBanner();
            yield return DelayUtils.Scaled.WAIT_HALF_SEC;
        }

        yield return StartCoroutine(WaitForLibsInitializing());

        // Entry guard: a third overlapping run exits here while two are already in progress.
        if (triggerBannerCount > 1)
        {
            yield break;
        }

        triggerBannerCount++;

        // Only the first run of the session holds off for the ten-second wait.
        if (isFirstTimeTriggerBanner)
        {
            isFirstTimeTriggerBanner = false;
            yield return DelayUtils.Scaled.WAIT_TEN_SEC;
        }

        Utility.Log("[ActionPhaseAdsManager] ShowAdsBanner()");

        // Fires only when no other run is in progress; e.g. run A (count 1) waits ten seconds, run
        // B enters (count 2), skips the fire and leaves (count 1), then A fires.
        if (triggerBannerCount <= 1)
        {
            PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_ACTION_PHASE_BANNER);
        }

        triggerBannerCount--;
    }

    public IEnumerator CheckDoubleIdleIV()
    {
        yield return StartCoroutine(WaitForLibsInitializing());
        
        Utility.Log("[ActionPhaseAdsManager] CheckDoubleIdleIV()");

        // Retries every two seconds until a double-idle ad is available, then ends; the revive and
        // booster loops below do the same every five and seven seconds.
        while (PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING) == false)
        {
            PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING);
            yield return DelayUtils.Scaled.WAIT_TWO_SEC;
        }
    }

    public IEnumerator CheckActionPhaseRewardIV()
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        Utility.Log("[ActionPhaseAdsManager] CheckActionPhaseRewardIV()");

        // Single fire with no retry, unlike the looping checks; it runs again on every Reset.
        PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE);
    }

    public IEnumerator CheckSkillAdsIV()
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        Utility.Log("[ActionPhaseAdsManager] CheckSkillAdsIV()");

        PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_SKILL_AD);
    }

    IEnumerator CheckReviveIV()
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        Utility.Log("[ActionPhaseAdsManager] CheckReviveIV()");

        while (PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_REVIVE) == false)
        {
            PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_REVIVE);
            yield return DelayUtils.Scaled.WAIT_FIVE_SEC;
        }
    }

    public IEnumerator CheckDoubleApIV()
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        Utility.Log("[ActionPhaseAdsManager] CheckDoubleApIV()");

        PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE);
    }

    public IEnumerator CheckDoubleBossIV()
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        Utility.Log("[ActionPhaseAdsManager] CheckDoubleBossIV()");

        PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_DOUBLE_BOSS_REWARD);
    }

    IEnumerator CheckBoosterIV(float delay = 0f)
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        if (delay > 0)
        {
            // WaitForSeconds uses scaled time, so a zero time scale holds this delay.
            yield return new WaitForSeconds(delay);
        }

        Utility.Log("[ActionPhaseAdsManager] CheckBoosterIV()");

        while (PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_BOOSTER) == false)
        {
            PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_BOOSTER);
            yield return DelayUtils.Scaled.WAIT_SEVEN_SEC;
        }
    }

    IEnumerator CheckTimewrapIV(float delay = 0f)
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        Utility.Log("[ActionPhaseAdsManager] CheckTimewrapIV()");

        PointcutTrigger.Fire(AdsLocation.ENTER_SECTION_TIME_WRAP);
    }

    IEnumerator ShowLaunchInterstitial()
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        Utility.Log("[ActionPhaseAdsManager] ShowLaunchInterstitial()");

        PointcutTrigger.Fire(AdsLocation.LAUNCH_START);
    }

    IEnumerator ShowResumeInterstitial()
    {
        yield return StartCoroutine(WaitForLibsInitializing());

        Utility.Log("[ActionPhaseAdsManager] ShowResumeInterstitial()");

        PointcutTrigger.Fire(AdsLocation.LAUNCH_RESUME);
    }

    void OnConfirmShowIV(AdsLocation adsLocation)
    {
        Utility.Log("[ActionPhaseAdsManager] OnConfirmShowIV() adsLocation:" + adsLocation);

        // In fake-ads mode this handler returns without showing anything; no pause or loading is
        // raised here.
        if (GameManager.Instance.UseFakeAds)
        { 
            return;
        }

        // Checks run in order: connectivity first, then availability, so an offline player sees
        // only the no-internet popup.
        if (!Singleton<LoopWrapper>.Instance.IsOnline)
        {
            Utility.LogWarning("[ActionPhaseAdsManager] OnConfirmShowIV() No internet connection");
            GameEvents.ON_SHOW_NO_INTERNET_POPUP.Raise();
            return;
        }
        
        if (!PointcutTrigger.IsIVAvailable(adsLocation))
        {
            Utility.LogWarning("[ActionPhaseAdsManager] OnConfirmShowIV() Ads is not available");
            GameEvents.ON_SHOW_NO_ADS_POPUP.Raise();
            // Fires the location again after the no-ads popup, so a later confirm may find an ad
            // ready.
            PointcutTrigger.Fire(adsLocation);
            return;
        }

        var isDisplay = true;
        UIEvent.UI_SHOW_LOADING.Raise(isDisplay);
        // Loading, the comeback flag and the pause are set before the switch, for every location
        // that gets this far.
        GameManager.Instance.ComebackFromAds = true;
        GameEvents.ON_GAME_PAUSED.Raise();
        
        switch (adsLocation)
        {
            case AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE:
                // Accept settings must change before the ad, because its finish handler calls
                // Reset.
                OnConfirmShowAds();
                ShowActionPhaseIV();
                break;
            case AdsLocation.ENTER_SECTION_REVIVE:
                ShowReviveIV();
                break;
            case AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING:
                ShowDoubleIdleEarningIV();
                break;
            case AdsLocation.ENTER_SECTION_BOOSTER:
                ShowBoosterIV();
                break;
            case AdsLocation.ENTER_SECTION_SKILL_AD:
                ShowSkillAdsIV();
                break;
            case AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE:
                ShowDoubleApIV();
                break;
            case AdsLocation.ENTER_SECTION_DOUBLE_BOSS_REWARD:
                ShowDoubleBossIV();
                break;
            case AdsLocation.ENTER_SECTION_TIME_WRAP:
                ShowTimeWrapIV();
                break;
        }
    }

    void ShowActionPhaseIV()
    {
        Utility.Log("[ActionPhaseAdsManager] ShowActionPhaseIV()");
            
        // Every Show method follows this pattern: the reward callback passes its result to
        // ON_IV_FINISHED and the error callback passes false, so listeners get exactly one outcome
        // per request from either path.
        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE, res);
        };

        request.onAdError = () =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_REWARD_ACTION_PHASE, false);
        };
        
        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    void ShowReviveIV()
    {
        Utility.Log("[ActionPhaseAdsManager] ShowReviveIV()");
            
        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_REVIVE), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            Utility.Log("[ActionPhaseAdsManager] ENTER_SECTION_REVIVE onIncentivizedAdReward");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_REVIVE, res);
        };

        request.onAdError = () =>
        {
            Utility.Log("[ActionPhaseAdsManager] ENTER_SECTION_REVIVE onAdError");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_REVIVE, false);
        };

        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    void ShowDoubleIdleEarningIV()
    {
        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            Utility.Log("[ActionPhaseAdsManager] ENTER_SECTION_DOUBLE_IDLE_EARNING onIncentivizedAdReward");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING, res);
        };

        request.onAdError = () =>
        {
            Utility.LogError("[ActionPhaseAdsManager] ENTER_SECTION_DOUBLE_IDLE_EARNING onAdError");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING, false);
        };

        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    void ShowBoosterIV()
    {
        Utility.Log("[ActionPhaseAdsManager] ShowBoosterIV()");
            
        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_BOOSTER), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            Utility.Log("[ActionPhaseAdsManager] ENTER_SECTION_BOOSTER onIncentivizedAdReward");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_BOOSTER, res);
            // After a booster reward the booster retry loop starts again, so the next booster ad
            // gets fetched; time-wrap does the same below with a single fire.
            StartCoroutine(CheckBoosterIV());
        };

        request.onAdError = () =>
        {
            Utility.Log("[ActionPhaseAdsManager] ENTER_SECTION_BOOSTER onAdError");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_BOOSTER, false);
        };
        
        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    void ShowTimeWrapIV()
    {
        Utility.Log("[ActionPhaseAdsManager] ShowTimeWrapIV()");
            
        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_TIME_WRAP), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            Utility.Log("[ActionPhaseAdsManager] ENTER_SECTION_TIME_WRAP onIncentivizedAdReward");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_TIME_WRAP, res);
            StartCoroutine(CheckTimewrapIV());
        };

        request.onAdError = () =>
        {
            Utility.Log("[ActionPhaseAdsManager] ENTER_SECTION_TIME_WRAP onAdError");
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_TIME_WRAP, false);
        };
        
        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    void ShowSkillAdsIV()
    {
        Utility.Log("[ActionPhaseAdsManager] ShowSkillAdsIV()");

        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_SKILL_AD), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_SKILL_AD, res);
        };

        request.onAdError = () =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_SKILL_AD, false);
        };
        
        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    void ShowDoubleApIV()
    {
        Utility.Log("[ActionPhaseAdsManager] ShowDoubleApIV()");

        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE, res);
        };

        request.onAdError = () =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE, false);
        };
        
        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    void ShowDoubleBossIV()
    {
        Utility.Log("[ActionPhaseAdsManager] ShowSkillAdsIV()");

        var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_DOUBLE_BOSS_REWARD), false);
        
        request.onIncentivizedAdReward = (res, rewardName, location) =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_DOUBLE_BOSS_REWARD, res);
        };

        request.onAdError = () =>
        {
            GameEvents.ON_IV_FINISHED(AdsLocation.ENTER_SECTION_DOUBLE_BOSS_REWARD, false);
        };
        
        Singleton<LoopWrapper>.Instance.TriggerIVPointcut(request);
    }

    /// <summary>
    /// These three LoopWrapper interstitial callbacks only log the location.
    /// </summary>
    void OnShowAdInterstitial(string location)
    {
        Utility.Log("[ActionPhaseAdsManager] OnShowAdInterstitial() location:" + location);
    }

    void OnAdInterstitialError(string location)
    {
        Utility.Log("[ActionPhaseAdsManager] OnAdInterstitialError() location:" + location);
    }

    void OnAdInterstitialFinished(string location)
    {
        Utility.Log("[ActionPhaseAdsManager] OnAdInterstitialFinished() location:" + location);
    }

    void CheckRewardAdsBanner()
    {
        var rewardInfo = Singleton<LoopWrapper>.Instance.GetPendingReward();

        if(rewardInfo != null)
        {
            // Only a pending reward for the action-phase banner location is handled; it pays the
            // ad-rate reward and hides the banner, and other pending rewards are left untouched
            // here.
            if (rewardInfo.adsLocation == PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_ACTION_PHASE_BANNER))
            {
                var reward = GetActionPhaseReward(true);
                UIEvent.UI_OPEN_BANNER_REWARD_CONTROLLER.Raise(reward);
                Singleton<LoopWrapper>.Instance.HideBanner();
            }
        }
    }
    #endregion
}
