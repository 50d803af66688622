/*
 * Holds the game's JSON config. Bundled defaults load from Resources 0.1 seconds after Awake, and
 * a callback is then handed to LoopWrapper so a remote config string can replace them. A remote
 * config is taken only when the campaign fetch succeeded and its version is at least
 * CROM_ACCEPT_VERSION. ON_CROM_UPDATE is raised after each accepted replacement, and after the
 * defaults load unless a remote config was already accepted. The accessors read m_CRMConfig, which
 * is unset until Init runs.
 */
using UnityEngine;
using System;
using GartaNix;
using GartaNix.SimpleJSON;

public class CromManager : MonoBehaviour {

    private static readonly string JSONDataPath = "DB/CRMData";

	public enum ERROR_CODE
    {
        SUCCESS = 0,
        GAME_SETTING = 101,
        STAGE_SETTING = 102,
        HOLE_SETTING = 103,
    }

	public enum KEYSTR_CRM
    {
        GlobalConfig = 0,
        Version,
    }
	
    public static CromManager Instance;
    public static Action ON_CROM_UPDATE;
	int CROM_ACCEPT_VERSION = 322;


    bool isUpdateCRM = false;

    void Awake()
    {
		Instance = this;
		// Init is invoked by name after a delay, so the config is not ready during Awake.
		Invoke("Init", 0.1f);
    }

    public void Init()
    {
		GetDefaultConfigJsonDB();

        Utility.Log("[CROM] Running config Callback!");
		// Registered only after the defaults load, so a remote config always arrives on top of
		// them.
		Singleton<LoopWrapper>.Instance.SetConfigCallbackAction(UpdateGameCampaign);
    }
		

    void GetDefaultConfigJsonDB()
    {
		Utility.Log("[CROM] Getting default configs!");
		TextAsset configsFile = Resources.Load<TextAsset>(JSONDataPath);
		m_CRMConfig = JSON.Parse(configsFile.text);
        Resources.UnloadAsset(configsFile);
        
        if (isUpdateCRM == false)
        {
            ON_CROM_UPDATE.Raise();
        }
    }
    
    // ================= Configuration from Loop ========================>
    void UpdateGameCampaign(string config)
    {
        // A remote config is used only when it is non-empty and the campaign fetch succeeded;
        // otherwise the bundled defaults stay in use.
        if (!string.IsNullOrEmpty(config) && Singleton<LoopWrapper>.Instance.GetGameCampaignStatus() == LoopWrapper.ACTION_RESULT.SUCCESSFUL)
        {
            Utility.Log("[CROM] GET NEW GAME CRM Campaign!!!");

            if (LoadCRMJsonDB(config))
            {
                isUpdateCRM = true;
                ON_CROM_UPDATE.Raise();
            }
        }
	}

    // read all data in this version
    bool LoadCRMJsonDB(string jsonString)
    {
		var crmData = JSON.Parse(jsonString);
		// The version sits at Version → Version → Value in the remote JSON. Example: with
		// CROM_ACCEPT_VERSION 322, version 321 is rejected and 322 is accepted.
		int newCromVersion = crmData[KEYSTR_CRM.Version.ToString()][KEYSTR_CRM.Version.ToString()]["Value"].AsInt;
		Utility.Log("[CROM] New Config version: " + newCromVersion);

		Utility.Log("newCromVersion " + newCromVersion);
		Utility.Log("CROM_ACCEPT_VERSION " + CROM_ACCEPT_VERSION);
		if (newCromVersion < CROM_ACCEPT_VERSION)
		{
		    Utility.Log("GameDB Reject version " + newCromVersion.ToString());
		    return false;
		}
		// Only an accepted config replaces the current one; a rejected one leaves it untouched.
		m_CRMConfig = crmData;
		return true;
    }

    // get the version of crm
    public string GetHashVersion()
    {
		Utility.Log("CRM version: " + CRM_Version["Version"]["Value"].AsInt);
        return CRM_Version["Version"]["Value"].ToString();
    }

    // get the version number of crm
    public int GetHashVersionNumber()
    {
		Utility.Log("CRM version: " + CRM_Version["Version"]["Value"].AsInt);
		return CRM_Version["Version"]["Value"].AsInt;
    }

    public int GetConfigIdNumber()
    {
		Utility.Log("CRM ConfigId: " + m_CRMConfig["ConfigId"]["Value"].AsInt);
		return m_CRMConfig["ConfigId"]["Value"].AsInt;
    }

	// <=============Configuration from Loop ========================
	JSONNode m_CRMConfig;

	/// <summary>
	/// the header info of head object
	/// </summary>
	public JSONNode CRM_HEAD
	{
		get { return m_CRMConfig; }
	}

	/// <summary>
	/// get global config
	/// </summary>
	public JSONNode CRM_GlobalConfig
	{
		// The enum member names double as JSON keys, here GlobalConfig and Version.
		get { return m_CRMConfig[KEYSTR_CRM.GlobalConfig.ToString()]; }
	}

    /// <summary>
    /// get the verion,
    /// </summary>
    public JSONNode CRM_Version
    {
        get { return m_CRMConfig[KEYSTR_CRM.Version.ToString()]; }
    }
}
