/*
 * Shows a tutorial display while the mission feature is unlocked and step 7 is unseen. When the
 * main menu is shown, it marks step 7 seen and saves the profile. Checks run on enable and on each
 * feature-unlock event, and the subscriptions last from Awake to OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionTutorial : MonoBehaviour {

    [SerializeField]
    private GameObject tutorialDisplay;

    private void Awake()
    {
        GameEvents.ON_MISSION_FEATURE_UNLOCKED += ShowTutorialIfPossible;
        UIEvent.MENU_MAIN_SHOW += OnFinishTutorial;
    }

    private void OnDestroy()
    {
        GameEvents.ON_MISSION_FEATURE_UNLOCKED -= ShowTutorialIfPossible;
        UIEvent.MENU_MAIN_SHOW -= OnFinishTutorial;
    }

    private void OnEnable()
    {
        ShowTutorialIfPossible();
    }

    private void ShowTutorialIfPossible()
    {
        if (ProfileManager.Instance.userProfile.Tutos.SeenStep7)
        {
            tutorialDisplay.SetActive(false);
            return;
        }

        // A missing MissionManager hides the display.
        if (MissionManager.Instance != null)
        {
            tutorialDisplay.SetActive(MissionManager.Instance.IsFeatureUnlocked);
        }
        else
        {
            tutorialDisplay.SetActive(false);
        }
    }

    private void OnFinishTutorial(bool isShow)
    {
        // Only a show event counts; hiding the main menu does nothing.
        if (isShow)
        {
            if (MissionManager.Instance.IsFeatureUnlocked && !ProfileManager.Instance.userProfile.Tutos.SeenStep7)
            {
                ProfileManager.Instance.userProfile.Tutos.SeenStep7 = true;
                ProfileManager.Instance.Save();
                tutorialDisplay.SetActive(false);
            }
        }
    }
}
