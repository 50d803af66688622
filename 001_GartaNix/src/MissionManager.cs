/*
 * Runs one timed mission at a time. Game events feed counts into MissionItem objects, and Update
 * pays the reward through events once the active one completes. It then waits out a cooldown
 * before a weighted draw picks the next mission. Nothing starts until the wave-or-prestige unlock
 * check passes, which runs Init once: targets for the stored difficulty, fresh items, saved items
 * from a binary file on top, then event handlers. When every eligible mission is done, difficulty
 * rises to at most its last step and all items are rebuilt. Pause and quit save state to
 * PlayerPrefs and the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Save Data
/// - Last active time
/// - Date time format: yyyyMMddHHmmss
/// </summary>
public class MissionManager : MonoBehaviour
{
	#region Constant
	private const string LAST_ACTIVATE_TIME_KEY		= "MissionLastActiveTime";
	private const string ACTIVE_MISSION_ID_KEY		= "MissionActiveMissionID";
	private const string DIFFICULTY_KEY				= "MissionDifficulty";

	/// <summary>
	/// Difficulty indexes the per-difficulty config arrays, so it stays within 0 to 2.
	/// </summary>
	private const int MAX_DIFFICULTY_COUNT			= 3;

	/// <summary>
	/// The activation time is stored as a 14-digit local timestamp and parsed back with the same
	/// pattern in GetLastActiveTime.
	/// </summary>
	private const string DATE_TIME_FORMAT			= "yyyyMMddHHmmss";
	private const string FILE_NAME					= "missions.bin";
	#endregion


	#region Variable
	#region Data
	/// <summary>
	/// Set in Awake; MissionItem reads the active ID through it, so counting needs this assigned.
	/// </summary>
	public static MissionManager Instance;

	[SerializeField] private MissionConfig	 missionConfig;
	[SerializeField] private SkillConfig	 skillConfig;
	[SerializeField] private CarePackageConfig	 carePackageConfig;
	private DateTime	lastActivateTime;
	/// <summary>
	/// Cooldown length in seconds, taken from the configured minutes: 30 minutes gives 1800.
	/// </summary>
	private double		interval;
	/// <summary>
	/// Seconds since the active mission was picked; Update adds frame time and compares it with
	/// interval once the mission is complete.
	/// </summary>
	private double		activatedTimeSpan;

	private MissionID	activeMissionID;				// Current mission
	private bool		isActiveMissionCompleted;		// Is the current mission completed ?

	/// <summary>
	/// One item per MissionID below Count, rebuilt on each reset and overlaid by saved items on
	/// load.
	/// </summary>
	private Dictionary<MissionID, MissionItem> missionItems;
	/// <summary>
	/// Targets for the current difficulty, read from missionConfig and copied into new items.
	/// </summary>
	private Dictionary<MissionID, int> targets;

	private int difficulty;
	#endregion

	#region Save/Load
	private string					filePath;
	/// <summary>
	/// Shared by LoadFromFile and SaveToFile; each call opens and closes it before returning.
	/// </summary>
	private FileStream				fs;
	private BinaryFormatter			formater;
	#endregion

	#region Settings
	/// <summary>
	/// Stays false until Init runs; Update, pause and quit handling do nothing before then.
	/// </summary>
	private bool isFeatureUnlocked;
	/// <summary>
	/// Set by Init so that the first Update of a running mission checks once whether an
	/// upgrade-skill mission can still be finished.
	/// </summary>
	private bool shouldVerifySkillUpgradeMission;
	#endregion

	#endregion

	#region Properties
	public bool IsFeatureUnlocked			{ get { return isFeatureUnlocked; } }
	public MissionID ActiveMissionID		{ get { return activeMissionID; } }
	public bool IsActiveMissionCompleted	{ get { return isActiveMissionCompleted; } }
	/// <summary>
	/// Needs Init to have built the items and an active ID below Count.
	/// </summary>
	public float ProgressOfActiveMission	{ get { return missionItems [activeMissionID].Progress; } }
	/// <summary>
	/// Scales with the highest upgrade cost: a cost of 500 and a multiplier of 2 at the current
	/// difficulty give 1000; without a TowerManager it is 0.
	/// </summary>
	public double RewardAmount				{ get { return TowerManager.Instance == null ? 0d : TowerManager.Instance.HighestUpgradeCost * missionConfig.RewardMultipleValues[difficulty]; } }
	/// <summary>
	/// Cooldown end as wall-clock time, counted from the moment the mission was picked.
	/// </summary>
	public DateTime NextMissionTime			{ get { return lastActivateTime.AddMinutes(missionConfig.MissionIntervalInMinute); } }
	public Dictionary<MissionID, MissionItem> MissionItems { get { return missionItems; } }
	#endregion

	#region Unity Events
	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Called through CheckUnlockedFeature once the unlock condition holds. Targets must exist
	/// before items are built from them, and saved items then replace the fresh ones by ID, so
	/// stored progress survives while IDs missing from the file keep fresh items.
	/// </summary>
	void Init()
	{
		// Load information from disk
		lastActivateTime = GetLastActiveTime();
		interval = missionConfig.MissionIntervalInMinute * 60;
		// Elapsed time carries over a restart: a completed mission picked 40 minutes earlier with
		// a 30-minute cooldown is replaced on the first Update.
		activatedTimeSpan = (DateTime.Now - lastActivateTime).TotalSeconds;
		// Count is the no-mission marker used when nothing is stored.
		activeMissionID = (MissionID)PlayerPrefs.GetInt(ACTIVE_MISSION_ID_KEY, (int) MissionID.Count);

		difficulty = PlayerPrefs.GetInt (DIFFICULTY_KEY, 0);

		filePath = Path.Combine(Application.persistentDataPath, FILE_NAME);
		formater = new BinaryFormatter();
		// Deserialization goes through the binder below, which resolves only the listed mission
		// types.
		formater.Binder = new MissionSaveBinder();

		InitializeTargets (difficulty);
		InitializeMissionItems ();
		LoadFromFile();
		RegisterEvents ();

		// Determine feature states
		isFeatureUnlocked = true;
		
		// Determine ActiveMission & its state
		if (activeMissionID == MissionID.Count)
		{
			// A fresh pick starts its clock at zero.
			activatedTimeSpan = 0d;
			ActivateRandomMission();
		}
		else
		{
			UIEvent.UI_SHOW_MISSION_PANEL.Raise ();
		}

		// Picks up a completion restored from the file, so Update starts in the cooldown branch
		// instead of paying the reward again.
		isActiveMissionCompleted = missionItems[activeMissionID].IsCompleted;
		GameEvents.ON_MISSION_FEATURE_UNLOCKED.Raise ();

		shouldVerifySkillUpgradeMission = true;
	}

	void Update()
	{
		if (!isFeatureUnlocked) return;

		// deltaTime is scaled game time, while the span was seeded from wall-clock time.
		activatedTimeSpan += Time.deltaTime;

		// Completed mission
		if (isActiveMissionCompleted)
		{
			// Count down
			if (activatedTimeSpan > interval)
			{
				// Update current running mission
				isActiveMissionCompleted = false;
				activatedTimeSpan = 0d;

				// Set new mission
				ActivateRandomMission();
			}
		}
		// Running mission
		else
		{
			// If was upgrade skill => may skill stuck at max lvl => verify and fore complete the mission if skill stuck at max level
			if (shouldVerifySkillUpgradeMission)
			{
				if (activeMissionID == MissionID.UpgradeSkill)
				{
					// Example: target 10 and record 4 leave 6; if only 3 upgrades are still
					// possible the mission can never finish, so it is completed at once.
					int remain = missionItems[activeMissionID].Target - missionItems[activeMissionID].Record;
					int totalPossible = SkillLabManager.Instance.GetTotalPossibleUpgrade();
					if (remain > totalPossible)
					{
						missionItems[activeMissionID].ForceComplete();
					}
				}

				// The check runs once per Init, not every frame.
				shouldVerifySkillUpgradeMission = false;
			}


			// Items complete themselves inside Increase or Set; this poll turns that into a
			// one-time reward, guarded by isActiveMissionCompleted.
			if (missionItems[activeMissionID].IsCompleted)
			{
				// Update current running mission
				isActiveMissionCompleted = true;

				TrackingGameEvents.ON_MISSION_COMPLETED.Invoke(activeMissionID.ToString(), difficulty, GetLastActiveTime());				// "Progress_Complete" Event
				TrackingGameEvents.ON_CURRENCY_ITEM_INCOME.Invoke(RewardAmount, TrackingEvents.TRACKING_ITEM_NAME.COIN, TrackingEvents.TRACKING_INCOME_SOURCE.TRACKING_INCOME_SOURCE_CHALLENGE_REWARD);		// "Currency_Wild_Value_ItemCurr_SubCurr" Event

				GameEvents.ON_MISSION_COMPLETED.Raise(difficulty);
				// Runs after the events above and may raise difficulty and rebuild every item;
				// isActiveMissionCompleted stays true, so the cooldown still runs before the next
				// pick.
				OnActiveMissionComplete (RewardAmount, activeMissionID);
			}
		}
	}

	/// <summary>
	/// Unlocked once the wave index plus one reaches the configured level, or after any prestige.
	/// </summary>
	bool IsMissionUnlocked() { return SpawnManager.Instance.CurrentWave + 1 >= missionConfig.UnlockMissionLevel || PrestigeManager.Instance.CurrentPrestigeLevel > 0; }


	void OnEnable()
	{
		// Once Init has run, enabling again only subscribes the handlers OnDisable removed.
		if (isFeatureUnlocked)
		{
			RegisterEvents ();
			return;
		}

		// First enable: Init runs at once if the condition already holds; otherwise each wave
		// start checks again until CheckUnlockedFeature removes itself.
		CheckUnlockedFeature (false);

		// Keep listen to check for unlock if haven't
		if (!isFeatureUnlocked)
		{
			GameEvents.ON_WAVE_START += CheckUnlockedFeature;
		}
	}

	void OnDisable()
	{
		// Removing a handler that is not subscribed has no effect, so this also runs before unlock
		// without error.
		GameEvents.ON_WAVE_START -= CheckUnlockedFeature;
		UnregisterEvents ();
	}

	void OnApplicationPause(bool isPaused)
	{
		if (!isFeatureUnlocked) return;

		if (isPaused)
		{
			PlayerPrefs.SetInt (ACTIVE_MISSION_ID_KEY, (int)activeMissionID);
			PlayerPrefs.SetInt(DIFFICULTY_KEY, difficulty);

			// The activation time is saved, not the current time, so elapsed time can be
			// recomputed from it on resume or restart.
			SaveLastActiveTime(lastActivateTime);
			SaveToFile();
		}
		else
		{
			// Time spent in the background counts towards the cooldown, as it does after a restart.
			activatedTimeSpan = (DateTime.Now - lastActivateTime).TotalSeconds;
			UIEvent.UI_SHOW_MISSION_PANEL.Raise();
		}
	}

	void OnApplicationQuit()
	{
		if (!isFeatureUnlocked) return;

		PlayerPrefs.SetInt (ACTIVE_MISSION_ID_KEY, (int)activeMissionID);
		PlayerPrefs.SetInt(DIFFICULTY_KEY, difficulty);

		SaveLastActiveTime(lastActivateTime);
		SaveToFile();
	}
	#endregion

	/// <summary>
	/// Init runs only once: this handler unsubscribes itself, and OnEnable skips the check once the
	/// feature is unlocked.
	/// </summary>
	void CheckUnlockedFeature(bool isRestart)
	{
		if (IsMissionUnlocked ())
		{
			Init ();
			GameEvents.ON_WAVE_START -= CheckUnlockedFeature;
		}
	}

	#region Cheat Func
	public void CheatCompleteMisison()
	{
		missionItems[activeMissionID].ForceComplete();
	}

	public void CheatSkipCoolDown()
	{
		// Update needs the span to exceed interval, so the next frame's deltaTime ends the
		// cooldown.
		activatedTimeSpan = interval;
	}

	public void CheatIncreaseDifficult()
	{
		// Stops at 2, the last config index; missions are rebuilt with the new targets even when
		// already at the cap.
		if (difficulty < MAX_DIFFICULTY_COUNT - 1) difficulty++;
		ResetAllMissions();
	}

	public void CheatReset()
	{
		// Only stored data is removed; the fields in memory keep their values.
		PlayerPrefs.DeleteKey(LAST_ACTIVATE_TIME_KEY);
		PlayerPrefs.DeleteKey(ACTIVE_MISSION_ID_KEY);
		PlayerPrefs.DeleteKey(DIFFICULTY_KEY);
		File.Delete(Path.Combine(Application.persistentDataPath, FILE_NAME));
	}
	#endregion

	#region Self Func
	/// <summary>
	/// Rebuilds targets from config for the given difficulty; every config array needs an entry at
	/// that index.
	/// </summary>
	private void InitializeTargets(int difficulty)
	{
		if (targets == null)
		{
			targets = new Dictionary<MissionID, int>();
		}
		else
		{
			targets.Clear();
		}

		// LoadTargets uses Add, which throws on a duplicate key, so the dictionary must be empty
		// first.
		LoadTargets (difficulty);
	}

	private void InitializeMissionItems ()
	{
		if (missionItems == null)
		{
			missionItems = new Dictionary<MissionID, MissionItem>();
		}
		else
		{
			missionItems.Clear();
		}

		// Every ID from 0 up to Count needs a target, or the lookup throws; all items start at
		// record 0 and not completed.
		for (int i = 0; i < (int) MissionID.Count; i++)
		{
			MissionItem missionItem = new MissionItem((MissionID) i, 0, targets[(MissionID) i]);
			missionItems.Add((MissionID) i, missionItem);
		}
	}

	#region Serializable
	private DateTime GetLastActiveTime()
	{
		// With no stored value or an unparsable one, the result is now, which makes the elapsed
		// span zero.
		string defaultString = DateTime.Now.ToString(DATE_TIME_FORMAT);
		string lastActiveTimeString = PlayerPrefs.GetString(LAST_ACTIVATE_TIME_KEY, defaultString);
		DateTime dateTime;
		if (!DateTime.TryParseExact(lastActiveTimeString, DATE_TIME_FORMAT, null, System.Globalization.DateTimeStyles.None, out dateTime))
		{
			// Default time
			dateTime = DateTime.Now;
		}

		return dateTime;
	}

	private void SaveLastActiveTime(DateTime time)
	{
		string lastActiveTimeString = time.ToString(DATE_TIME_FORMAT);
		PlayerPrefs.SetString(LAST_ACTIVATE_TIME_KEY, lastActiveTimeString);
	}

	private void LoadFromFile()
	{
		// Without a file, the freshly built items stay.
		if (!File.Exists(filePath)) return;

		fs = new FileStream(filePath, FileMode.Open);
		try
		{
			List<MissionItem> missionItemList = (List<MissionItem>) formater.Deserialize (fs);
			foreach (MissionItem item in missionItemList)
			{
				// Saved items replace fresh ones whole, including their targets, so progress and
				// completion from before a restart are kept.
				if (missionItems.ContainsKey(item.ID))
				{
					missionItems[item.ID] = item;
				}
				else
				{
					missionItems.Add(item.ID, item);
				}
			}
		}
		catch (SerializationException)
		{
			// Rethrown, so a bad file stops Init; the finally block still closes the stream.
			throw;
		}
		finally
		{
			fs.Close();
		}
	}

	private void SaveToFile()
	{
		// Create overwrites any earlier file, so each save holds exactly the current items.
		fs = new FileStream(filePath, FileMode.Create);
		try
		{
			List<MissionItem> missionItems = new List<MissionItem>(this.missionItems.Values);
			formater.Serialize(fs, missionItems);
		}
		catch (SerializationException)
		{
			throw;
		}
		finally
		{
			fs.Close();
		}
	}

	// Only the mission save types may be read back from disk
	private sealed class MissionSaveBinder : SerializationBinder
	{
		private static readonly Type[] allowedTypes = { typeof(List<MissionItem>), typeof(MissionItem), typeof(MissionItem[]), typeof(MissionID) };

		/// <summary>
		/// Matches on the full type name only and ignores the assembly name; any other type throws
		/// and ends the load. A List&lt;MissionItem&gt; is stored with a MissionItem array inside,
		/// which is why the array type is listed too.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in allowedTypes)
			{
				if (type.FullName == typeName)
				{
					return type;
				}
			}

			throw new SerializationException("Unexpected type in mission save: " + typeName);
		}
	}
	#endregion

	/// <summary>
	/// Picks the next active mission and restarts the cooldown clock from now.
	/// </summary>
	private void ActivateRandomMission()
	{
		// First time farm must kill at lest 1 normal enemy
		if (!missionItems[MissionID.KillT1Enemy].IsCompleted && activeMissionID != MissionID.KillT1Enemy)
		{
			activeMissionID = MissionID.KillT1Enemy;
		}
		else
		{
			// Build pool
			Dictionary<MissionID, int> appearanceRates = GetMissionAppearanceRate();
			// Each ID appears as many times as its weight: KillT2Enemy at 1 and UsePrestige at 2
			// give a pool of three, so UsePrestige is drawn two times in three. Weight-0 missions
			// add nothing.
			List<MissionID> pool = new List<MissionID>();
			foreach (MissionID missionID in appearanceRates.Keys)
			{
				int count = appearanceRates[missionID];
				for (int i = 0; i < count; i++)
				{
					pool.Add(missionID);
				}
			}

			// Random
			System.Random random = new System.Random();
			int index = random.Next(pool.Count);
			activeMissionID = pool[index];
		}

		// NextMissionTime and the saved time both derive from this.
		lastActivateTime = DateTime.Now;
		UIEvent.UI_SHOW_MISSION_PANEL.Raise();
	}

	private void OnActiveMissionComplete(double reward, MissionID missionID)
	{
		UIEvent.UI_OPEN_MISSION_REWARD_CONTROLLER.Raise<double, MissionID> (reward, missionID);

		if (IsAllMissionCompleted ())
		{
			// Increase difficult
			difficulty++;
			// Capped at 2, so clearing all missions at the top difficulty repeats it with fresh
			// items.
			if (difficulty >= MAX_DIFFICULTY_COUNT) difficulty = MAX_DIFFICULTY_COUNT - 1;

			// Reset
			ResetAllMissions();
		}
	}

	/// <summary>
	/// Completed missions are left out of the rates, so this fails only on an unfinished mission
	/// with a weight above 0; unfinished missions that are not eligible do not hold back the
	/// difficulty rise.
	/// </summary>
	private bool IsAllMissionCompleted()
	{
		Dictionary<MissionID, int> appearanceRates = GetMissionAppearanceRate();
		foreach (MissionID missionID in appearanceRates.Keys)
		{
			int count = appearanceRates[missionID];
			if (count > 0 && !missionItems[missionID].IsCompleted)
			{
				return false;
			}
		}

		return true;
	}

	private void ResetAllMissions()
	{
		InitializeTargets(difficulty);
		InitializeMissionItems();
	}

	public string GetMissionDescription(MissionID missionID)
	{
		// Returned when the ID has no case below.
		string output = "UNLOCALIZED_TEXT";

		switch (missionID)
		{
			case MissionID.KillT1Enemy:		output = Localization.Instance.GetString("UI_MISSION_KILL_T1_ENEMIES");	break;
			case MissionID.KillT2Enemy:		output = Localization.Instance.GetString("UI_MISSION_KILL_T2_ENEMIES");	break;
			case MissionID.KillT3Enemy:		output = Localization.Instance.GetString("UI_MISSION_KILL_T3_ENEMIES");	break;
			case MissionID.KillT4Enemy:		output = Localization.Instance.GetString("UI_MISSION_KILL_T4_ENEMIES");	break;
			// A target above 1 picks the plural text; a target of 1 or less picks the singular key
			// ending in _1.
			case MissionID.KillBoss:		output = Localization.Instance.GetString(missionItems[missionID].Target > 1 ? "UI_MISSION_KILL_BOSS" : "UI_MISSION_KILL_BOSS_1");		break;

			case MissionID.UseLaserSkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_LASER");	break;
			case MissionID.UseBurstSkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_BURST");	break;
			case MissionID.UseFreezeSkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_FREEZE");	break;
			case MissionID.UseShockWaveSkill: output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_SHOCK_WAVE"); break;
			case MissionID.UseAllySkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_FLEET_SPAWNING");	break;
			case MissionID.UsePushSkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_PUSH");	break;
			case MissionID.UseElectricSkill: output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_ELECTRIC_WAVE");	break;
			case MissionID.UseTimeBubbleSkill: output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_TIME_BUBLE");	break;
			case MissionID.UseTrapSkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_DCA");	break;
			case MissionID.UseDamageFieldSkill: output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_DAMAGE_FIELD");	break;
			case MissionID.UseReloadSkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_RELOAD");	break;
			case MissionID.UseEnhanceSkill:	output = Localization.Instance.GetString("UI_MISSION_USE_SKILL_EFFECT_PLUS");	break;

			case MissionID.UpgradeSkill:	output = Localization.Instance.GetString("UI_MISSION_UPGRADE_SKILL");	break;

			case MissionID.UpgradeTowerDamage: output = Localization.Instance.GetString("UI_MISSION_TOWER_DMG");	break;
			case MissionID.UpgradeTowerSpeed: output = Localization.Instance.GetString("UI_MISSION_TOWER_SPD");	break;

			case MissionID.UseCarePackage:	output = Localization.Instance.GetString("UI_MISSION_USE_CARE_PACKAGE");break;

			case MissionID.UsePrestige:		output = Localization.Instance.GetString(missionItems[missionID].Target > 1 ? "UI_MISSION_USE_PRESTIGE" : "UI_MISSION_USE_PRESTIGE_1");	break;
			case MissionID.WatchAds:		output = Localization.Instance.GetString(missionItems[missionID].Target > 1 ? "UI_MISSION_WATCH_AD" : "UI_MISSION_WATCH_AD_1");			break;
			case MissionID.EarnCoins:		output = Localization.Instance.GetString("UI_MISSION_EARN_COIN");		break;
			case MissionID.EarnExpPoints:	output = Localization.Instance.GetString("UI_MISSION_EARN_XP");			break;

		}

		// The target fills placeholder {0}: a KillT2Enemy target of 25 shows 25 in the text.
		return string.Format(output, missionItems[missionID].Target);
	}

	/// <summary>
	/// Reads one value per mission from each config array at the difficulty index.
	/// </summary>
	private void LoadTargets(int difficulty)
	{
		targets.Add(MissionID.KillT1Enemy,		missionConfig.KillT1Enemy[difficulty]);
		targets.Add(MissionID.KillT2Enemy,		missionConfig.KillT2Enemy[difficulty]);
		targets.Add(MissionID.KillT3Enemy,		missionConfig.KillT3Enemy[difficulty]);
		targets.Add(MissionID.KillT4Enemy,		missionConfig.KillT4Enemy[difficulty]);
		targets.Add(MissionID.KillBoss,			missionConfig.KillBoss[difficulty]);

		targets.Add(MissionID.UseLaserSkill,	missionConfig.UseLaserSkill[difficulty]);
		targets.Add(MissionID.UseBurstSkill,	missionConfig.UseBurstSkill[difficulty]);
		targets.Add(MissionID.UseFreezeSkill,	missionConfig.UseFreezeSkill[difficulty]);
		targets.Add(MissionID.UseShockWaveSkill, missionConfig.UseShockWaveSkill[difficulty]);
		targets.Add(MissionID.UseAllySkill,		missionConfig.UseAllySkill[difficulty]);
		targets.Add(MissionID.UsePushSkill,		missionConfig.UsePushSkill[difficulty]);
		targets.Add(MissionID.UseElectricSkill, missionConfig.UseElectricSkill[difficulty]);
		targets.Add(MissionID.UseTimeBubbleSkill, missionConfig.UseTimeBubbleSkill[difficulty]);
		targets.Add(MissionID.UseTrapSkill,		missionConfig.UseTrapSkill[difficulty]);
		targets.Add(MissionID.UseDamageFieldSkill, missionConfig.UseDamageFieldSkill[difficulty]);
		targets.Add(MissionID.UseReloadSkill,	missionConfig.UseReloadSkill[difficulty]);
		targets.Add(MissionID.UseEnhanceSkill,	missionConfig.UseEnhanceSkill[difficulty]);

		targets.Add(MissionID.UpgradeSkill,		missionConfig.UpgradeSkill[difficulty]);

		targets.Add(MissionID.UpgradeTowerDamage,	missionConfig.UpgradeTowerDamage[difficulty]);
		targets.Add(MissionID.UpgradeTowerSpeed,	missionConfig.UpgradeTowerSpeed[difficulty]);

		targets.Add(MissionID.UseCarePackage,	missionConfig.UseCarePackage[difficulty]);

		targets.Add(MissionID.UsePrestige,		missionConfig.UsePrestige[difficulty]);
		targets.Add(MissionID.WatchAds,			missionConfig.WatchAds[difficulty]);
		targets.Add(MissionID.EarnCoins,		missionConfig.EarnCoins[difficulty]);
		targets.Add(MissionID.EarnExpPoints,	missionConfig.EarnExpPoints[difficulty]);
	}

	#region Observers
	// The handlers RegisterEvents subscribes, kept so that UnregisterEvents can remove them.
	private Action<int> onEnemyKilled;
	private Action<SkillType> onSkillUsed, onSkillLabUpgraded;
	private Action<Tower.Characteristic> onTowerUpgraded;
	private Action<long> onPrestigeReset;
	private Action<GartaNix.AdsLocation, bool> onIVFinished;
	private Action<double> onCurrencyIncrease, onExpEarned;
	private Action<bool, CarePackageType> onCarePackage;

	private void RegisterEvents()
	{
		// Kill enemy
		StatEvents.ON_ENEMY_KILLED += onEnemyKilled = (int tier) =>
		{
			switch (tier)
			{
				case 1: missionItems[MissionID.KillT1Enemy].Increase(1); break;
				case 2: missionItems[MissionID.KillT2Enemy].Increase(1); break;
				case 3: missionItems[MissionID.KillT3Enemy].Increase(1); break;
				case 4: missionItems[MissionID.KillT4Enemy].Increase(1); break;
				default: missionItems[MissionID.KillBoss].Increase(1); break;
			}
		};

		// Skill Used
		TrackingGameEvents.ON_SKILL_USED += onSkillUsed = (SkillType skillType) =>
		{
			// Skill types with no case here are not counted.
			switch (skillType)
			{
				case SkillType.LASER:			missionItems[MissionID.UseLaserSkill].Increase(1); break;
				case SkillType.BURST:			missionItems[MissionID.UseBurstSkill].Increase(1); break;
				case SkillType.FREEZE:			missionItems[MissionID.UseFreezeSkill].Increase(1); break;
				case SkillType.SHOCKWAVE:		missionItems[MissionID.UseShockWaveSkill].Increase(1); break;
				case SkillType.ALLY:			missionItems[MissionID.UseAllySkill].Increase(1); break;
				case SkillType.PUSH:			missionItems[MissionID.UsePushSkill].Increase(1); break;
				case SkillType.ELECTRIC:		missionItems[MissionID.UseElectricSkill].Increase(1); break;
				case SkillType.TIME_BUBBLE:		missionItems[MissionID.UseTimeBubbleSkill].Increase(1); break;
				case SkillType.TRAP:			missionItems[MissionID.UseTrapSkill].Increase(1); break;
				case SkillType.DAMAGE_FIELD:	missionItems[MissionID.UseDamageFieldSkill].Increase(1); break;
				case SkillType.RELOAD:			missionItems[MissionID.UseReloadSkill].Increase(1); break;
				case SkillType.ENHANCE:			missionItems[MissionID.UseEnhanceSkill].Increase(1); break;
			}
		};

		// Upgrade Tower
		GameEvents.ON_TOWER_UPGRADE_FINISHED += onTowerUpgraded = (Tower.Characteristic towerCharacteristic) =>
		{
			// Any characteristic other than Damage counts toward the speed mission.
			if (towerCharacteristic == Tower.Characteristic.Damage)
			{
				missionItems[MissionID.UpgradeTowerDamage].Increase(1);
			}
			else
			{
				missionItems[MissionID.UpgradeTowerSpeed].Increase(1);
			}
		};

		// Prestige
		GameEvents.ON_PRESTIGE_RESET += onPrestigeReset = (long param) =>
		{
			missionItems[MissionID.UsePrestige].Increase(1);
		};

		// Watch ad
		GameEvents.ON_IV_FINISHED += onIVFinished = (GartaNix.AdsLocation adsLocation, bool shouldDeliverReward) =>
		{
			// Only ads that deliver their reward count.
			if (shouldDeliverReward)
			{
				missionItems[MissionID.WatchAds].Increase(1);
			}
		};

		// Reward real currency
		GameEvents.ON_REAL_CURRENCY_INCREASE += onCurrencyIncrease = (double increasedReward) =>
		{
			// The cast to int drops the fraction: 12.9 coins count as 12.
			missionItems[MissionID.EarnCoins].Increase((int) increasedReward);
		};

		// Reward Exp
		GameEvents.ON_EXP_EARNED += onExpEarned = (double expEarned) =>
		{
			missionItems[MissionID.EarnExpPoints].Increase((int) expEarned);
		};

		// Skill Lab
		GameEvents.ON_SKILL_LAB_UPGRADED += onSkillLabUpgraded = (SkillType skillType) =>
		{
			// Every lab upgrade counts one, whatever the skill.
			missionItems[MissionID.UpgradeSkill].Increase(1);
		};

		// Care Package
		TrackingGameEvents.ON_CARE_PACKAGE += onCarePackage = (bool result, CarePackageType type) =>
		{
			// Only a true result counts.
			if (result)
			{
				missionItems[MissionID.UseCarePackage].Increase(1);
			}
		};
	}

	private void UnregisterEvents()
	{
		StatEvents.ON_ENEMY_KILLED -= onEnemyKilled;
		TrackingGameEvents.ON_SKILL_USED -= onSkillUsed;
		GameEvents.ON_TOWER_UPGRADE_FINISHED -= onTowerUpgraded;
		GameEvents.ON_PRESTIGE_RESET -= onPrestigeReset;
		GameEvents.ON_IV_FINISHED -= onIVFinished;
		GameEvents.ON_REAL_CURRENCY_INCREASE -= onCurrencyIncrease;
		GameEvents.ON_EXP_EARNED -= onExpEarned;
		GameEvents.ON_SKILL_LAB_UPGRADED -= onSkillLabUpgraded;
		TrackingGameEvents.ON_CARE_PACKAGE -= onCarePackage;
	}

	/// <summary>
	/// Weights for the draw in ActivateRandomMission and the check in IsAllMissionCompleted;
	/// completed missions get no entry at all.
	/// </summary>
	private Dictionary<MissionID, int> GetMissionAppearanceRate()
	{
		Dictionary<MissionID, int> res = new Dictionary<MissionID, int>();
		foreach (MissionID missionID in missionItems.Keys)
		{
			// Already completed ? => skip
			if (missionItems[missionID].IsCompleted)
			{
				continue;
			}

			int count = 0;
			switch (missionID)
			{
				case MissionID.UseLaserSkill:
					// A skill mission becomes eligible one level past the skill's unlock level:
					// with LvlToUnlock 5 it needs HighestLevel 6.
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.LASER).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseBurstSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.BURST).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseFreezeSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.FREEZE).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseShockWaveSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.SHOCKWAVE).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseAllySkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.ALLY).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UsePushSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.PUSH).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseElectricSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.ELECTRIC).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseTimeBubbleSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.TIME_BUBBLE).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseTrapSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.TRAP).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseDamageFieldSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.DAMAGE_FIELD).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseReloadSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.RELOAD).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UseEnhanceSkill:
					count = (TowerManager.Instance.HighestLevel >= skillConfig.GetSkill(SkillType.ENHANCE).LvlToUnlock + 1) ? 1 : 0;
					break;
				case MissionID.UpgradeSkill:
					bool isSkipTutorial = PrestigeManager.Instance.CurrentPrestigeLevel > 0;
					// Eligible only if the lab is reachable, by prestige or by the level of
					// skills[4], and enough upgrades remain to reach the target.
					bool isSkillLabUnlocked = TowerManager.Instance.HighestLevel >= skillConfig.skills [4].LvlToUnlock + 1;
					int possibleUpgrade = SkillLabManager.Instance.GetTotalPossibleUpgrade ();
					int missionTarget = missionItems [MissionID.UpgradeSkill].Target;
					count = (isSkipTutorial || isSkillLabUnlocked) && possibleUpgrade >= missionTarget ? 1 : 0;
					break;
					
				case MissionID.UseCarePackage:
					long currentWave = SpawnManager.Instance.CurrentWave + 1;
					// Offered after any prestige, or before the wave where the care package
					// becomes available.
					count = PrestigeManager.Instance.CurrentPrestigeLevel > 0 || currentWave < carePackageConfig.AvailableWave ? 1 : 0;
					break;
				case MissionID.UsePrestige:
					long required = PrestigeManager.Instance.RequiredWave;
					long current = SpawnManager.Instance.CurrentWave;
					// Weight 2 near the prestige wave: with a required wave of 100, waves 90 to
					// 110 qualify.
					count = current >= (required - 10) && current <= (required + 10) ? 2 : 0;
					break;
				default:
					count = 1;
					break;
			}
			
			res.Add(missionID, count);
		}

		return res;
	}
	#endregion
	#endregion
}
