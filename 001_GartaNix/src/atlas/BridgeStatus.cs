namespace atlas
{
	/// <summary>
	/// The status flags for the initialization of the bridge.
	/// </summary>
	public enum BridgeStatus
	{
		/// <summary>No initialization happened yet.</summary>
		INITIALIZED = 0,
		/// <summary>No bridge was created yet.</summary>
		NOT_CREATED = 1 << 0,
		/// <summary>The Gaia plugin was not initialized.</summary>
		GAIA_NOT_INITIALIZED = 1 << 1,
		/// <summary>The IAP plugin was not initialized.</summary>
		IAP_NOT_INITIALIZED = 1 << 2,
		/// <summary>The Social plugin was not initialized.</summary>
		SOCIAL_NOT_INITIALIZED = 1 << 3,
		/// <summary>The Hestia plugin was not initialized.</summary>
		HESTIA_NOT_INITIALIZED = 1 << 4,
		/// <summary>The Anubis plugin was not initialized.</summary>
		ANUBIS_NOT_INITIALIZED = 1 << 5,
		/// <summary>The SaveGame plugin was not initialized.</summary>
		SAVEGAME_NOT_INITIALIZED = 1 << 6,
		/// <summary>The OF plugin was not initialized.</summary>
		OF_NOT_INITIALIZED = 1 << 7,
		/// <summary>The IGB plugin was not initialized.</summary>
		IGB_NOT_INITIALIZED = 1 << 8,
		/// <summary>The IGP plugin was not initialized.</summary>
		IGP_NOT_INITIALIZED = 1 << 9,
		/// <summary>The Chat plugin was not initialized.</summary>
		CHAT_NOT_INITIALIZED = 1 << 10,
		/// <summary>The Celib plugin was not initialized.</summary>
		CELIB_NOT_INITIALIZED = 1 << 11,
		/// <summary>The Popups plugin was not initialized.</summary>
		POPUPS_NOT_INITIALIZED = 1 << 12,
		/// <summary>The Ads plugin was not initialized.</summary>
		ADS_NOT_INITIALIZED = 1 << 13,

		/// <summary>
		/// The bridge is created, but none of its plugins is initialized.
		/// </summary>
		CREATED = GAIA_NOT_INITIALIZED | IAP_NOT_INITIALIZED | SOCIAL_NOT_INITIALIZED | HESTIA_NOT_INITIALIZED | ANUBIS_NOT_INITIALIZED | SAVEGAME_NOT_INITIALIZED | OF_NOT_INITIALIZED | IGB_NOT_INITIALIZED | IGP_NOT_INITIALIZED | CHAT_NOT_INITIALIZED | CELIB_NOT_INITIALIZED | POPUPS_NOT_INITIALIZED | ADS_NOT_INITIALIZED,

		/// <summary>
		/// The bridge was not created and no
		/// initialization was performed.
		/// </summary>
		INITIAL = CREATED | NOT_CREATED
	}

}
