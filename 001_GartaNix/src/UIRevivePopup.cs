/*
 * Offers a revive when a wave is failed. The UI_SHOW_REVIVE_POPUP event opens it with a completion
 * percentage, and a countdown run each frame fails the wave when it reaches zero. Players with ads
 * get an ad-revive button that hands off to the ads manager. Removed-ads players instead pay a
 * coin cost worked out from the current wave. Losing app focus pauses the countdown and hides the
 * ad button and slider, and regaining focus brings them back after half a second.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIRevivePopup : MonoBehaviour
{
    [SerializeField] private GeneralConfig generalConfig;
    [SerializeField] private WaveConfig waveConfig;
    [SerializeField] private TowerConfig towerConfig;
    [SerializeField] private GameObject panelConfirm;
    [SerializeField] private Image imgPercentCircle;
    [SerializeField] private Button btnReviveNormal;
    [SerializeField] private Button btnReviveRemovedAds;
    [SerializeField] private TextMeshProUGUI txtCost;
    [SerializeField] private TextMeshProUGUI txtCurrentPercent;
    [SerializeField] private Slider sliderTimer;
    /// <summary>
    /// Coin price of the paid revive. It is set only in Show for removed-ads players, then read by
    /// Update and by the paid button's handler.
    /// </summary>
    double cost;

    float timer;
    bool canTimerRun;
    private bool isShowing;

    void OnEnable()
    {
        UIEvent.UI_SHOW_REVIVE_POPUP += Show;
    }

    void OnDisable()
    {
        UIEvent.UI_SHOW_REVIVE_POPUP -= Show;
    }

    void Update()
    {
        RunTimer();

        // Keeps the paid button disabled while currency is below the cost, and re-enables it as
        // soon as the player can afford it.
        if (ProfileManager.Instance.userProfile.isRemovedAds)
        {
            if (cost > GameManager.Instance.VisualCurrency)
            {
                btnReviveRemovedAds.interactable = false;
            }
            else
            {
                btnReviveRemovedAds.interactable = true;
            }
        }
    }

    void RunTimer()
    {
        if (!isShowing)
        {
            return;
        }

        if (!canTimerRun)
        {
            return;
        }

        timer -= Time.deltaTime;

        sliderTimer.minValue = 0;
        sliderTimer.maxValue = 1;
        // Normalizes the time left: with a popup time of 10 s and 4 s remaining, the slider reads
        // 0.4.
        sliderTimer.value = timer / generalConfig.RevivePopupTime;

        if (timer <= 0)
        {
            CloseWithoutAd();
        }
    }

    public void Show(int currentPercent)
    {
        if (!ProfileManager.Instance.userProfile.isRemovedAds)
        {
            bool isReviveAdsAvailable = GartaNix.PointcutTrigger.IsIVAvailable(GartaNix.AdsLocation.ENTER_SECTION_REVIVE);
            GartaNix.Utility.Log("[UIRevivePopup] isReviveAdsAvailable:" + isReviveAdsAvailable);

            // With no ad ready, the popup never appears and the wave fails at once.
            if (!isReviveAdsAvailable)
            {
                SpawnManager.Instance.OnWaveFail();
                return;
            }

            btnReviveNormal.gameObject.SetActive(true);
            btnReviveRemovedAds.gameObject.SetActive(false);
        }
        else
        {
            double minDmg = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave);
            double waveTotalHit = waveConfig.GetWaveTotalHit(SpawnManager.Instance.CurrentWave);
            // Example: min damage 50, total hit 20, rate 0.1 and bonus factor 2 give 50 × 20 × 0.1
            // × 2 = 200 coins.
            this.cost = minDmg * waveTotalHit * generalConfig.IapReviveCostRate * PrestigeManager.Instance.BonusFactor;

            // Floors the price at one coin so that a tiny or zero product still costs something.
            if (cost < 1)
            {
                cost = 1;
            }

            txtCost.text = LargeNumberDisplayer.NumberToString(cost);

            btnReviveNormal.gameObject.SetActive(false);
            btnReviveRemovedAds.gameObject.SetActive(true);
        }

        txtCurrentPercent.text = currentPercent.ToString() + "%";

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);

        panelConfirm.SetActive(true);

        // Resetting the timer and setting both flags arms RunTimer, which does nothing until
        // isShowing and canTimerRun are both true.
        timer = generalConfig.RevivePopupTime;
        imgPercentCircle.fillAmount = currentPercent / 100f;
        sliderTimer.value = 1f;
        isShowing = true;
        canTimerRun = true;
    }

    public void CloseWithoutAd()
    {
        SpawnManager.Instance.OnWaveFail();
        HidePopup();
    }

    public void OnReviveBtnClicked()
    {
        HidePopup();
        TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Raise(0, TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_REVIVE, TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_AD_REWARD);
        ActionPhaseAdsManager.Instance.OnConfirmWatchReviveAds();
    }

    public void OnReviveRemovedAdsBtnClicked()
    {
        // Passes the cost as a negative reward to deduct it, and only then revives the wave.
        GameManager.Instance.UpdateWithReward(-cost, true);
        SpawnManager.Instance.OnWaveRevive();
        HidePopup();
        TrackingGameEvents.ON_CURRENCY_SPENT.Raise(TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_REVIVE, cost, 0);
    }

    void HidePopup()
    {
        panelConfirm.SetActive(false);
        isShowing = false;
    }

    void OnApplicationFocus(bool focus)
    {
        // Clearing canTimerRun freezes the countdown, so time spent outside the app does not
        // expire the offer.
        if (!focus)
        {
            btnReviveNormal.gameObject.SetActive(false);
            sliderTimer.gameObject.SetActive(false);
            canTimerRun = false;
        }
        else
        {
            // Unity's Invoke calls the method by name after 0.5 s; it runs on every focus regain,
            // whether or not the popup is showing.
            Invoke("RunTimerAndShowButton", 0.5f);
        }
    }
    void RunTimerAndShowButton()
    {
        // Only players with ads get the ad button back; the others keep the coin button alone.
        btnReviveNormal.gameObject.SetActive(!ProfileManager.Instance.userProfile.isRemovedAds);
        sliderTimer.gameObject.SetActive(true);
        canTimerRun = true;
    }
}
