using System;

/// <summary>
/// Global static events; subscribers must remove their handlers, or destroyed objects stay
/// referenced.
/// </summary>
public static class GameEvents
{
    public static System.Action ON_GAME_PAUSED;
    public static System.Action ON_GAME_RESUMED;

    /* Tower
     */

    public static System.Action ON_TOWER_FIRST_BUY;                                 // this is only fired when player just bough the first tower, for others such achievements: bought 10, 100, 200, 300,...
    /// <summary>
    /// Carries which tower characteristic finished upgrading.
    /// </summary>
    public static System.Action<Tower.Characteristic> ON_TOWER_UPGRADE_FINISHED;

    /* Skills
    */

    public static System.Action ON_SKILL_LASER_ACTIVATED;
    public static System.Action ON_SKILL_BURST_ACTIVATED;
    public static System.Action<float> ON_SKILL_FREEZE_ACTIVATED;                   // DURATION
    public static System.Action ON_SKILL_SHOCKWAVE_ACTIVATED;
    public static System.Action ON_SKILL_ALLY_ACTIVATED;
    /// <summary>
    /// First float is the slow duration, second the slow factor.
    /// </summary>
    public static System.Action<float, float> ON_SKILL_TIME_BUBBLE_ACTIVATED;       // SLOW_DURATION & SLOW_FACTOR
    public static System.Action<float> ON_SKILL_ELECTRIC_ACTIVATED;                 // SLOW_DURATION
    public static System.Action<float> ON_SKILL_PUSH_ACTIVATED;

    /* Ads
     * */

    public static System.Action ON_REFUSE_SHOW_AP_ADS;
    public static System.Action ON_CLAIM_AP_REWARD_DIRECTLY;
    public static System.Action ON_REFUSE_SHOW_SKILL_ADS;

    public static System.Action<GartaNix.AdsLocation> ON_CONFIRM_SHOW_IV;
    /// <summary>
    /// The bool tells whether the ad earns a reward.
    /// </summary>
    public static System.Action<GartaNix.AdsLocation, bool> ON_IV_FINISHED;        // BOOL: should reward or not

    public static System.Action ON_SHOW_NO_ADS_POPUP;

    public static System.Action ON_SHOW_NO_INTERNET_POPUP;


    /*
     * Player Stat
     */
    public static System.Action ON_WAVE_COMPLETE;

    public static System.Action ON_WAVE_FAILED;

    // This is fired when player prepare to setup a fresh new wave
    public static System.Action<bool> ON_WAVE_START;
    /// <summary>
    /// Carries the prestige value as a long.
    /// </summary>
    public static System.Action<long> ON_PRESTIGE_RESET;

    public static System.Action ON_WAVE_REVIVE;                 //DEAD --> START

    /// <summary>
    /// Real and visual currency are separate, so the displayed amount can lag the real one.
    /// </summary>
    public static System.Action<double> ON_REAL_CURRENCY_CHANGE;

    public static System.Action<double> ON_VISUAL_CURRENCY_CHANGE;

    public static System.Action<double> ON_REAL_CURRENCY_INCREASE;

    public static System.Action<double> ON_VISUAL_CURRENCY_INCREASE;

    /* Cheat */
    public static System.Action<bool> ON_CHEAT_INCREASE_WAVE_ID;
    public static System.Action<int> ON_CHEAT_UPGRADE_LEVEL;

    /*UI*/
    public static System.Action ON_ANY_SKILL_PANEL_OPEN;

    /*Tap*/
    public static System.Action ON_TAP;
    /// <summary>
    /// Carries a float counter and a flag.
    /// </summary>
    public static System.Action<float, bool> ON_TAP_COUNTER_CHANGE;

    // Boosters
    public static System.Action ON_BOOSTER_ACTIVATED;
    public static System.Action ON_RECEIVE_DOUBLE_IDLE_REWARD;
    public static System.Action ON_APPLICATION_QUIT;

    public static System.Action ON_REMOVE_ADS_ACTIVATED;

    public static System.Action ON_CHEAT_RELOAD_ALL_SKILLS;

    // Tower experience
    public static System.Action<double> ON_EXP_EARNED;
    public static System.Action<int> ON_COMMANDER_LEVEL_UP;

    // Skill Lab
    public static System.Action<SkillType> ON_SKILL_LAB_UPGRADED;
    public static System.Action ON_SKILL_LAB_UNLOCKED;

    // Missions
    public static System.Action ON_MISSION_FEATURE_UNLOCKED;
    /// <summary>
    /// The int is the mission id.
    /// </summary>
    public static System.Action<int> ON_MISSION_COMPLETED;  // MissionID
}
