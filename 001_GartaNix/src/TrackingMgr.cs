/*
 * Builds analytics events from the shared TrackingData and profile state and sends them through
 * LoopWrapper, with parallel Unity Analytics events for waves and idle progress. Init creates a
 * single instance and subscribes its handlers to static GameEvents and TrackingGameEvents, so many
 * events arrive here as callbacks raised elsewhere. At the end or failure of a wave, EndWave runs,
 * then mission, tower and skill reports read from TrackingData are sent, and then the data is
 * reset and saved. Name strings are matched to tracking enums and sent as integers, and unmatched
 * names fall back to the raw string.
 */
using GartaNix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

public class TrackingMgr
{
    /// <summary>
    /// The single shared instance, created by Init; the static event subscriptions hold references
    /// to this object's handlers.
    /// </summary>
    private static TrackingMgr instance;

    /// <summary>
    /// Gates only the Unity Analytics sends in the wave and idle handlers; the LoopWrapper events
    /// are sent regardless of this flag.
    /// </summary>
    private bool isUseUnityTracking = true;

    #region Initialize Tracking

    /// <summary>
    /// The last tutorial progress and action actually sent, compared by
    /// GlotTrackTutorialInteraction to drop repeats of the same pair.
    /// </summary>
    private TrackingEvents.TRACKING_TUTORIAL_PROGRESS currentTutorialProgress;
    private TrackingEvents.TRACKING_TUTORIAL_ACTION currentTutorialAction;



    /// <summary>
    /// The name is matched against TRACKING_ACHIEVEMENT_NAME with its prefix. A match is sent as
    /// the member's integer value, while an unmatched name is sent as the original string, so
    /// achievement_name can be either type.
    /// </summary>
    private void GlotTrackAchievementUnlocked(string achivementName, int total_achivements)
    {
        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(344215);

        // Starts as UNDEFINED because ParseEnum returns its input unchanged on a miss, and that
        // value is what the check below uses to choose the string fallback.
        TrackingEvents.TRACKING_ACHIEVEMENT_NAME achievement = TrackingEvents.TRACKING_ACHIEVEMENT_NAME.TRACKING_ACHIEVEMENT_NAME_UNDEFINED;
        achievement = ParseEnum(achievement, "TRACKING_ACHIEVEMENT_NAME_", achivementName);

        if (achievement != TrackingEvents.TRACKING_ACHIEVEMENT_NAME.TRACKING_ACHIEVEMENT_NAME_UNDEFINED)
        {
            trackingEvent.AddParameter("achievement_name", (int)achievement);
        }
        else
        {
            trackingEvent.AddParameter("achievement_name", achivementName);
        }

        trackingEvent.AddParameter("total_achievements_unlocked", total_achivements);

        trackingEvent.Send();
    }

    /// <summary>
    /// Subscribed to ON_BUTTON_CLICKED; the button is sent only as its enum's integer value.
    /// </summary>
    private void GlotTrackButtonClicked(TrackingEvents.TRACKING_BUTTON_NAME button)
    {
        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(339683);

        trackingEvent.AddParameter("button_name", (int)button);

        trackingEvent.Send();
    }

    private void GlotTrackChallengeCompleted(string challengeId, int challengeDifficulty, DateTime lastActiveTime)
    {
        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(353309);


        string id = challengeId;
        // Puts an underscore before every uppercase letter after the first character to reach the
        // enum's naming. For example, "DailyKill" becomes "Daily_Kill", which ParseEnum uppercases
        // to TRACKING_CHALLENGE_ID_DAILY_KILL.
        for (int i = 1; i < id.Length; i++)
        {
            if (Char.IsUpper(id[i]))
            {
                id = id.Insert(i, "_");
                // After the insert, id[i] is the underscore and the capital has moved to i+1. This
                // increment plus the loop's own step skips past the capital, and without it the
                // loop would reach the same letter again and keep inserting.
                i++;
            }
        }

        TrackingEvents.TRACKING_CHALLENGE_ID enumChallengeId = TrackingEvents.TRACKING_CHALLENGE_ID.TRACKING_CHALLENGE_ID_UNDEFINED;
        enumChallengeId = ParseEnum(enumChallengeId, "TRACKING_CHALLENGE_ID_", id);

        if (enumChallengeId != TrackingEvents.TRACKING_CHALLENGE_ID.TRACKING_CHALLENGE_ID_UNDEFINED)
        {
            trackingEvent.AddParameter("challenge_id", (int)enumChallengeId);
        }
        else
        {
            // An unmatched id is sent as the underscored string, not as the challengeId the caller
            // passed in.
            trackingEvent.AddParameter("challenge_id", id);
        }

        // Difficulties 0, 1 and 2 each map to a fixed numeric code; any other value adds no
        // challenge_difficulty parameter at all.
        switch (challengeDifficulty)
        {
            case 0: //easy
                trackingEvent.AddParameter("challenge_difficulty", 353310);
                break;
            case 1: //normal
                trackingEvent.AddParameter("challenge_difficulty", 353311);
                break;
            case 2: //hard
                trackingEvent.AddParameter("challenge_difficulty", 353312);
                break;
        }

        // Whole seconds since lastActiveTime, truncated by the int cast. A lastActiveTime later
        // than now gives a negative span, which the next line clamps to 0.
        int time = (int)(DateTime.Now - lastActiveTime).TotalSeconds;
        time = (time < 0) ? 0 : time;
        trackingEvent.AddParameter("time_to_complete", time);

        trackingEvent.Send();
    }

    #endregion Initialize Tracking

    /// <summary>
    /// Repeat calls find instance set and do nothing, so this method never subscribes the handlers
    /// twice. Each TrackingGameEvents and GameEvents hook points at the one shared instance.
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            instance = new TrackingMgr();

            GameEvents.ON_WAVE_COMPLETE += instance.OnWaveComplete;
            GameEvents.ON_WAVE_FAILED += instance.OnWaveFailed;


            TrackingGameEvents.ON_IDLE_PROGRESS += instance.TrackIdleProgress;

            TrackingGameEvents.ON_BUTTON_CLICKED += instance.GlotTrackButtonClicked;

            TrackingGameEvents.ON_CURRENCY_SPENT += instance.GlotTrackCurrencySpent;
            TrackingGameEvents.ON_CURRENCY_ITEM_INCOME += instance.GlotTrackCurrencyItemIncome;

            TrackingGameEvents.ON_TUTORIAL_INTERACTION += instance.GlotTrackTutorialInteraction;

            TrackingGameEvents.ON_ACHIEVEMENT_UNLOCKED += instance.GlotTrackAchievementUnlocked;
            TrackingGameEvents.ON_MISSION_COMPLETED += instance.GlotTrackChallengeCompleted;

            TrackingGameEvents.ON_COMMANDER_LEVEL_UP += instance.GlotTrackCommanderLevelUp;
            TrackingGameEvents.ON_CARE_PACKAGE += instance.GlotTrackCarePackage;
        }
    }

    /// <summary>
    /// Lazily runs Init, so the first caller of GetInstance also triggers every event subscription.
    /// </summary>
    public static TrackingMgr GetInstance()
    {
        if (instance == null)
        {
            Init();
        }
        return instance;
    }

    /// <summary>
    /// Starts the wave timer when the application regains focus and stops it when focus is lost, so
    /// the timer advances only while the application has focus.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // awake
            TrackingData.GetInstance().StartWaveTimer();
        }
        else
        {
            // idle
            TrackingData.GetInstance().StopWaveTimer();
        }
    }

    /// <summary>
    /// Builds prefix plus the uppercased name and parses it into T ignoring case. When no member
    /// matches, Enum.Parse throws ArgumentException, which is caught so the passed-in item is
    /// returned unchanged; callers pass an UNDEFINED member to detect that miss.
    /// </summary>
    private T ParseEnum<T>(T item, string trackingPrefix, string item_name)
    {
        try
        {
            string name = trackingPrefix + item_name.ToUpper();
            item = (T)Enum.Parse(typeof(T), name, true);
        }
        catch (ArgumentException e)
        {
        }
        return item;
    }

    #region GameEventCallback

    /// <summary>
    /// EndWave runs before any report reads the wave's figures, and ResetWave and Save run only
    /// after every send. Moving the reset earlier would make the reports read data that has already
    /// been reset.
    /// </summary>
    private void OnWaveComplete()
    {
        TrackingData.GetInstance().EndWave();

        if (isUseUnityTracking)
        {
            UnityTrackSingleMissionPlayed(true);
            UnityTrackWaveDPS();
            UnityTrackTowerLevel();
            UnityTrackSkillUsed();
            UnityTrackSkillDPS();
        }

        GlotTrackSingleMissionPlayed(true);
        GlotTrackTowerLevel();
        GlotTrackSkillUsed();
        GlotTrackSkillUsedII();

        TrackingData.GetInstance().ResetWave();
        TrackingData.GetInstance().Save();
    }

    /// <summary>
    /// Runs the same sequence as OnWaveComplete, differing only in the false result passed to both
    /// mission reports.
    /// </summary>
    private void OnWaveFailed()
    {
        TrackingData.GetInstance().EndWave();

        if (isUseUnityTracking)
        {
            UnityTrackSingleMissionPlayed(false);
            UnityTrackWaveDPS();
            UnityTrackTowerLevel();
            UnityTrackSkillUsed();
            UnityTrackSkillDPS();
        }

        GlotTrackSingleMissionPlayed(false);
        GlotTrackTowerLevel();
        GlotTrackSkillUsed();
        GlotTrackSkillUsedII();

        TrackingData.GetInstance().ResetWave();
        TrackingData.GetInstance().Save();
    }

    #endregion GameEventCallback

    #region Glot Track

    /// <summary>
    /// Sends one wave's summary. result selects one of two fixed codes, and CurrentWave is sent
    /// plus one, so a stored 4 goes out as 5.
    /// </summary>
    private void GlotTrackSingleMissionPlayed(bool result)
    {
        var trackingData = TrackingData.GetInstance();

        var trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(51906);

        // Each wave report sent from one handler call carries the same trackingData.id, which lets
        // the mission, tower and skill events for that wave be matched up.
        trackingEvent.AddParameter("tracking_id", trackingData.id);
        trackingEvent.AddParameter("progress_index01", ProfileManager.Instance.userProfile.PrestigeLvl);
        trackingEvent.AddParameter("progress_index02", (ProfileManager.Instance.userProfile.CurrentWave + 1));

        trackingEvent.AddParameter("soft_currency1_earned", trackingData.coinEarned);
        trackingEvent.AddParameter("time_spent", trackingData.timeSpentInWave);

        trackingEvent.AddParameter("result", result ? 111513 : 111514);

        trackingEvent.AddParameter("tap_count", trackingData.tapCount);
        trackingEvent.AddParameter("tap_max_hit", trackingData.tapMaxHit);
        trackingEvent.AddParameter("tap_dps", trackingData.tapDPS);
        trackingEvent.AddParameter("tap_kill", trackingData.tapKill);

        trackingEvent.AddParameter("skill_dps", trackingData.skillTotalDPS);
        trackingEvent.AddParameter("skill_kill", trackingData.skillTotalKill);

        trackingEvent.AddParameter("tower_dps", trackingData.towerDPS);
        trackingEvent.AddParameter("tower_kill", trackingData.towerKill);

        trackingEvent.AddParameter("tap_percentage", trackingData.tapPercent);
        trackingEvent.AddParameter("skill_percentage", trackingData.skillTotalPercent);
        trackingEvent.AddParameter("tower_percentage", trackingData.towerPercent);

        trackingEvent.AddParameter("total_dps", trackingData.totalDPS);
        trackingEvent.AddParameter("total_kill", trackingData.totalKill);


        trackingEvent.Send();
    }

    /// <summary>
    /// Sums damage and speed levels across every tower; for example, towers at (3,2) and (1,0) give
    /// 6. It then sends each level of the first four towers individually, so it needs at least four
    /// towers or the indexing throws IndexOutOfRangeException.
    /// </summary>
    private void GlotTrackTowerLevel()
    {
        long totalTowerLevel = 0;

        Tower[] towers = TowerManager.Instance.GetTowers();
        for (int i = 0; i < towers.Length; i++)
        {
            totalTowerLevel += towers[i].DamageLevel;
            totalTowerLevel += towers[i].SpeedLevel;
        }

        var trackingData = TrackingData.GetInstance();

        var trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(339680);

        trackingEvent.AddParameter("tracking_id", trackingData.id);

        trackingEvent.AddParameter("tower_total_level", totalTowerLevel);
        trackingEvent.AddParameter("tower_1_damage_level", towers[0].DamageLevel);
        trackingEvent.AddParameter("tower_1_speed_level", towers[0].SpeedLevel);
        trackingEvent.AddParameter("tower_2_damage_level", towers[1].DamageLevel);
        trackingEvent.AddParameter("tower_2_speed_level", towers[1].SpeedLevel);
        trackingEvent.AddParameter("tower_3_damage_level", towers[2].DamageLevel);
        trackingEvent.AddParameter("tower_3_speed_level", towers[2].SpeedLevel);
        trackingEvent.AddParameter("tower_4_damage_level", towers[3].DamageLevel);
        trackingEvent.AddParameter("tower_4_speed_level", towers[3].SpeedLevel);
        // Sent as commanderLevel + 1, the same figure CommanderLevelUpPopup displays.
        trackingEvent.AddParameter("commander_level", ProfileManager.Instance.userProfile.commanderLevel + 1);
        trackingEvent.AddParameter("game_config_id", CromManager.Instance.GetConfigIdNumber());

        trackingEvent.Send();
    }

    /// <summary>
    /// Sends use counts for six skills, and DPS and max kills only for four of them. Every array is
    /// indexed by the SkillMgr.SKILL value cast to int.
    /// </summary>
    private void GlotTrackSkillUsed()
    {
        var trackingData = TrackingData.GetInstance();

        var trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(339681);

        trackingEvent.AddParameter("tracking_id", trackingData.id);

        trackingEvent.AddParameter("skill_freeze_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.FREEZE]);
        trackingEvent.AddParameter("skill_push_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.PUSH]);
        trackingEvent.AddParameter("skill_laser_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.DESTROYER_BEAM]);
        trackingEvent.AddParameter("skill_shockwave_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.SHOCKWAVE]);
        trackingEvent.AddParameter("skill_ally_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.SUMMON_ROBOT]);
        trackingEvent.AddParameter("skill_burst_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.LIGHTNING_BURST]);

        trackingEvent.AddParameter("skill_laser_dps", trackingData.skillDPS[(int)SkillMgr.SKILL.DESTROYER_BEAM]);
        trackingEvent.AddParameter("skill_shockwave_dps", trackingData.skillDPS[(int)SkillMgr.SKILL.SHOCKWAVE]);
        trackingEvent.AddParameter("skill_ally_dps", trackingData.skillDPS[(int)SkillMgr.SKILL.SUMMON_ROBOT]);
        trackingEvent.AddParameter("skill_burst_dps", trackingData.skillDPS[(int)SkillMgr.SKILL.LIGHTNING_BURST]);

        trackingEvent.AddParameter("skill_laser_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.DESTROYER_BEAM]);
        trackingEvent.AddParameter("skill_shockwave_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.SHOCKWAVE]);
        trackingEvent.AddParameter("skill_ally_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.SUMMON_ROBOT]);
        trackingEvent.AddParameter("skill_burst_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.LIGHTNING_BURST]);

        trackingEvent.Send();
    }

    /// <summary>
    /// Covers six further skills in the same way as GlotTrackSkillUsed; only three of them also
    /// send DPS and max kills.
    /// </summary>
    private void GlotTrackSkillUsedII()
    {
        var trackingData = TrackingData.GetInstance();

        var trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(353308);

        trackingEvent.AddParameter("tracking_id", trackingData.id);

        trackingEvent.AddParameter("skill_damage_field_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.DAMAGED_FIELD]);
        trackingEvent.AddParameter("skill_electric_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.ELECTRIC_SHIELD]);
        trackingEvent.AddParameter("skill_enhance_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.ENHANCE]);
        trackingEvent.AddParameter("skill_reload_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.INSTANT_RELOAD]);
        trackingEvent.AddParameter("skill_time_bubble_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.TIME_BUBBLE]);
        trackingEvent.AddParameter("skill_trap_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.TRAP]);

        trackingEvent.AddParameter("skill_damage_field_dps", trackingData.skillDPS[(int)SkillMgr.SKILL.DAMAGED_FIELD]);
        trackingEvent.AddParameter("skill_electric_dps", trackingData.skillDPS[(int)SkillMgr.SKILL.ELECTRIC_SHIELD]);
        trackingEvent.AddParameter("skill_trap_dps", trackingData.skillDPS[(int)SkillMgr.SKILL.TRAP]);

        trackingEvent.AddParameter("skill_damage_field_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.DAMAGED_FIELD]);
        trackingEvent.AddParameter("skill_electric_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.ELECTRIC_SHIELD]);
        trackingEvent.AddParameter("skill_trap_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.TRAP]);

        trackingEvent.Send();
    }

    /// <summary>
    /// IdleProgress updates TrackingData before either send, so the totalCoinEarned read by
    /// GlotTrackIdleProgress already includes whatever that call changes.
    /// </summary>
    private void TrackIdleProgress(double coinEarned, double idleDPS)
    {
        TrackingData.GetInstance().IdleProgress(coinEarned);

        GlotTrackIdleProgress(coinEarned, idleDPS);
        if (isUseUnityTracking)
        {
            UnityTrackIdleProgress(coinEarned, idleDPS);
        }
    }

    private void GlotTrackIdleProgress(double coinEarned, double idleDPS)
    {
        // get total tower level
        long totalTowerLevel = 0;

        Tower[] towers = TowerManager.Instance.GetTowers();
        for (int i = 0; i < towers.Length; i++)
        {
            totalTowerLevel += towers[i].DamageLevel;
            totalTowerLevel += towers[i].SpeedLevel;
        }

        var trackingData = TrackingData.GetInstance();

        var trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(339682);

        // Idle time in whole seconds, truncated by the cast to long; the Unity version of this
        // event sends the unrounded double instead.
        trackingEvent.AddParameter("time_idle", (long)(DateTime.Now - trackingData.lastActiveTime).TotalSeconds);

        trackingEvent.AddParameter("progress_index01", ProfileManager.Instance.userProfile.PrestigeLvl);
        trackingEvent.AddParameter("progress_index02", (ProfileManager.Instance.userProfile.CurrentWave + 1));

        trackingEvent.AddParameter("idle_soft_currency1_earned", coinEarned);
        trackingEvent.AddParameter("total_soft_currency1_earned", trackingData.totalCoinEarned);
        trackingEvent.AddParameter("idls_dps", idleDPS);

        trackingEvent.AddParameter("tower_total_level", totalTowerLevel);
        // Whole days since startGameTime, truncated, so 36 hours gives 1.
        trackingEvent.AddParameter("days_spent", (long)(DateTime.Now - trackingData.startGameTime).TotalDays);

        trackingEvent.Send();
    }

    /// <summary>
    /// Sends the displayed commander level (commanderLevel + 1), the progress indices, and whole
    /// seconds since startGameTime truncated to int as total_time_to_reach.
    /// </summary>
    private void GlotTrackCommanderLevelUp()
    {
        TrackingData trackingData = TrackingData.GetInstance();

        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(353350);

        trackingEvent.AddParameter("commander_level", ProfileManager.Instance.userProfile.commanderLevel + 1);
        trackingEvent.AddParameter("progress_index01", ProfileManager.Instance.userProfile.PrestigeLvl);
        trackingEvent.AddParameter("progress_index02", (ProfileManager.Instance.userProfile.CurrentWave + 1));
        trackingEvent.AddParameter("total_time_to_reach", (int)(DateTime.Now - trackingData.startGameTime).TotalSeconds);

        trackingEvent.Send();
    }

    /// <summary>
    /// type starts as BOOSTER, so any CarePackageType the switch does not list is reported as
    /// BOOSTER.
    /// </summary>
    private void GlotTrackCarePackage(bool result, CarePackageType package_type)
    {
        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(353351);

        // track package type
        TrackingEvents.TRACKING_PACKAGE_TYPE type = TrackingEvents.TRACKING_PACKAGE_TYPE.TRACKING_PACKAGE_TYPE_BOOSTER;

        switch (package_type)
        {
            case CarePackageType.BOOSTER:
                type = TrackingEvents.TRACKING_PACKAGE_TYPE.TRACKING_PACKAGE_TYPE_BOOSTER;
                break;

            case CarePackageType.COINS:
                type = TrackingEvents.TRACKING_PACKAGE_TYPE.TRACKING_PACKAGE_TYPE_COINS;
                break;

            case CarePackageType.CRITIC_TAP:
                type = TrackingEvents.TRACKING_PACKAGE_TYPE.TRACKING_PACKAGE_TYPE_CRITIC_TAP;
                break;

            case CarePackageType.EXPLOSION:
                type = TrackingEvents.TRACKING_PACKAGE_TYPE.TRACKING_PACKAGE_TYPE_EXPLOSION;
                break;

            case CarePackageType.FREEZE:
                type = TrackingEvents.TRACKING_PACKAGE_TYPE.TRACKING_PACKAGE_TYPE_FREEZE;
                break;
        }

        trackingEvent.AddParameter("package_type", (int)type);

        // track result
        trackingEvent.AddParameter("result", result ? 353352 : 353353);

        trackingEvent.Send();
    }

    /// <summary>
    /// Reports a soft-currency purchase with its price, item enum value and item level. Unlike the
    /// other progress events, it carries only PrestigeLvl and no wave index.
    /// </summary>
    private void GlotTrackCurrencySpent(TrackingEvents.TRACKING_ITEM_NAME item_name, double price, int item_level)
    {
        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(51908);

        trackingEvent.AddParameter("soft_currency1_paid", price);
        trackingEvent.AddParameter("item_name", (int)item_name);
        trackingEvent.AddParameter("item_level", item_level);

        trackingEvent.AddParameter("progress_index01", ProfileManager.Instance.userProfile.PrestigeLvl);

        trackingEvent.Send();
    }

    /// <summary>
    /// item_amount01 is 0 when the income came with no item, reported as UNDEFINED, and 1
    /// otherwise. The item and income source are sent as their integer enum values.
    /// </summary>
    private void GlotTrackCurrencyItemIncome(double soft_currency1_earned, TrackingEvents.TRACKING_ITEM_NAME item_name, TrackingEvents.TRACKING_INCOME_SOURCE income_source)
    {
        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(205672);

        trackingEvent.AddParameter("item_name01", (int)item_name);
        trackingEvent.AddParameter("item_amount01", (item_name == TrackingEvents.TRACKING_ITEM_NAME.UNDEFINED) ? 0 : 1);   // NOTE: each item is only amount 1
        trackingEvent.AddParameter("soft_currency1_earned", soft_currency1_earned);
        trackingEvent.AddParameter("income_source", (int)income_source);

        trackingEvent.AddParameter("progress_index01", ProfileManager.Instance.userProfile.PrestigeLvl);
        trackingEvent.AddParameter("progress_index02", (ProfileManager.Instance.userProfile.CurrentWave + 1));

        trackingEvent.Send();
    }

    #endregion Glot Track


    #region Unity Track

    /// <summary>
    /// Unity counterpart of GlotTrackTowerLevel, with the same total and the same need for at least
    /// four towers, but without commander level or config id.
    /// </summary>
    private void UnityTrackTowerLevel()
    {
        long totalTowerLevel = 0;

        Tower[] towers = TowerManager.Instance.GetTowers();
        for (int i = 0; i < towers.Length; i++)
        {
            totalTowerLevel += towers[i].DamageLevel;
            totalTowerLevel += towers[i].SpeedLevel;
        }

        var trackingData = TrackingData.GetInstance();

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            { "tracking_id", trackingData.id },

            { "tower_total_level", totalTowerLevel },
            { "tower_1_damage_level", towers[0].DamageLevel },
            { "tower_1_speed_level", towers[0].SpeedLevel },
            { "tower_2_damage_level", towers[1].DamageLevel },
            { "tower_2_speed_level", towers[1].SpeedLevel },
            { "tower_3_damage_level", towers[2].DamageLevel },
            { "tower_3_speed_level", towers[2].SpeedLevel },
            { "tower_4_damage_level", towers[3].DamageLevel },
            { "tower_4_speed_level", towers[3].SpeedLevel }
        };

        AnalyticsEvent.Custom("tower_level", eventData);
    }

    /// <summary>
    /// Sends the six use counts plus only the burst max-kill figure; the other three max-kill
    /// values go into skill_dps instead.
    /// </summary>
    private void UnityTrackSkillUsed()
    {
        var trackingData = TrackingData.GetInstance();

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            { "tracking_id", trackingData.id },

            { "skill_freeze_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.FREEZE] },
            { "skill_push_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.PUSH] },
            { "skill_laser_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.DESTROYER_BEAM] },
            { "skill_shockwave_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.SHOCKWAVE] },
            { "skill_ally_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.SUMMON_ROBOT] },
            { "skill_burst_count", trackingData.skillUsedCount[(int)SkillMgr.SKILL.LIGHTNING_BURST] },

            { "skill_burst_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.LIGHTNING_BURST] }
        };

        AnalyticsEvent.Custom("skill_used", eventData);
    }

    /// <summary>
    /// These keys use "_DPS" while the LoopWrapper events use "_dps", so field names do not match
    /// exactly between the two backends.
    /// </summary>
    private void UnityTrackSkillDPS()
    {
        var trackingData = TrackingData.GetInstance();

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            { "tracking_id", trackingData.id },

            { "skill_laser_DPS", trackingData.skillDPS[(int)SkillMgr.SKILL.DESTROYER_BEAM] },
            { "skill_shockwave_DPS", trackingData.skillDPS[(int)SkillMgr.SKILL.SHOCKWAVE] },
            { "skill_ally_DPS", trackingData.skillDPS[(int)SkillMgr.SKILL.SUMMON_ROBOT] },
            { "skill_burst_DPS", trackingData.skillDPS[(int)SkillMgr.SKILL.LIGHTNING_BURST] },

            { "skill_laser_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.DESTROYER_BEAM] },
            { "skill_shockwave_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.SHOCKWAVE] },
            { "skill_ally_max_kill", trackingData.skillMaxKill[(int)SkillMgr.SKILL.SUMMON_ROBOT] }
        };

        AnalyticsEvent.Custom("skill_dps", eventData);
    }

    /// <summary>
    /// result goes out as the strings "win" or "lose" rather than the numeric codes used by
    /// GlotTrackSingleMissionPlayed.
    /// </summary>
    private void UnityTrackSingleMissionPlayed(bool result)
    {
        var trackingData = TrackingData.GetInstance();

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            { "tracking_id", trackingData.id },

            {"result", result? "win" : "lose"},
            { "time_spent", trackingData.timeSpentInWave },

            {"current_wave", ProfileManager.Instance.userProfile.CurrentWave + 1 },
            {"prestige",ProfileManager.Instance.userProfile.PrestigeLvl },
            {"coin_earned", trackingData.coinEarned }
        };

        AnalyticsEvent.Custom("single_mission_played", eventData);
    }

    /// <summary>
    /// Carries the same per-source DPS and percentage figures as the mission report, read from
    /// TrackingData after EndWave.
    /// </summary>
    private void UnityTrackWaveDPS()
    {
        var trackingData = TrackingData.GetInstance();

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            { "tracking_id", trackingData.id },

            // log player weapon during waveTime
            {"tap_count", trackingData.tapCount },
            {"tap_DPS", trackingData.tapDPS},
            {"tower_DPS", trackingData.towerDPS },
            {"skill_DPS", trackingData.skillTotalDPS },

            {"tap_percentage", trackingData.tapPercent },
            {"tower_percentage", trackingData.towerPercent },
            {"skill_percentage", trackingData.skillTotalPercent },

            {"tap_max_hit", trackingData.tapMaxHit }
        };

        AnalyticsEvent.Custom("wave_dps", eventData);
    }

    private void UnityTrackIdleProgress(double coinEarned, double idleDPS)
    {
        var trackingData = TrackingData.GetInstance();

        Dictionary<string, object> eventData = new Dictionary<string, object>
        {
            { "time_idle", (DateTime.Now - trackingData.lastActiveTime).TotalSeconds },

            { "current_wave", ProfileManager.Instance.userProfile.CurrentWave + 1 },
            {"prestige",ProfileManager.Instance.userProfile.PrestigeLvl },

            {"idle_coin_earned", coinEarned },
            {"idle_DPS", idleDPS }

        };

        AnalyticsEvent.Custom("idle_progress", eventData);
    }


    /// <summary>
    /// Joins entries as key=value pairs separated by semicolons, in the dictionary's enumeration
    /// order, so {a:1, b:2} gives "a=1;b=2". A null dictionary yields an empty string.
    /// </summary>
    private string ConvertDictToString(Dictionary<string, object> dict)
    {
        string customKey = string.Empty;

        if (dict != null)
        {
            customKey = string.Join(";",
                                dict.Select(m => m.Key + "=" + m.Value).ToArray());
        }
        return customKey;
    }
    #endregion Unity Track

    /// <summary>
    /// Gender accepts either an index from 0 to 2 or the matching numeric code itself, and both
    /// forms send the code. Any other value adds no user_gender parameter.
    /// </summary>
    public void GlotTrackUserDemographicsInfo(int user_age, int user_gender)
    {
        Utility.Log("GlotTrackUserDemographicsInfo user_age = " + user_age);

        LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(187101);

        trackingEvent.AddParameter("user_age", user_age);


        switch (user_gender)
        {
            case 0:
            case 214607:
                trackingEvent.AddParameter("user_gender", 214607);
                break;

            case 1:
            case 212301:
                trackingEvent.AddParameter("user_gender", 212301);
                break;

            case 2:
            case 212302:
                trackingEvent.AddParameter("user_gender", 212302);
                break;
        }

        trackingEvent.Send();
    }

    public void GlotTrackTutorialInteraction(TrackingEvents.TRACKING_TUTORIAL_ACTION tutorial_action, TrackingEvents.TRACKING_TUTORIAL_PROGRESS tutorial_progress)
    {
        // Sends only when the progress or the action differs from the last pair sent, so repeated
        // reports of the same step are dropped. Both fields start at their enums' zero values, so
        // a first call with both at zero sends nothing.
        if (currentTutorialProgress != tutorial_progress || currentTutorialAction != tutorial_action)
        {
            LoopWrapper.TrackingEvent trackingEvent = Singleton<LoopWrapper>.Instance.CreateTrackingEvent(51833);

            trackingEvent.AddParameter("tutorial_action", (int)tutorial_action);
            trackingEvent.AddParameter("tutorial_progress", (int)tutorial_progress);

            trackingEvent.Send();

            // Recorded only after a send, so the comparison above is always against the last pair
            // that actually went out.
            currentTutorialProgress = tutorial_progress;
            currentTutorialAction = tutorial_action;
        }
    }
}
