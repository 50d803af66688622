/*
 * Shows the prestige tutorial, the first child of this object, once the current wave reaches the
 * prestige's required wave and step 6 is unseen. A prestige reset hides it for good by marking
 * step 6 seen and saving.
 */
using UnityEngine;

public class PrestigeTutorial : MonoBehaviour
{
    GameObject tutorialDisplay;

    void Awake()
    {
        tutorialDisplay = transform.GetChild(0).gameObject;

        GameEvents.ON_WAVE_START += CheckTutor;
        GameEvents.ON_PRESTIGE_RESET += OnFinishTutorial;
    }

    private void OnDestroy()
    {
        GameEvents.ON_WAVE_START -= CheckTutor;
        GameEvents.ON_PRESTIGE_RESET -= OnFinishTutorial;
    }

    private void OnEnable()
    {
        // Rechecks on enable; CheckTutor ignores its argument.
        CheckTutor(false);
    }

    void CheckTutor(bool isStart)
    {
        if (ProfileManager.Instance.userProfile.Tutos.SeenStep6)
        {
            tutorialDisplay.SetActive(false);
            return;
        }

        bool temp = SpawnManager.Instance.CurrentWave >= PrestigeManager.Instance.RequiredWave;

        // The started event fires only on the hidden-to-shown transition, not on every wave start.
        if (!tutorialDisplay.activeSelf && temp)
        {
            TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise(TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_STARTED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_USE_PRESTIGE);
        }
        tutorialDisplay.SetActive(temp);
    }

    void OnFinishTutorial(long temp)
    {
        if (tutorialDisplay.activeSelf)
        {
            TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise(TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_COMPLETED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_USE_PRESTIGE);
        }
        // Step 6 is marked seen on any reset, even if the display was never shown.
        ProfileManager.Instance.userProfile.Tutos.SeenStep6 = true;
        ProfileManager.Instance.Save();
        tutorialDisplay.SetActive(false);
    }
}
