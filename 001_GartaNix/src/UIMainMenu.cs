/*
 * Runs the slide-out main menu: it keeps the commander level text and XP bar current, shows the
 * more-games button, and opens and closes the menu panel. The two commander handlers are attached
 * in Awake and removed in OnDestroy. The more-games button is set once at Start and again on every
 * status callback from LoopWrapper. Show turns on Display, swaps the open button for the close
 * button, triggers the "Show" animation and raises MENU_MAIN_SHOW(true). Hide reverses this and
 * switches Display off one second later through Invoke. Show cancels that pending call, so a quick
 * reopen is not blanked.
 */
using GartaNix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenu : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button btnMainMenu;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private UIMoreGameBtn btnMoreGame;

    [SerializeField]
    private UIBoosterAdBtn boosterAdBtn;

    [SerializeField]
    private TextMeshProUGUI commanderLevelText;

    [SerializeField]
    private Image commanderXpFill;

    [SerializeField]
    private GameObject missionInfo;

    [SerializeField]
    private GameObject Display;

    [SerializeField]
    private UILeaderboardBtn btnLeaderboard;

    [SerializeField]
    private RectTransform commanderLevelRect;

    [SerializeField]
    private RectTransform missionInfoRect;

    [SerializeField]
    private RectTransform PrestigeRect;

    [SerializeField]
    private RectTransform MenuRect;

    void Awake()
    {
        // Attached once in Awake and removed only in OnDestroy, so level and XP updates still
        // reach this menu while it is disabled.
        UIEvent.UI_UPDATE_COMMANDER_LEVEL_TEXT += this.UpdateCommanderLevel;
        UIEvent.UI_UPDATE_COMMANDER_XP_FILL += this.UpdateCommanderXpFill;
    }

    // Use this for initialization
    void Start()
    {
        // Applies the current status straight away and then registers for changes, so the button
        // is right before the first callback arrives.
        this.OnMoreFreeGameStatus(Singleton<LoopWrapper>.Instance.IGPStatus);
        Singleton<LoopWrapper>.Instance.RegisterMoreFreeGamesStatusCallback(this.OnMoreFreeGameStatus);

        // On iPhone X, the two top-bar rects and the two button rects each move down 150 units.
        // Start runs only once, so the shift is never applied twice.
        if (Singleton<LoopWrapper>.Instance.IsIPhoneX)
        {
            // topbar
            commanderLevelRect.anchoredPosition = new Vector2(commanderLevelRect.anchoredPosition.x, commanderLevelRect.anchoredPosition.y - 150);
            missionInfoRect.anchoredPosition = new Vector2(missionInfoRect.anchoredPosition.x, missionInfoRect.anchoredPosition.y - 150);

            // button
            PrestigeRect.anchoredPosition = new Vector2(PrestigeRect.anchoredPosition.x, PrestigeRect.anchoredPosition.y - 150);
            MenuRect.anchoredPosition = new Vector2(MenuRect.anchoredPosition.x, MenuRect.anchoredPosition.y - 150);
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
        UIEvent.UI_UPDATE_COMMANDER_LEVEL_TEXT -= this.UpdateCommanderLevel;
        UIEvent.UI_UPDATE_COMMANDER_XP_FILL -= this.UpdateCommanderXpFill;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// NOT_AVAILABLE hides the button. Any other status shows it, and the new-games icon appears
    /// only for AVAILABLE_WITH_NEW_GAMES.
    /// </summary>
    void OnMoreFreeGameStatus(LoopWrapper.MoreFreeGamesStatus status)
    {
        Utility.Log("[UIMainMenu] OnMoreFreeGameStatus() status:" + status);
        if (status == LoopWrapper.MoreFreeGamesStatus.NOT_AVAILABLE)
            btnMoreGame.gameObject.SetActive(false);
        else
        {
            btnMoreGame.gameObject.SetActive(true);
            btnMoreGame.EnableNewGamesStatus(status == LoopWrapper.MoreFreeGamesStatus.AVAILABLE_WITH_NEW_GAMES);
        }
    }

    private void UpdateCommanderLevel()
    {
        // The level is stored from zero and shown from one: a stored level of 0 displays "1".
        commanderLevelText.text = (ProfileManager.Instance.userProfile.commanderLevel + 1).ToString();
    }

    private void UpdateCommanderXpFill()
    {
        commanderXpFill.fillAmount = CommanderLevelManager.Instance.GetXpFillAmount();
    }

    public void Show()
    {
        // Drops a HideDisplay still pending from a Hide less than a second ago. Without this,
        // Display would switch off just after the menu reopened.
        CancelInvoke();
        Display.SetActive(true);
        btnMainMenu.gameObject.SetActive(false);
        animator.SetTrigger("Show");
        btnClose.gameObject.SetActive(true);
        UIEvent.MENU_MAIN_SHOW.Raise(true);
        GameEvents.ON_ANY_SKILL_PANEL_OPEN.Raise();

        // The leaderboard button shows only in the NORMAL COPPA flow, and it is clickable only
        // while online. Both are read again at each Show.
        if (Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.NORMAL)
        {
            btnLeaderboard.gameObject.SetActive(true);
            btnLeaderboard.SetInteractible(Singleton<LoopWrapper>.Instance.IsOnline);
        }
        else
        {
            btnLeaderboard.gameObject.SetActive(false);
        }

        TrackingGameEvents.ON_BUTTON_CLICKED.Raise(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_MAIN_MENU);
    }

    public void Hide()
    {
        btnMainMenu.gameObject.SetActive(true);
        animator.SetTrigger("Hide");
        btnClose.gameObject.SetActive(false);
        UIEvent.MENU_MAIN_SHOW.Raise(false);
        // Waits one second after the "Hide" trigger before turning Display off, which gives the
        // animation time to play on a visible object.
        Invoke("HideDisplay", 1);
    }

    void HideDisplay()
    {
        Display.SetActive(false);
    }
}
