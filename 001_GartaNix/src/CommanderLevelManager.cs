using System;
using GartaNix;
using UnityEngine;

/// <summary>
/// Commander level and XP, kept in the profile (commanderExp is the XP inside the current level;
/// commanderLevel is zero-based). Every completed wave earns its wave number in XP. Each level
/// needs xpGrowth times the XP of the one before and adds critRatePerLevel to the towers' crit
/// rate.
/// </summary>
public class CommanderLevelManager : MonoBehaviour
{
    public static CommanderLevelManager Instance;

    [SerializeField] private double firstLevelXp = 50d;
    [SerializeField] private double xpGrowth = 1.25d;
    [SerializeField] private float baseCritRate = 0.02f;
    [SerializeField] private float critRatePerLevel = 0.005f;
    [SerializeField] private float maxCritRate = 0.25f;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        UIEvent.UI_UPDATE_COMMANDER_LEVEL_TEXT.Raise();
        UIEvent.UI_UPDATE_COMMANDER_XP_FILL.Raise();
    }

    void OnEnable()
    {
        GameEvents.ON_WAVE_COMPLETE += OnWaveComplete;
    }

    void OnDisable()
    {
        GameEvents.ON_WAVE_COMPLETE -= OnWaveComplete;
    }

    /// <summary>
    /// Raised before SpawnManager moves on, so CurrentWave + 1 is the number of the wave just won.
    /// </summary>
    private void OnWaveComplete()
    {
        AddExp(SpawnManager.Instance.CurrentWave + 1);
    }

    private void AddExp(double exp)
    {
        ProfileManager.UserProfile profile = ProfileManager.Instance.userProfile;
        profile.commanderExp += exp;
        GameEvents.ON_EXP_EARNED.Raise(exp);

        // Leftover XP carries into the next level, so one large gain can give several levels.
        bool isLevelUp = false;
        while (profile.commanderExp >= GetNextLevelXpRequired())
        {
            profile.commanderExp -= GetNextLevelXpRequired();
            profile.commanderLevel++;
            isLevelUp = true;
        }

        if (isLevelUp)
        {
            Utility.Log("[CommanderLevelManager] level up:" + profile.commanderLevel);
            GameEvents.ON_COMMANDER_LEVEL_UP.Raise(profile.commanderLevel);
            TrackingGameEvents.ON_COMMANDER_LEVEL_UP.Raise();
            UIEvent.UI_UPDATE_COMMANDER_LEVEL_TEXT.Raise();
            UIEvent.UI_SHOW_COMMANDER_LEVEL_UP_POPUP.Raise();
        }

        UIEvent.UI_UPDATE_COMMANDER_XP_FILL.Raise();
    }

    public double GetNextLevelXpRequired()
    {
        return firstLevelXp * Math.Pow(xpGrowth, ProfileManager.Instance.userProfile.commanderLevel);
    }

    public float GetXpFillAmount()
    {
        return (float)(ProfileManager.Instance.userProfile.commanderExp / GetNextLevelXpRequired());
    }

    public float GetCritRate()
    {
        return GetCritRateAt(ProfileManager.Instance.userProfile.commanderLevel);
    }

    /// <summary>
    /// The rate one level below the current one, shown beside the new rate on level-up.
    /// </summary>
    public float GetOldCritRate()
    {
        return GetCritRateAt(Mathf.Max(0, ProfileManager.Instance.userProfile.commanderLevel - 1));
    }

    private float GetCritRateAt(int level)
    {
        return Mathf.Min(maxCritRate, baseCritRate + level * critRatePerLevel);
    }

    /// <summary>
    /// Adds one whole level's XP: the XP held stays below the next requirement, so exactly one
    /// level is gained.
    /// </summary>
    public void CheatIncreatCommanderLevel()
    {
        AddExp(GetNextLevelXpRequired());
    }
}
