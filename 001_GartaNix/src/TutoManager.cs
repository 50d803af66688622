/*
 * Runs the first-tap tutorial. On any wave start while step 1 is unseen, it shows the prompt and
 * marks the step seen. On a later start past wave 0, it hides the prompt and reports completion.
 * It listens to wave starts only while enabled.
 */
using UnityEngine;

public class TutoManager : MonoBehaviour
{
    public static TutoManager Instance;
    void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        GameEvents.ON_WAVE_START += CheckTuToStep1;
    }

    private void OnDisable()
    {
        GameEvents.ON_WAVE_START -= CheckTuToStep1;
    }

    bool isTuto1Active;

    public void CheckTuToStep1(bool isRestart)
    {
        // Trace: wave 0 while unseen shows the prompt and marks it seen; wave 1 then hides it; a
        // restart at wave 0 after that does nothing.
        if (SpawnManager.Instance.CurrentWave != 0 && ProfileManager.Instance.userProfile.Tutos.SeenStep1)
        {
            if (isTuto1Active)
            {
                UIEvent.UI_SET_TUTO1_ACTIVE.Raise(false);
                isTuto1Active = false;
                TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise(TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_COMPLETED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_FIRST_TAP);
            }
        }
        else
        {
            if (!ProfileManager.Instance.userProfile.Tutos.SeenStep1)
            {
                UIEvent.UI_SET_TUTO1_ACTIVE.Raise(true);
                isTuto1Active = true;
                // Set here in memory; this method does not call Save.
                ProfileManager.Instance.userProfile.Tutos.SeenStep1 = true;

                TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise(TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_STARTED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_FIRST_TAP);
            }
        }
    }

}
