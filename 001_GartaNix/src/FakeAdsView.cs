/*
 * Fakes an interstitial ad when GameManager.UseFakeAds is set. On ON_CONFIRM_SHOW_IV it shows
 * loading, pauses the game, waits one real second and then shows _display. OnCloseAds hides it and
 * raises ON_IV_FINISHED for the stored location with success true.
 */
using GartaNix;
using System.Collections;
using UnityEngine;

public class FakeAdsView : MonoBehaviour
{
    [SerializeField] private GameObject _display;
    private AdsLocation _adsLocation;

    void Awake()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }

    private void OnEnable()
    {
        GameEvents.ON_CONFIRM_SHOW_IV += OnShowIV;
    }

    private void OnDisable()
    {
        GameEvents.ON_CONFIRM_SHOW_IV -= OnShowIV;
    }

    private void OnShowIV(AdsLocation adsLocation)
    {
        if (GameManager.Instance.UseFakeAds)
        {
            var isLoading = true;
            UIEvent.UI_SHOW_LOADING.Raise(isLoading);
            GameEvents.ON_GAME_PAUSED.Raise();
            // Kept for OnCloseAds; a second request before closing overwrites it.
            _adsLocation = adsLocation;
            StartCoroutine(ShowAdsWithDelay());
        }
    }

    private IEnumerator ShowAdsWithDelay()
    {
        // A real-time wait, so it elapses even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(1f);

        UIEvent.UI_SHOW_LOADING.Raise(false);

        _display.SetActive(true);
    }

    public void OnCloseAds()
    {
        _display.SetActive(false);
        GameEvents.ON_IV_FINISHED.Invoke(_adsLocation, true);
    }
}
