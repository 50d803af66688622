using System;
using UnityEngine;

/// <summary>
/// Enemy balance in hits: an enemy's health is a number of hits of a tower whose level equals the
/// wave. Move times are the seconds taken to walk the field; a slower enemy stays longer under
/// fire, so it absorbs proportionally more hits.
/// </summary>
public class EnemyConfig : ScriptableObject
{
    [Serializable]
    public class SplitBossSettings
    {
        public float MoveTime;
        public float HpFactor;
        public float NormalEnemyHpRate;
        public float ReservedForNormal;
        public float SplitThreshold;
    }

    [Serializable]
    public class BossClonedSettings
    {
        public float MoveTime;
        public float HpFactor;
        public float SplitThreshold;
        public float DisappearDuration;
        public int ClonedCount;
        public float ClonedDamageFactor;
    }

    [Serializable]
    public class BossBoomSettings
    {
        public float MoveTime;
        public float HpFactor;
        public float BombDamageFactor;
        public float DamageDeductionFactor;
        public float BombAliveTime;
        public float BombAppearInterval;
        public int BombCount;
        public float BombRotationSpeed;
    }

    [Serializable]
    public class BossHealedSettings
    {
        public float MoveTime;
        public float HpFactor;
        public float HealerHealingRate;
        public float HealerHealingInterval;
        public float ThresholdToSpawnHealer;
        public int HealerCount;
        public float HealerRotationSpeed;
    }

    /// <summary>
    /// Seconds a tier 1 enemy takes to walk the field.
    /// </summary>
    public float NormalT1EnemySpeed;
    /// <summary>
    /// Per tier 1 to 4: hits to kill, and move time relative to tier 1.
    /// </summary>
    public int[] Hits;
    public float[] MoveTimeFactors;

    public int BossWaveInterval;
    /// <summary>
    /// Boss of each boss wave: index n is wave n * BossWaveInterval counted from 1; entry 0 is
    /// never used.
    /// </summary>
    public BossType[] BossesOrder;
    public float BossRewardFactor;
    public float BossMinScale;

    public SplitBossSettings BossSimple;
    public SplitBossSettings BossArmy;
    public BossClonedSettings BossCloned;
    public BossBoomSettings BossBoom;
    public BossHealedSettings BossHealed;

    public int GetHit(int tier)
    {
        return Hits[tier - 1];
    }

    public int GetFullHit(int tier)
    {
        return Mathf.CeilToInt(GetHit(tier) * MoveTimeFactors[tier - 1]);
    }

    public float GetMoveTime(int tier)
    {
        return NormalT1EnemySpeed * MoveTimeFactors[tier - 1];
    }

    public float GetBossMoveTime(BossType type)
    {
        switch (type)
        {
            case BossType.SIMPLE:
                return BossSimple.MoveTime;
            case BossType.ARMY:
                return BossArmy.MoveTime;
            case BossType.CLONED:
            case BossType.CLONED_FAKE:
                return BossCloned.MoveTime;
            case BossType.BOOM:
            case BossType.BOOM_BOMB:
                return BossBoom.MoveTime;
            case BossType.HEALED:
            case BossType.HEALED_HEALER:
                return BossHealed.MoveTime;
        }
        return NormalT1EnemySpeed;
    }
}
