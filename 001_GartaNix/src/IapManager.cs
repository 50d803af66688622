/*
 * Finds the no-ads item among the purchasable items fetched from LoopWrapper, shows the no-ads
 * button when that item is offered, and starts purchases by entry id or for the no-ads item. Start
 * registers the completion callback, and Update keeps polling until the configuration is refreshed
 * and the items arrive, caching them in iapItems. Each purchase or restore shows a loading overlay
 * and schedules HideLoading as a timeout. The callback parses the returned item JSON and, on the
 * no-ads flag, updates the profile, hides the button and raises the activation event.
 */
using GartaNix;
using GartaNix.SimpleJSON;
using System;
using UnityEngine;

public class IapManager : MonoBehaviour
{
    public static IapManager Instance;

    /// <summary>
    /// Null until Update fetches it; while null, both Buy methods return false without doing
    /// anything.
    /// </summary>
    LoopWrapper.Item[] iapItems;

    //Refresh Timer config
    double refreshTime;

    //Item name config
    string noAdsItemName = "nc_item";

    #region option MonoBehaviour

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        LoopWrapper.Instance.RegisterIAPTransactionCompletedCallback(IAPTransactionCompletedCallback);
    }

    // Update is called once per frame
    void Update()
    {
        // Starts at 0, so items are fetched on the first frame after the config is refreshed.
        refreshTime -= Time.deltaTime;

        //Setup items
        if (
            LoopWrapper.Instance.IsConfigRefreshed()
            && iapItems == null
            && refreshTime < 0)
        {

            iapItems = LoopWrapper.Instance.GetItems();
            // A null result schedules another try 10 seconds later; a non-null array stays cached,
            // which stops further fetches.
            if (iapItems != null)
            {
                foreach (LoopWrapper.Item item in iapItems)
                {
                    // Raised once for each matching entry, and skipped if the profile has already
                    // removed ads.
                    if (item != null && string.Compare(item.item, noAdsItemName) == 0 && !ProfileManager.Instance.userProfile.isRemovedAds)
                    {
                        ActionExt.Raise(UIEvent.UI_SET_BTN_NO_ADS_ACTIVE, true);
                    }
                }

                //20 MINS
                refreshTime = 20 * 60;
            }
            else
                //10 seconds
                refreshTime = 10;
        }
    }

    #endregion

    #region public method
    /// <summary>
    /// Returns true once the purchase has been started, not when it completes; the first item whose
    /// entry_id matches is used.
    /// </summary>
    public bool BuyPack(string entryId)
    {
        if (iapItems != null)
        {
            foreach (LoopWrapper.Item item in iapItems)
            {
                if (item != null && string.Compare(item.entry_id, entryId) == 0)
                {
                    ActionExt.Raise(UIEvent.UI_SHOW_LOADING, true);
                    // The overlay hides itself after 10 seconds if no callback hides it sooner;
                    // Invoke finds HideLoading by name, so renaming that method breaks this.
                    Invoke("HideLoading", 10);

                    LoopWrapper.Instance.BuyItem(item.entry_id);
                    return true;
                }
            }
        }

        return false;
    }

    public bool BuyNoAdsPack()
    {
        if (iapItems != null)
        {
            foreach (LoopWrapper.Item item in iapItems)
            {
                if (item != null && string.Compare(item.item, noAdsItemName) == 0)
                {
                    ActionExt.Raise(UIEvent.UI_SHOW_LOADING, true);
                    Invoke("HideLoading", 10);

                    LoopWrapper.Instance.BuyItem(item.entry_id);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only a result of 0 or -201 with non-empty item JSON is parsed. If the JSON has no "1" under
    /// the no-ads key, the method returns without hiding the overlay, and the Invoke timeout clears
    /// it later.
    /// </summary>
    private void IAPTransactionCompletedCallback(string item, int result, string resultMessage)
    {
        if (result == 0 || result == -201)
        {
            if (!string.IsNullOrEmpty(item))
            {
                JSONNode node = JSON.Parse(item);
                if (node.ContainsKey(noAdsItemName) && node[noAdsItemName].Value == "1")
                {
                    ProfileManager.Instance.userProfile.isRemovedAds = true;
                    ActionExt.Raise(UIEvent.UI_SET_BTN_NO_ADS_ACTIVE, false);
                    ActionExt.Raise(GameEvents.ON_REMOVE_ADS_ACTIVATED);

                    HideLoading();

                    string result_content = Localization.Instance.GetString("UI_POPUP_TRANSACTION_SUCCESSFUL");
                    ActionExt.Raise<string, Action>(UIEvent.UI_SHOW_OK_POPUP, result_content, null);
                }
                return;
            }
        }
        // Any other result, or empty item text, hides the overlay at once.
        HideLoading();
    }

    public void RestoreTransaction()
    {
        ActionExt.Raise(UIEvent.UI_SHOW_LOADING, true);
        // Restore uses a shorter 5-second timeout for the overlay.
        Invoke("HideLoading", 5);
        LoopWrapper.Instance.RestorePurchases();
    }

    private void HideLoading()
    {
        ActionExt.Raise(UIEvent.UI_SHOW_LOADING, false);
    }
    #endregion
}
