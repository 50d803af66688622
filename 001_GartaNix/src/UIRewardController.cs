/*
 * Routes five reward events to their popups. OnEnable subscribes each handler and OnDisable
 * removes it, so rewards are shown only while this object is active. Each handler forwards the
 * amount, and any extra argument, unchanged to its popup's Open.
 */
using UnityEngine;

public class UIRewardController : MonoBehaviour {
    [SerializeField] private UIIdleRewardPopup popupIdle;
    [SerializeField] private UIApRewardPopup popupAp;
    [SerializeField] private UIBossRewardPopup popupBoss;
    [SerializeField] private UIMissionRewardPopup popupMission;
    [SerializeField] private UIBannerRewardPopup popupBanner;

    void OnEnable () {
        UIEvent.UI_OPEN_IDLE_REWARD_CONTROLLER += ShowIdleRewardPopup;
        UIEvent.UI_OPEN_AP_REWARD_CONTROLLER += ShowApRewardPopup;
        UIEvent.UI_OPEN_BOSS_REWARD_CONTROLLER += ShowBossRewardPopup;
        UIEvent.UI_OPEN_MISSION_REWARD_CONTROLLER += ShowMissionRewardPopup;
        UIEvent.UI_OPEN_BANNER_REWARD_CONTROLLER += ShowBannerRewardPopup;
    }

    void OnDisable () {
        UIEvent.UI_OPEN_IDLE_REWARD_CONTROLLER -= ShowIdleRewardPopup;
        UIEvent.UI_OPEN_AP_REWARD_CONTROLLER -= ShowApRewardPopup;
        UIEvent.UI_OPEN_BOSS_REWARD_CONTROLLER -= ShowBossRewardPopup;
        UIEvent.UI_OPEN_MISSION_REWARD_CONTROLLER -= ShowMissionRewardPopup;
        UIEvent.UI_OPEN_BANNER_REWARD_CONTROLLER -= ShowBannerRewardPopup;
    }

    public void ShowIdleRewardPopup (double reward, long waveAdvanced = -1) {
        // The idle popup's Open is run as a coroutine on this object, so deactivating this object
        // stops it. waveAdvanced is -1 when the caller omits it.
        StartCoroutine (popupIdle.Open (reward, waveAdvanced));
    }

    public void ShowApRewardPopup (double reward, bool isAfterAds) {
        popupAp.Open (reward, isAfterAds);
    }

    public void ShowBossRewardPopup (double reward) {
        popupBoss.Open (reward);
    }
    public void ShowMissionRewardPopup (double reward, MissionID missionID) {
        popupMission.Open (reward, missionID);
    }

    public void ShowBannerRewardPopup (double reward) {
        popupBanner.Open (reward);
    }
}
