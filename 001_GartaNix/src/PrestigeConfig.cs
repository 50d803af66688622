using UnityEngine;

/// <summary>
/// Prestige level L opens at wave GetPrestigeThreshold(L) (zero-based) and multiplies all coins by
/// GetPrestigeBonusFactor(L); level 0 is the start.
/// </summary>
public class PrestigeConfig : ScriptableObject
{
    public long FirstPrestigeWave;
    public long PrestigeWaveStep;
    public long BonusFactorStep;
    public float GateDifficultyFactor;
    public float TimeWrapWaveRate;

    public long GetPrestigeThreshold(long prestigeLevel)
    {
        if (prestigeLevel <= 0)
        {
            return 0;
        }
        return FirstPrestigeWave + (prestigeLevel - 1) * PrestigeWaveStep;
    }

    public long GetPrestigeBonusFactor(long prestigeLevel)
    {
        return 1 + prestigeLevel * BonusFactorStep;
    }
}
