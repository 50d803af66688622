namespace GartaNix
{
    /// <summary>
    /// Where an ad is shown, used to tell ad results apart.
    /// </summary>
    public enum AdsLocation
    {
        ENTER_SECTION_REWARD_ACTION_PHASE,
        ENTER_SECTION_BOOSTER,
        ENTER_SECTION_DOUBLE_IDLE_EARNING,
        ENTER_SECTION_REVIVE,
        ENTER_SECTION_TIME_WRAP,
        ENTER_SECTION_SKILL_AD,
        ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE,
        ENTER_SECTION_DOUBLE_BOSS_REWARD,
        EXIT_SECTION_SKIP_VIDEO,                    // when a video ads is played on a certain section, and player skip early
        EXIT_SECTION_ENEMY_WAVE,
        LAUNCH_START,
        LAUNCH_RESUME,
        ENTER_SECTION_ACTION_PHASE_BANNER,
    }
}
