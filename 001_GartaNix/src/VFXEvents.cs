/*
 * Static events for the tower destroy effect and for starting or stopping global skill effects.
 */
using UnityEngine;

public static class VFXEvents
{
    public static System.Action TOWER_DESTROY_VFX;
    public static System.Action<SkillType> GLOBAL_SKILL_VFX;
    public static System.Action<SkillType> STOP_GLOBAL_SKILL_VFX;
}
