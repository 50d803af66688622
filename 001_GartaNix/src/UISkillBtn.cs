/*
 * Skill button that tells a tap from a half-second hold. A tap activates the tower's current
 * skill, or closes the selection panel if it is open. A hold opens the panel. Pointer down starts
 * the timer, Update fires the hold after 0.5 s, and pointer up fires the tap only if released
 * sooner. Nothing responds while IsHiding is set or before the tower has any level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISkillBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] private GameObject panelSkillSelection;
    [SerializeField] private Tower tower;
    [SerializeField] private TowerSkillController skillController;
    [SerializeField] private GameObject tutoStep3;
    [SerializeField] private GameObject tutoStep4;
    [SerializeField] private UISkillNotification skillNotification;

    float timer;
    bool isPressed;
    bool isShowingPanel;
    public bool IsHiding;
    public bool Interactable;

    void OnEnable () {
        GameEvents.ON_ANY_SKILL_PANEL_OPEN += CloseSelectionPanel;
    }

    void OnDisable () {
        GameEvents.ON_ANY_SKILL_PANEL_OPEN -= CloseSelectionPanel;
    }

    void Update () {
        if (!isPressed) {
            return;
        }

        this.timer += Time.deltaTime;
        // Calls OnBtnLongClicked each frame past 0.5 s until ShowSelectionPanel sets
        // isShowingPanel, which stops it repeating.
        if (this.timer >= .5f) {
            if (IsHiding) {
                return;
            }
            if (!isShowingPanel) {
                this.OnBtnLongClicked ();
            }
        }
    }

    public void OnPointerDown (PointerEventData pointerEventData) {
        if (IsHiding) {
            return;
        }

        // not available until tower upgrades
        if (tower.TotalLevel <= 0) {
            return;
        }

        isPressed = true;
        timer = 0;
    }

    public void OnPointerUp (PointerEventData pointerEventData) {
        if (IsHiding) {
            return;
        }

        // not available until tower upgrades
        if (tower.TotalLevel <= 0) {
            return;
        }

        isPressed = false;
        // A release at 0.3 s counts as a tap; a release after 0.5 s does nothing here, because
        // Update already handled the hold.
        if (timer < 0.5) {
            this.OnBtnShortClicked();
        }
    }

    public void OnBtnShortClicked () {
        if (isShowingPanel) {
            CloseSelectionPanel ();
            SoundMgr.Instance.PlaySFX (SoundDefine.ID.UI_SKILL_PANEL_CLOSE);
        } else {
            // With the panel closed, a tap activates the skill only while Interactable is set;
            // this class never sets it.
            if (Interactable) {
                ActivateSkill ();
            }

        }

    }

    public void OnBtnLongClicked () {
        if (isShowingPanel) {
            CloseSelectionPanel ();
            SoundMgr.Instance.PlaySFX (SoundDefine.ID.UI_SKILL_PANEL_CLOSE);
        } else {
            ShowSelectionPanel ();
            SoundMgr.Instance.PlaySFX (SoundDefine.ID.UI_SKILL_PANEL_OPEN);
        }
    }

    public void ActivateSkill () {
        skillController.ActivateSkill ();

        if (tutoStep3.activeSelf) {
            tutoStep3.SetActive (false);

            // Hiding the step-3 hint here is what marks it done, so the completion event is raised
            // at most once each time the hint is shown.
            TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise (TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_COMPLETED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_USE_FIRST_SKILL);
        }
    }

    public void ShowSelectionPanel () {
        // Raising the shared event first makes every enabled skill button close its panel, this
        // one included, before this panel opens.
        GameEvents.ON_ANY_SKILL_PANEL_OPEN.Raise ();
        panelSkillSelection.SetActive (true);
        isShowingPanel = true;
        skillNotification.TurnOff ();

        if (tutoStep4.activeSelf) {
            tutoStep4.SetActive (false);

            TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise (TrackingEvents.TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_COMPLETED, TrackingEvents.TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_OPEN_SKILL_PANEL);
        }
    }

    public void CloseSelectionPanel () {
        panelSkillSelection.SetActive (false);
        isShowingPanel = false;
    }

}
