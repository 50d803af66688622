/// <summary>
/// Skill kinds from NONE = 0. COUNT is placed last and equals 13, one past ENHANCE.
/// </summary>
public enum SkillType
{
    NONE      = 0,

    LASER,
    BURST,
    FREEZE,
    SHOCKWAVE,
    ALLY,
    PUSH,
    ELECTRIC,
    TIME_BUBBLE,
    TRAP,
    DAMAGE_FIELD,
    RELOAD,
    ENHANCE,

    COUNT,
}
