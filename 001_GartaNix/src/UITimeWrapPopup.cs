/*
 * Offers a jump ahead in waves, with a coin reward, after a prestige reset. OfferTimeWrap
 * schedules ShowComfirmation, which computes the target wave and the reward, fills the panel and
 * pauses the game. targetWave and reward are kept in fields so the later confirm handlers use the
 * same values. The confirm handlers either request an ad and apply the jump in OnWatchAdCompleted
 * when the ad succeeds, or apply it directly in OnRemovedAdConfirmation. OnSkip and
 * OnConfirmWatchAd resume the game.
 */
using GartaNix;
using ElraLix.Tweens;
using ElraLix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class UITimeWrapPopup : MonoBehaviour
{
    [SerializeField]
    private PrestigeConfig prestigeConfig;
    [SerializeField]
    private WaveConfig waveConfig;
    [SerializeField]
    private TowerConfig towerConfig;
    [SerializeField]
    private GameObject panelConfirm;
    [SerializeField]
    private TMPro.TextMeshProUGUI txtWaveValue;
    [SerializeField]
    private TMPro.TextMeshProUGUI txtCoinValue;
    [SerializeField]
    private TMPro.TextMeshProUGUI txtWatchAd;
    [SerializeField]
    private Button btnConfirmNormal;
    [SerializeField]
    private Button btnConfirmRemovedAds;

    #region private param
    private int targetWave;
    private double reward;

    #endregion

    void Start()
    {
        GameEvents.ON_IV_FINISHED += OnWatchAdCompleted;
        GameEvents.ON_PRESTIGE_RESET += OfferTimeWrap;
    }

    void OnDestroy()
    {
        GameEvents.ON_IV_FINISHED -= OnWatchAdCompleted;
        GameEvents.ON_PRESTIGE_RESET -= OfferTimeWrap;
    }

    public void OfferTimeWrap(long lvl)
    {
        // Invoke finds the method by its string name, so renaming ShowComfirmation silently stops
        // the popup; the popup appears five seconds after the reset.
        if (!ProfileManager.Instance.userProfile.isRemovedAds)
            Invoke("ShowComfirmation", 5f);
    }

    public void ShowComfirmation()
    {
        panelConfirm.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
        // The cast truncates before one is added: a LastRequiredWave of 100 with a rate of 0.5
        // gives 51.
        targetWave = (int)(PrestigeManager.Instance.LastRequiredWave * prestigeConfig.TimeWrapWaveRate) + 1;
        reward = CalcReward();

        txtWaveValue.text = targetWave.ToString();
        txtCoinValue.text = LargeNumberDisplayer.NumberToString(reward);

        if (ProfileManager.Instance.userProfile.isRemovedAds)
        {
            txtWatchAd.gameObject.SetActive(false);
            btnConfirmNormal.gameObject.SetActive(false);
            btnConfirmRemovedAds.gameObject.SetActive(true);
        }
        else
        {
            txtWatchAd.gameObject.SetActive(false);
            btnConfirmNormal.gameObject.SetActive(true);
            btnConfirmRemovedAds.gameObject.SetActive(false);
        }

        GameEvents.ON_GAME_PAUSED.Raise();
    }

    public void OnConfirmWatchAd()
    {
        GameEvents.ON_GAME_RESUMED.Raise();

        panelConfirm.SetActive(false);
        GameEvents.ON_CONFIRM_SHOW_IV.Invoke(AdsLocation.ENTER_SECTION_TIME_WRAP);

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    private void OnWatchAdCompleted(AdsLocation location, bool result)
    {
        // Other ad locations and failed ads fall through with no change.
        if (location == AdsLocation.ENTER_SECTION_TIME_WRAP && result)
        {
            SpawnManager.Instance.TeleportToWave(targetWave - 1);
            GameManager.Instance.UpdateWithReward(reward, true);
            for (int i = 0; i < 4; ++i)
                CoinVFX.Instance.CreateCoinVfx();

            TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Invoke(0f, TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_TIME_WRAP, TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_AD_REWARD);
        }
    }

    public void OnRemovedAdConfirmation()
    {
        SpawnManager mgr = SpawnManager.Instance;

        mgr.TeleportToWave(targetWave);
        GameManager.Instance.UpdateWithReward(reward, true);
        for (int i = 0; i < 4; ++i)
            CoinVFX.Instance.CreateCoinVfx();

        TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Invoke(0f, TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_TIME_WRAP, TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_FREE_REWARD);
    }

    private double CalcReward()
    {
        // The field is reset here because the loop accumulates into it; ShowComfirmation then
        // overwrites it with the returned value, which includes the bonus.
        reward = 0;
        // Sums per-wave damage times hits from the current wave up to targetWave, not including
        // it; an empty range yields zero before the bonus factor.
        for (long i = SpawnManager.Instance.CurrentWave; i < targetWave; ++i)
        {
            double dmg = towerConfig.GetAttDamageValue(i);
            double speed = towerConfig.GetAttSpeedValue(i);

            // Slow attack speeds are compensated: with a MinAttSpeed of 2 and a speed of 0.5, the
            // damage is multiplied by 4.
            if (speed < towerConfig.MinAttSpeed)
                dmg *= towerConfig.MinAttSpeed / speed;

            reward += dmg * waveConfig.GetWaveTotalHit(i);
        }
        return reward * PrestigeManager.Instance.BonusFactor;
    }

    public void OnSkip()
    {
        GameEvents.ON_GAME_RESUMED.Raise();
        panelConfirm.SetActive(false);
    }
}
