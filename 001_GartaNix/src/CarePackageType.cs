/// <summary>
/// Care package kinds with fixed explicit values, from NONE = 0 to FREEZE = 5.
/// </summary>
public enum CarePackageType
{
    NONE = 0,
    CRITIC_TAP = 1,
    COINS = 2,
    EXPLOSION = 3,
    BOOSTER = 4,
    FREEZE = 5,
}
