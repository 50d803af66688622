/*
 * Connects the game to the atlas.AdsManager ad library and holds, as fields of this partial
 * singleton, state that other areas of the wrapper use (bridge, CRM, social, IAP, pop-ups).
 * Start_Ads registers the instance as the ad listener and creates the per-location IV status
 * dictionary, the native-ad rectangle and the event queues, so it must have run before
 * CheckIncentivesedAdsAvailable, ShowNativeAds or any listener callback touches them. Show and
 * check calls take a JSON string, extract its ads_location through GetAdsLocation and forward that
 * location to AdsManager. Listener callbacks update the on-screen flags and per-location IV status
 * and append AdsEvent or AdsIvAvailableEvent objects to responseData. TriggerIVPointcut allows one
 * rewarded request at a time through mCurrentRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using POP_UP_POSITION = atlas.PopUpsLib.PopUpPosition;
using POP_UP_SHOW_RESULT_CODE = atlas.PopUpsLib.PopUpShowResultCode;
using POP_UP_QUESTION_RESULT = atlas.PopUpsLib.PopUpQuestionResult;
using POP_UP_REDIRECT_RESULT = atlas.PopUpsLib.PopUpRedirectResult;
using POP_UP_BANNER_RESULT = atlas.PopUpsLib.PopUpBannerResult;

namespace GartaNix {
    // This class is Loop-Wrapper for handling rewarded media ads
    public partial class LoopWrapper :
    Singleton<LoopWrapper>,
    atlas.AdsManager.IAdsListener
    {
        // internal setting
        atlas.GameConfig currentSetting = null;


        //Ads callback
        FullscreenAdOnScreenCallback fullscreenAdOnScreenHandlers = null;
        /// <summary>
        /// Multicast delegate built up by RegisterFullScreenAdFinishCallback with += and reduced by
        /// the matching UnRegister method with -=; it stays null while nothing is registered.
        /// </summary>
        FullscreenAdFinishCallback fullscreenAdFinishHandlers = null;

        /// <summary>
        /// Pause and resume music handler chains, each combined and removed through its own
        /// Register/UnRegister pair below.
        /// </summary>
        PauseUserMusicCallback pauseUserMusicHandlers = null;
        ResumeUserMusicCallback resumeUserMusicHandlers = null;

        /// <summary>
        /// Handler chain for IV availability changes; null until a callback is registered through
        /// RegisterIVAdsAvailableCallback.
        /// </summary>
        IVAdsAvailableCallback ivAdsAvailableHandlers = null;

        //CMS callbacks
        ShowAdInterstitialCallback showAdInterstitialHandlers = null;
        /// <summary>
        /// Interstitial error and finish handler chains. ShowInterstitial invokes only the separate
        /// show handlers, and it does so before asking AdsManager to show the ad.
        /// </summary>
        OnAdInterstitialErrorCallback onAdInterstitialErrorHandlers = null;
        OnAdInterstitialFinishedCallback onAdInterstitialFinishedHandlers = null;

        /// <summary>
        /// Native ad rectangle, created in Start_Ads. SetNativeAdsSize silently ignores calls while
        /// it is still null, but ShowNativeAds reads it without a null check.
        /// </summary>
        LoopWrapper.NativeAdsSize nativeAdsSize = null;

        /// <summary>
        /// Last known rewarded-ad status per location string. It is null until Start_Ads.
        /// GetIVPointcutStatus inserts NOT_AVAILABLE for a location it has not seen, while
        /// IsIVAdsAvailable only reads and never inserts.
        /// </summary>
        Dictionary<string, IV_AD_LOCATION_STATUS> ivAdsLocationsAvailable = null;

        /// <summary>
        /// Created empty in Start_Ads along with responseData.
        /// </summary>
        Queue<RewardInfo> mPendingRewardQueue = null;

        /// <summary>
        /// Set true in OnAdView only for mediation-provided interstitials; other full-screen ads
        /// are reported through responseData instead.
        /// </summary>
        bool isAdsOnScreen = false;
        /// <summary>
        /// Tracks banner visibility: OnAdView sets it true for banners and OnAdFinished sets it
        /// false for banners.
        /// </summary>
        bool isBannerOnScreen = false;
        /// <summary>
        /// Last full-screen ad type seen by OnAdView or OnAdFinished, copied from the atlas enum by
        /// numeric value; it starts as BANNER, which those callbacks never assign.
        /// </summary>
        AdType adTypeOnScreen = AdType.BANNER;
        /// <summary>
        /// Queue that the listener callbacks and CheckIncentivesedAdsAvailable append ad events to,
        /// instead of calling game handlers directly; it is null until Start_Ads, so a callback
        /// arriving earlier would fail on Enqueue.
        /// </summary>
        Queue<BaseCallback> responseData = null;

        /// <summary>
        /// The single rewarded request in flight. While it is non-null, TriggerIVPointcut rejects
        /// new requests through their onAdError and IsIVAdsAvailable reports false for every
        /// location.
        /// </summary>
        protected AdsIvPointcutRequest mCurrentRequest = null;
        AdsIvWaitingDeliveryCheck mWaitingDeliveryCheck = null;
        /// <summary>
        /// Reset to 0 in Start_Ads and set to 0.5 by OnAdFinished for full-screen ads, so that
        /// OnIvAdsRequestDone is held back after IvFinish in case a late IvError follows.
        /// </summary>
        float adsFinishedCountdownTime = 0;
        static OnlineLibsOrientationHelper m_orientationHelper;
        #region AYCE
        const string AYCE_KEY = "AYCE_KEY_PLACEHOLDER";

        const string AYCE_SUB_CLIENT_ID = "SUB-CLIENT-ID";
        const string AYCE_IGP_CODE = "GAME-IGP-CODE";
        const string AYCE_VERSION = "MIDlet-Version";
        const string AYCE_PID = "GAME-PRODUCT-ID";
        const string AYCE_GGI = "GAME-GGI";
        const string AYCE_GAME_CLIENT_ID = "GAME-CLIENT-ID";
        const string AYCE_GAME_OPERATOR = "GAME-OPERATOR";
        const string FACEBOOK_PAGE = "FACEBOOK-PAGE";
        const string DRM_TYPE = "DRM-TYPE";

        /// <summary>
        /// AYCE data and its on/off flag; isUseAYCE starts false.
        /// </summary>
        private AYCE_Data ayceData;
        private bool isUseAYCE = false;
        #endregion

        /// <summary>
        /// Interval value of 30 kept next to the timer field it belongs to.
        /// </summary>
        private const float CHECK_INTERNET_INTERVAL_SEC = 30;
        private atlas.Timer s_brideCheckInternetStatusTimer = null;

        bool s_isNeedCallConnectToFedCallback = false;
        int s_connectToFedStatus;

        private bool m_isCRMInitialized = false;
        private bool s_isConfigRefreshed = false;
        private bool m_isLoadedPointcuts = false;
        private PointcutsList m_pointcutsData;
        List<string> m_pointcutStringList;
        private Queue<CRMEvent> m_CRMEventQueue = null;

        const string DC_CACHE_KEY = "Datacenter";

        /// <summary>
        /// Bridge state starts at INITIAL. The two event queues below are created at declaration,
        /// unlike the ad queues, which wait for Start_Ads.
        /// </summary>
        private atlas.BridgeStatus s_bridgeStatus = atlas.BridgeStatus.INITIAL;
        private Queue<BridgeInitializedEvent> m_bridgeInitializedEventQueue = new Queue<BridgeInitializedEvent>();
        private Queue<UserMusicStatusChangedEvent> m_userMusicStatusChangedEventQueue = new Queue<UserMusicStatusChangedEvent>();
        private bool s_bridgeInitialized = false;
        private atlas.Timer s_brideInitRetryTimer = null;
        /// <summary>
        /// Starts at zero, so any server time derived from it equals local time until it is
        /// changed.
        /// </summary>
        private TimeSpan offsetServerTime = TimeSpan.Zero;

        #region GaiaFunctions

        /// <summary>
        /// Gaia, IAP and leaderboard response queues, created at declaration.
        /// </summary>
        private Queue<GaiaInitEvent> mGaiaEventQueue = new Queue<GaiaInitEvent>();
        private Queue<IAPResponseItem> mIAPResponseQueue = new Queue<IAPResponseItem>();
        private Queue<LeaderboardResponseItem> mLeaderboardResponseQueue = new Queue<LeaderboardResponseItem>();

        /// <summary>
        /// Leaderboard submission options, each starting as an empty string.
        /// </summary>
        String mReplaceScoreIf = String.Empty;
        String mExpirationDate = String.Empty;
        String mExpirationDuration = String.Empty;

        private Queue<PopUpResponseItem> mPopUpResponseQueue = new Queue<PopUpResponseItem>();

        /// <summary>
        /// One initialisation flag per library; each starts false.
        /// </summary>
        private bool s_isGaiaInit = false;
        private bool s_isIapInit = false;
        private bool s_isSocialInit = false;
        private bool s_isHestiaInit = false;
        private bool s_isAnubisInit = false;
        private bool s_isSaveGameInit = false;
        private bool s_isSaveGameCloudInit = false;
        private bool s_isOnlineFrameworkInit = false;
        private bool s_isInGameBrowserInit = false;
        private bool s_isIGPInit = false;
        private bool s_isChatLibInit = false;
        private bool s_isCeLibInit = false;
        private bool s_isPopUpsInit = false;
        private bool s_isAdsInit = false;

        private string m_credential;
        private string m_accessToken;
        /// <summary>
        /// Default sound path and the file name used for the stored user profile.
        /// </summary>
        private String soundPath = "wgamepn";
        private Profile profile = default(Profile);
        private string profileFileName = "UserProfile.dat";

        private int screenWidth;
        private int screenHeight;

        private INTERNET_STATUS internetStatus;
        private LoopWrapper.InternetStatusCallback internetStatusHandler;
        private LoopWrapper.InitLibsStatusCallback initLibsStatusHandler;
        System.Action<int> m_connectToFedHandler = null;

        bool m_isRequestStoragePermission = false;

        System.Action<bool> m_userMusicStatusHandler = null;

        #region GaiaFunctions

        /// <summary>
        /// Campaign state starts at NOT_STARTED with an empty campaign string.
        /// </summary>
        private ACTION_RESULT gameCampaignStatus = ACTION_RESULT.NOT_STARTED;
        private String gameCampaign = String.Empty;

        private FacebookUserInfo _facebookUserInfo;
        private bool isFacebookLoggedIn;
        FacebookPostContent m_postContent;

        /// <summary>
        /// Facebook result handlers, one per kind of request, each null until assigned.
        /// </summary>
        private Action<SocialResultCode, bool, string> facebookLogInStatusHandler = null;
        private Action<SocialResultCode, string, string> facebookGetUserIdResultHandler = null;
        private Action<SocialResultCode, string, string> facebookGetUserNameResultHandler = null;
        private Action<SocialResultCode, string, string> facebookGetUserAvatarResultHandler = null;
        private Action<SocialResultCode, string> facebookGetAccessTokenResultHandler = null;

        private System.Action<SocialResultCode> facebookLoginGaiaHandler = null;
        private System.Action<SocialResultCode> facebookPostToWallResultHandler = null;

        private System.Action<string> gameConfigCallback = null;
        private System.Action<int, string> gameGetAssetURLCallback = null;
        private int gaiaResponseGetAssetURL;
        private bool hasResponseGetAssetURL;
        private System.Action<bool, DateTime> m_serverTimeCallback = null;

        private atlas.SNS _supportedGameSNS;
        /// <summary>
        /// Game-service handlers laid out like the Facebook set: login, user fields, access token,
        /// then leaderboard and achievement results.
        /// </summary>
        private Action<SocialResultCode, bool, string> gameServiceLogInStatusHandler = null;
        private Action<SocialResultCode, string, string> gameServiceGetUserIdResultHandler = null;
        private Action<SocialResultCode, string, string> gameServiceGetUserNameResultHandler = null;
        private Action<SocialResultCode, string, string> gameServiceGetUserAvatarResultHandler = null;
        private Action<SocialResultCode, string> gameServiceGetAccessTokenResultHandler = null;

        private Action<SocialResultCode> gameServicePostLeaderboardScoreResultHandler = null;
        private Action<SocialResultCode> gameServiceShowLeaderboardResultHandler = null;
        private Action<SocialResultCode> gameServiceShowAllLeaderboardsResultHandler = null;

        private Action<SocialResultCode> gameServicePostAchievementResultHandler = null;
        private Action<SocialResultCode> gameServiceChangeAchievementResultHandler = null;
        private Action<SocialResultCode> gameServiceResetAchievementsResultHandler = null;
        private Action<SocialResultCode> gameServiceShowAllAchievementsResultHandler = null;

        private Item[] m_items = null;

        private IAPTransactionCompletedCallback m_iapTransactionCompletedCallbackHandler = null;

        private MoreFreeGamesStatus moreFreeGamesStatus;
        private MoreFreeGamesStatus newMoreFreeGamesStatus;
        private System.Action<MoreFreeGamesStatus> moreFreeGamesStatusHandler = null;

        /// <summary>
        /// 100 serves both as the leaderboard entry limit and as the last two arguments of every
        /// native-ad UpdateSize call in this file.
        /// </summary>
        private const int MAX_ENTRY_AMOUNT = 100;
        private const int OFFSET = 0;
        private const bool CENTER_AROUND_USER = true;

        /// <summary>
        /// Static, so the leaderboard list and its callback array are shared by every LoopWrapper
        /// instance rather than held per instance.
        /// </summary>
        private static LeaderboardList s_leaderboards = null;
        private static atlas.Gaia.CallbackDelegate_GetLeaderboard[] s_leaderboardCallbackPtr = null;
        GetLeaderboardCallback m_getLeaderboardCallbackHandler = null;
        string mLeaderboardName;
        private bool mIsAscendent;


        private OfflineItem[] m_offlineItemData = null;
        private PopUpRedirectCallback m_popUpRedirectCallbackHandler = null;
        private PopUpShownCallback m_popUpShownCallbackHandler = null;
        private PopUpClosedCallback m_popUpClosedCallbackHandler = null;

        POP_UP_POSITION m_popUpPosition;

        // PN
        private const string DID_ONLINE_PN_REGISTER_KEY = "didOnlinePNRegister";


        /// <summary>
        /// Integer markers for the push-registration and permission-asked states, kept under the
        /// string keys declared beside them.
        /// </summary>
        private const int REGISTERRED = 1;
        private const int UNREGISTERRED = 0;
        private const string DID_PN_ASK_PERMISSION = "didPNAskPermission";
        private const int PN_PERMISSION_ASKED = 1;
        private const int PN_PERMISSION_NOT_ASKED = 0;

        private bool _shouldImportFriend;

        /// <summary>
        /// Social events and social requests are held in separate queues; the static flag below
        /// records whether a social request is running, shared across instances.
        /// </summary>
        private Queue<SocialEvent> _queuedSocialEvents;
        private bool _isLoggingOut = false;

        private Queue<SocialEvent> _queuedSocialRequests;

        static bool _isRunningSocialRequest = false;

        private Queue<UserProfileEvent> m_UserProfileEventQueue;

        // POPUP
        SetAgeCallback setAgeHandlers = null;

        #region CallbackEvent

        private String responseGetAssetURL = String.Empty;

        /// <summary>
        /// Static age-gate values and handler, shared across instances.
        /// </summary>
        private static Dictionary<string, int> ageGateValues;
        private static Action ageGateHandler;

        /// <summary>
        /// Wait time of 30 before the age is sent to Gaia.
        /// </summary>
        private float timeWaitSendAgeToGaia = 30f;

        #endregion

        #endregion

        #endregion


        #region Public Method
        /// <summary>
        /// Returns a fixed version string; nothing is read at run time.
        /// </summary>
        public static string GetGartaNixVersion()
        {
            return "Atlas.7.0.0.35ca";
        }

        public static string GetLibrariesRevision()
        {
            // Fixed text with one library per line, each as name:revision and ending with a
            // newline.
            return "Atlas:d315\nAdsManager:15.0.0_noIronSourceMediationForAdMobAndFacebook\nAndroidFramework:23187\nAnubisLib:2.3.5\nCELib:4.0.4\nChatLibv2:3.1.3\nCRM:3.1.4\nCurl:7.59.5\nGaia:3.1.0\nGLAdsV2:4.0.7\nGLOTv3:2.3.11\nglwebtools:2.2.8\nIAP:72813\nIGPLib:IGPLib_for_Atlas_updated_to_4.0.2\nIGBLib:5.1.7\niOSCorePackage:3.0.0\nJsoncpp:2.2.3\nLiveLogger:3.2.0\nOfflineItemsV2:3.4.0\nOnlineFramework:10.0.0\nOnlineLibsUtils:6.4.0\nOpenssl:1.2.13\nPopupsLib:5.1.2\nRapidJSON:1.1.4\nSaveGameLib:2.4.6\nGLSocialLib:6.4.0\ntvOSCorePackage:68778\nWindows8CorePackage:3070\nasio:1.10.6\nZlib:1.2.12\nPugixmlib:58234\n";
        }

        #region Bridge

        /// <summary>
        /// Empty constructor; the ad state is set up later by Start_Ads, not here.
        /// </summary>
        public LoopWrapper()
        {
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public void SetLoopSetting(atlas.GameConfig currentSetting)
        {
            // Keeps the caller's config object itself, so GetLoopConfig hands back the same
            // reference and later changes to it are visible through both.
            this.currentSetting = currentSetting;
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public atlas.GameConfig GetLoopConfig()
        {
            return currentSetting;
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public string GetJSONLoopConfig()
        {
            // Serialises whatever config SetLoopSetting last stored, using Unity's JsonUtility.
            return JsonUtility.ToJson(currentSetting);
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public bool ShouldShowAgeGate()
        {
            // True when the COPPA flow is SHOW_AGEGATE or BLOCKED; GetCoppaFlow is queried once
            // for each comparison.
            return Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.SHOW_AGEGATE || Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.BLOCKED;
        }

        #endregion // Bridge

        #region Ads


        /// <summary>
        /// Init
        /// </summary>
        private void Start_Ads()
        {
            Utility.Log("[GartaNix.AdsHelper] Start, register listener");
            // Registers this instance so that AdsManager calls the OnAd* methods of the
            // AdsListener region.
            atlas.AdsManager.RegisterAdListener(this);

            ivAdsLocationsAvailable = new Dictionary<string, LoopWrapper.IV_AD_LOCATION_STATUS>();
            nativeAdsSize = new LoopWrapper.NativeAdsSize();
            // Default native region: origin 0,0, size 50 by 10 in the percent units that
            // SetNativeAdsSize produces, with 100 for the last two values.
            nativeAdsSize.UpdateSize(
                0,
                0,
                50,
                10,
                MAX_ENTRY_AMOUNT,
                MAX_ENTRY_AMOUNT
                );

            // The ad event and reward queues are created here, so listener events delivered before
            // Start_Ads have no queue to go into.
            responseData = new Queue<BaseCallback>();
            mPendingRewardQueue = new Queue<RewardInfo>();

            adsFinishedCountdownTime = 0;
        }

        /// <summary>
        /// Set the native ads size follow % of screen
        /// 0..100
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetNativeAdsSize(float x, float y, float width, float height)
        {
            if (nativeAdsSize != null)
            {
                // Converts pixels to a percent of the screen, rounded up. On a 1080-wide screen
                // x=540 gives 540/1080*100 = 50, and x=110 gives 10.19, which CeilToInt turns into
                // 11. Screen.width is an int, but x is a float, so the division keeps its
                // fraction.
                uint X = (uint)Mathf.CeilToInt(x / Screen.width * 100);
                uint Y = (uint)Mathf.CeilToInt(y / Screen.height * 100);
                uint Size_X = (uint)Mathf.CeilToInt(width / Screen.width * 100);
                uint Size_Y = (uint)Mathf.CeilToInt(height / Screen.height * 100);

                // Only the position and size change; Width and Height are always passed as
                // MAX_ENTRY_AMOUNT (100).
                nativeAdsSize.UpdateSize(X, Y, Size_X, Size_Y, MAX_ENTRY_AMOUNT, MAX_ENTRY_AMOUNT);
            }
        }

        [LoopDummyMethodInfo(DummyBody = "return false;")]
        public bool IsAdsOnScreen()
        {
            return isAdsOnScreen;
        }

        [LoopDummyMethodInfo(DummyBody = "return false;")]
        public bool IsBannerOnScreen()
        {
            return isBannerOnScreen;
        }

        [LoopDummyMethodInfo(DummyBody = "return AdType.BANNER;")]
        public AdType GetAdTypeOnScreen()
        {
            return adTypeOnScreen;
        }

        [LoopDummyMethodInfo(DummyArgs = "ref int size_x, ref int size_y")]
        public void GetBannerSize(ref int size_x, ref int size_y)
        {
            atlas.AdsManager.GetBannerSize(ref size_x, ref size_y);
        }

        [LoopDummyMethodInfo(DummyArgs = "ref int size_x, ref int size_y, int renderWidth, int renderHeight")]
        public void GetGLAdsBannerSize(ref int size_x, ref int size_y, int renderWidth, int renderHeight)
        {
            atlas.GLAds.GetBannerSize(ref size_x, ref size_y, renderWidth, renderHeight);
        }

        public void ShowBanner(string jsondata)
        {
            Utility.Log("[GartaNix.AdsHelper] ShowBanner");
        
            // An unparsable JSON string or an empty location makes GetAdsLocation return null, and
            // then nothing is shown.
            string location = GetAdsLocation(jsondata);
            if (location != null)
            {
                // When IsIPhoneX is true the top-centred banner is drawn 40 units lower; otherwise
                // it sits at offset 0.
                if (IsIPhoneX)
                {
                    atlas.AdsManager.ShowBanner(location, 0, 40, atlas.AdsManager.AdsAlign.TOP_CENTER);
                }
                else
                {
                    atlas.AdsManager.ShowBanner(location, 0, 0, atlas.AdsManager.AdsAlign.TOP_CENTER);
                }
            }
        }

        public void ShowInterstitial(string jsondata)
        {
            Utility.Log("[GartaNix.AdsHelper] ShowInterstitial");

            string location = GetAdsLocation(jsondata);
            if (location != null)
            {
                // The show handlers receive the parsed location before AdsManager is asked to show
                // the interstitial, whether or not that call succeeds.
                if (showAdInterstitialHandlers != null)
                {
                    showAdInterstitialHandlers.Invoke(location);
                }
                atlas.AdsManager.ShowInterstitial(location);
            }
        }

        public void CheckIncentivesedAdsAvailable(string jsondata)
        {
            Utility.Log("[GartaNix.AdsHelper] CheckIncentivesedAdsAvailable");

            string location = GetAdsLocation(jsondata);
            if (location != null)
            {
                // Only trigger check if state is not already checked
                if (GetIVPointcutStatus(location) != IV_AD_LOCATION_STATUS.IS_CHECKING)
                {
                    // The status is marked IS_CHECKING before the library call, so a callback that
                    // arrives during the call overwrites it rather than being overwritten.
                    UpdateIVPointcutStatus(location, IV_AD_LOCATION_STATUS.IS_CHECKING);

                    atlas.AdsManager.AdsResult result = atlas.AdsManager.CheckAdAvailable(atlas.AdsManager.AdType.INCENTIVISED, location);

                    if (result != atlas.AdsManager.AdsResult.SUCCESS)
                    {
                        // AdsManagerLib don't send OnAdCheck callback in case of failure
                        // Make him here
                        UpdateIVPointcutStatus(location, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
                        responseData.Enqueue(new AdsIvAvailableEvent(atlas.AdsManager.AvailabilityStatus.NOT_AVAILABLE, location));
                    }
                }
            }
        }

        /// <summary>
        /// Needs ivAdsLocationsAvailable to exist (created in Start_Ads). An unknown location is
        /// first stored as NOT_AVAILABLE, so the first check of any location passes the IS_CHECKING
        /// guard.
        /// </summary>
        private IV_AD_LOCATION_STATUS GetIVPointcutStatus(string location)
        {
            if (!ivAdsLocationsAvailable.ContainsKey(location))
            {
                ivAdsLocationsAvailable.Add(location, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
            }

            return ivAdsLocationsAvailable[location];
        }

        /// <summary>
        /// Inserts the location if it is new and overwrites it otherwise, so each location keeps
        /// exactly one status.
        /// </summary>
        private void UpdateIVPointcutStatus(string location, IV_AD_LOCATION_STATUS status)
        {
            Utility.Log("[GartaNix.AdsHelper] Update location : " + location + " with status : " + status);

            if (ivAdsLocationsAvailable.ContainsKey(location))
            {
                ivAdsLocationsAvailable[location] = status;
            }
            else
            {
                ivAdsLocationsAvailable.Add(location, status);
            }
        }

        [LoopDummyMethodInfo(DummyBody = "return false;")]
        public bool IsIVAdsAvailable(string location)
        {
            bool isAvailable = false;

            // The null check lets this run before Start_Ads and return false. An unknown location
            // also returns false and, unlike GetIVPointcutStatus, adds no entry.
            if (ivAdsLocationsAvailable != null && ivAdsLocationsAvailable.ContainsKey(location))
            {
                // Another request on same location should not be send if there is already AdsIvPointcutRequest running
                if (ivAdsLocationsAvailable[location] == IV_AD_LOCATION_STATUS.AVAILABLE &&
                    mCurrentRequest == null)
                {
                    isAvailable = true;
                }
            }

            return isAvailable;
        }

        [LoopDummyMethodInfo(DummyBody = "if (req.onAdError != null) req.onAdError();", DummyArgs = "AdsIvPointcutRequest req")]
        public void TriggerIVPointcut(AdsIvPointcutRequest request)
        {
            // The request must not be null: its pointcutName is used as the ad location and its
            // waitingForDelivery flag is passed straight to ShowIncentivized.
            string location = request.pointcutName;
            bool waitingForDelivery = request.waitingForDelivery;
            Utility.Log("[GartaNix.AdsHelper] ShowIncentivized location=" + location);

            if (mCurrentRequest == null)
            {
                // The request is stored before ShowIncentivized is called, so IsIVAdsAvailable
                // already reports false while the call runs.
                mCurrentRequest = request;

                atlas.AdsManager.AdsResult result = atlas.AdsManager.ShowIncentivized(location, waitingForDelivery);

                // On a failed show the caller's onAdError runs first, then OnIvAdsRequestDone is
                // called for this request.
                if (result != atlas.AdsManager.AdsResult.SUCCESS)
                {
                    Utility.Log("[GartaNix.AdsHelper] ShowIncentivized Invoked Error=" + result.ToString());
                    if (mCurrentRequest.onAdError != null)
                    {
                        mCurrentRequest.onAdError.Invoke();
                    }
                    OnIvAdsRequestDone();
                }
            }
            else
            {
                // Error case: Another IV is already running
                if (request.onAdError != null)
                {
                    request.onAdError.Invoke();
                }
            }
        }

        public void ShowNativeAds(string jsondata)
        {
            Utility.Log("[GartaNix.AdsHelper] ShowNativeAds");

            string location = GetAdsLocation(jsondata);
            if (location != null)
            {
                // Passes the rectangle held in nativeAdsSize (the Start_Ads defaults or the last
                // SetNativeAdsSize values), with Width and Height of 100 and a fixed "ignored"
                // string as the last argument.
                atlas.AdsManager.ShowNativeAds(
                    location, nativeAdsSize.X, nativeAdsSize.Y,
                    nativeAdsSize.Size_X, nativeAdsSize.Size_Y, nativeAdsSize.Width, nativeAdsSize.Height,
                    "ignored");
            }
        }

        public void HandleBackPressed()
        {
            // Forwards the back-button press to GLAds without checking which ad, if any, is on
            // screen.
            atlas.GLAds.OnBackPressed();
        }

        /// <summary>
        /// Get the ads_locationField of the json data
        /// </summary>
        /// <param name="jsondata"></param>
        /// <returns></returns>
        private string GetAdsLocation(string jsondata)
        {
            // Parses jsondata into CrmJsonAdsData and returns its ads_location. For example
            // {"ads_location":"main_menu"} gives "main_menu". A parse exception, a null result or
            // a missing or empty field all return null, which every caller treats as "do nothing".
            CrmJsonAdsData crmData = null;
            try
            {
                crmData = JsonUtility.FromJson<CrmJsonAdsData>(jsondata);
            }
            catch (System.Exception ex)
            {
                Utility.Log("[GartaNix.AdsHelper] GetAdsLocation can't parse jsondata");
                Utility.Log("[GartaNix.AdsHelper] GetAdsLocation Exception = " + ex.ToString());
                return null;
            }

            string location = crmData != null ? crmData.ads_location : null;

            if (!string.IsNullOrEmpty(location))
            {
                Utility.Log("[GartaNix.AdsHelper] GetAdsLocation " + location);
                return location;
            }

            Utility.Log("[GartaNix.AdsHelper] GetAdsLocation parse ads location failed");
        
            return null;
        }

        public void HideBanner()
        {
            Utility.Log("[GartaNix.AdsHelper] HideBanner");
            atlas.AdsManager.HideAd(atlas.AdsManager.AdType.BANNER);
        }

        public void HideNative()
        {
            atlas.AdsManager.HideAd(atlas.AdsManager.AdType.NATIVE);
        }

        public void HideInterstitial()
        {
            atlas.AdsManager.HideAd(atlas.AdsManager.AdType.INTERSTITIAL);
        }

        public void HideAllAds()
        {
            Utility.Log("[GartaNix.AdsHelper] HideAllAds");
            // Hides all four ad types in turn: banner, native, incentivised, interstitial. The
            // single-type Hide methods above each cover only one of them.
            atlas.AdsManager.HideAd(atlas.AdsManager.AdType.BANNER);
            atlas.AdsManager.HideAd(atlas.AdsManager.AdType.NATIVE);
            atlas.AdsManager.HideAd(atlas.AdsManager.AdType.INCENTIVISED);
            atlas.AdsManager.HideAd(atlas.AdsManager.AdType.INTERSTITIAL);
        }

        /// <summary>
        /// Callback registration function
        /// These callbacks let you know when the Ads are shown or hidden
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void YourFullScreenAdsShownCallback()
        /// {
        ///    // One Full Screen Ads has been shown
        /// }
        /// </param>
        public void RegisterFullScreenAdOnScreenCallback(FullscreenAdOnScreenCallback callback)
        {
            // Adding a callback that is already registered makes it run twice; -= in the
            // UnRegister method removes one occurrence per call. Combining onto a null delegate
            // with += is valid and simply yields the callback.
            fullscreenAdOnScreenHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// </summary>
        /// <param name="callback">
        /// same callback function than the function passed to the registration
        /// </param>
        public void UnRegisterFullScreenAdOnScreenCallback(FullscreenAdOnScreenCallback callback)
        {
            fullscreenAdOnScreenHandlers -= callback;
        }

        /// <summary>
        /// Callback registration function
        /// These callbacks let you know when the Ads are hidden
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void YourFullScreenAdsShownFinishCallback()
        /// {
        ///    // One Full Screen Ads has been shown
        /// }
        /// </param>
        public void RegisterFullScreenAdFinishCallback(FullscreenAdFinishCallback callback)
        {
            fullscreenAdFinishHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// </summary>
        /// <param name="callback">
        /// same callback function than the function passed to the registration
        /// </param>
        public void UnRegisterFullScreenAdFinishCallback(FullscreenAdFinishCallback callback)
        {
            fullscreenAdFinishHandlers -= callback;

        }

        /// <summary>
        /// Callback registration function
        /// These callbacks let you know when the Ads are PAUSE USER MUSIC
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void PauseUserMusicCallback()
        /// {
        ///    // Pause user music 
        /// }
        /// </param>
        public void RegisterPauseUserMusicCallback(PauseUserMusicCallback callback)
        {
            // The same += and -= rules as the full-screen callbacks apply to the music and IV
            // handler chains.
            pauseUserMusicHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// </summary>
        /// <param name="callback">
        /// same callback function than the function passed to the registration
        /// </param>
        public void UnRegisterPauseUserMusicCallback(PauseUserMusicCallback callback)
        {
            pauseUserMusicHandlers -= callback;
        }

        /// <summary>
        /// Callback registration function
        /// These callbacks REPLUME USER MUSIC when ads close
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void ResumeUserMusicCallback()
        /// {
        ///    // REPLUME USER MUSIC
        /// }
        /// </param>
        public void RegisterResumeUserMusicCallback(ResumeUserMusicCallback callback)
        {
            resumeUserMusicHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// </summary>
        /// <param name="callback">
        /// same callback function than the function passed to the registration
        /// </param>
        public void UnRegisterResumeUserMusicCallback(ResumeUserMusicCallback callback)
        {
            resumeUserMusicHandlers -= callback;
        }


        /// <summary>
        /// Callback registration function
        /// receive this callback when IV is Refreshed or the status is NotAvailable
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void IVAdsAvailableCallback()
        /// {
        ///    // if (ivAdsStatus == AdsIvAdsStatus.IV_NOT_AVAILABLE) => disable buttom IV
        ///    // else if (ivAdsStatus == AdsIvAdsStatus.IV_REFRESHED) => Check IV is available. If it is, you can enable buttom IV
        /// }
        /// </param>
        public void RegisterIVAdsAvailableCallback(IVAdsAvailableCallback callback)
        {
            ivAdsAvailableHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void IVAdsAvailableCallback()
        /// {
        ///    // if (ivAdsStatus == AdsIvAdsStatus.IV_NOT_AVAILABLE) => disable buttom IV
        ///    // else if (ivAdsStatus == AdsIvAdsStatus.IV_REFRESHED) => Check IV is available. If it is, you can enable buttom IV
        /// }
        /// </param>
        public void UnRegisterIVAdsAvailableCallback(IVAdsAvailableCallback callback)
        {
            ivAdsAvailableHandlers -= callback;
        }

        /// <summary>
        /// Callback registration function
        /// receive this callback when CMS Interstitial will be show
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void ShowAdInterstitialCallback(string ads_location)
        /// {
        /// }
        /// </param>
        public void RegisterShowAdInterstitialCallback(ShowAdInterstitialCallback callback)
        {
            // The show handlers are called by ShowInterstitial with the ads_location string taken
            // from its JSON.
            showAdInterstitialHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void ShowAdInterstitialCallback(string ads_location)
        /// {
        /// }
        /// </param>
        public void UnRegisterShowAdInterstitialCallback(ShowAdInterstitialCallback callback)
        {
            showAdInterstitialHandlers -= callback;
        }

        /// <summary>
        /// Callback registration function
        /// receive this callback when CMS Interstitial got some error
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void OnAdInterstitialErrorCallback(string ads_location)
        /// {
        /// }
        /// </param>
        public void RegisterOnAdInterstitialErrorCallback(OnAdInterstitialErrorCallback callback)
        {
            // The error and finish handler chains follow the same += and -= rules as the other
            // registrations.
            onAdInterstitialErrorHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// receive this callback when CMS Interstitial got some error
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void OnAdInterstitialErrorCallback(string ads_location)
        /// {
        /// }
        /// </param>
        public void UnRegisterOnAdInterstitialErrorCallback(OnAdInterstitialErrorCallback callback)
        {
            onAdInterstitialErrorHandlers -= callback;
        }

        /// <summary>
        /// Callback registration function
        /// receive this callback when CMS Interstitial finish
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void OnAdInterstitialFinishedCallback(string ads_location, bool ads_finished)
        /// {
        /// }
        /// </param>
        public void RegisterOnAdInterstitialFinishedCallback(OnAdInterstitialFinishedCallback callback)
        {
            onAdInterstitialFinishedHandlers += callback;
        }

        /// <summary>
        /// Callback unregistration function
        /// receive this callback when CMS Interstitial finish
        /// </summary>
        /// <param name="callback">
        /// - the callback function must follow this pattern :
        /// void OnAdInterstitialFinishedCallback(string ads_location, bool ads_finished)
        /// {
        /// }
        /// </param>
        public void UnRegisterOnAdInterstitialFinishedCallback(OnAdInterstitialFinishedCallback callback)
        {
            onAdInterstitialFinishedHandlers -= callback;
        }

        #endregion

        #region AdsListener

        public void OnAdLoaded(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, String location)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdLoaded adType:" + adType + " adProvider:" + adProvider + "  location:" + location);
            // Every load queues AdsLoaded; a rewarded load also queues IvLoaded right after it, so
            // one IV load produces two events in that order.
            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsLoaded, false, String.Empty));
            if (adType == atlas.AdsManager.AdType.INCENTIVISED)
            {
                responseData.Enqueue(new AdsEvent(EAdsEventType.IvLoaded, false, String.Empty));
            }
        }

        public void OnAdView(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, String location, string uuid, int campaignID, int creativeID)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdView adType:" + adType + " adProvider:" + adProvider + "  location:" + location);

            // Banners and native ads do not count as full-screen and leave adTypeOnScreen
            // unchanged; the cast maps the atlas enum to LoopWrapper.AdType by numeric value.
            if (adType != atlas.AdsManager.AdType.BANNER && adType != atlas.AdsManager.AdType.NATIVE)
            {
                adTypeOnScreen = (LoopWrapper.AdType)adType;
                // A mediation interstitial sets isAdsOnScreen and calls the on-screen handlers at
                // once, inside the callback. Any other full-screen ad instead queues
                // AdsFullScreenShow and leaves isAdsOnScreen untouched.
                if (adProvider == atlas.AdsManager.AdProvider.MEDIATION && adType == atlas.AdsManager.AdType.INTERSTITIAL)
                {
                    isAdsOnScreen = true;
                    if (fullscreenAdOnScreenHandlers != null)
                    {
                        fullscreenAdOnScreenHandlers.Invoke();
                    }
                }
                else
                {
                    responseData.Enqueue(new AdsEvent(EAdsEventType.AdsFullScreenShow, false, String.Empty));
                }
            }

            if (adType == atlas.AdsManager.AdType.INCENTIVISED)
            {
                // A rewarded view also queues IvView, after the AdsFullScreenShow event from the
                // branch above.
                responseData.Enqueue(new AdsEvent(EAdsEventType.IvView, false, String.Empty));
            }

            if (adType == atlas.AdsManager.AdType.BANNER)
            {
                isBannerOnScreen = true;
            }
        }

        public void OnAdError(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, atlas.AdsManager.SdkResult errorCode, String location)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdError adType:" + adType + " adProvider:" + adProvider + " errorCode:" + errorCode + "  location:" + location);

            if (adType == atlas.AdsManager.AdType.INCENTIVISED)
            {
                // A rewarded error marks its location NOT_AVAILABLE, so IsIVAdsAvailable returns
                // false there until a later availability check reports otherwise.
                UpdateIVPointcutStatus(location, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
                responseData.Enqueue(new AdsEvent(EAdsEventType.IvError, false, String.Empty));
            }
            if (adType == atlas.AdsManager.AdType.INTERSTITIAL)
            {
                // isNonGladsAd is true for every provider other than GLADS. Only the interstitial
                // error event carries the location; the IV error event carries an empty string.
                bool isNonGladsAd = (adProvider != atlas.AdsManager.AdProvider.GLADS);
                responseData.Enqueue(new AdsEvent(EAdsEventType.InterstitialError, isNonGladsAd, location));
            }
        }

        public void OnAdClicked(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, String location, string uuid)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdClicked adType:" + adType + " adProvider:" + adProvider + "  location:" + location);
            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsClick, false, String.Empty));
        }

        public void OnAdFinished(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, String location, string uuid, int campaignID, int creativeID)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdFinished adType:" + adType + " adProvider:" + adProvider + "  location:" + location);

            bool isNonGladsAd = (adProvider != atlas.AdsManager.AdProvider.GLADS);

            // Only rewarded and interstitial ads produce the full-screen hide event and start the
            // countdown; a banner only clears isBannerOnScreen.
            if (adType == atlas.AdsManager.AdType.INCENTIVISED || adType == atlas.AdsManager.AdType.INTERSTITIAL)
            {
                adTypeOnScreen = (LoopWrapper.AdType)adType;
                // Note: This is not a real hide, only notice when full-screen ads (IVs or Interstitials) are hiding is receive!!
                responseData.Enqueue(new AdsEvent(EAdsEventType.AdsFullScreenHide, isNonGladsAd, String.Empty));

                if (adType == atlas.AdsManager.AdType.INCENTIVISED)
                {
                    // A finished rewarded ad cannot be shown again at that location, so its status
                    // drops to NOT_AVAILABLE until a new check marks it available.
                    UpdateIVPointcutStatus(location, IV_AD_LOCATION_STATUS.NOT_AVAILABLE);
                    responseData.Enqueue(new AdsEvent(EAdsEventType.IvFinish, false, String.Empty));
                }

                if (adType == atlas.AdsManager.AdType.INTERSTITIAL)
                {
                    // The interstitial finish event carries both the provider flag and the
                    // location, the same fields as the interstitial error event.
                    responseData.Enqueue(new AdsEvent(EAdsEventType.InterstitialFinished, isNonGladsAd, location));
                }

                // On some devices, IvError is received sometimes after IvFinish
                // Wait a short time before calling OnIvAdsRequestDone to avoid this case
                adsFinishedCountdownTime = 0.5f;
            }

            if (adType == atlas.AdsManager.AdType.BANNER)
            {
                // Clears the flag that OnAdView set for banners.
                isBannerOnScreen = false;
            }
        }


        public void OnAdRequest(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, String location)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdRequest adType:" + adType + " adProvider:" + adProvider + "  location:" + location);
            // Request and provider-change notices are queued for every ad type with no location
            // attached.
            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsRequest, false, String.Empty));
        }

        public void OnAdChangeProvider(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, String location)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdChangeProvider adType:" + adType + " adProvider:" + adProvider + "  location:" + location);
            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsChangeProvider, false, String.Empty));
        }

        public void OnAdCheckAdAvailable(atlas.AdsManager.AdType adType, atlas.AdsManager.AvailabilityStatus status, String location)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdCheckAdAvailable adType:" + adType + " status:" + status + "  location:" + location);

            if (adType == atlas.AdsManager.AdType.INCENTIVISED)
            {
                // The availability status is cast by numeric value into IV_AD_LOCATION_STATUS and
                // stored, which also ends the IS_CHECKING state set by
                // CheckIncentivesedAdsAvailable. A non-rewarded availability callback changes
                // nothing.
                UpdateIVPointcutStatus(location, (IV_AD_LOCATION_STATUS)status);
                responseData.Enqueue(new AdsIvAvailableEvent(status, location));
            }
        }

        #endregion // AdsListener

        #endregion // Public Method

    }

    // end of namespace
}
