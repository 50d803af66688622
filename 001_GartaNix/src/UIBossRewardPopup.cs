using System.Collections;
using GartaNix;

/// <summary>
/// Popup for the reward of a killed boss, doubled once through its ad.
/// </summary>
public class UIBossRewardPopup : UIDoubleRewardPopup
{
    protected override AdsLocation DoubleRewardLocation => AdsLocation.ENTER_SECTION_DOUBLE_BOSS_REWARD;

    protected override IEnumerator CheckDoubleRewardIV() => ActionPhaseAdsManager.Instance.CheckDoubleBossIV();

    public void Open(double reward)
    {
        Utility.Log("[UIBossRewardPopup] Open() reward:" + reward);
        Show(reward, false);
    }
}
