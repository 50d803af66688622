/*
 * Turns a pointer press on an upgrade button into one upgrade on a tap and into repeated upgrades
 * while held. Each upgrade goes to the panel and the VFX for damage or speed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UITowerUpgradeBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public enum UpgradeType
    {
        DAMAGE,
        SPEED,
    }

    [SerializeField]
    private UpgradeType type;
    [SerializeField]
    private float maxHoldTime = 0.4f;

    #region private fields
    private UnityEngine.UI.Button btn;
    private float timer;
    private bool isPressed;
    private bool hasRepeated;

    [SerializeField]
    private UIUpgradePanel upgradePanel;
    [SerializeField]
    private TowerVFX towerVFX;
    #endregion

    void Awake()
    {
        btn = GetComponent<UnityEngine.UI.Button>();
    }

    /// <summary>
    /// While held, fires once per maxHoldTime and restarts the timer: holding for 1.0 s with a
    /// maxHoldTime of 0.4 fires at 0.4 and 0.8 and nothing on release. A non-interactable button
    /// freezes the timer.
    /// </summary>
    void Update()
    {
        if (!btn.interactable)
            return;
        if (!isPressed)
            return;
        timer += Time.deltaTime;

        if (timer >= maxHoldTime)
        {
            OnBtnShortClicked();
            timer = 0;
            hasRepeated = true;
            return;
        }
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        isPressed = true;
        timer = 0;
        hasRepeated = false;
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        isPressed = false;
        // Only a press that has not fired in Update yet fires on release.
        if (!hasRepeated && timer < maxHoldTime)
        {
            OnBtnShortClicked();
        }
    }

    /// <summary>
    /// Also checks interactable itself, since OnPointerUp calls it without that check; any type
    /// other than DAMAGE counts as speed.
    /// </summary>
    public void OnBtnShortClicked()
    {
        if (!btn.interactable)
            return;
        if (type == UpgradeType.DAMAGE)
        {
            upgradePanel.OnBtnDamageClicked();
            towerVFX.PlayUpgradeDamageVFX();
        }
        else
        {
            upgradePanel.OnBtnSpeedClicked();
            towerVFX.PlayUpgradeSpeedVFX();
        }
    }
}
