/*
 * Tracks the prestige level and derives wave thresholds and a difficulty factor from it. It also
 * carries out a prestige by resetting the profile while keeping selected fields. The level is read
 * from the profile in Start, and every change to it saves the profile.
 */
using UnityEngine;

using GartaNix;

public class PrestigeManager : MonoBehaviour 
{
	#region Constant
	#endregion

	#region Variable
	public static PrestigeManager Instance;

	[SerializeField] private PrestigeConfig prestigeConfig;
	private long currentPrestigeLevel;
	#endregion

	#region Properties
	public long CurrentPrestigeLevel
	{
		get { return currentPrestigeLevel; }
		set 
		{ 
			// Negative values clamp to 0, and each assignment saves the profile, including the
			// increment in OnConfirmPrestige.
			currentPrestigeLevel = value; 
			if (currentPrestigeLevel < 0) currentPrestigeLevel = 0;
			ProfileManager.Instance.Save();
		}
	}

	public long LastRequiredWave { get { return prestigeConfig.GetPrestigeThreshold(CurrentPrestigeLevel); } }
	/// <summary>
	/// Threshold for the next level; LastRequiredWave gives the current one.
	/// </summary>
	public long RequiredWave { get { return prestigeConfig.GetPrestigeThreshold(CurrentPrestigeLevel + 1); } }
	public long BonusFactor { get { return prestigeConfig.GetPrestigeBonusFactor(CurrentPrestigeLevel);; } }
	public long NextBonusFactor { get { return prestigeConfig.GetPrestigeBonusFactor(CurrentPrestigeLevel + 1);; } }

	public float DifficultyFactor
	{
		get
		{
			if (SpawnManager.Instance.CurrentWave <= RequiredWave)
			{
				return 1f;
			}
			else
			{
				// Grows linearly past the threshold: required wave 100, current wave 120 and a
				// factor of 0.05 give 1 + 20 * 0.05 = 2.
				return 1 + (SpawnManager.Instance.CurrentWave - RequiredWave) * prestigeConfig.GateDifficultyFactor;
			}
		}
	}
	#endregion

	#region Unity Events
	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		CurrentPrestigeLevel = ProfileManager.Instance.userProfile.PrestigeLvl;
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
	#endregion

	public void OnConfirmPrestige()
	{
		CurrentPrestigeLevel++;

		// These values are copied before ResetProfileForPrestige and written back after it, so
		// they keep their values across the reset.
		long prestigeLevel = CurrentPrestigeLevel;
		ProfileManager.TutoProfile tutos = ProfileManager.Instance.userProfile.Tutos;
		ProfileManager.StatProfile stats = ProfileManager.Instance.userProfile.Stats;
		bool isRemoveAds = ProfileManager.Instance.userProfile.isRemovedAds;
		double commanderExp = ProfileManager.Instance.userProfile.commanderExp;
		int commanderLevel = ProfileManager.Instance.userProfile.commanderLevel;

		GameManager.Instance.VisualCurrency = 0;
		GameManager.Instance.RealCurrency = 0;
		GameManager.Instance.IsInBoostAdEffect = false;

		SpawnManager.Instance.CurrentWave = 0;

		ProfileManager.Instance.ResetProfileForPrestige();

		ProfileManager.Instance.userProfile.PrestigeLvl = prestigeLevel;
		ProfileManager.Instance.userProfile.Tutos = tutos;
		ProfileManager.Instance.userProfile.Stats = stats;
		ProfileManager.Instance.userProfile.isRemovedAds = isRemoveAds;
		ProfileManager.Instance.userProfile.commanderExp = commanderExp;
		ProfileManager.Instance.userProfile.commanderLevel = commanderLevel;
		ProfileManager.Instance.Save();

		// Re-reads the level from the saved profile so the field and the profile agree.
		CurrentPrestigeLevel = ProfileManager.Instance.userProfile.PrestigeLvl;


		// MissionManager counts this event toward the UsePrestige mission.
		GameEvents.ON_PRESTIGE_RESET.Raise(ProfileManager.Instance.userProfile.PrestigeLvl);
	}
	#region Utilities
	#endregion
}
