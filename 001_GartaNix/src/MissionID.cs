/// <summary>
/// Mission kinds numbered from KillT1Enemy = 0 in declaration order. Count is placed last and
/// equals 25, the number of missions before it, so any entry added after Count would not be
/// counted.
/// </summary>
public enum MissionID
{
    KillT1Enemy = 0,
    KillT2Enemy,
    KillT3Enemy,
    KillT4Enemy,
    KillBoss,
    UseLaserSkill,
    UseBurstSkill,
    UseFreezeSkill,
    UseShockWaveSkill,
    UseAllySkill,
    UsePushSkill,
    UseElectricSkill,
    UseTimeBubbleSkill,
    UseTrapSkill,
    UseDamageFieldSkill,
    UseReloadSkill,
    UseEnhanceSkill,
    UpgradeSkill,
    UpgradeTowerDamage,
    UpgradeTowerSpeed,
    UseCarePackage,
    UsePrestige,
    WatchAds,
    EarnCoins,
    EarnExpPoints,

    Count, // count
} // public enum MissionID
