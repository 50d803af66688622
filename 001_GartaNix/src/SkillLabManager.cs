/*
 * Tracks how far each skill has been upgraded in the skill lab, saves those levels to their own
 * binary file, and turns them into effect values, prices and UI state. Awake prepares a
 * zero-effect level0 and loads the per-skill list; with no file, it builds one level-0 entry per
 * configured skill. Prices and per-level effects come from SkillLabConfig, indexed by level.
 * UpgradeSkill spends currency through GameManager, raises the level, saves, and raises events.
 * The lab's unlocked flag lives in memory only and is rechecked one second after startup from the
 * prestige level and the highest tower level.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display values for one skill row, filled in by GetUpgradeSkillUIData.
/// </summary>
public class UpgradeSkillUIData
{
    public string SkillInfoText;
    public string UpgradePriceText;
    public float ProgressBarPercentage;
    public bool IsUnlocked;
    public bool IsEnoughMoney;
}

[Serializable]
public class SkillUpgradeData
{
    /// <summary>
    /// Saved per-skill record: the current upgrade level and the tower level a player must pass for
    /// the row to unlock.
    /// </summary>
    public SkillType type;
    public int level;
    public int levelUnlocked;
}

public class SkillLabManager : MonoBehaviour
{
    [SerializeField]
    private SkillConfig skillConfig;

    [SerializeField]
    private SkillLabConfig skillLabConfig;

    /// <summary>
    /// Maximum upgrade level. Config lists are indexed by the current level for price and by level
    /// minus one for the single-step effect.
    /// </summary>
    public const int TOTAL_SKILL_LEVEL = 10;

    /// <summary>
    /// Zero-increment entry returned for level 0 and for skills with no config; the same instance
    /// is handed out each time.
    /// </summary>
    private UpgradeSkillLevel level0;
    private List<SkillUpgradeData> skillLevels;

    public static SkillLabManager Instance;
    /// <summary>
    /// Index into skillConfig.skills; the LvlToUnlock of that skill gates the whole lab.
    /// </summary>
    public const int SKILL_INDEX_TO_UNLOCK = 4;

    /// <summary>
    /// Not saved; UnlockSkillLabIfPossible recomputes it on every launch.
    /// </summary>
    public bool IsSkillLabUnlocked
    {
        get;
        private set;
    }

    /// <summary>
    /// Kept separate from ProfileManager's data.bin, so profile resets leave skill levels in place.
    /// </summary>
    private const string FILE_DATA = "skillLab.bin";

    private string fullPath;

    private System.IO.FileStream fs;
    private System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formater;

    private void Awake()
    {
        Instance = this;
        fullPath = Path.Combine(Application.persistentDataPath, FILE_DATA);

        level0 = new UpgradeSkillLevel();
        level0.DamageIncrement = 0f;
        level0.DurationIncrement = 0f;

        Init();
    }

    void Init()
    {
        skillLevels = new List<SkillUpgradeData>();
        Load();
        // Called by name one second later, so renaming UnlockSkillLabIfPossible requires updating
        // this string.
        Invoke("UnlockSkillLabIfPossible", 1.0f);
    }

    public void Load()
    {
        // Defaults are built from config but are not written to disk until the first Save.
        if (File.Exists(fullPath) == false)
        {
            for (int i = 0; i < skillConfig.skills.Length; ++i)
            {
                SkillUpgradeData data = new SkillUpgradeData();
                data.level = 0;
                data.type = skillConfig.skills[i].Type;
                data.levelUnlocked = skillConfig.skills[i].LvlToUnlock;
                skillLevels.Add(data);
            }
            return;
        }

        fs = new System.IO.FileStream(fullPath, System.IO.FileMode.Open);
        formater = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        try
        {
            // Replaces the list built in Init. The saved entries keep the levelUnlocked values
            // they were written with, so later LvlToUnlock changes in config do not reach existing
            // saves.
            skillLevels = (List<SkillUpgradeData>)formater.Deserialize(fs);
        }
        catch (System.Runtime.Serialization.SerializationException e)
        {
            Debug.Log("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }
    }

    public void Save()
    {
        formater = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        fs = new FileStream(fullPath, FileMode.Create);

        try
        {
            formater.Serialize(fs, skillLevels);
        }
        catch (System.Runtime.Serialization.SerializationException e)
        {
            Debug.Log("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }
    }

    public UpgradeSkillLevel GetCurrentSkillUpgrade(SkillType skillType)
    {
        int currentSkillLevel = GetCurrentSkillLevel(skillType);
        return GetSkillUpgradeAtLevel(skillType, currentSkillLevel);
    }

    public int GetCurrentSkillLevel(SkillType skillType)
    {
        // List.Find returns null for a type with no entry, and reading level then throws a
        // NullReferenceException.
        return skillLevels.Find(x => x.type == skillType).level;
    }

    /// <summary>
    /// Returns the single step for one level, not a running total: level 3 reads config index 2,
    /// and level 0 returns level0.
    /// </summary>
    public UpgradeSkillLevel GetSkillUpgradeAtLevel(SkillType skillType, int skillLevel)
    {
        int index = skillLevel - 1;

        if (index == -1)
        {
            return level0;
        }

        UpgradeSkillLevel upgradeSkillLevel = level0;
        List<UpgradeSkillLevel> upgradeSkillLevels = skillLabConfig.GetUpgradeSkillConfig(skillType);
        if (upgradeSkillLevels != null)
        {
            upgradeSkillLevel = upgradeSkillLevels[index];
        }

        return upgradeSkillLevel;
    }
    public UpgradeSkillLevel GetCurrentTotalSkillUpgrade(SkillType skillType)
    {
        int currentSkillLevel = GetCurrentSkillLevel(skillType);
        return GetTotalSkillUpgradeAtLevel(skillType, currentSkillLevel);
    }

    /// <summary>
    /// Sums config entries 0 through skillLevel-1, so level 3 adds indices 0, 1 and 2. Level 0 runs
    /// no iterations and returns a fresh zero entry.
    /// </summary>
    public UpgradeSkillLevel GetTotalSkillUpgradeAtLevel(SkillType skillType, int skillLevel)
    {
        int index = skillLevel;

        if (index == -1)
        {
            return level0;
        }

        UpgradeSkillLevel upgradeSkillLevel = new UpgradeSkillLevel();
        upgradeSkillLevel.DamageIncrement = 0f;
        upgradeSkillLevel.DurationIncrement = 0f;
        List<UpgradeSkillLevel> upgradeSkillLevels = skillLabConfig.GetUpgradeSkillConfig(skillType);
        if (upgradeSkillLevels != null)
        {
            for (int i = 0; i < index; ++i)
            {
                upgradeSkillLevel.DamageIncrement += upgradeSkillLevels[i].DamageIncrement;
                upgradeSkillLevel.DurationIncrement += upgradeSkillLevels[i].DurationIncrement;
            }
        }
        else
        {
            upgradeSkillLevel = level0;
        }

        return upgradeSkillLevel;
    }

    public long GetPriceUpgradeSkill(SkillType skillType, int level)
    {
        // The index is the current level, so a skill at level 0 reads entry 0, which is the price
        // of reaching level 1. Callers only ask while the level is below TOTAL_SKILL_LEVEL.
        return skillLabConfig.GetUpgradeSkillConfig(skillType)[level].Price;
    }

    public UpgradeSkillUIData GetUpgradeSkillUIData(SkillType type)
    {
        UpgradeSkillUIData upgradeSkillUIData = new UpgradeSkillUIData();

        UpgradeSkillLevel currentUpgradeSkillLevel = GetCurrentSkillUpgrade(type);

        // Progress is the level divided by 10, so level 4 gives 0.4.
        int skillLevel = GetCurrentSkillLevel(type);
        //SKILL LEVEL
        upgradeSkillUIData.ProgressBarPercentage = skillLevel / 10f;

        //SKILL UPGRADE
        if (skillLevel < TOTAL_SKILL_LEVEL)
        {
            // At max level, IsEnoughMoney is never set and stays false. This check reads
            // ProfileManager's Currency, whereas UpgradeSkill checks GameManager.VisualCurrency.
            upgradeSkillUIData.UpgradePriceText = LargeNumberDisplayer.NumberToString(GetPriceUpgradeSkill(type, skillLevel));
            //UPGRADE AVAILABLE OR NOT
            upgradeSkillUIData.IsEnoughMoney = ProfileManager.Instance.userProfile.Currency >= GetPriceUpgradeSkill(type, skillLevel);
        }
        else
        {
            upgradeSkillUIData.UpgradePriceText = "MAX";
        }

        //SKILL LAB UNLOCKED OR NOT
        int levelUnlocked = skillLevels.Find(x => x.type == type).levelUnlocked;
        // A row unlocks once the highest tower level exceeds levelUnlocked. For whole numbers this
        // matches the +1 threshold in UnlockSkillLabIfPossible: levelUnlocked 20 needs level 21.
        upgradeSkillUIData.IsUnlocked = TowerManager.Instance.HighestLevel > levelUnlocked;

        //INFO BOX TEXT
        if (upgradeSkillUIData.IsUnlocked)
        {
            if (skillLevel == 0)
            {
                upgradeSkillUIData.SkillInfoText = String.Format(Localization.Instance.GetString("UI_SKILLLAB_NOT_UPGRADED"));
            }
            else
            {
                // Shows cumulative totals rather than the current step; if both totals are zero,
                // SkillInfoText stays null.
                UpgradeSkillLevel currentTotalUpgradeSkillLevel = GetCurrentTotalSkillUpgrade(type);
                if (currentTotalUpgradeSkillLevel.DamageIncrement > 0f && currentTotalUpgradeSkillLevel.DurationIncrement > 0f)
                {
                    upgradeSkillUIData.SkillInfoText = String.Format(Localization.Instance.GetString("UI_SKILLLAB_INCREASE_DMG"), currentTotalUpgradeSkillLevel.DamageIncrement) + "\n" + String.Format(Localization.Instance.GetString("UI_SKILLLAB_INCREASE_DURATION"), currentTotalUpgradeSkillLevel.DurationIncrement);
                }
                else if (currentTotalUpgradeSkillLevel.DamageIncrement > 0f)
                {
                    // For PUSH, the damage increment is labelled as push force.
                    bool isPush = type == SkillType.PUSH;
                    upgradeSkillUIData.SkillInfoText = String.Format(Localization.Instance.GetString(isPush ? "UI_SKILLLAB_INCREASE_PUSH_FORCE" : "UI_SKILLLAB_INCREASE_DMG"), currentTotalUpgradeSkillLevel.DamageIncrement);
                }
                else if (currentTotalUpgradeSkillLevel.DurationIncrement > 0f)
                {
                    // For ENHANCE and RELOAD, the duration increment is labelled as a cooldown
                    // decrease.
                    bool isCoolDown = type == SkillType.ENHANCE || type == SkillType.RELOAD;
                    upgradeSkillUIData.SkillInfoText = String.Format(Localization.Instance.GetString(isCoolDown ? "UI_SKILLLAB_DECREASE_COOLDOWN" : "UI_SKILLLAB_INCREASE_DURATION"), currentTotalUpgradeSkillLevel.DurationIncrement);
                }
            }
        }
        else
        {
            // Locked rows show the level required to unlock them.
            upgradeSkillUIData.SkillInfoText = String.Format(Localization.Instance.GetString("UI_SKILLLAB_UNLOCKED_AT_LVL"), levelUnlocked);
        }

        return upgradeSkillUIData;
    }

    public bool UpgradeSkill(SkillType skillType)
    {
        // The same null rule as in GetCurrentSkillLevel applies when the type has no entry.
        SkillUpgradeData skillUpgradeData = skillLevels.Find(x => x.type == skillType);

        // Check that level is not at maximum
        if (skillUpgradeData.level < TOTAL_SKILL_LEVEL)
        {
            long priceUpgrade = GetPriceUpgradeSkill(skillType, GetCurrentSkillLevel(skillType));

            // Compared against GameManager's displayed currency; a price exactly equal to the
            // balance is allowed.
            if (priceUpgrade > GameManager.Instance.VisualCurrency)
            {
                // Not enough money
                return false;
            }

            // Currency is deducted before the level rises and the save is written. Events are
            // raised last, carrying the new level, so listeners see the saved state.
            GameManager.Instance.UpdateWithReward(-priceUpgrade, true);
            skillUpgradeData.level++;
            Save();

            GameEvents.ON_SKILL_LAB_UPGRADED.Raise(skillType);
            TrackingGameEvents.ON_CURRENCY_SPENT.Raise(TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_SKILL_UPGRADE, priceUpgrade, skillUpgradeData.level);
            return true;
        }
        return false;
    }

    public void CheatClearSave()
    {
        // Rebuilds the same defaults used when no file exists and writes them immediately.
        skillLevels.Clear();
        for (int i = 0; i < skillConfig.skills.Length; ++i)
        {
            SkillUpgradeData data = new SkillUpgradeData();
            data.level = 0;
            data.type = skillConfig.skills[i].Type;
            data.levelUnlocked = skillConfig.skills[i].LvlToUnlock;
            skillLevels.Add(data);
        }
        Save();
    }

    public void UnlockSkillLabIfPossible()
    {
        // This guard keeps ON_SKILL_LAB_UNLOCKED from firing more than once per run.
        if (IsSkillLabUnlocked)
        {
            return;
        }

        // Is prestige level, need to reset due to prestige, unlock it straight away
        if (PrestigeManager.Instance.CurrentPrestigeLevel >= 1)
        {
            // Any prestige level of 1 or more unlocks the lab immediately, whatever the tower
            // level.
            UnlockSkillLab();
            return;
        }

        long currentWave = TowerManager.Instance.HighestLevel;
        // Example: if that skill's LvlToUnlock is 20, a highest level of 21 or more unlocks the
        // lab.
        if (currentWave >= (1 + skillConfig.skills[SKILL_INDEX_TO_UNLOCK].LvlToUnlock))
        {
            UnlockSkillLab();
        }
    }

    /// <summary>
    /// Counts the purchases left across all skills: three skills at levels 0, 4 and 10 give 10 + 6
    /// + 0 = 16.
    /// </summary>
    public int GetTotalPossibleUpgrade()
    {
        int ret = 0;
        for (int i = 0; i < skillLevels.Count; ++i)
        {
            ret += (TOTAL_SKILL_LEVEL - skillLevels[i].level);
        }
        return ret;
    }

    private void UnlockSkillLab()
    {
        IsSkillLabUnlocked = true;
        GameEvents.ON_SKILL_LAB_UNLOCKED.Raise();
    }
}
