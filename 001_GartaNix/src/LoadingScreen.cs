/*
 * Shows or hides _display on UI_SHOW_LOADING while this component is enabled, and spins
 * _loadingIcon around Vector3.back while the display is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] private GameObject _display;
    [SerializeField] private Transform _loadingIcon;
    [SerializeField] private float _rotateSpeed;

    void Update()
    {
        if(_display.activeInHierarchy)
        {
            // _rotateSpeed is in degrees per second of unscaled time, so the icon keeps turning
            // when Time.timeScale is zero.
            _loadingIcon.Rotate(Vector3.back, Time.unscaledDeltaTime * _rotateSpeed);
        }
    }

    private void OnEnable()
    {
        UIEvent.UI_SHOW_LOADING += OnShow;
    }

    private void OnDisable()
    {
        UIEvent.UI_SHOW_LOADING -= OnShow;
    }

    private void OnShow(bool shouldShow)
    {
        _display.SetActive(shouldShow);
    }
}
