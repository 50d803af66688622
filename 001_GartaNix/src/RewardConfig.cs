using UnityEngine;

/// <summary>
/// Idle earnings, boosters and the timing of the action-phase ad rewards; times are in seconds.
/// </summary>
public class RewardConfig : ScriptableObject
{
    public float MinIdleTime;
    public float MaxIdleTime;
    public float IdleDurationReduceFactor;
    public float timeToSkipWave;
    public int offsetWavesIdleProgress;
    public float IapDoubleIdleCooldownDuration;

    public float BoosterDuration;
    public int BoosterMultiplier;
    public float BoosterCooldownRemovedAds;

    public float DefaultMinDelay;
    public float DefaultMaxDelay;
    public float MinDelayIfRefuse;
    public float MaxDelayIfAccept;
    public float AdsRewardMultiplier;
    public float DirectRewardMultiplier;
    public float AdsThresholdDefault;
    public float AdsThresholdIfAccepted;
    public float AdsThresholdIfRefused;
    public int MaxAdsSkipCounter;
    public int DefaultNIVAdsDelay;
}
