using UnityEngine;

/// <summary>
/// Mission targets, one per difficulty (easy to hard) for each MissionID; the reward is the
/// highest tower upgrade cost times RewardMultipleValues of the difficulty.
/// </summary>
public class MissionConfig : ScriptableObject
{
    public int UnlockMissionLevel;
    public float MissionIntervalInMinute;
    public float[] RewardMultipleValues;

    public int[] KillT1Enemy;
    public int[] KillT2Enemy;
    public int[] KillT3Enemy;
    public int[] KillT4Enemy;
    public int[] KillBoss;
    public int[] UseLaserSkill;
    public int[] UseBurstSkill;
    public int[] UseFreezeSkill;
    public int[] UseShockWaveSkill;
    public int[] UseAllySkill;
    public int[] UsePushSkill;
    public int[] UseElectricSkill;
    public int[] UseTimeBubbleSkill;
    public int[] UseTrapSkill;
    public int[] UseDamageFieldSkill;
    public int[] UseReloadSkill;
    public int[] UseEnhanceSkill;
    public int[] UpgradeSkill;
    public int[] UpgradeTowerDamage;
    public int[] UpgradeTowerSpeed;
    public int[] UseCarePackage;
    public int[] UsePrestige;
    public int[] WatchAds;
    public int[] EarnCoins;
    public int[] EarnExpPoints;
}
