/*
 * Boots the native bridge and its libraries from Unity, drives them once per frame, and exposes
 * their state and the social-login calls to the game. Start must run first: it registers native
 * callbacks, loads the platform configs, starts every subsystem and creates the retry timer. Each
 * Update then probes the federation endpoint every 5 seconds until one probe succeeds, then calls
 * Bridge.Initialize and from then on polls the bridge status bits into cached per-library flags.
 * Native callbacks only enqueue events on the singleton, and Update later hands them to the
 * handlers. The social section replaces some handler fields on each call and adds to others.
 */
using System;
using System.Text;
using AOT;
using UnityEngine;
using UnityEngine.UI;
using atlas;
using static atlas.OnlineLibsUtils;
using atlas.SocialLib;

namespace GartaNix
{
	public partial class LoopWrapper : Singleton<LoopWrapper>, AdsManager.IAdsListener
	{
		#region System	
		// ATLAS_Start() -> ATLAS_Initialize(init_success_callback) -> init_success_callback -> Libraries can now work normally
		public void Start()
		{
			// Every native callback is registered before Bridge.Start and the Start_* calls, so it
			// is in place before any of them run.
			Utility.Log("[GartaNix.LoopWrapper] Start");
			// Bridge
			Bridge.RegisterLogCallback(Log);

			// CRM trigger-pointcut and config-refreshed notifications are routed to
			// OnTriggerAction and OnConfigRefreshed.
			CRM.CallbackDelegate_TriggerPointcut tpCallback = new CRM.CallbackDelegate_TriggerPointcut(OnTriggerAction);
			CRM.RegisterTriggerPointcutCallback(tpCallback);
			CRM.CallbackDelegate_ConfigRefreshed configCallback = new CRM.CallbackDelegate_ConfigRefreshed(OnConfigRefreshed);
			CRM.RegisterCrmConfigRefreshedCallback(configCallback);

			Gaia.CallbackDelegate_GaiaInit gaiaCallback = new Gaia.CallbackDelegate_GaiaInit(OnGaiaInit);
			Gaia.RegisterGaiaInitCallback(gaiaCallback);
			Bridge.CallbackDelegate_UserMusicStatusChanged userMusicCallback = new Bridge.CallbackDelegate_UserMusicStatusChanged(OnUserMusicStatusChanged);
			Bridge.RegisterUserMusicStatusChangedCallback(userMusicCallback);

			Gaia.CallbackDelegate_ListDatacenters listDatacenterCallback = new Gaia.CallbackDelegate_ListDatacenters(GaiaListDatacentersCallback);
			Gaia.RegisterGaiaListDatacentersCallback(listDatacenterCallback);

			Utility.Log("[GartaNix.LoopWrapper] Instantiate Bridge...");
			// Only a device model containing "iPhone" gets the phone config; every other model,
			// including non-Apple devices, puts the iPad config into iOSConfig. All platform
			// configs are loaded whatever platform is running.
			if (SystemInfo.deviceModel.Contains("iPhone")) {
				Bridge.iOSConfig = Resources.Load<GameConfig>("GartaNix/iPhoneConfig");
			} else {
				Bridge.iOSConfig = Resources.Load<GameConfig>("GartaNix/iPadConfig");
			}
	
			Bridge.androidConfig = Resources.Load<GameConfig>("GartaNix/AndroidConfig");
			Bridge.win32Config = Resources.Load<GameConfig>("GartaNix/Win32Config");

			// The content file is read and decrypted first, and its data is then applied to the
			// loop settings, both before Bridge.Start.
			ReadAYCEFileAndDecrypt("content.bin");
			UpdateAYCEDataToLoopSettings();

			// The flag stays false until a federation probe succeeds, so the retry loop in
			// UpdateInitializeBridge probes again every 5 seconds until then.
			s_bridgeInitialized = false;
			// The timer is created only here, and UpdateInitializeBridge returns early while it is
			// null, so an Update call before Start sends no probe.
			s_brideInitRetryTimer = new atlas.Timer(5f, true);
			Bridge.Start();

			// The subsystems are started after Bridge.Start, in this fixed order.
			Start_LB ();
			Start_CRM ();
			Start_Ads ();
			Start_Social ();
			Start_Connectivity ();
			Start_IAP ();
			Start_PushNofication ();
			Start_IGP ();
			Start_UserProfile ();
			Start_PopUp ();

			// This callback is registered after Start_IGP has run.
			IGP.CallbackDelegate_IGPMoreFreeGamesStatusChanged igpFreeGamesStatusCallback = new IGP.CallbackDelegate_IGPMoreFreeGamesStatusChanged(OnIGPFreeGamesStatusChanged);
			IGP.RegisterIGPFreeGamesStatusChanged(igpFreeGamesStatusCallback);

			// Local save-game readiness is set here directly, without waiting for a bridge status
			// bit; cloud save readiness is tracked separately by UpdateLibStatus.
			s_isSaveGameInit = true;

			// Update Settings()
			SetLoopSetting(Bridge.s_config);

			// Both push flags are read after SetLoopSetting has applied Bridge.s_config.
			EnableLocalPushNotification = GetLoopConfig().enableLocalPN;
			EnableOnlinePushNotification = GetLoopConfig().enableOnlinePN;

			// One Update pass is run here, so UpdateInitializeBridge sends the first probe at once
			// (the new timer starts done).
			Update(0.0f);
		}

		public void OnApplicationQuit()
		{
			Bridge.OnApplicationQuit();
		}

		public void OnApplicationPause(bool pauseStatus)
		{
			// Connectivity is told about the pause before the bridge. On resume only (pauseStatus
			// false), every music subscriber is given the current playing state.
			Utility.Log("[GartaNix.LoopWrapper] OnApplicationPause pauseStatus = " + pauseStatus);
			OnApplicationPause_Connectivity (pauseStatus);

			Bridge.OnApplicationPause(pauseStatus);

			if (!pauseStatus)
			{
				if (this.m_userMusicStatusHandler != null)
				{
					this.m_userMusicStatusHandler(Bridge.ATLAS_IsUserMusicIsPlaying());
				}
			}
		}
			
		/// <summary>
		/// Runs the per-frame pump: bridge-init retry first, then Bridge.Update, status polling and
		/// each subsystem's update. At most one event is taken from each queue per call, so three
		/// queued music events take three Update calls to reach the handler. Log flushing and the
		/// HTTP and job scheduler ticks come last.
		/// </summary>
		[LoopDummyMethodInfo(DummyBody = @"Utility.FlushLog();HTTPUtils.Update(dtSec);JobScheduler.Update(dtSec);")]
		public void Update(float dtSec)
		{
			UpdateInitializeBridge (dtSec);

			Bridge.Update(dtSec);
			UpdateLibStatus();

			ConnectivityUpdate (dtSec);

			AdsUpdate();

			LBUpdate();
			GaiaUpdate();
			SocialHelperUpdate();
			CRMUpdate();
			IGPUpdate();
			UserProfileUpdate();
			IAPUpdate();
			PopUpUpdate();

			if (m_userMusicStatusChangedEventQueue.Count > 0)
			{
				UserMusicStatusChangedEvent ev = m_userMusicStatusChangedEventQueue.Dequeue();
				UserMusicStatusChangedUpdate(ev);
			}

			// BridgeInitializedUpdate runs here, on the Update path, and not inside the native
			// callback.
			if (m_bridgeInitializedEventQueue.Count > 0)
			{
				BridgeInitializedEvent ev = m_bridgeInitializedEventQueue.Dequeue();
				BridgeInitializedUpdate(ev);
			}

			Utility.FlushLog();
			HTTPUtils.Update(dtSec);
			JobScheduler.Update(dtSec);
		}
		#endregion

		#region Bridge
		/// <summary>
		/// Does nothing until Start has made the timer, and nothing once s_bridgeInitialized is
		/// true. Otherwise it advances the timer, and each time the timer finishes it sends one
		/// probe and restarts the wait.
		/// </summary>
		private void UpdateInitializeBridge(float dt)
		{
			if (s_brideInitRetryTimer == null)
				return;
			
			if (!s_bridgeInitialized) {
				s_brideInitRetryTimer.Update (dt);

				if (s_brideInitRetryTimer.JustDone()) {
					CheckForFederationResponse (delegate(bool isConnected, DateTime time) {
						if(isConnected) {
							// update offsetTime intervals each time connect to internet success
							offsetServerTime = DateTime.Now - time;

							Utility.Log("[GartaNix.LoopWrapper] Internet connected. Initializing Bridge...");
							Bridge.Initialize(OnBridgeInitialized);

							// Setting the flag ends the retry loop and lets UpdateLibStatus begin
							// polling the bridge status.
							s_bridgeInitialized = true;
						}else{
							Utility.Log("[GartaNix.LoopWrapper] No intenet connection.");
						}
					}, 10);
					
					// The 5-second wait restarts as soon as the request is sent, whether or not
					// the probe has answered yet.
					s_brideInitRetryTimer.Reset ();
				}
			}
		}

		/// <summary>
		/// The URL comes from the GARTANIX_FEDERATION_URL environment variable, with a built-in
		/// fallback when it is unset. The action gets true only when response.isSuccess is set, and
		/// receiveTime is passed in both cases. With a null action the response is ignored.
		/// timeOutSec goes straight to SendHttpGet.
		/// </summary>
		static private void CheckForFederationResponse(Action<bool, DateTime> action, int timeOutSec = 10)
		{
			HTTPUtils.SendHttpGet(Environment.GetEnvironmentVariable("GARTANIX_FEDERATION_URL") ?? "https://federation.example", response =>
				{
					if (action == null)
						return;

					if (response.isSuccess)
						action(true, response.receiveTime);
					else
						action(false, response.receiveTime);
				}, timeOutSec);
		}

		/// <summary>
		/// Each *_NOT_INITIALIZED bit that is set means that library is not ready. A flag turns
		/// true in the pass where its bit is clear and is never turned back to false here, so each
		/// log line prints once. Example: a status with only ADS_NOT_INITIALIZED set turns every
		/// other flag true in one pass and leaves s_isAdsInit false.
		/// </summary>
		void UpdateLibStatus()
		{
			if (!s_bridgeInitialized)
				return;

			s_bridgeStatus = Bridge.GetStatus();

			if ((s_bridgeStatus & BridgeStatus.GAIA_NOT_INITIALIZED) == 0 && !s_isGaiaInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isGaiaInit = true");
				s_isGaiaInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.IAP_NOT_INITIALIZED) == 0 && !s_isIapInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isIapInit = true");
				s_isIapInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.SOCIAL_NOT_INITIALIZED) == 0 && !s_isSocialInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isSocialInit = true");
				s_isSocialInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.HESTIA_NOT_INITIALIZED) == 0 && !s_isHestiaInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isHestiaInit = true");
				s_isHestiaInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.ANUBIS_NOT_INITIALIZED) == 0 && !s_isAnubisInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isAnubisInit = true");
				s_isAnubisInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.SAVEGAME_NOT_INITIALIZED) == 0 && !s_isSaveGameCloudInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isSaveGameCloudInit = true");
				s_isSaveGameCloudInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.OF_NOT_INITIALIZED) == 0 && !s_isOnlineFrameworkInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isOnlineFrameworkInit = true");
				s_isOnlineFrameworkInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.IGB_NOT_INITIALIZED) == 0 && !s_isInGameBrowserInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isInGameBrowserInit = true");
				s_isInGameBrowserInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.IGP_NOT_INITIALIZED) == 0 && !s_isIGPInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isIGPInit = true");
				s_isIGPInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.CHAT_NOT_INITIALIZED) == 0 && !s_isChatLibInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isChatLibInit = true");
				s_isChatLibInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.CELIB_NOT_INITIALIZED) == 0 && !s_isCeLibInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isCeLibInit = true");
				s_isCeLibInit = true;
			}

			if ((s_bridgeStatus & BridgeStatus.POPUPS_NOT_INITIALIZED) == 0 && !s_isPopUpsInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isPopUpsInit = true");
				s_isPopUpsInit = true;

				// InitPopUp runs only on the transition, because the !s_isPopUpsInit guard blocks
				// later passes.
				InitPopUp();
			}

			if ((s_bridgeStatus & BridgeStatus.ADS_NOT_INITIALIZED) == 0 && !s_isAdsInit)
			{
				Utility.Log("[GartaNix.LoopWrapper] s_isAdsInit = true");
				s_isAdsInit = true;
			}
		}

		/// <summary>
		/// These getters return cached flags set by UpdateLibStatus, OnBridgeInitialized and
		/// BridgeInitializedUpdate, so they can trail Bridge.GetStatus by up to one Update call.
		/// </summary>
		[LoopDummyMethodInfo(DummyBody = @"return true;")]
		public bool IsGaiaInit()
		{
			return s_isGaiaInit;
		}
		
		public bool IsIapInit()
		{
			return s_isIapInit;
		}
		
		/// <summary>
		/// This is backed by the general social flag, which tracks the SOCIAL_NOT_INITIALIZED bit.
		/// </summary>
		public bool IsFacebookInit()
		{
			return s_isSocialInit;
		}
		
		public bool IsHestiaInit()
		{
			return s_isHestiaInit;
		}
		
		public bool IsAnubisInit()
		{
			return s_isAnubisInit;
		}
		
		/// <summary>
		/// This returns the local flag that Start sets, not the cloud flag from the SAVEGAME bit
		/// (see IsCloudSaveGameInit).
		/// </summary>
		public bool IsSaveGameInit()
		{
			return s_isSaveGameInit;
		}
		
		public bool IsCloudSaveGameInit()
		{
			return s_isSaveGameCloudInit;
		}
		
		public bool IsOnlineFrameworkInit()
		{
			return s_isOnlineFrameworkInit;
		}

		[LoopDummyMethodInfo(DummyBody = @"return DateTime.Now;")]
		public DateTime GetDateTimeNowSync()
		{
			return DateTime.Now - offsetServerTime;
		}

		public bool IsAllLibsInitialized
		{
			get { 
				return (Singleton<LoopWrapper>.Instance.s_bridgeStatus | BridgeStatus.INITIALIZED) == 0;
			}
		}

		/// <summary>
		/// Subscribers are combined with += and -=. Registering one delegate twice makes it run
		/// twice, and each Unregister removes only one copy.
		/// </summary>
		[LoopDummyMethodInfo(DummyBody = @"if(callback!=null) callback(INTERNET_STATUS.CONNECTED);")]
		public void RegisterInternetStatusCallback(InternetStatusCallback callback)
		{
			internetStatusHandler += callback;
		}
		public void UnregisterInternetStatusCallback(InternetStatusCallback callback)
		{
			internetStatusHandler -= callback;
		}

		public void RegisterInitLibsStatusCallback(InitLibsStatusCallback callback)
		{
			initLibsStatusHandler += callback;
		}
		public void UnregisterInitLibsStatusCallback(InitLibsStatusCallback callback)
		{
			initLibsStatusHandler -= callback;
		}

		/// <summary>
		/// This assigns, so a new callback replaces the previous one; only one subscriber is kept.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = @"System.Action<int> callback")]
		public void RegisterConnectToFedCallback(Action<int> callback)
		{
			m_connectToFedHandler = callback;
		}
			
		[MonoPInvokeCallback(typeof(Bridge.CallbackDelegate_Log))]
		static public void Log(string msg)
		{
		}

		/// <summary>
		/// Called from native code. It caches the status and the Gaia flag at once, then queues an
		/// event carrying the status as an int and the message. The rest of the handling waits for
		/// Update.
		/// </summary>
		[MonoPInvokeCallback(typeof(Bridge.CallbackDelegate_BridgeInit))]
		static public void OnBridgeInitialized(string message)
		{
			Singleton<LoopWrapper>.Instance.s_bridgeStatus = Bridge.GetStatus();
			Singleton<LoopWrapper>.Instance.s_isGaiaInit = (Singleton<LoopWrapper>.Instance.s_bridgeStatus & BridgeStatus.GAIA_NOT_INITIALIZED) == 0;

			BridgeInitializedEvent ev = new BridgeInitializedEvent();
			ev.status = (int)Singleton<LoopWrapper>.Instance.s_bridgeStatus;
			ev.message = message;

			Singleton<LoopWrapper>.Instance.m_bridgeInitializedEventQueue.Enqueue(ev);
		}

		/// <summary>
		/// When the first test passes, six library flags are set, a job runs after 5 s that sends
		/// the user profile and schedules a config refresh 1 s later (about 6 s in all), and the
		/// init handlers receive the status. Otherwise the same jobs are scheduled only if Gaia is
		/// ready, and the handlers then receive 0. If Gaia is not ready, nothing is scheduled and
		/// no handler is called.
		/// </summary>
		void BridgeInitializedUpdate(BridgeInitializedEvent ev)
		{
			if ((s_bridgeStatus | BridgeStatus.INITIALIZED) == 0)
			{
				Utility.Log("[GartaNix.LoopWrapper] OnBridgeInitialized() SUCCESSFUL");
				s_isIapInit			  = true;
				s_isSocialInit		  = true;
				s_isHestiaInit		  = true;
				s_isAnubisInit		  = true;
				s_isSaveGameInit	  = true;
				s_isOnlineFrameworkInit = true;
				
				JobScheduler.AddJobs(()=>{
					// Update server config to memory. JobScheduler.AddJobs() delay duo to memory usage at Start()
					JobScheduler.AddJobs(()=>{
						RefreshConfig();
					}, 1f);

					SendUserProfile();
				}, 5f);

				if(initLibsStatusHandler != null)
					initLibsStatusHandler((int)s_bridgeStatus);
			}
			else
			{
				Utility.Log("[GartaNix.LoopWrapper] OnBridgeInitialized() Something is FAIL");
				Utility.Log("[GartaNix.LoopWrapper] OnBridgeInitialized() s_bridgeStatus = " + s_bridgeStatus);
				// Gaia alone is enough to start the config refresh and profile send.
				if ((s_bridgeStatus & BridgeStatus.GAIA_NOT_INITIALIZED) == 0)
				{
					JobScheduler.AddJobs(()=>{
						// Update server config to memory. JobScheduler.AddJobs() delay duo to memory usage at Start()
						JobScheduler.AddJobs(()=>{
							RefreshConfig();
						}, 1f);
						
						SendUserProfile();
					}, 5f);

					if(initLibsStatusHandler != null)
						initLibsStatusHandler(0);
				}
			}
		}
		#endregion

		#region Language
		/// <summary>
		/// The whole combined handler is invoked right after adding, so every earlier subscriber is
		/// called again each time a new one registers.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = @"System.Action<bool> action")]
		public void RegisterUserMusicStatusCallback(Action<bool> action)
		{
			m_userMusicStatusHandler += action;

			if (m_userMusicStatusHandler != null)
			{
				m_userMusicStatusHandler(Bridge.ATLAS_IsUserMusicIsPlaying());
			}
		}
		[LoopDummyMethodInfo(DummyArgs = @"System.Action<bool> action")]
		public void UnregisterUserMusicStatusCallback(Action<bool> action)
		{
			m_userMusicStatusHandler -= action;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Language.LanguageCode languageCode")]
		public void SetLanguage(Language.LanguageCode languageCode)
		{
			Utility.Log("[GartaNix.LoopWrapper] SetLanguage: " + languageCode.ToString());
			// The enum is turned into the bridge's language string before it is passed on.
			Bridge.SetGameLanguage (Language.GetLanguageString(languageCode));
		}

		[LoopDummyMethodInfo(DummyBody = @"return false;")]
		public bool IsUserMusicIsPlaying()
		{
			bool bIsPlaying = Bridge.ATLAS_IsUserMusicIsPlaying();
			Utility.Log("[GartaNix.LoopWrapper] IsUserMusicIsPlaying:" + bIsPlaying);

			return bIsPlaying;
		}

		public bool IsStoragePermissionEnabled()
		{
			return Bridge.ATLAS_IsStoragePermissionEnabled();
		}

		/// <summary>
		/// The guard stores the request's return value. After one call returns true, later calls do
		/// nothing; after one returns false, the next call asks again.
		/// </summary>
		public void RequestStoragePermission()
		{
			if (!m_isRequestStoragePermission)
			{
				m_isRequestStoragePermission = Bridge.ATLAS_RequestStoragePermission();
			}
		}

		public bool IsMicrophonePermissionEnabled()
		{
			return Bridge.ATLAS_IsMicrophonePermissionEnabled();
		}

		// The microphone request has its own guard flag, so a storage request does not block it.
		bool m_isRequestMicrophonePermission = false;

		/// <summary>
		/// This uses the same return-value guard as the storage request.
		/// </summary>
		public void RequestMicrophonePermission()
		{
			if (!m_isRequestMicrophonePermission)
			{
				m_isRequestMicrophonePermission = Bridge.ATLAS_RequestMicrophonePermission();
			}
		}

		[LoopDummyMethodInfo(DummyReturnType = @"Language.LanguageCode", DummyBody = @"return Language.LanguageCode.English;")]
		public Language.LanguageCode GetDeviceLanguage()
		{
			// This uses a two-step native buffer: first the required size, then a fill into a
			// StringBuilder of that capacity. A size of 0 gives English without calling the fill,
			// and the returned string is mapped back to an enum.
			int bufferSize = DeviceInfo.ATLAS_GetDeviceLanguageBufferSize();
			if (bufferSize == 0) 
				return Language.LanguageCode.English;
			StringBuilder sb = new StringBuilder(bufferSize);
			DeviceInfo.ATLAS_GetDeviceLanguage(sb, sb.Capacity);
			return Language.GetLanguageCode(sb.ToString());
		}

		[LoopDummyMethodInfo(DummyBody = @"return false;")]
		public bool CanUseSystemRateGameFunction()
		{
			return Bridge.ATLAS_CanUseSystemRateGameFunction();
		}
		#endregion

		#region UserMusic Callbacks
		/// <summary>
		/// This only queues the state. Update dequeues at most one such event per call.
		/// </summary>
		[MonoPInvokeCallback(typeof(Bridge.CallbackDelegate_UserMusicStatusChanged))]
		static public void OnUserMusicStatusChanged(bool isPlaying)
		{
			Utility.Log("[GartaNix.LoopWrapper] OnUserMusicStatusChanged isPlaying = " + isPlaying);

			UserMusicStatusChangedEvent ev = new UserMusicStatusChangedEvent();
			ev.isPlaying = isPlaying;

			Singleton<LoopWrapper>.Instance.m_userMusicStatusChangedEventQueue.Enqueue(ev);
		}

		private void UserMusicStatusChangedUpdate(UserMusicStatusChangedEvent ev)
		{
		}
		#endregion

		#region Other Utility
		/// <summary>
		/// isBeta goes to both the size query and the fetch, so the buffer is sized for the same
		/// link. A size of 0 gives an empty string.
		/// </summary>
		public string GetIxtarexShopDownloadLink(bool isBeta)
		{
			int stringLen = Bridge.ATLAS_GetIxtarexShopDownloadLinkBufferSize(isBeta);
			if(stringLen == 0)
			{
				return string.Empty;
			}
			StringBuilder link = new StringBuilder(stringLen);
			Bridge.ATLAS_GetIxtarexShopDownloadLink(link, stringLen, isBeta);
			return link.ToString();
		}

		public void NativeShare(string body, string subject, string url, string filePath, string mimeType, bool chooser, string chooserText)
		{
			Bridge.ATLAS_NativeShare(body, subject, url, filePath, mimeType, chooser, chooserText);
		}
		#endregion

		#region Gaia
		[MonoPInvokeCallback(typeof(Gaia.CallbackDelegate_ListDatacenters))]
		static public void GaiaListDatacentersCallback(string response)
		{
		}
		#endregion

		#region SocialHelper using GLSocial
		/// <summary>
		/// This resets the cached user info and login flag, and routes Gaia login results to
		/// OnFacebookLoginGaiaResult.
		/// </summary>
		private void Start_Facebook()
		{
			_facebookUserInfo = new FacebookUserInfo();
			isFacebookLoggedIn = false;
			GLSocialManager.CallbackDelegate_FacebookLogInGaiaResult loginGaiaCallback = new GLSocialManager.CallbackDelegate_FacebookLogInGaiaResult(OnFacebookLoginGaiaResult);
			GLSocialManager.RegisterFbLoginGaiaResultCallback(loginGaiaCallback);
		}

		/// <summary>
		/// These Register/Unregister pairs add and remove with += and -=. LogInFacebook,
		/// LogOutFacebook, FacebookShare and the Get* requests below assign the same fields
		/// instead, which drops every subscriber added here.
		/// </summary>
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, bool, string> callback")]
		public void RegisterFacebookLoginStatusChangedCallback(Action<SocialResultCode, bool, string> callback)
		{
			facebookLogInStatusHandler += callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode> callback")]
		public void RegisterFacebookLoginGaiaCallback(Action<SocialResultCode> callback)
		{
			facebookLoginGaiaHandler += callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode> callback")]
		public void RegisterFacebookPostToWallResultCallback(Action<SocialResultCode> callback)
		{
			facebookPostToWallResultHandler += callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void RegisterFacebookUserIdResultCallback(Action<SocialResultCode, string, string> callback)
		{
			facebookGetUserIdResultHandler += callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string> callback")]
		public void RegisterFacebookAccessTokenResultCallback(Action<SocialResultCode, string> callback)
		{
			facebookGetAccessTokenResultHandler += callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void RegisterFacebookUserNameResultCallback(Action<SocialResultCode, string, string> callback)
		{
			facebookGetUserNameResultHandler += callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void RegisterFacebookUserAvatarResultCallback(Action<SocialResultCode, string, string> callback)
		{
			facebookGetUserAvatarResultHandler += callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, bool, string> callback")]
		public void UnregisterFacebookLoginStatusChangedCallback(Action<SocialResultCode, bool, string> callback)
		{
			facebookLogInStatusHandler -= callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode> callback")]
		public void UnregisterFacebookLoginGaiaCallback(Action<SocialResultCode> callback)
		{
			facebookLoginGaiaHandler -= callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode> callback")]
		public void UnregisterFacebookPostToWallResultCallback(Action<SocialResultCode> callback)
		{
			facebookPostToWallResultHandler -= callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void UnregisterFacebookUserIdResultCallback(Action<SocialResultCode, string, string> callback)
		{
			facebookGetUserIdResultHandler -= callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string> callback")]
		public void UnregisterFacebookAccessTokenResultCallback(Action<SocialResultCode, string> callback)
		{
			facebookGetAccessTokenResultHandler -= callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void UnregisterFacebookUserNameResultCallback(Action<SocialResultCode, string, string> callback)
		{
			facebookGetUserNameResultHandler -= callback;
		}
		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void UnregisterFacebookUserAvatarResultCallback(Action<SocialResultCode, string, string> callback)
		{
			facebookGetUserAvatarResultHandler -= callback;
		}

		[LoopDummyMethodInfo(DummyBody = @"return false;")]
		public bool IsFacebookLoggedIn()
		{
			// The result is cached in isFacebookLoggedIn, which RefreshFacebookUserName and
			// RefreshFacebookUserAvatar read without querying again.
			isFacebookLoggedIn = GLSocialManager.GLSocialIsLoggedIn(SNS.Facebook);
			return isFacebookLoggedIn;
		}

		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, bool, string> callback")]
		public void LogInFacebook(Action<SocialResultCode, bool, string> callback)
		{
			if (callback != null)
			{
				// A null callback leaves the existing login handlers in place; a non-null one
				// replaces all of them.
				facebookLogInStatusHandler = callback;
			}

			SocialServiceLogIn(SNS.Facebook);
		}

		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, bool, string> callback")]
		public void LogOutFacebook(Action<SocialResultCode, bool, string> callback)
		{
			if (callback != null)
			{
				facebookLogInStatusHandler = callback;
			}

			SocialServiceLogOut(SNS.Facebook);
		}

		[LoopDummyMethodInfo(DummyArgs = @"string message, string title, string picture, string gameName, Action<SocialResultCode> postAction, string lang = ""en""")]
		public void FacebookShare(string message, string title, string picture, string gameName, Action<SocialResultCode> postAction, string lang = "en")
		{
			Utility.Log("[GartaNix.SocialHelper] FacebookShare()");

			FacebookPostContent postContent;
			postContent = new FacebookPostContent();
			postContent.Message = message;
			postContent.Title = title;
			postContent.Picture = picture;
			postContent.GameName = gameName;

			// A non-null postAction replaces the post handlers, as in LogInFacebook, so each post
			// result reaches the callback of its own share only.
			if (postAction != null)
			{
				facebookPostToWallResultHandler = postAction;
			}
			FacebookShare(postContent, lang);
		}

		/// <summary>
		/// Message, Title and Picture are required: if any is null or empty, the post handler gets
		/// FAILED and nothing is sent. An empty Description or GameName becomes an empty string. An
		/// empty Link takes shareLink from config or a built-in fallback. Gaia is then asked for
		/// the picture's asset URL, and the post continues in OnGetFacebookSharePicture.
		/// </summary>
		public void FacebookShare(FacebookPostContent postContent, string lang = "en")
		{
			Utility.Log("[GartaNix.SocialHelper] _PostToFacebookWall()");

			if (string.IsNullOrEmpty(postContent.Message) || string.IsNullOrEmpty(postContent.Title) || string.IsNullOrEmpty(postContent.Picture))
			{
				if (facebookPostToWallResultHandler != null)
				{
					facebookPostToWallResultHandler(SocialResultCode.FAILED);
				}
				else
				{
					Utility.Log("[GartaNix.SocialHelper] facebookPostToWallResultHandler == NULL");
				}

				return;
			}

			if (string.IsNullOrEmpty(postContent.Description))
			{
				postContent.Description = string.Empty;
			}

			if (string.IsNullOrEmpty(postContent.GameName))
			{
				postContent.GameName = string.Empty;
			}

			m_postContent = postContent;

			if (string.IsNullOrEmpty(m_postContent.Link))
			{
				if (!string.IsNullOrEmpty(Bridge.s_config.shareLink))
					m_postContent.Link = Bridge.s_config.shareLink;
				else
					m_postContent.Link = "http://share.example/facebookshare";

				Utility.Log("[GartaNix.SocialHelper] m_postContent.Link:" + m_postContent.Link);
			}

			Gaia.CallbackDelegate_GetAssetURL assetCallback = new Gaia.CallbackDelegate_GetAssetURL(OnGetFacebookSharePicture);
			Gaia.GetAssetURL(postContent.Picture, assetCallback);
		}

		/// <summary>
		/// This uses the same size-then-fill pattern, and returns an empty string when the size is
		/// 0.
		/// </summary>
		public string GetFacebookUserID()
		{
			int stringLen = GLSocialManager.ATLAS_GetFacebookUserIDBufferSize();
			if (stringLen == 0)
			{
				return string.Empty;
			}

			StringBuilder userId = new StringBuilder(stringLen);
			GLSocialManager.ATLAS_GetFacebookUserID(userId, stringLen);

			return userId.ToString();
		}

		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void GetFacebookUserID(Action<SocialResultCode, string, string> callback)
		{
			Utility.Log("[GartaNix.SocialHelper] GetFacebookUserID");
			if (IsFacebookLoggedIn())
			{
				if (callback != null)
				{
					facebookGetUserIdResultHandler = callback;
				}

				SocialServiceGetUserID(SNS.Facebook);
			}
			else if (callback != null)
			{
				callback(SocialResultCode.NOT_LOGGED_IN, string.Empty, "Not logged in!");
			}
		}

		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void GetFacebookUserName(Action<SocialResultCode, string, string> callback)
		{
			Utility.Log("[GartaNix.SocialHelper] GetFacebookUserName");
			if (IsFacebookLoggedIn())
			{
				facebookGetUserNameResultHandler = callback;
				SocialServiceGetUserName(SNS.Facebook);
			}
			else
			{
				callback(SocialResultCode.NOT_LOGGED_IN, string.Empty, "Not logged in!");
			}
		}

		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string, string> callback")]
		public void GetFacebookUserAvatar(Action<SocialResultCode, string, string> callback)
		{
			Utility.Log("[GartaNix.SocialHelper] GetFacebookUserAvatar");

			if (IsFacebookLoggedIn())
			{
				facebookGetUserAvatarResultHandler = callback;
				SocialServiceGetUserAvatar(SNS.Facebook);
			}
			else
			{
				callback(SocialResultCode.NOT_LOGGED_IN, string.Empty, "Not logged in!");
			}
		}

		[LoopDummyMethodInfo(DummyArgs = @"Action<SocialResultCode, string> callback")]
		public void GetFacebookAccessToken(Action<SocialResultCode, string> callback)
		{
			Utility.Log("[GartaNix.SocialHelper] GetFacebookAccessToken");
			
			if (IsFacebookLoggedIn())
			{
				facebookGetAccessTokenResultHandler = callback;
				SocialServiceGetAccessToken(SNS.Facebook);
			}
			else
			{
				callback(SocialResultCode.NOT_LOGGED_IN, string.Empty);
			}
		}

		/// <summary>
		/// This relies on the cached login flag from the last IsFacebookLoggedIn call. The name
		/// result goes to OnFacebookGetUserNameResult.
		/// </summary>
		private void RefreshFacebookUserName()
		{
			if (isFacebookLoggedIn)
			{
				GLSocialManager.CallbackDelegate_SNSGetUserNameResult getUserNameCallback = new GLSocialManager.CallbackDelegate_SNSGetUserNameResult(OnFacebookGetUserNameResult);
				GLSocialManager.GLSocialGetUserName(SNS.Facebook, getUserNameCallback);
			}
		}

		/// <summary>
		/// This works the same way as the name refresh; the avatar result goes to
		/// OnFacebookGetUserAvatarResult.
		/// </summary>
		private void RefreshFacebookUserAvatar()
		{
			if (isFacebookLoggedIn)
			{
				GLSocialManager.CallbackDelegate_SNSGetUserAvatarResult getUserAvatarCallback = new GLSocialManager.CallbackDelegate_SNSGetUserAvatarResult(OnFacebookGetUserAvatarResult);
				GLSocialManager.GLSocialGetUserAvatar(SNS.Facebook, getUserAvatarCallback);
			}
		}

		#region GLSocial Callback
		/// <summary>
		/// The arguments are stored under the keys "connected" and "errorMsg", which readers of the
		/// queued event must use. The event is handled later, on the Update path.
		/// </summary>
		[MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSLoginChanged))]
		static private void OnFacebookLoginChanged(bool connected, string errorMsg)
		{
			SocialEvent ev = new SocialEvent();
			ev.SNSType = SNS.Facebook;
			ev.ResultType = SocialResultType.LOGIN_STATUS_CHANGED;
			ev.AddBoolData("connected", connected);
			ev.AddStringData("errorMsg", errorMsg);
			Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(ev);
		}

		/// <summary>
		/// This follows the same queueing pattern, with the keys "success", "userId" and
		/// "errorMsg".
		/// </summary>
		[MonoPInvokeCallback(typeof(GLSocialManager.CallbackDelegate_SNSGetUserIdResult))]
		static private void OnFacebookGetUserIdResult(bool success, string userId, string errorMsg)
		{
			Utility.Log("[GartaNix.SocialHelper] OnFacebookGetUserIdResult success = " + success + " userId = " + userId + " errorMsg = " + errorMsg);
			SocialEvent ev = new SocialEvent();
			ev.SNSType = SNS.Facebook;
			ev.ResultType = SocialResultType.GET_USER_ID_RESULT;
			ev.AddBoolData("success", success);
			ev.AddStringData("userId", userId);
			ev.AddStringData("errorMsg", errorMsg);
			Singleton<LoopWrapper>.Instance._queuedSocialEvents.Enqueue(ev);
		}
		#endregion GLSocial Callback
		#endregion SocialHelper using GLSocial
	}
}
