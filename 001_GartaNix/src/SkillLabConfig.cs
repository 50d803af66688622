using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill lab upgrades: each skill gains the same increments (in percent) at each of its
/// SkillLabManager.TOTAL_SKILL_LEVEL levels, for a price growing by PriceGrowth per level.
/// </summary>
public class SkillLabConfig : ScriptableObject
{
    [Serializable]
    public class SkillUpgrade
    {
        public SkillType Type;
        public float DamageIncrement;
        public float DurationIncrement;
        public long BasePrice;
    }

    public float PriceGrowth;
    public SkillUpgrade[] skills;

    private Dictionary<SkillType, List<UpgradeSkillLevel>> levels;

    /// <summary>
    /// The upgrade of each level, index 0 being level 1; null for a skill with no upgrades.
    /// </summary>
    public List<UpgradeSkillLevel> GetUpgradeSkillConfig(SkillType type)
    {
        if (levels == null)
        {
            levels = new Dictionary<SkillType, List<UpgradeSkillLevel>>();
            foreach (var skill in skills)
            {
                var list = new List<UpgradeSkillLevel>();
                for (int i = 0; i < SkillLabManager.TOTAL_SKILL_LEVEL; i++)
                {
                    list.Add(new UpgradeSkillLevel
                    {
                        DamageIncrement = skill.DamageIncrement,
                        DurationIncrement = skill.DurationIncrement,
                        Price = (long)(skill.BasePrice * Math.Pow(PriceGrowth, i))
                    });
                }
                levels.Add(skill.Type, list);
            }
        }

        List<UpgradeSkillLevel> result;
        levels.TryGetValue(type, out result);
        return result;
    }
}
