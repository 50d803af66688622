/// <summary>
/// Boss kinds numbered from NONE = 0; COUNT, placed last, equals the number of entries before it.
/// </summary>
public enum BossType
{
    NONE = 0,
    SIMPLE,
    ARMY,
    CLONED,
    BOOM,
    HEALED,
    CLONED_FAKE,
    BOOM_BOMB,
    HEALED_HEALER,
    COUNT,
}
