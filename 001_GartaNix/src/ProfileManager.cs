/*
 * Keeps the player's whole save state in one UserProfile object graph and writes it with
 * BinaryFormatter to a single binary file under Application.persistentDataPath. Awake sets the
 * path, publishes the static Instance and loads the file, so the profile exists by the time scene
 * scripts reach Start. Other code reads and changes userProfile directly. This component saves it
 * when the app pauses or resumes, when it quits (after stamping LastDate), and after each reset.
 * The nested classes are the serialized shapes, so renaming or retyping their fields changes what
 * an existing file can be read into.
 */
using System;
using UnityEngine;
using GartaNix;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// This class handles profile save and load operations
/// </summary>
public class ProfileManager : MonoBehaviour {
    public static ProfileManager Instance;

    /// <summary>
    /// File name joined onto persistentDataPath in Awake; every Save overwrites this one file.
    /// </summary>
    private const string FILE_DATA = "data.bin";

    private string fullPath;
    public UserProfile userProfile;

    #region SERIALIZE_CLASSES
    [Serializable]
    public class StatProfile
    {
        /// <summary>
        /// Starts at long.MaxValue, the same initial value that the date fields of UserProfile use.
        /// </summary>
        public long TimeWhenInstall = long.MaxValue;

        public long BestWave;
        public double BestDPS;
        public double TotalPlayedSeconds;
        public double DamageDealtByTowers;
        public double DamageDealtBySkills;
        public double DamageDealtByTaps;
        public long TotalCriticalTaps;
        public int MaxEnemiesHitInOneTap;
        public int MaxEnemiesHitInOneAction;
        public long TotalEnemyKilled;
        public double BiggestEnemyKilledHp;
        public long BestTowerLevel;
        public long AmountOfDamageUpgrade;
        public long AmountOfSpeedUpgrade;
        public int MostUsedSkill;
        /// <summary>
        /// The inline initializer gives a newly constructed StatProfile an empty dictionary rather
        /// than null.
        /// </summary>
        public Dictionary<int, int> SkillUsageCounter = new Dictionary<int, int>();
        public double TotalCoinsEarned;
        public double OfflineCoinsEarned;
        public int CoinRate;

        public int GiftOpened;
        public int BoosterUsed;
        public int ReviveUsed;
    }
    [Serializable]
	public class UserProfile
	{
        public double Currency = 0;
        public long CurrentWave = 0;
        /// <summary>
        /// Date fields hold long.MaxValue until they are set. LastDate receives
        /// DateTime.Now.ToBinary() on quit, so these are DateTime binary encodings, not tick counts
        /// or Unix times.
        /// </summary>
        public long LastDate = long.MaxValue;
        public long PrestigeLvl = 0;
        public long LastBoosterDate = long.MaxValue;
        public long LastBoosterOfferDate = long.MaxValue;
        public long LastDoubleIdleDate = long.MaxValue;

        public List<TowerProfile> TowerProfiles;
        public TutoProfile Tutos;
        public StatProfile Stats;
        public bool isRemovedAds;

        public double commanderExp = 0;
        public int commanderLevel = 0;

        /// <summary>
        /// Builds a complete default profile: zero progress, ads not removed, fresh tutorial and
        /// stat objects, and four default towers. A missing save file and every reset path end up
        /// here.
        /// </summary>
        public UserProfile()
        {
            LastDate = long.MaxValue;
            LastBoosterDate = long.MaxValue;
            LastBoosterOfferDate = long.MaxValue;
            LastDoubleIdleDate = long.MaxValue;

            // Default values
            Currency = 0;
            CurrentWave = 0;
            PrestigeLvl = 0;
            commanderExp = 0;
            commanderLevel = 0;

            isRemovedAds = false;
            Tutos = new TutoProfile();
            Stats = new StatProfile();

            TowerProfiles = new List<TowerProfile>();
            for (int i = 0; i < 4; ++i)
                TowerProfiles.Add(new TowerProfile());
        }
	}

    [Serializable]
    public class TowerProfile
    {
        public long DamageLevel;
        public long SpeedLevel;
        public int Skill;

		public TowerProfile()
		{
            DamageLevel = 0;
            SpeedLevel = 0;
            // New towers start at damage and speed level 0 with no skill, and SkillType.NONE is
            // stored as an int.
            Skill = (int)SkillType.NONE;
        }
    }

    [Serializable]
    public class TutoProfile
    {
        public bool SeenStep1;
        public bool SeenStep2;
        public bool SeenStep3;
        public bool SeenStep4;
        public bool SeenStep5;
        public bool SeenStep6;
        public bool SeenStep7;
        public bool SeenStep8;

        public TutoProfile()
        {
            SeenStep1 = false;
            SeenStep2 = false;
            SeenStep3 = false;
            SeenStep4 = false;
            SeenStep5 = false;
            SeenStep6 = false;
            SeenStep7 = false;
            SeenStep8 = false;

            // Sized by TUTORIAL_STEP.COUNT, which is 8 because STEP_1 is 0, so each STEP_n maps to
            // index n-1.
            TutorialFinishList = new bool[(int)TUTORIAL_STEP.COUNT];
        }

        public bool[] TutorialFinishList;

        public enum TUTORIAL_STEP
        {
            STEP_1 = 0,
            STEP_2,
            STEP_3,
            STEP_4,
            STEP_5,
            STEP_6,
            STEP_7,
            STEP_8,
            /// <summary>
            /// COUNT must stay last, because it sizes TutorialFinishList.
            /// </summary>
            COUNT
        };
    }
    #endregion

    private System.IO.FileStream fs;
	System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formater;

	void Awake()
	{
        Instance = this; // singleton

        fullPath = Path.Combine(Application.persistentDataPath, FILE_DATA);

        // The path must be set before Load runs, because Load reads fullPath.
        Load();
	}

    private void Start()
    {

    }

    private void OnApplicationPause(bool pauseStatus)
    {
		// pauseStatus is ignored, so the file is rewritten on both pause and resume.
		Save();
    }

    private void OnApplicationQuit()
    {
        // Stamped before Save so that the quit time is written to the file.
        Instance.userProfile.LastDate = System.DateTime.Now.ToBinary();
        Save();
    }

    /// <summary>
    /// Replaces the entire profile with defaults and saves it, which also zeroes PrestigeLvl,
    /// CurrentWave and Currency. Unlike ResetProfile, it leaves PlayerPrefs untouched.
    /// </summary>
    public void ResetProfileForPrestige()
    {
        userProfile = new UserProfile();
        Save();
    }

    public void ResetProfile()
    {
        userProfile = new UserProfile();
        // Also deletes every PlayerPrefs key, so any setting stored there is reset too.
        PlayerPrefs.DeleteAll();
        Save();
    }

	public void Load()
	{
        // With no save yet, the profile starts from defaults in memory only; the file is first
        // created at the next Save.
        if (File.Exists (fullPath) == false)
        {
            userProfile = new UserProfile ();
            return;
        }

        fs = new System.IO.FileStream(fullPath, System.IO.FileMode.Open);
        formater = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        try
        {
            // If the file is corrupt or unreadable, the error is logged and rethrown. userProfile
            // keeps its previous value (null when called from Awake), the patch-up below is
            // skipped, and the finally block still closes the stream.
            userProfile = (UserProfile)formater.Deserialize(fs);
        }
        catch (System.Runtime.Serialization.SerializationException e)
        {
            Utility.Log("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }

        // Patch tower profiles
        if (userProfile.TowerProfiles == null)
        {
            // Fills in sub-objects that came back null from the file, so callers can use them
            // without null checks. The tower list gets the same four defaults as a new profile.
            userProfile.TowerProfiles = new List<TowerProfile>();
            for (int i = 0; i < 4; ++i)
                userProfile.TowerProfiles.Add(new TowerProfile ());
        }
        if (userProfile.Tutos == null)
            userProfile.Tutos = new TutoProfile ();

        if (userProfile.Stats == null)
            userProfile.Stats = new StatProfile();
    }

	public void Save()
	{
        formater = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // FileMode.Create truncates any existing file, so each save fully replaces the previous
        // contents.
        fs = new FileStream (fullPath, FileMode.Create);

        try
        {
            formater.Serialize(fs, userProfile);
        }
        catch (System.Runtime.Serialization.SerializationException e)
        {
            Utility.Log("Failed to serialize. Reason: " + e.Message);
            throw;
        }
        finally
        {
            fs.Close();
        }
	}

    #region DEBUG_FUNCTIONS
    /// <summary>
    /// Resets and saves the profile, then calls Application.Quit, which has no effect inside the
    /// Unity editor.
    /// </summary>
    public void DebugCleanProfile()
    {
        userProfile = new UserProfile();
        Save();
        Application.Quit();
    }
    #endregion
}
