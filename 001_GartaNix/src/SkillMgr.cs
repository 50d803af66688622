/// <summary>
/// Skill indexes of the tracking arrays, which TrackingData fills by (int)SkillType, so each value
/// is the SkillType value of the same skill.
/// </summary>
public static class SkillMgr
{
    public enum SKILL
    {
        DESTROYER_BEAM  = (int)SkillType.LASER,
        LIGHTNING_BURST = (int)SkillType.BURST,
        FREEZE          = (int)SkillType.FREEZE,
        SHOCKWAVE       = (int)SkillType.SHOCKWAVE,
        SUMMON_ROBOT    = (int)SkillType.ALLY,
        PUSH            = (int)SkillType.PUSH,
        ELECTRIC_SHIELD = (int)SkillType.ELECTRIC,
        TIME_BUBBLE     = (int)SkillType.TIME_BUBBLE,
        TRAP            = (int)SkillType.TRAP,
        DAMAGED_FIELD   = (int)SkillType.DAMAGE_FIELD,
        INSTANT_RELOAD  = (int)SkillType.RELOAD,
        ENHANCE         = (int)SkillType.ENHANCE,
    }
}
