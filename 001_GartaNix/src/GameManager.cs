/*
 * Runs the game scene's session state: the currency pair, the pause flag, timed boost flags and
 * the offline-progress calculation that runs when the app regains focus. RealCurrency is the
 * balance written to the profile. VisualCurrency is a displayed copy that UpdateWithReward moves
 * too unless told not to. Awake subscribes to pause, resume and interstitial-finished events and
 * fixes frame rate and screen sleep. Start loads the balance and then runs the focus-gain path
 * itself after a delay. Losing focus stamps LastDate, and regaining it turns the time since that
 * stamp into coins and skipped waves before teleporting SpawnManager. InitCheats binds debug
 * console labels to the cheat methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GartaNix;

public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        PLAYING,
        WAVE_OVER
    }

    #region Serialized fields

    [SerializeField]
    private RewardConfig rewardConfig;

    [SerializeField]
    private TowerConfig towerConfig;

    [SerializeField]
    private WaveConfig waveConfig;
    
    [SerializeField]
    private CarePackageConfig carePackageConfig;
    #endregion
    
    public static GameManager Instance;

    /// <summary>
    /// Set only at the end of Start. Focus gains before then return early, so no idle reward is
    /// computed before the balance is loaded from the profile.
    /// </summary>
    private bool started = false;
    private double realCurrency = 0d;
    private double visualCurrency = 0d;
    /// <summary>
    /// Static, so the value stays readable through IsPaused without a GameManager instance. It is
    /// changed only by PauseGame and ResumeGame.
    /// </summary>
    private static bool isPaused = false;
    /// <summary>
    /// Makes the focus-gain paths call LaunchWaveAtStart at most once. It is also set after a
    /// teleport, so a later early return does not start a second wave.
    /// </summary>
    private bool hasAnyWave = false;
    private AsyncOperation loadingGameTask = null;

    public bool Started { get { return started; } }

    public GameState State { get; set; }

    /// <summary>
    /// Every write, including the += in UpdateWithReward, clamps to zero, copies the value into the
    /// profile's Currency and raises the change event. For example, assigning -5 stores 0 and
    /// raises 0.
    /// </summary>
    public double RealCurrency
    {
        get { return realCurrency; }
        set
        {
            realCurrency = value;

            if (realCurrency < 0d)
            {
                realCurrency = 0d;
            }

            ProfileManager.Instance.userProfile.Currency = realCurrency;
            GameEvents.ON_REAL_CURRENCY_CHANGE.Raise(realCurrency);
        }
    }

    /// <summary>
    /// Clamps to zero like RealCurrency but is neither written to the profile nor tied to
    /// RealCurrency after Start.
    /// </summary>
    public double VisualCurrency
    {
        get { return visualCurrency; }
        set
        {
            visualCurrency = value;

            if (visualCurrency < 0d)
            {
                visualCurrency = 0d;
            }

            GameEvents.ON_VISUAL_CURRENCY_CHANGE.Raise(visualCurrency);
        }
    }

    public static bool IsPaused
    {
        get
        {
            return isPaused;
        }
    }

    private void Awake()
    {
        // Instance is overwritten by whichever GameManager wakes last.
        Instance = this;

        GameEvents.ON_GAME_PAUSED += PauseGame;
        GameEvents.ON_GAME_RESUMED += ResumeGame;
        GameEvents.ON_IV_FINISHED += OnIVFinished;

        Application.targetFrameRate = 60;
        GraphicProfiler.Init();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Invoke finds the method by its string name, so renaming InitTracking means it is no
        // longer called.
        Invoke("InitTracking", 0.2f);
    }
    
    /// <summary>
    /// Drops the three handlers added in Awake so events raised after this object is destroyed do
    /// not reach it.
    /// </summary>
    private void OnDestroy()
    {
        GameEvents.ON_GAME_PAUSED -= PauseGame;
        GameEvents.ON_GAME_RESUMED -= ResumeGame;
        GameEvents.ON_IV_FINISHED -= OnIVFinished;
    }

    void Start ()
    {
        // Order matters: RealCurrency must come from the profile before VisualCurrency copies it.
        // started must be true before FocusOnStartup reaches OnApplicationFocus, or that call
        // returns at once.
        RealCurrency = ProfileManager.Instance.userProfile.Currency;
        VisualCurrency = RealCurrency;
        State = GameState.PLAYING;
        started = true;
        
        StartCoroutine(FocusOnStartup());

        LoadingTimesTracking.EndTimer();
        LoadingTimesTracking.TrackLaunch();
	}

    /// <summary>
    /// Runs the focus-gain branch once after launch, so offline rewards are computed on a cold
    /// start as well as on resume.
    /// </summary>
    private IEnumerator FocusOnStartup()
    {
        yield return DelayUtils.Scaled.WAIT_A_SEC;
        OnApplicationFocus(true);
    }
    
    /// <summary>
    /// Saves the profile first, so state is written before the scene switch begins.
    /// </summary>
    public void LoadTransitionScene()
    {
        ProfileManager.Instance.Save();
        StartCoroutine(DelayedLoadTransitionScene());
    }

    /// <summary>
    /// Polls each frame until the Transition scene has loaded, and only then asks to unload the
    /// Game scene.
    /// </summary>
    private IEnumerator DelayedLoadTransitionScene()
    {
        AsyncOperation task = SceneManager.LoadSceneAsync("Transition");

        while (!task.isDone)
        {
            yield return null;
        }

        SceneManager.UnloadSceneAsync("Game");
    }

    /// <summary>
    /// A time scale of 0 also halts scaled waits and the Invoke timers that end boosts, so a boost
    /// does not run out while paused.
    /// </summary>
    public void PauseGame()
    {
        Time.timeScale = 0.0f;
        isPaused = true;
    }
    
    public void ResumeGame()
    {
        Time.timeScale = 1.0f;
        isPaused = false;
    }

    /// <summary>
    /// Ignores the location and result and always resumes the game and hides the loading indicator.
    /// </summary>
    private void OnIVFinished(AdsLocation location, bool res)
    {
        GameEvents.ON_GAME_RESUMED.Raise();
        UIEvent.UI_SHOW_LOADING.Raise(false);
    }

    /// <summary>
    /// On a focus gain the first applicable rule wins. It returns early if Start has not run, if
    /// the return is from an ad, if no LastDate is stored, if DPS is zero or if the idle time is
    /// too short. Otherwise it applies a stored ad reward, computes idle coins and skipped waves,
    /// and teleports.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        TrackingMgr.GetInstance().OnApplicationFocus(focus);
        if (focus)
        {
            if (!started)
                return;

            // The flag is consumed here, so the idle calculation is skipped only for the single
            // focus gain that follows an ad.
            if (ComebackFromAds)
            {
                ComebackFromAds = false;
                return;
            }

            // long.MaxValue marks a profile with no stamp yet. The current time is stored and
            // saved, and the first wave starts with no reward.
            if (ProfileManager.Instance.userProfile.LastDate == long.MaxValue)
            {
                ProfileManager.Instance.userProfile.LastDate = DateTime.Now.ToBinary();
                ProfileManager.Instance.Save();

                if (!hasAnyWave)
                {
                    SpawnManager.Instance.LaunchWaveAtStart();
                    hasAnyWave = true;
                }

                return;
            }
            
            // Avoid calculating rewards when the damage of the towers is super low
            if (TowerManager.Instance.CurrentTotalDPS <= 0d)
            {
                if (!hasAnyWave)
                {
                    SpawnManager.Instance.LaunchWaveAtStart();
                    hasAnyWave = true;
                }

                return;
            }

            // A pending ad reward is kept as text in PlayerPrefs. It is parsed with Double.Parse,
            // which throws on text that is not a number, and credited only if it is at least 1.
            // The key is then emptied so the reward is applied once.
            string priorAdsReward = PlayerPrefs.GetString("PriorAdsReward", string.Empty);
            if (priorAdsReward != string.Empty)
            {
                double reward = Double.Parse(priorAdsReward);

                if (reward >= 1d)
                {
                    UpdateWithReward(reward);
                }

                PlayerPrefs.SetString("PriorAdsReward", string.Empty);
            }
            
            double currencyEarned = 0d;

            // Calculate rewards when player stops the game for a while
            
            DateTime lastGameSession = DateTime.FromBinary(ProfileManager.Instance.userProfile.LastDate);
            // Measured against local DateTime.Now. If the clock moved backwards the span is
            // negative, falls below MinIdleTime and gives no reward.
            TimeSpan elapsedSinceLastGameSession = DateTime.Now - lastGameSession;
            double elapsedSinceLastGameSecondsInGame = elapsedSinceLastGameSession.TotalSeconds;

            // Too short an absence gives no reward, though the first wave is still started if none
            // has been.
            if (elapsedSinceLastGameSecondsInGame < rewardConfig.MinIdleTime)
            {
                if (!hasAnyWave)
                {
                    SpawnManager.Instance.LaunchWaveAtStart();
                    hasAnyWave = true;
                }

                return;
            }

            Utility.Log("Calculating rewards when idling...");

            // cap time elapsed since last game session to a max time
            if (elapsedSinceLastGameSecondsInGame > rewardConfig.MaxIdleTime)
            {
                elapsedSinceLastGameSecondsInGame = rewardConfig.MaxIdleTime;
            }
            
            // Example: HighestUpgradeCost 3600 and 7200 s away give an upgrade part of 7200. With
            // IdleDurationReduceFactor 0.1, DPS 10 and BonusFactor 1, the DPS part is also 7200,
            // so 14400 coins in all.
            double upgradeReward = ((TowerManager.Instance.HighestUpgradeCost * elapsedSinceLastGameSecondsInGame) / 3600f);
            currencyEarned = upgradeReward + (elapsedSinceLastGameSecondsInGame * rewardConfig.IdleDurationReduceFactor
                * TowerManager.Instance.CurrentTotalDPS * PrestigeManager.Instance.BonusFactor);

            // Only the stat and the value passed to the UI are updated here. The coins are not
            // added to RealCurrency in this method.
            ProfileManager.Instance.userProfile.Stats.OfflineCoinsEarned += currencyEarned;

            Utility.Log("Calculating Waves passed when idling...");

            long nextWaveID = SpawnManager.Instance.CurrentWave;
            // Waves skipped are limited both by time away and by how far the average tower level
            // (total level / 8 plus an offset) is ahead of the current wave. Example: 3600 s at 60
            // s per wave gives 60. A total level of 400 with offset 5 gives 55, which minus wave
            // 30 is 25, so 25 waves are skipped.
            int skipWavesByTime = (int)(elapsedSinceLastGameSecondsInGame / rewardConfig.timeToSkipWave);
            int averageLevel = (int)(TowerManager.Instance.CurrentTotalLevel / 8f) + rewardConfig.offsetWavesIdleProgress;
            int skipWavesByLevel = (int)(averageLevel - nextWaveID);
            long wavesToSkip = 0L;
            if (skipWavesByLevel > 0)
            {
                wavesToSkip = skipWavesByTime > skipWavesByLevel ? skipWavesByLevel : skipWavesByTime;
            }

            Debug.Log("lvAvg" + averageLevel + "skipInTimes" + skipWavesByTime + "skipInLv" + skipWavesByLevel + "wave" + wavesToSkip);

            if (wavesToSkip > 0)
            {
                nextWaveID += wavesToSkip;
                // Rounds down to a multiple of ten and subtracts one, so play resumes on the wave
                // before a tenth wave. Example: 30 + 25 = 55 becomes 49.
                nextWaveID = nextWaveID / 10 * 10 - 1;
            }

            // A small skip can round back below the start, e.g. wave 30 plus 5 gives 29. The wave
            // is then left alone and the UI gets -1 for the wave count.
            if (nextWaveID <= SpawnManager.Instance.CurrentWave)
            {
                UIEvent.UI_OPEN_IDLE_REWARD_CONTROLLER.Raise(currencyEarned, -1L);
            }
            else
            {
                UIEvent.UI_OPEN_IDLE_REWARD_CONTROLLER.Raise(currencyEarned, nextWaveID - SpawnManager.Instance.CurrentWave);
                SpawnManager.Instance.CurrentWave = nextWaveID;
            }

            // Runs in both branches, so the spawner resets to CurrentWave even when no waves were
            // skipped.
            SpawnManager.Instance.TeleportToWave(SpawnManager.Instance.CurrentWave);

            hasAnyWave = true;

            TrackingGameEvents.ON_IDLE_PROGRESS.Raise(currencyEarned, TowerManager.Instance.CurrentTotalDPS);
        }
        else
        {
            // Losing focus records the time that the next focus gain measures from, and saves it
            // at once.
            ProfileManager.Instance.userProfile.LastDate = DateTime.Now.ToBinary();
            ProfileManager.Instance.Save();
            TrackingGameEvents.ON_START_IDLE.Raise();
        }
    }

    private void ChangeUseFakeAdsStatus()
    {
        UseFakeAds = !UseFakeAds;
    }

    /// <summary>
    /// The += goes through the RealCurrency setter, so the value is clamped and persisted. With
    /// visual false the displayed value stays behind until VisualUpdateWithReward is called with
    /// the same amount.
    /// </summary>
    public void UpdateWithReward(double reward, bool visual = true)
    {
        RealCurrency += reward;
        ProfileManager.Instance.userProfile.Stats.TotalCoinsEarned += reward;
        GameEvents.ON_REAL_CURRENCY_INCREASE.Raise(reward);

        if (visual)
        {
            VisualUpdateWithReward(reward);
        }
    }

    public void VisualUpdateWithReward(double reward)
    {
        VisualCurrency += reward;
    }

    public void SetBuyMultiplier(int multiplier)
    {
        multipleBuyCheatEnable = true;
    }

    /// <summary>
    /// number may be negative, as in the WaveID -10 command. The sum is assigned as is, with no
    /// lower bound here.
    /// </summary>
    public void IncreaseWave(int number)
    {
        SpawnManager.Instance.CurrentWave = SpawnManager.Instance.CurrentWave + number;
        GameEvents.ON_CHEAT_INCREASE_WAVE_ID.Raise(false);
    }

    /// <summary>
    /// Example: wave 37 gives (3 + 1) * 10 = 40 and sets 39, while wave 40 gives 50 and sets 49. It
    /// lands on the wave before the next multiple of ten, as the idle skip does.
    /// </summary>
    public void JumpToBoss()
    {
        long wave = ((SpawnManager.Instance.CurrentWave / 10) + 1) * 10;
        SpawnManager.Instance.CurrentWave = wave - 1;
        GameEvents.ON_CHEAT_INCREASE_WAVE_ID.Raise(false);
    }

    public void IncreaseTowerLevel(int number)
    {
        GameEvents.ON_CHEAT_UPGRADE_LEVEL.Raise(number);
    }

    public void Cheat_SpeedupTimeScale()
    {
        // Any scale other than 1, including 0 while paused, is set back to 1 without clearing
        // isPaused.
        if (Time.timeScale == 1f)
        { 
            Time.timeScale = 2f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }

    public void Cheat_ResetCurrency()
    {
        RealCurrency = 0;
        VisualCurrency = 0;
    }

    public void Cheat_SuperTap()
    {
        TapManager.Instance.SuperTapEnable = !TapManager.Instance.SuperTapEnable;
    }

    public void Cheat_UnlockAllSkills()
    {
        UISelectableSkillBtn.AllSkillUnlocked = !UISelectableSkillBtn.AllSkillUnlocked;
    }

    public void Cheat_ReloadAllSkills()
    {
        GameEvents.ON_CHEAT_RELOAD_ALL_SKILLS.Raise();
    }


    /// <summary>
    /// The boost lasts twice BoosterDuration once ads are removed. A second trigger does not cancel
    /// the first pending turn-off. Example: with a 30 s boost triggered at 0 s and again at 20 s,
    /// the boost ends at 30 s.
    /// </summary>
    public void TriggerBoosterAdEffect()
    {
        IsInBoostAdEffect = true;

        if(ProfileManager.Instance.userProfile.isRemovedAds)
        {
            Invoke("TurnOffBoosterAdEffect", rewardConfig.BoosterDuration * 2 );
        }
        else
        {
            Invoke("TurnOffBoosterAdEffect", rewardConfig.BoosterDuration);
        }
    }

    /// <summary>
    /// Has the same timing as the ad boost: an earlier pending TurnOffBoosterCpEffect still ends a
    /// re-triggered boost early.
    /// </summary>
    public void TriggerBoosterCpEffect()
    {
        IsInBoostCpEffect = true;
        Invoke("TurnOffBoosterCpEffect", carePackageConfig.cpBooster.BoosterDuration);
    }

    private void TurnOffBoosterAdEffect()
    {
        IsInBoostAdEffect = false;
    }

    private void TurnOffBoosterCpEffect()
    {
        IsInBoostCpEffect = false;
    }

    /// <summary>
    /// These flags are read by code outside this class, and the boost flags are cleared only by the
    /// Invoke callbacks above.
    /// </summary>
    public bool IsInBoostAdEffect = false;

    public bool IsInBoostCpEffect = false;

    public bool multipleBuyCheatEnable = false;

    public bool UseFakeAds = false;

    /// <summary>
    /// Raises only the tracking event. LastDate is stamped by the focus-loss branch of
    /// OnApplicationFocus.
    /// </summary>
    private void OnApplicationQuit()
    {
        TrackingGameEvents.ON_START_IDLE.Raise();
    }

    /// <summary>
    /// When true, the next focus gain resets it and skips the offline calculation once.
    /// </summary>
    public bool ComebackFromAds = false;

    private void InitTracking()
    {
        // TrackingData is initialised before TrackingMgr.
        TrackingData.Init();
        TrackingMgr.Init();
    }


    /// <summary>
    /// Each entry binds a label to a delegate that runs when chosen in the debug console. Nothing
    /// in this class calls InitCheats.
    /// </summary>
    public void InitCheats()
    {
        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Add 1K coins", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                UpdateWithReward(1000);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Add 10K coins", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                UpdateWithReward(10000);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Add 100K coins", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                UpdateWithReward(100000);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Add 1M coins", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                UpdateWithReward(1000000);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Add 100M coins", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                UpdateWithReward(100000000);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Add 4 hours idle coins", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                // 14400 s is four hours. Only the DPS part of the idle formula is used, with no
                // upgrade part and no MaxIdleTime cap.
                UpdateWithReward(14400f * rewardConfig.IdleDurationReduceFactor
                    * TowerManager.Instance.CurrentTotalDPS * PrestigeManager.Instance.BonusFactor);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Reset Currency", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Cheat_ResetCurrency();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Clear profile", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                // Resets the profile and the mission, tracking and skill-lab saves before
                // reloading the Game scene, so the new scene starts from the cleared data.
                ProfileManager.Instance.ResetProfile();
                MissionManager.Instance.CheatReset();
                TrackingData.GetInstance().ClearTrackingData();
                SkillLabManager.Instance.CheatClearSave();
                SceneManager.LoadScene("Game");
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("WaveID +10", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                IncreaseWave(10);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("WaveID +1", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                IncreaseWave(1);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("WaveID -10", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                IncreaseWave(-10);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Jump to Boss Wave", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                JumpToBoss();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("TowerLevel +10", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                IncreaseTowerLevel(10);
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("TowerLevel -10", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                IncreaseTowerLevel(-10);
            }));
        
        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Speedup TimeScale", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Cheat_SpeedupTimeScale();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Super Tap", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Cheat_SuperTap();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Unlock All Skills", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Cheat_UnlockAllSkills();
            }));
        
        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Reload All Skills", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Cheat_ReloadAllSkills();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Clear All Enemies And Win", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                SpawnManager.Instance.DestroyAllEnemiesAndWin();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Fake Ads", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                ChangeUseFakeAdsStatus();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Reduce AP Ads Time", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                ActionPhaseAdsManager.Instance.ReduceActionPhaseRewardTime();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Reduce Care Package Time", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                CarePackageManager.Instance.CheatReduceTime();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Switch to Datacenter MDC", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Singleton<LoopWrapper>.Instance.SetDataCenter("mdc");
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Switch to Datacenter APA", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Singleton<LoopWrapper>.Instance.SetDataCenter("apa");
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Switch to Datacenter CAD", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Singleton<LoopWrapper>.Instance.SetDataCenter("cad");
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Switch to Datacenter CHN", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                Singleton<LoopWrapper>.Instance.SetDataCenter("chn");
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Lock 30 FPS", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                // With vSyncCount 0, Unity honours targetFrameRate instead of syncing to the
                // display.
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 30;
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Unlock FPS", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 60;
            }));


        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("IAP Cheat Booster Time", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                // Changes the config object in place, so the new cooldown lasts as long as that
                // object stays loaded.
                rewardConfig.BoosterCooldownRemovedAds = 10.0f;
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("IAP x2 Earn Time cheat", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                // With MinIdleTime at 5 s, any focus gain after five seconds away runs the offline
                // reward calculation.
                rewardConfig.MinIdleTime = 5;
                rewardConfig.IapDoubleIdleCooldownDuration = 60; 
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("No Ads Flow", new DebugConsoleView.VoidDelegateCommand(
            delegate
            {
                // Setting isRemovedAds doubles later ad boosts and stops the remove-ads popup in
                // CrmPopUpsManager.
                ProfileManager.Instance.userProfile.isRemovedAds = true;
                GameEvents.ON_REMOVE_ADS_ACTIVATED.Raise();
            }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Auto Play", new DebugConsoleView.VoidDelegateCommand(
           delegate
           {
               AutoPlayManager.Instance.Enable();
           }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Complete Mission", new DebugConsoleView.VoidDelegateCommand(
           delegate
           {
               MissionManager.Instance.CheatCompleteMisison();
           }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Skip Mission Cooldown", new DebugConsoleView.VoidDelegateCommand(
           delegate
           {
               MissionManager.Instance.CheatSkipCoolDown();
           }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Increase Mission Difficult", new DebugConsoleView.VoidDelegateCommand(
           delegate
           {
               MissionManager.Instance.CheatIncreaseDifficult();
           }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Increase Commander Level", new DebugConsoleView.VoidDelegateCommand(
           delegate
           {
               CommanderLevelManager.Instance.CheatIncreatCommanderLevel();
           }));

        MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Send PN", new DebugConsoleView.VoidDelegateCommand(
         delegate
         {
             PushNotificationMgr.Instance.SendCheatPN();
         }));
    }
}
