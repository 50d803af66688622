/*
 * Sound effect ids are grouped by number range: action phase 1 to 26, enemy 200 to 203, UI 300 to
 * 307, wave status 400 to 405, and GAMEOVER at 1000. The enum is serializable, so saved fields
 * hold these numbers, and a value must not change once it is in use.
 */
using System;

namespace SoundDefine
{
    [Serializable]
    public enum ID
    {
        /// <summary>
        /// Zero means no sound; it is also the value of any enum field that was never set.
        /// </summary>
        NONE = 0,

        // action phase (ap_)
        AP_COIN_COLLECT         = 1000 * 0 + 1,
        /// <summary>
        /// The 1000 * 0 prefix evaluates to zero, so these values are just 2, 3 and so on up to 26.
        /// </summary>
        AP_TOWER_SHOOT_1        = 1000 * 0 + 2,
        AP_TOWER_SHOOT_2        = 1000 * 0 + 3,
        AP_TOWER_SHOOT_3        = 1000 * 0 + 4,
        AP_TOWER_SHOOT_4        = 1000 * 0 + 5,
        AP_TOWER_BUY            = 1000 * 0 + 6,
        AP_TOWER_UPGRADE        = 1000 * 0 + 7,
        AP_TOWER_CHANGE_SHAPE   = 1000 * 0 + 8,
        AP_TOWER_SKILL_BURST    = 1000 * 0 + 9,
        AP_TOWER_SKILL_RECYCLE  = 1000 * 0 + 10,
        AP_TOWER_SKILL_CLOSE_DEF = 1000 * 0 + 11,
        AP_TOWER_SKILL_SHOCKWAVE = 1000 * 0 + 12,
        AP_TOWER_SKILL_ALLY     = 1000 * 0 + 13,
        AP_TOWER_SKILL_LASER    = 1000 * 0 + 14,
        AP_TOWER_SKILL_PUSH     = 1000 * 0 + 15,
        AP_TOWER_SKILL_FREEZE   = 1000 * 0 + 16,
        AP_TAP_NORMAL           = 1000 * 0 + 17,
        AP_TAP_CRITIC           = 1000 * 0 + 18,
        AP_TOWER_DIE            = 1000 * 0 + 19,
        AP_TOWER_SKILL_ELECTRIC = 1000 * 0 + 20,
        AP_TOWER_SKILL_FIELD    = 1000 * 0 + 21,
        AP_TOWER_SKILL_ENHANCE  = 1000 * 0 + 22,
        AP_TOWER_SKILL_RELOAD   = 1000 * 0 + 23,
        AP_TOWER_SKILL_BUBBLE   = 1000 * 0 + 24,
        AP_TOWER_SKILL_TRAP     = 1000 * 0 + 25,
        AP_TRAP_EXPLODE         = 1000 * 0 + 26,

        // enemy
        AP_ENEMY_HIT            = 1000 * 0 + 200,
        AP_ENEMY_SPLIT          = 1000 * 0 + 201,
        AP_ENEMY_DESTROYED      = 1000 * 0 + 202,       // includes boss death
        AP_BOSS_DEATH           = 1000 * 0 + 203,       // delay AP_ENEMY_DESTROYED & MAKE IMPORTANT IN GAME

        // prefix UI_
        UI_BACK                 = 300 + 0,
        /// <summary>
        /// UI values count up from 300, so UI_SELECT is 301 and UI_REWARD_COLLECT is 307.
        /// </summary>
        UI_SELECT               = 300 + 1,

        UI_SKILL_PANEL_OPEN     = 300 + 2,
        UI_SKILL_PANEL_CLOSE    = 300 + 3,
        UI_SKILL_SELECT         = 300 + 4,

        UI_POPUP_OPEN           = 300 + 5,

        UI_REWARD_APPEAR        = 300 + 6,
        UI_REWARD_COLLECT       = 300 + 7,

        // wave status
        UI_WAVE_COMPLETE        = 400 + 0,
        /// <summary>
        /// Wave status ids run from 400 + 0 to 400 + 5, ending with UI_PRESTIGE at 405.
        /// </summary>
        UI_WAVE_FAILED          = 400 + 1,
        UI_WAVE_INCOMING        = 400 + 2,
        UI_WAVE_OUT             = 400 + 3,
        UI_WAVE_RESTART         = 400 + 4,
        UI_PRESTIGE             = 400 + 5,

        /// <summary>
        /// This value stands alone at 1000, above every other range.
        /// </summary>
        GAMEOVER                = 1000,
    }
}
