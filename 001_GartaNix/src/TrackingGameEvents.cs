using System;
using static TrackingEvents;

/// <summary>
/// Events feeding analytics tracking.
/// </summary>
public static class TrackingGameEvents
{
    public static Action ON_TAP;

    /// <param name="dmg">damage in double.</param>
    /// <param name="isCrit">damage has been crit. affected by virus.</param>
    /// <param name="skillCause">damage is caused by a certain skill type.</param>
    /// <param name="isBoss">damage is on boss. affected by virus.</param>
    /// <param name="trackId">to track skill, tap, dot damage. this is track number of skill, tap or dot.</param>
    public static Action<double, bool, SkillType, bool, long> ON_ENEMY_HIT;

    /// <param name="value">skill type</param>
    public static Action<SkillType> ON_SKILL_USED;

    /// <summary>
    /// Two double values about idle progress.
    /// </summary>
    public static Action<double, double> ON_IDLE_PROGRESS;
    public static Action ON_START_IDLE;

    public static Action<TRACKING_BUTTON_NAME> ON_BUTTON_CLICKED;
    public static Action<TRACKING_ITEM_NAME, double, int> ON_CURRENCY_SPENT;
    public static Action<double, TRACKING_ITEM_NAME, TRACKING_INCOME_SOURCE> ON_CURRENCY_ITEM_INCOME;

    public static Action<TRACKING_TUTORIAL_ACTION, TRACKING_TUTORIAL_PROGRESS> ON_TUTORIAL_INTERACTION;

    public static Action<string, int> ON_ACHIEVEMENT_UNLOCKED;

    /// <summary>
    /// Name, value and time of completion.
    /// </summary>
    public static Action<string, int, DateTime> ON_MISSION_COMPLETED;

    public static Action ON_COMMANDER_LEVEL_UP;

    /// <summary>
    /// Bool flag with the care package type.
    /// </summary>
    public static Action<bool, CarePackageType> ON_CARE_PACKAGE;
}
