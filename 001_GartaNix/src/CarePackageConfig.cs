using System;
using UnityEngine;

/// <summary>
/// Care packages: delays in seconds between packages, the chance of each kind and the strength of
/// each reward.
/// </summary>
public class CarePackageConfig : ScriptableObject
{
    [Serializable]
    public class PackageChance
    {
        public CarePackageType Type;
        public float Weight;
        /// <summary>
        /// First wave (counted from 1) the kind can drop before the first prestige.
        /// </summary>
        public int UnlockWave;
    }

    [Serializable]
    public class BoosterPackage
    {
        public float BoosterDuration;
        public int BoosterFactor;
    }

    [Serializable]
    public class CriticTapPackage
    {
        public int CriticTapAmount;
    }

    [Serializable]
    public class ExplosionPackage
    {
        public float ExplosionDamageFactor;
    }

    [Serializable]
    public class FreezePackage
    {
        public float FreezeDuration;
    }

    public int AvailableWave;
    public float MinDelay;
    public float MaxDelay;
    public float MinDelayIfRefuse;
    public float MaxDelayIfAccept;

    public PackageChance[] chances;

    public BoosterPackage cpBooster;
    public CriticTapPackage cpCriticTap;
    public ExplosionPackage cpExplosion;
    public FreezePackage cpFreeze;

    /// <summary>
    /// Weighted draw among the kinds unlocked at this zero-based wave; every kind is unlocked
    /// after a prestige. NONE when no kind is unlocked.
    /// </summary>
    public CarePackageType GetRndType(long wave, long prestigeLevel)
    {
        float totalWeight = 0;
        for (int i = 0; i < chances.Length; i++)
        {
            if (IsUnlocked(chances[i], wave, prestigeLevel))
            {
                totalWeight += chances[i].Weight;
            }
        }

        float roll = UnityEngine.Random.Range(0f, totalWeight);
        for (int i = 0; i < chances.Length; i++)
        {
            if (!IsUnlocked(chances[i], wave, prestigeLevel))
            {
                continue;
            }
            roll -= chances[i].Weight;
            if (roll < 0)
            {
                return chances[i].Type;
            }
        }
        return CarePackageType.NONE;
    }

    private bool IsUnlocked(PackageChance chance, long wave, long prestigeLevel)
    {
        return prestigeLevel > 0 || wave + 1 >= chance.UnlockWave;
    }
}
