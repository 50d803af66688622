/*
 * Shows the active mission, or the wait until the next one, in the main menu, and refreshes it
 * each time MENU_MAIN_SHOW fires. When the menu opens and the feature is unlocked, an unfinished
 * mission fills the description, progress bar and reward. A completed mission instead stores
 * NextMissionTime and sets isShowingCoolDown, so Update rewrites the countdown every frame.
 * Closing the menu clears that flag. A five-second tutorial animation plays the first time, and a
 * PlayerPrefs key stops it from playing again.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenuMission : MonoBehaviour
{
    /// <summary>
    /// A value of 1 under this PlayerPrefs key means the tutorial has played. Start reads it and
    /// ShowTutorial writes it.
    /// </summary>
    private const string DID_SHOW_MAIN_MENU_MISSION_TUTORIAL_KEY = "DidShowMainMenuMissionTutorial";

    [SerializeField]
    private GameObject titlePanel;

    [SerializeField]
    private GameObject activePanel;

    [SerializeField]
    private GameObject coolDownPanel;

    [SerializeField]
    private TMP_Text missionDesc;

    [SerializeField]
    private Image missionProgress;

    [SerializeField]
    private TMP_Text missionRewardAmount;

    [SerializeField]
    private TMP_Text missionCoolDown;

    [SerializeField]
    private Animator tutorialAnimator;

    /// <summary>
    /// True only while the menu is open and the active mission is completed. It gates the per-frame
    /// countdown text in Update.
    /// </summary>
    private bool isShowingCoolDown;

    private DateTime nextMissionTime;

    private bool didShowTutorial;

    void Awake()
    {
        UIEvent.MENU_MAIN_SHOW += OnShowMainMenu;
    }

    // Use this for initialization
    void Start()
    {
        isShowingCoolDown = false;
        // A missing key reads as 0, so a new install counts as not yet shown.
        didShowTutorial = PlayerPrefs.GetInt(DID_SHOW_MAIN_MENU_MISSION_TUTORIAL_KEY, 0) == 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (MissionManager.Instance.IsFeatureUnlocked && isShowingCoolDown)
        {
            // Time left until the next mission. For example, 1 h 2 min 3 s remaining is shown as
            // "01:02:03".
            TimeSpan timeSpan = nextMissionTime - DateTime.Now;
            missionCoolDown.text = timeSpan.ToString(@"hh\:mm\:ss");
        }
    }

    void OnDestroy()
    {
        UIEvent.MENU_MAIN_SHOW -= OnShowMainMenu;
    }

    public void OnClick()
    {
        UIEvent.UI_OPEN_MISSION_POPUP.Raise();
    }

    void OnShowMainMenu(bool isShow)
    {
        if (isShow)
        {
            if (MissionManager.Instance.IsFeatureUnlocked)
            {
                // A completed mission leads to the cooldown panel. Otherwise the active panel is
                // filled. Both panel states below come from the same flag.
                if (MissionManager.Instance.IsActiveMissionCompleted)
                {
                    nextMissionTime = MissionManager.Instance.NextMissionTime;
                    isShowingCoolDown = true;
                }
                else
                {
                    MissionID missionID = MissionManager.Instance.ActiveMissionID;
                    missionDesc.text = MissionManager.Instance.GetMissionDescription(missionID);
                    missionProgress.fillAmount = MissionManager.Instance.ProgressOfActiveMission;
                    missionRewardAmount.text = LargeNumberDisplayer.NumberToString(MissionManager.Instance.RewardAmount);
                    isShowingCoolDown = false;
                }
                titlePanel.SetActive(true);
                activePanel.SetActive(!MissionManager.Instance.IsActiveMissionCompleted);
                coolDownPanel.SetActive(MissionManager.Instance.IsActiveMissionCompleted);

                // The flag and the PlayerPrefs key are set only after the tutorial's five seconds
                // have passed.
                if (!didShowTutorial)
                {
                    StartCoroutine(ShowTutorial());
                }
            }
            else
            {
                titlePanel.SetActive(false);
                activePanel.SetActive(false);
                coolDownPanel.SetActive(false);
            }
        }
        else
        {
            // Closing the menu stops Update from writing the countdown.
            isShowingCoolDown = false;
        }
    }

    private IEnumerator ShowTutorial()
    {
        tutorialAnimator.SetTrigger("Show");
        yield return new WaitForSeconds(5f);
        tutorialAnimator.SetTrigger("Hide");
        didShowTutorial = true;
        PlayerPrefs.SetInt(DID_SHOW_MAIN_MENU_MISSION_TUTORIAL_KEY, 1);
    }
}
