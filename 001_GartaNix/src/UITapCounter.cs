/*
 * Tap meter that mirrors the tap-counter event. The slider shows the given fraction from 0 to 1,
 * and the animator gets the Full trigger when the meter is full and Idle otherwise. Enabling it
 * resets the bar to empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITapCounter : MonoBehaviour {
    [SerializeField] private Slider slider;
    [SerializeField] private Animator animator;
    [SerializeField] private TapConfig tapConfig;

    private const string STRING_FULL = "Full";
    private const string STRING_IDLE = "Idle";

    void OnEnable () {
        GameEvents.ON_TAP_COUNTER_CHANGE += UpdateTapBar;
        slider.maxValue = 1;
        slider.minValue = 0;
        slider.value = 0;
    }

    void OnDisable () {
        GameEvents.ON_TAP_COUNTER_CHANGE -= UpdateTapBar;
    }

    private void UpdateTapBar (float percent, bool isFull) {
        this.slider.value = percent;
        if (isFull) {
            this.animator.SetTrigger (STRING_FULL);
        } else {
            this.animator.SetTrigger (STRING_IDLE);
        }
    }
}
