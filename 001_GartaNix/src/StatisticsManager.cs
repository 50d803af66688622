/*
 * Accumulates lifetime player statistics in the profile's Stats object. Handlers subscribed in
 * Start add damage, critical taps, kills and best wave as events arrive, and the getter methods
 * read these values back; BestDPS and BestTowerLevel first raise the stored best from live values.
 * Session time runs from Init until application quit, when it is added to the stored total and the
 * profile is saved. OnDestroy removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{
    public static StatisticsManager Instance;

    /// <summary>
    /// Session start, set in Init; before that it holds DateTime's default value, so earlier reads
    /// of play time would span from that default.
    /// </summary>
    private DateTime TimeWhenStartup;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GameEvents.ON_WAVE_COMPLETE += UpdateBestWave;
        StatEvents.ON_DAMAGE_DEALT_BY_TOWERS += CheckDamageDealtByTowers;
        StatEvents.ON_DAMAGE_DEALT_BY_TAPS += CheckDamageDealtByTaps;
        StatEvents.ON_DAMAGE_DEALT_BY_SKILLS += CheckDamageDealtBySkills;
        StatEvents.ON_CRITICAL_TAP_ACTIVATED += CheckCriticalTaps;
        StatEvents.ON_ENEMY_KILLED += CheckTotalEnemyKilled;
        // Invoked by name one second after Start.
        Invoke("Init", 1);
    }

    void Init()
    {
        TimeWhenStartup = DateTime.Now;
        // long.MaxValue is treated as no install time yet; the first run stores now as ToBinary,
        // which PlayTimeSinceInstall reads back with FromBinary.
        if (ProfileManager.Instance.userProfile.Stats.TimeWhenInstall == long.MaxValue)
        {
            ProfileManager.Instance.userProfile.Stats.TimeWhenInstall = DateTime.Now.ToBinary();
        }
    }

    private void OnDestroy()
    {
        GameEvents.ON_WAVE_COMPLETE -= UpdateBestWave;
        StatEvents.ON_DAMAGE_DEALT_BY_TOWERS -= CheckDamageDealtByTowers;
        StatEvents.ON_DAMAGE_DEALT_BY_TAPS -= CheckDamageDealtByTaps;
        StatEvents.ON_DAMAGE_DEALT_BY_SKILLS -= CheckDamageDealtBySkills;
        StatEvents.ON_CRITICAL_TAP_ACTIVATED -= CheckCriticalTaps;
        StatEvents.ON_ENEMY_KILLED -= CheckTotalEnemyKilled;
    }

    private void OnApplicationQuit()
    {
        var currentTime = DateTime.Now;
        // Only this session's seconds, added to the stored running total.
        var playTimeSeconds = (currentTime - TimeWhenStartup).TotalSeconds;
        ProfileManager.Instance.userProfile.Stats.TotalPlayedSeconds += playTimeSeconds;
        ProfileManager.Instance.Save();
    }

    public void UpdateBestWave()
    {
        // SpawnManager raises wave completion before incrementing, so the completed zero-based
        // index plus one is stored, e.g. finishing index 4 records 5.
        if (ProfileManager.Instance.userProfile.Stats.BestWave < SpawnManager.Instance.CurrentWave + 1)
        {
            ProfileManager.Instance.userProfile.Stats.BestWave = SpawnManager.Instance.CurrentWave + 1;
        }
    }

    public string TotalPlayTime()
    {
        var currentTime = DateTime.Now;
        TimeSpan ts1 = currentTime - TimeWhenStartup;
        // Current session plus stored seconds, split into day, hour and minute components with
        // seconds dropped, e.g. 26 h 5 min gives 1, 2 and 5.
        TimeSpan ts2 = ts1 + TimeSpan.FromSeconds(ProfileManager.Instance.userProfile.Stats.TotalPlayedSeconds);
        int d = ts2.Days;
        int h = ts2.Hours;
        int m = ts2.Minutes;
        return (d + Localization.Instance.GetString("UI_DAY") + " " + h + Localization.Instance.GetString("UI_HOUR") + " " + m + Localization.Instance.GetString("UI_MINUTE"));
    }

    public string PlayTimeSinceInstall()
    {
        var currentTime = DateTime.Now;
        // Counts from the stored install time to now, formatted the same way as TotalPlayTime.
        TimeSpan ts1 = currentTime - DateTime.FromBinary(ProfileManager.Instance.userProfile.Stats.TimeWhenInstall);
        int d = ts1.Days;
        int h = ts1.Hours;
        int m = ts1.Minutes;
        return (d + Localization.Instance.GetString("UI_DAY") + " " + h + Localization.Instance.GetString("UI_HOUR") + " " + m + Localization.Instance.GetString("UI_MINUTE"));
    }

    public void CheckDamageDealtByTowers(double amount)
    {
        ProfileManager.Instance.userProfile.Stats.DamageDealtByTowers += amount;
    }

    public void CheckDamageDealtByTaps(double amount)
    {
        ProfileManager.Instance.userProfile.Stats.DamageDealtByTaps += amount;
    }

    public void CheckDamageDealtBySkills(double amount)
    {
        ProfileManager.Instance.userProfile.Stats.DamageDealtBySkills += amount;
    }

    public void CheckCriticalTaps()
    {
        ProfileManager.Instance.userProfile.Stats.TotalCriticalTaps++;
    }

    public double BestDPS()
    {
        // Returns the higher of the live and stored DPS, storing the live value when it is a new
        // best; nothing is saved here.
        var dps = TowerManager.Instance.CurrentTotalDPS;
        if (dps > ProfileManager.Instance.userProfile.Stats.BestDPS)
        {
            ProfileManager.Instance.userProfile.Stats.BestDPS = dps;
        }
        else
        {
            dps = ProfileManager.Instance.userProfile.Stats.BestDPS;
        }
        return dps;
    }

    public void CheckTotalEnemyKilled(int tier)
    {
        // The tier argument is not used; each event adds one.
        ProfileManager.Instance.userProfile.Stats.TotalEnemyKilled += 1;
    }

    public double BiggestEnemyKilledHp()
    {
        return ProfileManager.Instance.userProfile.Stats.BiggestEnemyKilledHp;
    }

    public long BestTowerLevel()
    {
        // Same best-so-far pattern as BestDPS, applied to tower level.
        var highestLevel = TowerManager.Instance.HighestLevel;
        if (highestLevel > ProfileManager.Instance.userProfile.Stats.BestTowerLevel)
        {
            ProfileManager.Instance.userProfile.Stats.BestTowerLevel = highestLevel;
        }
        else
        {
            highestLevel = ProfileManager.Instance.userProfile.Stats.BestTowerLevel;
        }
        return highestLevel;
    }

    public SkillType MostUsedSkill()
    {
        // Only a strictly larger count replaces the pick, so ties keep the first entry enumerated,
        // and an empty counter returns (SkillType)0.
        int mostUsedSkill = 0;
        int mostUsedCount = 0;

        foreach (KeyValuePair<int, int> entry in ProfileManager.Instance.userProfile.Stats.SkillUsageCounter)
        {
            if (entry.Value > mostUsedCount)
            {
                mostUsedCount = entry.Value;
                mostUsedSkill = entry.Key;
            }
        }

        return (SkillType)mostUsedSkill;
    }

    public long BestWave()
    {
        return ProfileManager.Instance.userProfile.Stats.BestWave;
    }

    public double TotalCoinsEarned()
    {
        return ProfileManager.Instance.userProfile.Stats.TotalCoinsEarned;
    }

    public double OfflineCoinsEarned()
    {
        return ProfileManager.Instance.userProfile.Stats.OfflineCoinsEarned;
    }

    public double TotalDamageDealt()
    {
        // Sum of the three damage sources tracked above.
        return ProfileManager.Instance.userProfile.Stats.DamageDealtByTowers +
                ProfileManager.Instance.userProfile.Stats.DamageDealtByTaps +
                ProfileManager.Instance.userProfile.Stats.DamageDealtBySkills;
    }

    public double TapDamageDealt()
    {
        return ProfileManager.Instance.userProfile.Stats.DamageDealtByTaps;
    }

    public double SkillDamageDealt()
    {
        return ProfileManager.Instance.userProfile.Stats.DamageDealtBySkills;
    }

    public double TotalCriticalTaps()
    {
        return ProfileManager.Instance.userProfile.Stats.TotalCriticalTaps;
    }

    public long TotalEnemyKilled()
    {
        return ProfileManager.Instance.userProfile.Stats.TotalEnemyKilled;
    }

    public long TotalDamageUpgrade()
    {
        return ProfileManager.Instance.userProfile.Stats.AmountOfDamageUpgrade;
    }

    public long TotalSpeedUpgrade()
    {
        return ProfileManager.Instance.userProfile.Stats.AmountOfSpeedUpgrade;
    }

    public long GiftOpened()
    {
        return ProfileManager.Instance.userProfile.Stats.GiftOpened;
    }

    public long ReviveUsed()
    {
        return ProfileManager.Instance.userProfile.Stats.ReviveUsed;
    }

    public long BoosterUsed()
    {
        return ProfileManager.Instance.userProfile.Stats.BoosterUsed;
    }
}
