using System;
using UnityEngine;

/// <summary>
/// Static events that open popups and update the UI.
/// </summary>
public static class UIEvent
{
    /// <summary>
    /// Message, action callback, bool result callback and a flag.
    /// </summary>
    public static System.Action<string, System.Action, System.Action<bool>, bool> UI_SHOW_RATE_GAME;
    public static System.Action END_NEW_VERSION_POPUP;
    public static System.Action<string, System.Action> UI_SHOW_OK_POPUP;
    /// <summary>
    /// Message with one callback per answer.
    /// </summary>
    public static System.Action<string, System.Action, System.Action> UI_SHOW_QUESTION_POPUP;
    public static System.Action<bool> UI_SHOW_LOADING;

    // menu
    public static System.Action<bool> MENU_MAIN_SHOW;
    public static System.Action ABOUT_SHOW;
    /// <summary>
    /// Idle reward amount with a long value.
    /// </summary>
    public static System.Action<double, long> UI_OPEN_IDLE_REWARD_CONTROLLER;
    public static System.Action<double, bool> UI_OPEN_AP_REWARD_CONTROLLER;
    public static System.Action<double> UI_OPEN_BOSS_REWARD_CONTROLLER;
    /// <summary>
    /// Reward amount with the mission that gave it.
    /// </summary>
    public static System.Action<double, MissionID> UI_OPEN_MISSION_REWARD_CONTROLLER;
    public static System.Action<double> UI_OPEN_BANNER_REWARD_CONTROLLER;

    // ====================
    // UI in action phase

    /*
     * When Player press Ads, a reward may be given if Ads all completed.
     * This event is used to control whether show Ads or the reward button (collect directly)
     */
    public static Action<UIActionPhaseAdsController.RewardType> UI_SHOW_AP_ADS_REWARD_BUTTON;

    // tutou
    public static Action<bool> UI_SET_TUTO1_ACTIVE;
    public static Action<bool> UI_SET_TUTO8_ACTIVE;

    // no ads event
    public static Action<bool> UI_SET_BTN_NO_ADS_ACTIVE;

    // revive stuff
    public static Action<int> UI_SHOW_REVIVE_POPUP;

    // autoplay stuff
    public static Action<bool> UI_SHOW_AUTOPLAY_INDICATOR;
    /// <summary>
    /// Float countdowns for auto play.
    /// </summary>
    public static Action<float> UI_SHOW_AUTOPLAY_PRESTIGE_COUNTDOWN;
    public static Action<float> UI_SHOW_AUTOPLAY_IDLE_COUNTDOWN;

    /// Commander
    public static System.Action UI_UPDATE_COMMANDER_LEVEL_TEXT;
    public static System.Action UI_UPDATE_COMMANDER_XP_FILL;
    public static System.Action UI_SHOW_COMMANDER_LEVEL_UP_POPUP;

    public static System.Action UI_SHOW_MISSION_PANEL;

    // progress bar control
    public static Action<float> UI_WAVE_HP_CHANGE;

    // =======================================================

    public static Action UI_OPEN_SETTINGS_POPUP;
    public static Action UI_OPEN_RANK_UP_POPUP;
    public static Action UI_OPEN_MISSION_POPUP;
    public static Action UI_LANGUAGUE_CHANGE;
} // public static class UIEvent
