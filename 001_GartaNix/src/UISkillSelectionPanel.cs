/*
 * Skill selection panel that slows time while it is open. Enabling it applies the configured
 * slowdown time scale and refreshes every choice button, and disabling it restores a time scale of
 * 1.
 */
using TMPro;
using UnityEngine;

public class UISkillSelectionPanel : MonoBehaviour {
    [SerializeField] private GeneralConfig generalConfig;
    [SerializeField] private UISelectableSkillBtn[] btnSelectableSkills;
    [SerializeField] private GameObject tutoStep5;

    void OnEnable () {
        Time.timeScale = this.generalConfig.SlowdownTimeScale;

        foreach (UISelectableSkillBtn button in btnSelectableSkills) {
            button.Refresh ();
        }

        // Step 5 shows only the first time the panel opens after step 4 was seen. Its flag is set
        // before showing, so later openings skip it.
        if (ProfileManager.Instance.userProfile.Tutos.SeenStep4 && !ProfileManager.Instance.userProfile.Tutos.SeenStep5) {
            ProfileManager.Instance.userProfile.Tutos.SeenStep5 = true;
            if (!tutoStep5.activeSelf) {
                tutoStep5.SetActive (true);
                TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise (TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_STARTED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_SELECT_SECOND_SKILL);
            }
        }
    }

    void OnDisable () {
        Time.timeScale = 1;

        // Closing the panel counts as completing step 5 if its hint was still up.
        if (tutoStep5.activeSelf) {
            tutoStep5.SetActive (false);

            TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise (TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_COMPLETED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_SELECT_SECOND_SKILL);
        }
    }
}
