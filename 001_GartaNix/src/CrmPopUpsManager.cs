/*
 * Ties wave progress to a popup service reached through the LoopWrapper singleton. Start registers
 * a reply callback, fits a popup rectangle of fixed aspect inside the screen and subscribes to
 * wave completion, and OnDestroy drops that subscription. After each completed wave, the
 * remove-ads popup location is triggered if the profile still shows ads and the wave count matches
 * the schedule. A reply with text after its last colon is passed to IapManager as a pack to buy.
 */
using UnityEngine;
using GartaNix;
using System;

public class CrmPopUpsManager : MonoBehaviour
{
    public static CrmPopUpsManager Instance = null;

    public enum CrmPopUpsLocation
    {
        ENTER_SECTION_REMOVE_ADS_POPUPS
    }
    
    private float popupRatio = 1.5f;

    public int waveToTriggerRemoveAds = 10;
    public int wavesToTriggerAgain = 10;
    
    private string GetLocationString(CrmPopUpsLocation location)
    {
        return location.ToString().ToLower();
    }

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Singleton<LoopWrapper>.Instance.RegisterPopUpRedirectCallback(PopUpsRedirectCallback);
        InitPopUpPosition();

        GameEvents.ON_WAVE_COMPLETE += TriggerRemoveAdsPopUps;
    }

    private void OnDestroy()
    {
        GameEvents.ON_WAVE_COMPLETE -= TriggerRemoveAdsPopUps;
    }

    void InitPopUpPosition()
    {
        // popupRatio is height over width. Example on a 1080x1920 portrait screen: screenRatio
        // 1.778 is above 1.5, so the else branch runs with ratio 0.844, giving left 0.078 and
        // right 0.922 while top and bottom stay 0 and 1.
        float screenRatio = (float)Screen.height / (float)Screen.width;
        float ratio = popupRatio / screenRatio;
        float top = 0f;
        float bottom = 1f;
        float left = 0f;
        float right = 1f;
        if (popupRatio > screenRatio)
        {
            top = 0.5f - 0.5f / ratio;
            bottom = 0.5f + 0.5f / ratio;
        }
        else
        {
            left = 0.5f - 0.5f * ratio;
            right = 0.5f + 0.5f * ratio;
        }

        Singleton<LoopWrapper>.Instance.InitPopUp(top, bottom, left, right);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TriggerRemoveAdsPopUps()
    {
        // With the defaults (10, 10), the popup fires at wave 12 and then at 22, 32 and so on,
        // whenever (wave - 10) % 10 is 2. The wavesToTriggerAgain > 0 check keeps the modulo from
        // dividing by zero, leaving wave 12 as the only trigger.
        if (!ProfileManager.Instance.userProfile.isRemovedAds &&
           (ProfileManager.Instance.userProfile.CurrentWave == (waveToTriggerRemoveAds + 2) ||
            ((wavesToTriggerAgain > 0) && ((ProfileManager.Instance.userProfile.CurrentWave - waveToTriggerRemoveAds) % wavesToTriggerAgain == 2))))
        {
            Singleton<LoopWrapper>.Instance.TriggerPointcut(GetLocationString(CrmPopUpsLocation.ENTER_SECTION_REMOVE_ADS_POPUPS));
        }
    }

    private void PopUpsRedirectCallback(string resultMessage)
    {
        // The bare reply "exit:" means the popup closed without a choice, so nothing is bought.
        if (string.Compare(resultMessage, "exit:") == 0)
        {
            return;
        }
        // The pack id is the text after the last colon, e.g. "buy:pack_a" gives "pack_a". A reply
        // with no colon, or one ending in a colon, buys nothing.
        int index = resultMessage.LastIndexOf(':');
        if (index >= 0 && index < (resultMessage.Length - 1))
        {
            IapManager.Instance.BuyPack(resultMessage.Substring(index + 1));
        }
    }
}
