using System;
using UnityEngine;

/// <summary>
/// Tower skills, in SkillType order: cooldown, icon and the total tower level that unlocks each,
/// and the tunables of every skill (factors multiply the tower's damage, times are in seconds).
/// </summary>
public class SkillConfig : ScriptableObject
{
    [Serializable]
    public class Skill
    {
        public SkillType Type;
        public float CooldownTime;
        public int LvlToUnlock;
        public Sprite Icon;
        public Color LoadingColor;
    }

    public Skill[] skills;

    public float EnhanceFactor;
    public float EnhanceDuration;

    public float LaserDamageFactor;
    public float LaserDuration;
    public float BurstDuration;
    public float BurstExtraSpeedFactor;
    public float FreezeDuration;
    public float ShockwaveDamageFactor;
    public float AllyDamageFactor;
    public float AllySpeed;
    public float AllyTime;
    public float PushMagnitude;
    public float ElectricDamageFactor;
    public float ElectricFreezeDuration;
    public float TimeBubbleSlowdownDuration;
    public float TimeBubbleSlowdownFactor;
    public int TrapCount;
    public float TrapDamageFactor;
    public float TrapDelayDuration;
    public float DmgFieldDamageFactor;
    public float DmgFieldDuration;

    public Skill GetSkill(SkillType type)
    {
        return Array.Find(skills, skill => skill.Type == type);
    }
}
