/*
 * Collects combat statistics for the current wave (damage, kills, taps, skill use and DPS) in one
 * shared instance, fed by handlers subscribed to TrackingGameEvents. Tap and skill activations
 * each take a rotating slot id from GetNextTapId or GetNextSkillId, so the hits and kills of one
 * activation add up in that slot until it is folded into the wave totals. EndWave works out DPS
 * and shares and folds the slots in, and ResetWave zeroes the wave counters. Only the wave id, the
 * start and last-active times and the lifetime coin total survive a restart, stored as JSON in
 * PlayerPrefs under "Tracking".
 */
using System;
using UnityEngine;


[Serializable]

public class TrackingData
{
    /// <summary>
    /// Shared object created by Init; it is the one that Init subscribes to the game events and the
    /// one that GetJsonString serializes.
    /// </summary>
    private static TrackingData instance;

    public long id;
    public double coinEarned;
    public double totalCoinEarned;
    public double totalDPS;
    public long totalKill;

    public double towerDamage;
    public double towerDPS;
    public long towerKill;
    public double towerPercent;

    public double tapDamage;
    public long tapCount;
    public double tapDPS;
    public long tapKill;
    public long tapMaxHit;
    public double tapPercent;


    /// <summary>
    /// ToBinary forms of startGameTime and lastActiveTime, filled in by Save and turned back into
    /// DateTime by Init, because JsonUtility does not serialize DateTime fields.
    /// </summary>
    public long startGameTimeBinary;
    public long lastActiveTimeBinary;

    public DateTime startWaveTime;
    public DateTime startGameTime;
    public DateTime lastActiveTime;

    public long timeSpentInWave;
    /// <summary>
    /// Length of every per-skill array; a SkillType cast to int is the index, and values outside
    /// 0..13 are dropped by the range checks.
    /// </summary>
    private const int skillCount = 14;
    public long[] skillUsedCount;

    public double[] skillDamage;
    public double[] skillDPS;
    public long[] skillKill;
    public long[] skillMaxKill;
    public double skillTotalDPS;
    public long skillTotalKill;
    public double skillTotalPercent;

    public int tapTrackingId;
    /// <summary>
    /// Hit count of each tap activation, indexed by the id from GetNextTapId; 100 slots after Init.
    /// </summary>
    public int[] tapHit;

    public int skillTrackingId;
    /// <summary>
    /// Kill count of each skill activation, indexed by the id from GetNextSkillId; slots are
    /// created lazily in OnEnemyHit.
    /// </summary>
    public SkillStat[] skillStats;

    public class SkillStat
    {
        public SkillType skillType;
        public long kill;
    }

    public TrackingData()
    {
       
    }

    public static void Init()
    {
        if (instance == null)
        {
            instance = new TrackingData();
            instance.skillUsedCount = new long[skillCount];
            instance.skillDamage = new double[skillCount];
            instance.skillDPS = new double[skillCount];
            instance.skillMaxKill = new long[skillCount];
            instance.skillKill = new long[skillCount];
            instance.skillStats = new SkillStat[100];
            instance.tapHit = new int[100];
            // Load runs before the times are rebuilt because it supplies the binary values; a
            // value of 0 means nothing was saved, so the current time is used.
            instance.Load();
            if (instance.startGameTimeBinary == 0)
            {
                instance.startGameTime = DateTime.Now;
            }
            else
            {
                instance.startGameTime = DateTime.FromBinary(instance.startGameTimeBinary);
            }

            if (instance.lastActiveTimeBinary == 0)
            {
                instance.lastActiveTime = DateTime.Now;
            }
            else
            {
                instance.lastActiveTime = DateTime.FromBinary(instance.lastActiveTimeBinary);
            }
            // Starts the first wave, which also raises the restored id by one.
            instance.ResetWave();
            // Subscribed once, with the instance, so a second Init does not count each event twice.
            TrackingGameEvents.ON_START_IDLE += instance.OnStartIdle;
            TrackingGameEvents.ON_TAP += instance.OnTap;
            TrackingGameEvents.ON_ENEMY_HIT += instance.OnEnemyHit;
            TrackingGameEvents.ON_SKILL_USED += instance.OnSkillUsed;
        }
    }

    public static TrackingData GetInstance()
    {
        if (instance == null)
        {
            Init();
        }
        return instance;
    }


    public void EndWave()
    {
        CalculateDPS();
        UpdateTapHit();
        UpdateKill();
    }

    public int GetNextTapId()
    {
        // Wraps after the last slot, so with 100 slots id 99 is followed by 0. Before a slot is
        // reused, its old count is folded into tapMaxHit and cleared.
        tapTrackingId++;
        if (tapTrackingId < 0 || tapTrackingId >= tapHit.Length)
        {
            tapTrackingId = 0;
        }

        if (tapHit[tapTrackingId] > tapMaxHit)
        {
            tapMaxHit = tapHit[tapTrackingId];
        }
        tapHit[tapTrackingId] = 0;
        return tapTrackingId;
    }

    public int GetNextSkillId()
    {
        skillTrackingId++;
        if (skillTrackingId < 0 || skillTrackingId >= skillStats.Length)
        {
            skillTrackingId = 0;
        }

        // Folds the kills left in the reused slot into the totals before a new activation takes
        // it.
        UpdateSkillKill(skillTrackingId);
        return skillTrackingId;
    }

    private void UpdateTapHit()
    {
        for (int i = 0; i < tapHit.Length; i++)
        {
            if (tapHit[i] > tapMaxHit)
            {
                tapMaxHit = tapHit[i];
            }
            tapHit[i] = 0;
        }
    }

    private void UpdateSkillKill(int skillId)
    {
        // Adds the slot's kills to the per-type total, the overall skill total and the per-type
        // best single activation, then empties the slot so a later fold does not count it again. A
        // slot with an out-of-range type is emptied without being counted.
        if (skillStats[skillId] != null)
        {
            int skillType = (int)skillStats[skillId].skillType;
            if (skillType >= 0 && skillType < skillMaxKill.Length)
            {
                skillKill[skillType] += skillStats[skillId].kill;
                skillTotalKill += skillStats[skillId].kill;
                if (skillMaxKill[skillType] < skillStats[skillId].kill)
                {
                    skillMaxKill[skillType] = skillStats[skillId].kill;
                }
            }
            skillStats[skillId].skillType = SkillType.NONE;
            skillStats[skillId].kill = 0;
        }
    }

    private void UpdateKill()
    {
        for (int i = 0; i < skillStats.Length; i++)
        {
            UpdateSkillKill(i);
        }
        // All slots are empty after the loop, so numbering starts again from the beginning.
        skillTrackingId = 0;
        totalKill = skillTotalKill + towerKill + tapKill;
    }

    public void ResetWave()
    {
        // Numbers the waves; this counter is persisted across sessions, unlike the counters below.
        id++;
        coinEarned = 0;
        totalDPS = 0;
        totalKill = 0;

        towerDamage = 0;
        towerDPS = 0;
        towerKill = 0;

        tapDamage = 0;
        tapCount = 0;
        tapDPS = 0;
        tapMaxHit = 0;
        tapKill = 0;

        for (int i = 0; i < skillCount; i++)
        {
            skillUsedCount[i] = 0;
            skillDamage[i] = 0;
            skillDPS[i] = 0;
            skillKill[i] = 0;
            skillMaxKill[i] = 0;
        }

        skillTotalDPS = 0;
        skillTotalKill = 0;

        towerPercent = 0;
        tapPercent = 0;
        skillTotalPercent = 0;

        startWaveTime = DateTime.Now;
        timeSpentInWave = 0;
    }


    public void StopWaveTimer()
    {
        // Time is added in whole seconds, so a stretch shorter than a second adds 0.
        timeSpentInWave += (long)(DateTime.Now - startWaveTime).TotalSeconds;
    }

    public void StartWaveTimer()
    {
        startWaveTime = DateTime.Now;
    }

    /// <summary>
    /// Example: 10 s in the wave with tower 600, tap 300 and skill damage 100 gives DPS of 60, 30
    /// and 10, a total of 100, and shares of 60%, 30% and 10%. When no whole second has passed, DPS
    /// and shares keep their previous values.
    /// </summary>
    public void CalculateDPS()
    {
        timeSpentInWave += (long)(DateTime.Now - startWaveTime).TotalSeconds;
        if (timeSpentInWave > 0)
        {
            towerDPS = towerDamage / timeSpentInWave;
            tapDPS = tapDamage / timeSpentInWave;
            skillTotalDPS = 0;
            for (int i = 0; i < skillCount; i++)
            {
                skillDPS[i] = skillDamage[i] / timeSpentInWave;
                skillTotalDPS += skillDPS[i];
            }

            totalDPS = towerDPS + tapDPS + skillTotalDPS;
            if (totalDPS > 0)
            {
                towerPercent = (towerDPS * 100) / totalDPS;
                tapPercent = (tapDPS * 100) / totalDPS;
                skillTotalPercent = (skillTotalDPS * 100) / totalDPS;
            }
        }
    }

    string GetJsonString()
    {
        return JsonUtility.ToJson(TrackingData.instance);
    }

    public void Save()
    {
        startGameTimeBinary = startGameTime.ToBinary();
        lastActiveTimeBinary = lastActiveTime.ToBinary();

        PlayerPrefs.SetString("Tracking", GetJsonString());
        PlayerPrefs.Save();
    }

    public void Load()
    {
        string jsonString = PlayerPrefs.GetString("Tracking");
        if (!string.IsNullOrEmpty(jsonString))
        {
            // Only the four lifetime fields are copied from the parsed data; the wave counters
            // start fresh.
            TrackingData data = JsonUtility.FromJson<TrackingData>(jsonString);
            this.id = data.id;
            this.startGameTimeBinary = data.startGameTimeBinary;
            this.lastActiveTimeBinary = data.lastActiveTimeBinary;
            this.totalCoinEarned = data.totalCoinEarned;
        }
    }

    #region REGISTER EVENT

    public void AddCoin(double value)
    {
        coinEarned += value;
        totalCoinEarned += value;
    }

    public void OnTap()
    {
        tapCount++;
    }
    public void OnSkillUsed(SkillType skillType)
    {
        int skill = (int) skillType;
        if (skill >= 0 && skill < skillDamage.Length)
        {
            skillUsedCount[skill]++;
        }
    }
    /// <summary>
    /// id is the slot from GetNextTapId or GetNextSkillId. Taps go to the tap counters; a hit that
    /// is not a tap and has SkillType.NONE counts as tower damage; any other hit is skill damage.
    /// Skill damage is summed by type right away, but skill kills wait in the slot until it is
    /// folded.
    /// </summary>
    public void OnEnemyHit(double damage, bool isKill, SkillType skillType, bool isTap, long id)
    {
        if (isTap)
        {
            tapDamage += damage;
            if (id >= 0 && id < tapHit.Length)
            {
                tapHit[id]++;
            }
            if (isKill)
            {
                tapKill++;
            }
        }
        else if (skillType == SkillType.NONE)
        {
            towerDamage += damage;
            if (isKill)
            {
                towerKill++;
            }
        }
        else
        {
            int skill = (int)skillType;
            if (skill >= 0 && skill < skillDamage.Length)
            {
                skillDamage[skill] += damage;
            }

            if (isKill && id >= 0 && id < skillStats.Length)
            {
                if (skillStats[id] == null)
                {
                    skillStats[id] = new SkillStat();
                    skillStats[id].kill = 0;
                }
                skillStats[id].skillType = skillType;
                skillStats[id].kill++;
            }
        }
    }

    private void OnStartIdle()
    {
        // Records when the game went idle and writes it, together with the other persisted values,
        // to PlayerPrefs at once.
        instance.lastActiveTime = DateTime.Now;
        this.Save();
    }

    public void IdleProgress(double coinEarned)
    {
        // Adds to the lifetime total only, unlike AddCoin, which also adds to the current wave's
        // coinEarned.
        this.totalCoinEarned += coinEarned;
    }

    #endregion

    #region CLEAR DATA
    public void ClearTrackingData()
    {
        skillUsedCount = new long[skillCount];
        skillDamage = new double[skillCount];
        skillDPS = new double[skillCount];
        skillMaxKill = new long[skillCount];
        skillStats = new SkillStat[200];
        startGameTime = DateTime.Now;
        lastActiveTime = DateTime.Now;
        totalCoinEarned = 0;
        // ResetWave then raises id to 1 before the cleared state is saved.
        this.id = 0;
        skillTrackingId = 0;
        instance.ResetWave();
        Save();
    }
    #endregion
}
