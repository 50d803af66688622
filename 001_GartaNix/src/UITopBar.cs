/*
 * Keeps the top bar in step with game events. It shows the visual currency with a scale pulse and
 * the commander level and XP fill, and it briefly pops a mission panel or a level-up popup. It
 * also moves the bar vertically depending on the device and the removed-ads state. Both
 * show-then-hide coroutines share IsShowingMission, so a level-up popup waits while a mission
 * panel is up. Every handler subscribed in Awake or Start is removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using GartaNix;
using ElraLix;
using ElraLix.Tweens;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITopBar : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI rewardsText;
    [SerializeField]
    private RectTransform rect;

    [SerializeField]
    private TextMeshProUGUI commanderLevelText;
    [SerializeField]
    private Image commanderXpFill;
    [SerializeField]
    private TextMeshProUGUI commanderXpText;

    [SerializeField]
    private GameObject missionPanel;
    [SerializeField]
    private Animator missionAnimator;
    [SerializeField]
    private TMP_Text missionDesc;
    [SerializeField]
    private Image missionProgress;
    [SerializeField]
    private TMP_Text missionRewardAmount;

    [SerializeField]
    private CommanderLevelUpPopup levelUpPopup;

    private static EaseFunction.EaseFunc ts;
    private static EaseFunction.EaseFunc tt;

    public bool IsShowingMission { get; set; }

    /// <summary>
    /// The level and XP handlers are subscribed in Awake, so they are in place before any Start in
    /// the scene raises those events.
    /// </summary>
    void Awake()
    {
        UIEvent.UI_UPDATE_COMMANDER_LEVEL_TEXT += UpdateCommanderLevel;
        UIEvent.UI_UPDATE_COMMANDER_XP_FILL += UpdateCommanderXpFill;
    }

    void Start()
    {
        UIEvent.UI_SHOW_COMMANDER_LEVEL_UP_POPUP += ShowCommanderLevelUpPopup;
        UIEvent.UI_SHOW_MISSION_PANEL += ShowActiveMission;

        GameEvents.ON_VISUAL_CURRENCY_CHANGE += UpdateCurrencyText;
        GameEvents.ON_PRESTIGE_RESET += OnPrestigeReset;
        GameEvents.ON_REMOVE_ADS_ACTIVATED += ChangeTopBarPosition;
        // The label is set once from the current value here because UpdateCurrencyText only runs
        // on later currency changes.
        string temp = LargeNumberDisplayer.NumberToString(GameManager.Instance.VisualCurrency);
        rewardsText.text = temp;

        ChangeTopBarPosition();
        commanderXpText.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        UIEvent.UI_SHOW_COMMANDER_LEVEL_UP_POPUP -= ShowCommanderLevelUpPopup;
        UIEvent.UI_SHOW_MISSION_PANEL -= ShowActiveMission;

        GameEvents.ON_VISUAL_CURRENCY_CHANGE -= UpdateCurrencyText;
        GameEvents.ON_PRESTIGE_RESET -= OnPrestigeReset;
        GameEvents.ON_REMOVE_ADS_ACTIVATED -= ChangeTopBarPosition;

        UIEvent.UI_UPDATE_COMMANDER_LEVEL_TEXT -= UpdateCommanderLevel;
        UIEvent.UI_UPDATE_COMMANDER_XP_FILL -= UpdateCommanderXpFill;
    }

    private void ShowCommanderLevelUpPopup()
    {
        StartCoroutine(ShowThenHideLevelUpPanel(IsShowingMission));
    }

    public void UpdateCurrencyText(double currency)
    {
        // Two tweens make a pulse: the first scales to 1.2 over 0.2 s, and the second starts 0.2 s
        // later and returns to 1, so the whole effect takes 0.4 s.
        ElraLix.Singleton<ElraLix.Tweens.TweenManager>.Instance.DoScaleTween(ElraLix.Tweens.EaseFunction.Linear,rewardsText.gameObject,
            Vector3.one * 1.2f,0.2f,0f);
        ElraLix.Singleton<ElraLix.Tweens.TweenManager>.Instance.DoScaleTween(ElraLix.Tweens.EaseFunction.Linear, rewardsText.gameObject,
                Vector3.one, 0.2f, 0.2f);
        string temp = LargeNumberDisplayer.NumberToString(currency);
        this.rewardsText.text = temp;
    }



    private void OnPrestigeReset(long prestigeLvl)
    {
        // Reads the currency again instead of using the event argument, which is a prestige level.
        double curResource = GameManager.Instance.VisualCurrency;

        rewardsText.text = LargeNumberDisplayer.NumberToString(curResource);
    }

    //IPhone X handle
    private void ChangeTopBarPosition()
    {
        // There are four fixed y offsets: on iPhone X, 90 with removed ads and -150 without;
        // elsewhere, 240 and 0. Only y changes, and x is kept.
        if (Singleton<LoopWrapper>.Instance.IsIPhoneX)
        {
            if (ProfileManager.Instance.userProfile.isRemovedAds)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 90);
            }
            else
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -150);
            }
            
        }
        else
        {
            if (ProfileManager.Instance.userProfile.isRemovedAds)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 240);
            }
            else
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 0);
            }
        }
    }

    private void UpdateCommanderLevel()
    {
        // The stored level is shown plus one, so a stored 0 reads as 1.
        commanderLevelText.text = (ProfileManager.Instance.userProfile.commanderLevel + 1).ToString();
    }

    private void UpdateCommanderXpFill()
    {
        // The fill comes from CommanderLevelManager. The text shows current XP over the next
        // level's requirement, though the text object is hidden in Start.
        commanderXpFill.fillAmount = CommanderLevelManager.Instance.GetXpFillAmount();
        commanderXpText.text = LargeNumberDisplayer.NumberToString(ProfileManager.Instance.userProfile.commanderExp)
            + " / " + LargeNumberDisplayer.NumberToString(CommanderLevelManager.Instance.GetNextLevelXpRequired());
    }

    private void ShowActiveMission()
    {
        if (!MissionManager.Instance.IsFeatureUnlocked)
        {
            return;
        }

        var activeMission = MissionManager.Instance.ActiveMissionID;

        // Missions with progress of 1 or more get no panel.
        if (MissionManager.Instance.ProgressOfActiveMission < 1)
        {
            missionDesc.text = MissionManager.Instance.GetMissionDescription(activeMission);
            missionProgress.fillAmount = MissionManager.Instance.ProgressOfActiveMission;
            missionRewardAmount.text = LargeNumberDisplayer.NumberToString(MissionManager.Instance.RewardAmount);

            StartCoroutine(ShowThenHideMissionPanel(levelUpPopup.IsShowing));
        }
    }

    private IEnumerator ShowThenHideMissionPanel(bool isShowing)
    {
        // If a mission panel is already showing, waits on WAIT_A_SEC before showing; otherwise
        // waits only a single frame.
        if (IsShowingMission)
        {
            yield return DelayUtils.Scaled.WAIT_A_SEC;
        }
        else
        {
            yield return null;
        }

        IsShowingMission = true;

        missionPanel.SetActive(true);
        missionAnimator.SetTrigger("Show");
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);

        // The panel stays up for WAIT_TWO_SEC, then IsShowingMission is cleared so a following
        // popup no longer waits.
        yield return DelayUtils.Scaled.WAIT_TWO_SEC;

        missionAnimator.SetTrigger("Hide");
        IsShowingMission = false;
    }

    private IEnumerator ShowThenHideLevelUpPanel(bool isShowing)
    {
        if (IsShowingMission)
        {
            yield return DelayUtils.Scaled.WAIT_A_SEC;
        }
        else
        {
            yield return null;
        }

        // Shown after the same wait rule as the mission panel, then hidden after WAIT_TWO_SEC.
        levelUpPopup.ShowPopup();

        yield return DelayUtils.Scaled.WAIT_TWO_SEC;

        levelUpPopup.HidePopup();
    }
}
