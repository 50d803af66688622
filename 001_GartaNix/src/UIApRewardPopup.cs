using System.Collections;
using GartaNix;

/// <summary>
/// Popup for the action-phase gift; a reward that did not already come from an ad can be doubled
/// once through an ad.
/// </summary>
public class UIApRewardPopup : UIDoubleRewardPopup
{
    protected override AdsLocation DoubleRewardLocation => AdsLocation.ENTER_SECTION_DOUBLE_REWARD_ACTION_PHASE;

    protected override IEnumerator CheckDoubleRewardIV() => ActionPhaseAdsManager.Instance.CheckDoubleApIV();

    public void Open(double reward, bool isAfterAds)
    {
        Utility.Log("[UIApRewardPopup] Open() reward:" + reward + " isAfterAds:" + isAfterAds);
        Show(reward, isAfterAds);
    }
}
