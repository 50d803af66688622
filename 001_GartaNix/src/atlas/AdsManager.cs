/*
 * Connects C# code to a native library named Atlas for showing and managing ads. Public static
 * wrappers pass show, hide, position and availability requests to exported native functions,
 * converting enum arguments to ints, and return the native status as AdsResult. Outcomes come back
 * separately through native callbacks. RegisterCallbacks gives native code fourteen delegates kept
 * in static fields. Each delegate locks the shared listener set, copies it and converts raw ints
 * back into this class's enums before calling the matching IAdsListener method on each registered
 * listener.
 */
using System.Runtime.InteropServices;
using AOT;
using System.Collections.Generic;
using System.ComponentModel;

namespace atlas
{
	/// <summary>
	/// Holds only static members and nested types, so all callers share one listener set and one
	/// set of callback delegates.
	/// </summary>
	public class AdsManager
	{
		/// <summary>
		/// The members are numbered from 0 in declaration order (ADMOB = 0 through MEDIATION = 6),
		/// and these numbers are the raw ints native callbacks pass as adProvider. Each Description
		/// string repeats the member name; it can only be read through reflection.
		/// </summary>
		public enum AdProvider : int
		{
			[Description("ADMOB")]
			ADMOB,
			[Description("FAN")]
			FAN,
			[Description("GLADS")]
			GLADS,
			[Description("UNITYADS")]
			UNITYADS,
			[Description("VUNGLE")]
			VUNGLE,
			[Description("MOPUB")]
			MOPUB,
			[Description("MEDIATION")]
			MEDIATION,
		}

		/// <summary>
		/// Returned by every wrapper below. SUCCESS is 0, and the rest follow in order up to
		/// AD_PROVIDER_PRIORITY_MAP_IS_EMPTY = 11. A native return outside that range still casts,
		/// but to an unnamed value.
		/// </summary>
		public enum AdsResult : int
		{
			SUCCESS,
			LIB_NOT_INITIALIZED,
			LIB_ALREADY_INITIALIZED,
			TYPE_NOT_SUPPORTED,
			JSON_PARSE_FAIL,
			FAIL_TO_GET_INSTANCE,
			LIBRARY_IS_BUSY, 
			MISSED_CONFIGURATION,
			EMPTY_LOCATION,
			EMPTY_PLACEMENT_ID,
			AD_IS_NOT_READY,
			AD_PROVIDER_PRIORITY_MAP_IS_EMPTY
		}

		/// <summary>
		/// Error codes passed to IAdsListener.OnAdError. Zero here means ADS_UNKNOWN_ERROR and -1
		/// means no error, unlike AdsResult, where zero is SUCCESS. Codes are grouped in numeric
		/// ranges by the prefix on their names.
		/// </summary>
		public enum SdkResult : int
		{
			ADS_UNKNOWN_ERROR = 0,
			ADS_NO_ERROR = -1,
			ADS_UNKNOWN_EVENT_TYPE = -2,
			ADS_UNSUPORTED_MODULE = -4,
			ADS_MODULE_NOT_CONFIGURED = -5,
			ADS_HIDE_BEFORE_LOAD = 100,
			ADS_NATIVE_LAYOUT_FAIL = 101,
			ADS_FAN_NETWORK_ERROR = 1000,
			ADS_FAN_NO_FILL = 1001,
			ADS_FAN_AD_LOAD_TOO_FREQ = 1002,
			ADS_FAN_SERVER_ERROR = 2000,
			ADS_FAN_INTERNAL_ERROR = 2001,
			/// <summary>
			/// The two placement-expired codes, 606 and 1203, sit outside the 1000 and 2000 block
			/// used by the other ADS_FAN_ values, so a range check on that block would miss them.
			/// </summary>
			ADS_FAN_PLACEMENT_EXPIRED = 606,
			ADS_FAN_PLACEMENT_EXPIRED2 = 1203,
			ADS_ADMOB_INTERNAL_ERROR = 5001,
			ADS_ADMOB_INVALID_REQUEST = 5002,
			ADS_ADMOB_NETWORK_ERROR = 5003,
			ADS_ADMOB_NO_FILL = 5004,
			ADS_GLADS_FAIL_TO_GET_INSTANCE = 6001,
			ADS_GLADS_REASON_NONE = 6002,
			ADS_GLADS_REASON_INVALID_FORMAT = 6003,
			ADS_GLADS_REASON_TIMEOUT = 6004,
			ADS_GLADS_REASON_NETWORK_ERROR = 6005,
			ADS_GLADS_REASON_NO_AD_AVAILABLE = 6006,
			ADS_GLADS_REASON_ALREADY_SHOWING = 6007,
			ADS_GLADS_REASON_CANCELLED = 6008,
			UNITY_ADS_NOT_INITIALIZED = 7001,
			UNITY_ADS_INITIALIZED_FAILED = 7002,
			UNITY_ADS_INVALID_ARG = 7003,
			UNITY_ADS_VIDEO_PLAYER_ERROR = 7004,
			UNITY_ADS_INIT_SANITY_CHECK_FAIL = 7005,
			UNITY_ADS_AD_BLOCKER_DETECTED = 7006,
			UNITY_ADS_FILE_IO_ERROR = 7007,
			UNITY_ADS_DEVICE_ID_ERROR = 7008,
			UNITY_ADS_SHOW_ERROR = 7009,
			UNITY_ADS_INTERNAL_ERROR = 7010,
			VUNGLE_NOT_INITIALIZED = 8001,
			VUNGLE_SHOW_ERROR = 8002,
			ADS_MOPUB_NO_FILL = 9000,
			ADS_MOPUB_WARMUP = 9001,
			ADS_MOPUB_SERVER_ERROR = 9002,
			ADS_MOPUB_INTERNAL_ERROR = 9003,
			ADS_MOPUB_CANCELLED = 9004,
			ADS_MOPUB_NO_CONNECTION = 9005,
			ADS_MOPUB_ADAPTER_NOT_FOUND = 9006,
			ADS_MOPUB_ADAPTER_CONFIGURATION_ERROR = 9007,
			ADS_MOPUB_NETWORK_TIMEOUT = 9008,
			ADS_MOPUB_NETWORK_NO_FILL = 9009,
			ADS_MOPUB_NETWORK_INVALID_STATE = 9010,
			ADS_MOPUB_MRAID_LOAD_ERROR = 9011,
			ADS_MOPUB_VIDEO_CACHE_ERROR = 9012,
			ADS_MOPUB_VIDEO_DOWNLOAD_ERROR = 9013,
			ADS_MOPUB_VIDEO_NOT_AVAILABLE = 9014,
			ADS_MOPUB_VIDEO_PLAYBACK_ERROR = 9015,
			ADS_MOPUB_UNSPECIFIED = 9016,
		}

		/// <summary>
		/// Numbered 0 to 4 in declaration order.
		/// </summary>
		public enum AdsState : int
		{
			IDLE,
			PRELOADING,
			LOADING,
			AD_LOADED,
			ON_SCREEN
		}

		/// <summary>
		/// Cast to int for HideAd and CheckAdAvailable, and rebuilt from the raw adType int in each
		/// callback, so BANNER = 0 through INCENTIVISED = 3 must match the native numbering.
		/// </summary>
		public enum AdType : int
		{
			[Description("BANNER")]
			BANNER,
			[Description("INTERSTITIAL")]
			INTERSTITIAL,
			[Description("NATIVE")]
			NATIVE,
			[Description("INCENTIVISED")]
			INCENTIVISED,
		}
		/// <summary>
		/// Delivered to listeners through OnAdCheckAdAvailable, where it is cast from the second
		/// raw int of that callback.
		/// </summary>
		public enum AvailabilityStatus : int
		{
			NOT_AVAILABLE,
			CAPPING_REACHED,
			AVAILABLE
		}
		public enum AdsCheckResult : int
		{
			AD_IS_READY,
			INVALID_AD,
			WAITING_FOR_CACHE,
			NO_FILL_RESPONSE,
			NETWORK_ERROR
		}

		/// <summary>
		/// Passed to native code as its int value, 0 for TOP_LEFT through 5 for BOTTOM_RIGHT, as
		/// the anchor argument of ShowBanner and ChangeBannerPosition.
		/// </summary>
		public enum AdsAlign : int
		{
			TOP_LEFT,
			TOP_RIGHT,
			TOP_CENTER,
			BOTTOM_CENTER,
			BOTTOM_LEFT,
			BOTTOM_RIGHT
		};

		public enum Gender : int
		{	
			UNKNOWN,
			MALE,
			FEMALE
		};

		/// <summary>
		/// Implemented by game code and added with RegisterAdListener. Every method is called from
		/// inside the lock on s_lock, on whichever thread native code uses for the callback.
		/// </summary>
		public interface IAdsListener 
		{
			void OnAdLoaded(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location);
			void OnAdView(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location, string uuid, int campaignID, int creativeID);
			void OnAdError(AdsManager.AdType adType, AdsManager.AdProvider adProvider, AdsManager.SdkResult errorCode, string location);
			void OnAdClicked(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location, string uuid);
			void OnAdFinished(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location, string uuid, int campaignID, int creativeID);
			void OnAdRequest(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location);
			void OnAdChangeProvider(AdsManager.AdType adType, AdsManager.AdProvider adProvider, string location);
			void OnAdCheckAdAvailable(AdsManager.AdType adType, AdsManager.AvailabilityStatus status, string location);
			/// <summary>
			/// rewardDelivered has already been turned from a native int into a bool; any non-zero
			/// value arrives as true.
			/// </summary>
			void OnIncentivizedAdReward(AdsManager.AdType adType, AdsManager.AdProvider adProvider, bool rewardDelivered, string rewardName, string location, string uuid, int campaignID, int creativeID);
			void OnAdInGameRedirectTo(AdsManager.AdType adType, string destination);
			void OnAdHasResumedUserMusic();
			void OnMRAIDBannerWillExpand(string location);
			void OnAdWillPauseUserMusic();
			void OnMRAIDBannerWasClosed(string location);
			void OnAdSendTraking(uint eventId, string jsonString);
		};

		/// <summary>
		/// Each extern below binds by name to an exported function of the native library Atlas
		/// using the C calling convention. A missing export fails on the first call, not when the
		/// class loads.
		/// </summary>
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_ShowBanner(string location, int pos_x, int pos_y, int anchor);

		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_ChangeBannerPosition(int pos_x, int pos_y, int anchor);

		/// <summary>
		/// Position and size are unsigned here, while renderWidth and renderHeight stay signed. The
		/// two groups are passed through unchanged, exactly as ChangeNativePosition passes them.
		/// </summary>
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_ShowNativeAds(string location, uint pos_x, uint pos_y, uint size_x, uint size_y, int renderWidth, int renderHeight, string layoutName);

		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_ChangeNativePosition(uint pos_x, uint pos_y, uint size_x, uint size_y, int renderWidth, int renderHeight);

		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_ShowInterstitial(string location);

		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_ShowIncentivized(string location, bool waitForDelivery);

		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_HideAd(int adType);

		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern AdsResult ATLAS_AdsManager_CheckAdAvailable(int adType, string location);

		/// <summary>
		/// Declared to return ResponseValue, not AdsResult. The two ints are filled through their
		/// references.
		/// </summary>
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern ResponseValue ATLAS_AdsManager_GetBannerSize(ref int size_x, ref int size_y);

		/// <summary>
		/// ShowBanner and ChangeBannerPosition differ only in the location string. Both send the
		/// anchor as its enum number, so BOTTOM_CENTER goes out as 3.
		/// </summary>
		public static AdsResult ShowBanner(string location, int pos_x, int pos_y, AdsAlign anchor)
		{
			return ATLAS_AdsManager_ShowBanner(location, pos_x, pos_y, (int)anchor);
		}

		public static AdsResult ChangeBannerPosition(int pos_x, int pos_y, AdsAlign anchor)
		{
			return ATLAS_AdsManager_ChangeBannerPosition(pos_x, pos_y, (int)anchor);
		}

		/// <summary>
		/// layoutName is passed only when the native ad is first shown. ChangeNativePosition takes
		/// the same geometry without a location or layout.
		/// </summary>
		public static AdsResult ShowNativeAds(string location, uint pos_x, uint pos_y, uint size_x, uint size_y, int renderWidth, int renderHeight, string layoutName)
		{
			return ATLAS_AdsManager_ShowNativeAds(location, pos_x, pos_y, size_x, size_y, renderWidth, renderHeight, layoutName);
		}

		public static AdsResult ChangeNativePosition(uint pos_x, uint pos_y, uint size_x, uint size_y, int renderWidth, int renderHeight)
		{
			return ATLAS_AdsManager_ChangeNativePosition(pos_x, pos_y, size_x, size_y, renderWidth, renderHeight);
		}

		public static AdsResult ShowInterstitial(string location)
		{
			return ATLAS_AdsManager_ShowInterstitial(location);
		}

		/// <summary>
		/// Forwards waitForDelivery to native code without checking it. Any reward outcome reaches
		/// listeners later through OnIncentivizedAdReward.
		/// </summary>
		public static AdsResult ShowIncentivized(string location, bool waitForDelivery)
		{
			return ATLAS_AdsManager_ShowIncentivized(location, waitForDelivery);
		}

		/// <summary>
		/// Hides by ad type, not by location, so each ad of that type is affected as far as native
		/// code tracks it.
		/// </summary>
		public static AdsResult HideAd(AdType adType)
		{
			return ATLAS_AdsManager_HideAd((int)adType);
		}

		/// <summary>
		/// The returned AdsResult only reports whether the request was accepted. The availability
		/// status itself comes back through the OnAdCheckAdAvailable callback.
		/// </summary>
		public static AdsResult CheckAdAvailable(AdType adType, string location)
		{
			return ATLAS_AdsManager_CheckAdAvailable((int)adType, location);
		}

		/// <summary>
		/// The native ResponseValue is cast straight to AdsResult, so its numeric value is read
		/// through AdsResult's names. On return, size_x and size_y hold whatever the native side
		/// wrote into them.
		/// </summary>
		public static AdsResult GetBannerSize(ref int size_x, ref int size_y)
		{
			return (AdsResult)ATLAS_AdsManager_GetBannerSize(ref size_x, ref size_y);
		}

		/// <summary>
		/// Because this is a HashSet, registering the same listener twice keeps one entry and sends
		/// it each event once. The order in which listeners are called is not the order they were
		/// registered.
		/// </summary>
		static HashSet<IAdsListener> s_listeners = new HashSet<IAdsListener>();
		/// <summary>
		/// Shared by registration, unregistration and every callback dispatch, so set changes and
		/// event delivery never overlap across threads.
		/// </summary>
		static object s_lock = new object();

		/// <summary>
		/// Adding a listener that is already present has no effect.
		/// </summary>
		public static void RegisterAdListener(IAdsListener listener)
		{
			lock (s_lock)
			{
				s_listeners.Add(listener);
			}
		}

		/// <summary>
		/// Removing a listener that is not registered does nothing. A dispatch already under way on
		/// the same thread still reaches it, because it walks a copy of the set.
		/// </summary>
		public static void UnregisterAdListener(IAdsListener listener)
		{
			lock (s_lock)
			{
				s_listeners.Remove(listener);
			}
		}
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
		static void OnAdLoaded(int adType, int adProvider, string location)
		{
			// The listener set is locked during the whole dispatch because native callbacks may
			// arrive on a thread other than the one calling Register or UnregisterAdListener. Each
			// dispatch walks a copy of the set, so a listener that registers or unregisters from
			// inside its handler on the same thread (re-entering this lock) changes only the set,
			// and the event still reaches every listener of the copy. A listener that blocks on
			// another thread trying to take this lock can deadlock.
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdLoaded((AdType)adType, (AdProvider)adProvider, location);
				}
			}
		}
		/// <summary>
		/// Uses the same locked dispatch over a copy as OnAdLoaded. If a listener throws, the
		/// exception leaves the loop, so listeners later in the copy miss this event.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string_string_int_int))]
		static void OnAdView(int adType, int adProvider, string location, string uuid, int campaignID, int creativeID)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdView((AdType)adType, (AdProvider)adProvider, location, uuid, campaignID, creativeID);
				}
			}
		}
		/// <summary>
		/// errorCode is cast to SdkResult without range checks. A code that SdkResult does not
		/// name, for example 1234, reaches listeners as an unnamed value.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_int_string))]
		static void OnAdError(int adType, int adProvider, int errorCode, string location)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdError((AdType)adType, (AdProvider)adProvider, (SdkResult)errorCode, location);
				}
			}
		}
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string_string))]
		static void OnAdClicked(int adType, int adProvider, string location, string uuid)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdClicked((AdType)adType, (AdProvider)adProvider, location, uuid);
				}
			}
		}
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string_string_int_int))]
		static void OnAdFinished(int adType, int adProvider, string location, string uuid, int campaignID, int creativeID)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdFinished((AdType)adType, (AdProvider)adProvider, location, uuid, campaignID, creativeID);
				}
			}
		}
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
		static void OnAdRequest(int adType, int adProvider, string location)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdRequest((AdType)adType, (AdProvider)adProvider, location);
				}
			}
		}
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
		static void OnAdChangeProvider(int adType, int adProvider, string location)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdChangeProvider((AdType)adType, (AdProvider)adProvider, location);
				}
			}
		}

		/// <summary>
		/// Reuses the three-argument delegate type of OnAdLoaded, but the second int here is an
		/// AvailabilityStatus. For example, 2 arrives as AVAILABLE, not as a provider.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_string))]
		static void OnAdCheckAdAvailable(int adType, int status, string location)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdCheckAdAvailable((AdType)adType, (AvailabilityStatus)status, location);
				}
			}
		}
		/// <summary>
		/// The native signature carries the delivered flag as an int, not a bool, so it is
		/// converted before the lock is taken.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_int_int_string_string_string_int_int))]
		static void OnIncentivizedAdReward(int adType, int adProvider, int rewardDelivered, string rewardName, string location, string uuid, int campaignID, int creativeID)
		{
			// Any non-zero value counts as delivered. For example, 1 and -1 both become true, and
			// only 0 becomes false.
			bool rewardDeliveredBool = rewardDelivered == 0 ? false : true;
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnIncentivizedAdReward((AdType)adType, (AdProvider)adProvider, rewardDeliveredBool, rewardName, location, uuid, campaignID, creativeID);
				}
			}
		}
		/// <summary>
		/// Only the ad type and destination string are passed; there is no provider or location.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_AdsManager_int_string))]
		static void OnAdInGameRedirectTo(int adType, string destination)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdInGameRedirectTo((AdType)adType, destination);
				}
			}
		}
		/// <summary>
		/// Like OnAdWillPauseUserMusic, it carries no arguments, so listeners get only the fact
		/// that it happened.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_AdsManager_void))]
		static void OnAdHasResumedUserMusic()
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdHasResumedUserMusic();
				}
			}
		}
		/// <summary>
		/// OnMRAIDBannerWillExpand and OnMRAIDBannerWasClosed share the single-string delegate type
		/// and pass only the location.
		/// </summary>
		[MonoPInvokeCallback(typeof(CB_AdsManager_string))]
		static void OnMRAIDBannerWillExpand(string location)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnMRAIDBannerWillExpand(location);
				}
			}
		}
		[MonoPInvokeCallback(typeof(CB_AdsManager_void))]
		static void OnAdWillPauseUserMusic()
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnAdWillPauseUserMusic();
				}
			}
		}
		[MonoPInvokeCallback(typeof(CB_AdsManager_string))]
		static void OnMRAIDBannerWasClosed(string location)
		{
			lock (s_lock)
			{
				foreach (var listener in new List<IAdsListener>(s_listeners))
				{
					listener.OnMRAIDBannerWasClosed(location);
				}
			}
		}

		/// <summary>
		/// Each registration function takes one delegate. Native code keeps a function pointer to
		/// it and calls it for the matching event.
		/// </summary>
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdLoaded(CB_AdsManager_int_int_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdView(CB_AdsManager_int_int_string_string_int_int callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdError(CB_AdsManager_int_int_int_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdClicked(CB_AdsManager_int_int_string_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdFinished(CB_AdsManager_int_int_string_string_int_int callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdRequest(CB_AdsManager_int_int_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdChangeProvider(CB_AdsManager_int_int_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdCheckAdAvailable(CB_AdsManager_int_int_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnIncentivizedAdReward(CB_AdsManager_int_int_int_string_string_string_int_int callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdInGameRedirectTo(CB_AdsManager_int_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdHasResumedUserMusic(CB_AdsManager_void callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnMRAIDBannerWillExpand(CB_AdsManager_string callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnAdWillPauseUserMusic(CB_AdsManager_void callback);
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern void ATLAS_AdsManager_Register_OnMRAIDBannerWasClosed(CB_AdsManager_string callback);

		/// <summary>
		/// Takes a reward name and returns an int from native code unchanged; the wrapper
		/// GetAdRewardFromProfile adds no handling.
		/// </summary>
		[DllImport("Atlas", CallingConvention = CallingConvention.Cdecl)]
		private static extern int ATLAS_GetAdRewardFromProfile(string rewardName);

		/// <summary>
		/// The delegate types are named after their parameter lists. Native code calls them
		/// positionally, so changing a parameter's type or order breaks the match with the native
		/// caller.
		/// </summary>
		delegate void CB_AdsManager_string(string p0);
		delegate void CB_AdsManager_int_int_string_string(int p0, int p1, string p2, string p3);
		delegate void CB_AdsManager_int_int_string_string_int_int(int p0, int p1, string p2, string p3, int p4, int p5);
		delegate void CB_AdsManager_int_int_int_string(int p0, int p1, int p2, string p3);
		delegate void CB_AdsManager_int_int_string(int p0, int p1, string p2);
		delegate void CB_AdsManager_int_int_int_string_string_string_int_int(int p0, int p1, int p2, string p3, string p4, string p5, int p6, int p7);
		delegate void CB_AdsManager_int_string(int p0, string p1);
		delegate void CB_AdsManager_void();

		/// <summary>
		/// Keeping each delegate in a static field holds a live reference for the life of the
		/// program. Without it the garbage collector could reclaim a delegate while native code
		/// still holds its function pointer, and a later callback would jump into freed memory. The
		/// MonoPInvokeCallback attributes let the static target methods be turned into native
		/// pointers under ahead-of-time compilation.
		/// </summary>
		static CB_AdsManager_int_int_string s_onAdLoadedCallback = (CB_AdsManager_int_int_string)OnAdLoaded;
		static CB_AdsManager_int_int_string_string_int_int s_onAdViewCallback = (CB_AdsManager_int_int_string_string_int_int)OnAdView;
		static CB_AdsManager_int_int_int_string s_onAdErrorCallback = (CB_AdsManager_int_int_int_string)OnAdError;
		static CB_AdsManager_int_int_string_string s_onAdClickedCallback = (CB_AdsManager_int_int_string_string)OnAdClicked;
		static CB_AdsManager_int_int_string_string_int_int s_onAdFinishedCallback = (CB_AdsManager_int_int_string_string_int_int)OnAdFinished;
		static CB_AdsManager_int_int_string s_onAdRequestCallback = (CB_AdsManager_int_int_string)OnAdRequest;
		static CB_AdsManager_int_int_string s_onAdChangeProviderCallback = (CB_AdsManager_int_int_string)OnAdChangeProvider;
		static CB_AdsManager_int_int_string s_onAdCheckAdAvailableCallback = (CB_AdsManager_int_int_string)OnAdCheckAdAvailable;
		static CB_AdsManager_int_int_int_string_string_string_int_int s_onIncentivizedAdRewardCallback = (CB_AdsManager_int_int_int_string_string_string_int_int)OnIncentivizedAdReward;
		static CB_AdsManager_int_string s_onAdInGameRedirectToCallback = (CB_AdsManager_int_string)OnAdInGameRedirectTo;
		static CB_AdsManager_void s_onAdHasResumedUserMusicCallback = (CB_AdsManager_void)OnAdHasResumedUserMusic;
		static CB_AdsManager_string s_onMRAIDBannerWillExpandCallback = (CB_AdsManager_string)OnMRAIDBannerWillExpand;
		static CB_AdsManager_void s_onAdWillPauseUserMusicCallback = (CB_AdsManager_void)OnAdWillPauseUserMusic;
		static CB_AdsManager_string s_onMRAIDBannerWasClosedCallback = (CB_AdsManager_string)OnMRAIDBannerWasClosed;

		/// <summary>
		/// Internal, so something else in the assembly must call it once before any ad event can
		/// reach listeners. Static field initializers run before this body, so none of the fourteen
		/// delegates is null when it is passed.
		/// </summary>
		internal static void RegisterCallbacks()
		{
			ATLAS_AdsManager_Register_OnAdLoaded(s_onAdLoadedCallback);
			ATLAS_AdsManager_Register_OnAdView(s_onAdViewCallback);
			ATLAS_AdsManager_Register_OnAdError(s_onAdErrorCallback);
			ATLAS_AdsManager_Register_OnAdClicked(s_onAdClickedCallback);
			ATLAS_AdsManager_Register_OnAdFinished(s_onAdFinishedCallback);
			ATLAS_AdsManager_Register_OnAdRequest(s_onAdRequestCallback);
			ATLAS_AdsManager_Register_OnAdChangeProvider(s_onAdChangeProviderCallback);
			ATLAS_AdsManager_Register_OnAdCheckAdAvailable(s_onAdCheckAdAvailableCallback);
			ATLAS_AdsManager_Register_OnIncentivizedAdReward(s_onIncentivizedAdRewardCallback);
			ATLAS_AdsManager_Register_OnAdInGameRedirectTo(s_onAdInGameRedirectToCallback);
			ATLAS_AdsManager_Register_OnAdHasResumedUserMusic(s_onAdHasResumedUserMusicCallback);
			ATLAS_AdsManager_Register_OnMRAIDBannerWillExpand(s_onMRAIDBannerWillExpandCallback);
			ATLAS_AdsManager_Register_OnAdWillPauseUserMusic(s_onAdWillPauseUserMusicCallback);
			ATLAS_AdsManager_Register_OnMRAIDBannerWasClosed(s_onMRAIDBannerWasClosedCallback);
		}

		/// <summary>
		/// Forwards the reward name and returns the native int without interpreting it.
		/// </summary>
		public static int GetAdRewardFromProfile(string rewardName)
		{
			return ATLAS_GetAdRewardFromProfile(rewardName);
		}
	}
}
