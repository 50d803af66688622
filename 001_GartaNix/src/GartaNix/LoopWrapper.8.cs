/*
 * Declares the nested types that LoopWrapper uses for its data: language codes, enums for ads,
 * social, IAP, leaderboard, popup and compliance results, callback delegates, event payload
 * classes and serializable classes shaped like JSON. SocialEvent keeps typed values as strings in
 * one dictionary, writing them with ToString and reading them back with TryParse. The ad event
 * classes derive from AdsEvent, which tags each payload with an EAdsEventType. The serializable
 * classes hold data by public field name, and ItemsData reads a JSON string through
 * UnityEngine.JsonUtility.
 */
using System;
using System.Collections.Generic;
using atlas;
using Random = UnityEngine.Random;

namespace GartaNix
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, atlas.AdsManager.IAdsListener
    {
        
        #region Language Enums

        public partial class Language
        {
            /// <summary>
            /// Members have no explicit values, so English is 0 and Portuguese is 12. Inserting or
            /// reordering members shifts the integer value of every later member for any code that
            /// casts these to int.
            /// </summary>
            public enum LanguageCode
            {
                English,
                French,
                German,
                Spanish,
                Russian,
                Indonesian,
                Vietnamese,
                Thai,
                Korean,
                Chinese,
                Malaysia,
                Italian,
                Portuguese
            }
            
        }
        
        #endregion

        #region Class

        /// <summary>
        /// After construction or Clear, each of the four fields is string.Empty rather than null,
        /// so string methods can be called on them without a null check.
        /// </summary>
        protected class FacebookUserInfo
        {
            public string UID;
            public string Avatar;
            public string UserName;
            public string AccessToken;

            public FacebookUserInfo()
            {
                Clear();
            }

            public void Clear()
            {
                UID = string.Empty;
                Avatar = string.Empty;
                UserName = string.Empty;
                AccessToken = string.Empty;
            }
        }

        /// <summary>
        /// Holds one social request or result: the service, the request and result kinds, and a
        /// key/value bag of extra values. All typed adders write into the same dictionary, so a key
        /// used by AddIntData cannot be reused by AddBoolData.
        /// </summary>
        protected class SocialEvent
        {
            public atlas.SNS SNSType;
            public SocialRequestType RequestType;
            public SocialResultType ResultType;
            Dictionary<string, string> data;

            /// <summary>
            /// Both request and result start as NONE, so an event whose kinds are never set can be
            /// told apart from a real request.
            /// </summary>
            public SocialEvent()
            {
                data = new Dictionary<string, string>();
                RequestType = SocialRequestType.NONE;
                ResultType = SocialResultType.NONE;
            }

            /// <summary>
            /// Returns false when the key is missing and also when the stored text does not parse,
            /// because bool.TryParse leaves the out value false on failure. For example,
            /// AddBoolData("ok", true) stores "True", which reads back as true, but a value "yes"
            /// added through AddStringData reads as false.
            /// </summary>
            public bool GetBoolData(string key)
            {
                string value = string.Empty;
                if (data.TryGetValue(key, out value))
                {
                    bool _result = false;
                    bool.TryParse(value, out _result);
                    return _result;
                }

                return false;
            }

            /// <summary>
            /// Dictionary.Add throws ArgumentException if the key is already present, so each key
            /// can be written only once per event.
            /// </summary>
            public void AddBoolData(string key, bool bValue)
            {
                data.Add(key, bValue.ToString());
            }

            /// <summary>
            /// Returns 0 both for a missing key and for text that does not parse, so 0 alone does
            /// not show whether the key was set. AddIntData("code", 42) stores "42" and reads back
            /// 42, while a string value "abc" under the same key reads as 0.
            /// </summary>
            public int GetIntData(string key)
            {
                string _value = string.Empty;
                if (data.TryGetValue(key, out _value))
                {
                    int _result = 0;
                    int.TryParse(_value, out _result);
                    return _result;
                }

                return 0;
            }

            /// <summary>
            /// Adding a key that already exists throws ArgumentException, as with the other adders.
            /// </summary>
            public void AddIntData(string key, int iValue)
            {
                data.Add(key, iValue.ToString());
            }

            /// <summary>
            /// Unlike the bool and int getters, this returns null for a missing key, because
            /// TryGetValue overwrites the out variable with default and discards the initial
            /// string.Empty.
            /// </summary>
            public string GetStringData(string key)
            {
                string _value = string.Empty;
                data.TryGetValue(key, out _value);
                return _value;
            }

            /// <summary>
            /// A null value is stored as is, a null key throws ArgumentNullException, and a
            /// duplicate key throws ArgumentException.
            /// </summary>
            public void AddStringData(string key, string strValue)
            {
                data.Add(key, strValue);
            }
        }
        #endregion
        
        #region RewardInfo

        /// <summary>
        /// Pairs a reward name with the ad location it came from. A reward built with only a name
        /// gets an empty location rather than null.
        /// </summary>
        [Serializable]
        public class RewardInfo
        {
            public string name;
            public string adsLocation;

            public RewardInfo(string rewardName, string location = "")
            {
                name = rewardName;
                adsLocation = location;
            }
        }

        #endregion
        
        #region Enums

        public enum IAPActionType
        {
            IAP_TRANSACTION_COMPLETED
        }

        /// <summary>
        /// Result codes for wrapper actions. SUCCESSFUL is 0, so an unset ACTION_RESULT reads as
        /// success.
        /// </summary>
        public enum ACTION_RESULT
        {
            SUCCESSFUL,
            GAIA_NOT_INIT_ERROR,
            NOT_STARTED,
            IS_RUNNING,
            CACHE_FILE_NOT_EXIST,
            SAVE_TO_CACHE_FILE,
            CALLBACK,
            UNKNOWN_ERROR
        };
        
        public enum INTERNET_STATUS
        {
            DISCONNECTED,
            CONNECTING,
            POOR_SIGNAL,
            CONNECTED
        }

        /// <summary>
        /// Members carry fixed explicit values instead of ordinals. Casting an int gives a named
        /// member only for 0 or one of those exact numbers; any other int gives an unnamed Gender
        /// value.
        /// </summary>
        public enum Gender
        {
            UNSPECIFIED = 0,
            DECLINED = 214607,
            MALE = 212301,
            FEMALE = 212302
        }

        public enum SocialServiceType
        {
            FACEBOOK,
            GAME_CENTER,
            GAME_API
        }

        /// <summary>
        /// Kinds of social request. NONE is the value SocialEvent starts with.
        /// </summary>
        protected enum SocialRequestType
        {
            NONE,

            GET_USER_ID,
            GET_ACCESS_TOKEN,
            GET_USER_NAME,
            GET_AVATAR,

            POST_ACHIEVEMENT,
            CHANGE_ACHIEVEMENT,
            RESET_ACHIEVEMENT,
            SHOW_ALL_ACHIEVEMENTS,

            POST_LEADERBOARD,
            SHOW_LEADERBOARD_BY_ID,
            SHOW_ALL_LEADERBOARDS
        }

        /// <summary>
        /// Kinds of social result. NONE is the starting value in SocialEvent, and the other members
        /// pair with request kinds by name, as GET_USER_ID with GET_USER_ID_RESULT.
        /// </summary>
        protected enum SocialResultType
        {
            NONE,

            LOGIN_STATUS_CHANGED,
            LOGIN_GAIA_RESULT,

            GET_FACEBOOK_SHARE_PICTURE_RESULT,
            SHARE_FACEBOOK_RESULT,

            GET_USER_ID_RESULT,
            GET_ACCESS_TOKEN_RESULT,
            GET_USERNAME_RESULT,
            GET_AVATAR_RESULT,

            IMPORT_FACEBOOK_FRIENDS_RESULT,

            POST_ACHIEVEMENT_RESULT,
            CHANGE_ACHIEVEMENT_RESULT,
            RESET_ACHIEVEMENT_RESULT,
            GET_ALL_ACHIEVEMENT_RESULT,

            POST_LEADERBOARD_SCORE_RESULT,
            SHOW_LEADERBOARD_RESULT,
            GET_LEADERBOARDS_RESULT
        }

        public enum SocialResultCode
        {
            SUCCESSFUL,
            FAILED,
            NOT_LOGGED_IN
        }
        
        #endregion

        #region Delegate

        public delegate void InternetStatusCallback(INTERNET_STATUS status);
        public delegate void FullscreenAdOnScreenCallback();
        /// <summary>
        /// Because of the default on the parameter, a call through this delegate may leave out the
        /// argument, and false is then passed.
        /// </summary>
        public delegate void FullscreenAdFinishCallback(bool is3rdPartyAd = false);
        public delegate void ShowAdInterstitialCallback(string location);
        public delegate void PopUpRedirectCallback(string resultMessage);
        public delegate void PopUpShownCallback(bool isAnimated);
        public delegate void PopUpClosedCallback(bool isAnimated);
        public delegate void InitLibsStatusCallback(int status);
        public delegate void SetAgeCallback(COMPLIANT_TYPE isComplaint);
        public delegate void ResumeUserMusicCallback();
        public delegate void PauseUserMusicCallback();
        public delegate void IVAdsAvailableCallback(string location, bool isAvailable);
        public delegate void AdsIvReward(bool res, string rewardName, string location);
        public delegate void OnAdInterstitialFinishedCallback(string location);
        public delegate void OnAdInterstitialErrorCallback(string location);
        public delegate void IAPTransactionCompletedCallback(string item, int result, string resultMessage);
        /// <summary>
        /// Receives a result code together with the parsed Leaderboard defined below.
        /// </summary>
        public delegate void GetLeaderboardCallback(LBResultCode resultCode, Leaderboard leaderboard);
        /// <summary>
        /// UNCHECKED is the first member, so default(COMPLIANT_TYPE), and with it the isCompliant
        /// field of a new Profile, is UNCHECKED until something sets it.
        /// </summary>
        public enum COMPLIANT_TYPE
        {
            /**
             * default-state.
             * this state mean that we don't check for gdpr and coppa state for now
             */
            UNCHECKED,
            /**
             * This State mean that for sure we are in location that we need to hide personalized ads
             */
            GDPR_FALSE,

            /**
             * This State mean that for sure we are in location that we need to hide personalized ads
             */
            COPPA_FALSE,

            /**
             * This State mean that for sure we are in location that we can show personalized ads
             */
            TRUE,
        }

        /// <summary>
        /// NOT_AVAILABLE is 0, so a location status that has never been set reads as not available.
        /// </summary>
        enum IV_AD_LOCATION_STATUS
        {
            NOT_AVAILABLE,
            CAPPING_READ,
            AVAILABLE,
            IS_CHECKING,
        }

        public enum AdType
        {
           BANNER,
           INTERSTITIAL,
           NATIVE,
           INCENTIVISED
        }

        protected enum LOCATION_TYPE
        {
            ADS_AVAILABLE,
            ADS_REWARDABLE,
        }
        #endregion

        #region onAdsEvent base class

        /// <summary>
        /// Has no members. It only gives the ad event classes a common base type.
        /// </summary>
        private class BaseCallback
        {
        }

        /// <summary>
        /// Every member has an explicit, contiguous value from 0 to 22. Reordering the list does
        /// not change the numbers, but a new member needs its own unused value.
        /// </summary>
        protected enum EAdsEventType
        {
            PauseMusic = 0,
            ResumeMusic = 1,
            AdsLoaded = 2,
            AdsFullScreenShow = 3,
            AdsFullScreenHide = 4,
            AdsClick = 5,
            AdsRequest = 6,
            AdsChangeProvider = 7,
            AdsRedirect = 8,
            AdsMRAIDShow = 9,
            AdsMRAIDHide = 10,
            AdsSendTracking = 11,
            IvAvailable = 12,
            IvRequest = 13,
            IvLoaded = 14,
            IvView = 15,
            IvFinish = 16,
            IvRewardDeliveryCheck = 17,
            IvReward = 18,
            IvError = 19,
            InterstitialError = 20,
            InterstitialFinished = 21,
            OrientationLock = 22,
        }

        /// <summary>
        /// The event kind and the third-party flag are readonly and fixed in the constructor.
        /// Location stays a writable field, so derived events can set it after the base constructor
        /// runs.
        /// </summary>
        private class AdsEvent : BaseCallback
        {
            public readonly EAdsEventType eventName;
            public readonly bool is3rdPartyAds;
            public string Location;

            public AdsEvent(EAdsEventType evType, bool is3rdPartyAds = false, string location = "")
            {
                this.eventName = evType;
                this.is3rdPartyAds = is3rdPartyAds;
                Location = location;
            }
        }

        /// <summary>
        /// The event kind is always IvAvailable. The base constructor receives an empty location,
        /// and the real location is written afterwards.
        /// </summary>
        private class AdsIvAvailableEvent : AdsEvent
        {
            public readonly AdsManager.AvailabilityStatus Status;

            public AdsIvAvailableEvent(AdsManager.AvailabilityStatus status, string location)
                : base(EAdsEventType.IvAvailable, false, string.Empty)
            {
                this.Status = status;
                Location = location;
            }
        }

        /// <summary>
        /// The caller picks the event kind. The location is stored in this class's own Location
        /// field, which hides AdsEvent.Location. Read through an AdsEvent reference, Location is
        /// the empty string given to the base constructor; read through AdsIvRewardEvent, it is the
        /// passed location.
        /// </summary>
        private class AdsIvRewardEvent : AdsEvent
        {
            public string RewardName;
            public bool IsSuccess;
            public string Location;

            public AdsIvRewardEvent(EAdsEventType type, bool res, string name = "",
                string location = "") : base(type, false, string.Empty)
            {
                RewardName = name;
                IsSuccess = res;
                Location = location;
            }
        }

        /// <summary>
        /// The kind is fixed to OrientationLock, and the base defaults leave the third-party flag
        /// false and the location empty.
        /// </summary>
        private class AdsOrientationEvent : AdsEvent
        {
            public OnlineLibsOrientationHelper.Orientation orientation;

            public AdsOrientationEvent(OnlineLibsOrientationHelper.Orientation orientationValue) : base(
                EAdsEventType.OrientationLock)
            {
                orientation = orientationValue;
            }
        }

        #endregion


        #region CRM event classes

        /// <summary>
        /// Carries the result of a CRM action, with its payload kept as raw JSON text.
        /// </summary>
        private class CRMEvent
        {
            internal CRMActionType actionType;
            internal bool result;
            internal string jsondata;
        }
        #endregion

        #region Online Libs wrappers events

        private class BridgeInitializedEvent
        {
            public int status;
            public string message;
        }

        private class UserMusicStatusChangedEvent
        {
            public bool isPlaying;
        }

        /// <summary>
        /// Carries the operation and error codes of a Gaia call together with its raw response and
        /// config status.
        /// </summary>
        private class GaiaInitEvent
        {
            public Gaia.GaiaOperationCode gaiaOperationCode;
            public Gaia.GaiaErrorCode gaiaErrorCode;
            public string response;
            public string configStatus;
        }

        #endregion

        #region IAP response class

        /// <summary>
        /// The item, result and resultMessage fields line up with the three parameters of
        /// IAPTransactionCompletedCallback.
        /// </summary>
        private class IAPResponseItem
        {
            internal IAPActionType iapActionType;
            internal string item;
            internal int result;
            internal string resultMessage;
        }

        #endregion

        #region Leaderboard response class

        /// <summary>
        /// Holds the raw response text and integer code of a leaderboard request, tagged with the
        /// LBType that was asked for.
        /// </summary>
        private class LeaderboardResponseItem
        {
            public int responseCode;
            public string response;
            public LBType type;
        }

        public enum LBType
        {
            TOP,
            AROUND_ME,
            FRIENDS,
            LOCATION
        }

        /// <summary>
        /// NONE is 0, so an unset value selects neither the lower nor the higher comparison.
        /// </summary>
        public enum LBREPLACE_SCORE_IF
        {
            NONE,
            LOWER,
            HIGHER
        }

        /// <summary>
        /// SUCCESS is 0, so an LBResultCode that has never been assigned reads as success. Each
        /// failure reason has its own member.
        /// </summary>
        public enum LBResultCode
        {
            SUCCESS,
            FAIL_EMPTY_RESULT,
            FAIL_NO_LEADERBOARD,
            FAIL_PARSE_RESPONSE_ERROR,
            FAIL_INTERNAL_ERROR,
            FAIL_UNKNOWN_REASON
        }

        #endregion

        #region PopUp event class

        /// <summary>
        /// resultMessage matches the parameter of PopUpRedirectCallback, and isAnimated matches the
        /// parameter of the shown and closed callbacks. popUpActionType picks which of those
        /// applies.
        /// </summary>
        private class PopUpResponseItem
        {
            internal PopUpActionType popUpActionType;
            internal string resultMessage;
            internal bool isAnimated;
        }

        public enum PopUpActionType
        {
            POP_UP_REDIRECT,
            POP_UP_SHOWN,
            POP_UP_CLOSED
        }

        #endregion

        #region User profile

        /// <summary>
        /// A default Profile has age 0, gender UNSPECIFIED, bestScore 0, isCheckAgePrivacyPolicy
        /// false, isCompliant UNCHECKED and null strings. Being a struct, it is copied on
        /// assignment, so changing a copy leaves the original as it was.
        /// </summary>
        public struct Profile
        {
            public uint age;
            public Gender gender;
            public string username;
            public bool isCheckAgePrivacyPolicy;
            public string country;
            public string birthday;
            public float bestScore;
            public COMPLIANT_TYPE isCompliant;
        }

        private class UserProfileEvent
        {
            internal UserProfileEventType type;
            internal int errorCode;
            internal string jsondata;
        }

        public enum UserProfileEventType
        {
            PRIVACY_POLICY_CALLBACK
        }

        #endregion

        /// <summary>
        /// UNDEFINED is 0, so an integration type that is never assigned is undefined rather than
        /// prod or staging.
        /// </summary>
        public enum INTEGRATION_TYPE
        {
            UNDEFINED,
            ONLINE_PROD,
            ONLINE_STAGING
        }

        /// <summary>
        /// Every field is a string, and a default instance has all of them null.
        /// </summary>
        private struct AYCE_Data
        {
            public string client_id;
            public string igp_code;
            public string version;
            public string pid;
            public string ggi;
            public string game_operator;
            public string facebook_page;
            public string drm_type;
        }

        /// <summary>
        /// A struct of post fields. Any field not set stays null.
        /// </summary>
        public struct FacebookPostContent
        {
            public string Message;
            public string Link;
            public string Title;
            public string Picture;
            public string Description;
            public string ActionLabel;
            public string GameName;

            public string assetURL;
        }
        #region Achievement ID
        /// <summary>
        /// The IDs are public static fields, not constants, so any code can reassign them at run
        /// time.
        /// </summary>
        public class AchievementID
        {
            public static string DUMMY_DEV_TEST_1 = "<ACHIEVEMENT_ID_1>";
            public static string DUMMY_DEV_TEST_2 = "<ACHIEVEMENT_ID_2>";
        }

        #endregion

        #region WebPlayer

        /// <summary>
        /// Fields can only be written through UpdateSize, and the properties expose them read-only.
        /// Until UpdateSize is called, all six values are 0.
        /// </summary>
        private class NativeAdsSize
        {
            private uint x;
            private uint y;
            private uint size_x;
            private uint size_y;
            private int width;
            private int height;
            public uint X
            {
                get => x;
            }

            public uint Y
            {
                get => y;
            }

            public uint Size_X
            {
                get => size_x;
            }

            public uint Size_Y
            {
                get => size_y;
            }

            public int Width
            {
                get => width;
            }

            public int Height
            {
                get => height;
            }

            /// <summary>
            /// Logs the six incoming values, then stores them. The parameters share the field
            /// names, so the this. prefix is what makes each line write the field; without it, each
            /// assignment would copy a parameter onto itself.
            /// </summary>
            public void UpdateSize(uint x, uint y, uint size_x, uint size_y, int width, int height)
            {
                Utility.Log("[AdsHelper] Init Native Size x(" + x + "), y(" + y + "), size_x(" + size_x + "), size_y(" +
                            size_y + "), width(" + width + "), height(" + height + ")");
                this.x = x;
                this.y = y;
                this.size_x = size_x;
                this.size_y = size_y;
                this.width = width;
                this.height = height;
            }
        }
        
        #endregion
        
        #region Leaderboard

        [Serializable]
        public class LeaderboardEntry
        {
            public int index;
            public int rank;
            public string display_name;
            public double score;
            public string credential;
        }

        /// <summary>
        /// my_entry holds the player's own entry, and data holds the listed entries. total_entries
        /// is a separate field that nothing shown ties to the length of data.
        /// </summary>
        [Serializable]
        public class Leaderboard
        {
            public string id;
            public string created;
            public int total_entries;
            public LBType type;
            public LeaderboardEntry my_entry;
            public LeaderboardEntry[] data;
        }

        /// <summary>
        /// Wraps the array in a named field, Data, which is the shape UnityEngine.JsonUtility
        /// reads, since it does not parse a bare top-level array.
        /// </summary>
        [Serializable]
        public class LeaderboardList
        {
            public Leaderboard[] Data;
        }

        #endregion

        #region Push notification

        /// <summary>
        /// Maps each E_Type to the string constant of the same meaning.
        /// </summary>
        public static class PushNotificationType
        {
            public const string S_LAUNCH = "launch";
            public const string S_INFO = "info";
            public const string S_IGP = "igpcode";
            public const string S_URL = "url";

            /// <summary>
            /// D_Type has an entry for each of the four E_Type members, so the fallback in
            /// GetString is reached only for an out-of-range cast such as (E_Type)7.
            /// </summary>
            static Dictionary<E_Type, string> D_Type = new Dictionary<E_Type, string>()
            {
                {E_Type.LAUNCH, S_LAUNCH},
                {E_Type.INFO, S_INFO},
                {E_Type.IGP, S_IGP},
                {E_Type.URL, S_URL}
            };

            /// <summary>
            /// Returns the mapped string. Any value without an entry falls back to "launch" rather
            /// than empty or null.
            /// </summary>
            public static string GetString(E_Type type)
            {
                string returnValue = string.Empty;

                if (D_Type.TryGetValue(type, out returnValue))
                    return returnValue;

                return S_LAUNCH;
            }

            public enum E_Type
            {
                LAUNCH,
                INFO,
                IGP,
                URL
            }
        }

        #endregion
        
        #region More free game
        public enum MoreFreeGamesStatus
        {
            NOT_AVAILABLE,
            AVAILABLE_WITH_NEW_GAMES,
            AVAILABLE
        }
        #endregion
        
        #region GA Event

        /// <summary>
        /// Every method is virtual with an empty body, so a plain TrackingEvent accepts parameters
        /// and Send without effect, and a derived class supplies the behaviour. The overload is
        /// picked at compile time from the argument's static type: 5 selects int, 5u uint, 5L long
        /// and 5f float.
        /// </summary>
        public class TrackingEvent
        {

            internal virtual void AddParameter(string parameterName, int value)
            {
            }

            internal virtual void AddParameter(string parameterName, uint value)
            {
            }

            internal virtual void AddParameter(string parameterName, string value)
            {
            }

            internal virtual void AddParameter(string parameterName, long value)
            {
            }

            internal virtual void AddParameter(string parameterName, ulong value)
            {
            }

            internal virtual void AddParameter(string parameterName, float value)
            {
            }

            internal virtual void AddParameter(string parameterName, double value)
            {
            }

            internal virtual void AddParameter(string parameterName, bool value)
            {
            }

            internal virtual void Send()
            {
            }
        }

        #endregion

        #region IV Pointcut

        /// <summary>
        /// The name and the delivery-wait flag are fixed at construction. The callbacks are public
        /// fields that stay null unless the caller assigns them.
        /// </summary>
        public class AdsIvPointcutRequest
        {
            public readonly string pointcutName;
            public readonly bool waitingForDelivery;
            public System.Action onAdRequest;
            public System.Action onAdLoaded;
            public System.Action onAdView;
            /// <summary>
            /// Reports through its bool argument how the ad finished.
            /// </summary>
            public System.Action<bool> onAdFinished;
            public AdsIvReward onIncentivizedAdReward;
            public System.Action onAdError;

            public AdsIvPointcutRequest(string pointcutName, bool waitingForDelivery = false)
            {
                this.pointcutName = pointcutName;
                this.waitingForDelivery = waitingForDelivery;
            }
        }

        /// <summary>
        /// timeOutSec starts at 3 seconds and can be changed per instance before use.
        /// </summary>
        public class AdsIvWaitingDeliveryCheck
        {
            public readonly string pointcutName;
            public AdsIvReward onIncentivizedAdReward;
            public float timeOutSec = 3f;

            public AdsIvWaitingDeliveryCheck(string pointcutName)
            {
                this.pointcutName = pointcutName;
            }
        }

        #endregion

        #region Ads pointcut

        [Serializable]
        public class PointcutParams
        {
            public string ParamName;
            public string ParamValue;
        }

        /// <summary>
        /// A pointcut name and location plus a list of string name/value parameters. PointcutsList
        /// wraps these in an array field so that a whole list can be read at once.
        /// </summary>
        [Serializable]
        public class PointcutData
        {
            public string Name;
            public string Location;
            public PointcutParams[] Params;
        }


        [Serializable]
        public class PointcutsList
        {
            public PointcutData[] Pointcuts;
        }

        #endregion

        #region CRM data classes

        /// <summary>
        /// The snake_case field names are the JSON keys, so renaming a field stops that key from
        /// being read.
        /// </summary>
        [Serializable]
        public class CrmJsonAdsData
        { 
            public string ads_location;
            public int cooldown;
            public string campaign_id;
            public string fatigue_group;
            public int crm_action_type;
            public string pointcut_id;
            public string pointcut_arguments;
            public int priority;
            public int display_time;
            public string tags;
        }
        #endregion
        
        #region Offline data
        /// <summary>
        /// One store item with its prices in billing_methods and its contents in bundle. The field
        /// names, such as _id, must match the JSON keys exactly.
        /// </summary>
        [Serializable]
         public class Item{
             public BillingMethod[] billing_methods;
             public string _id;
             public int cid;
             public string description;
             public string entry_id;
             public string group;
             public bool hidden;
             public string icon;
             public string item;
             public string locale;
             public string name;
             public int sku;
             public string tier;
             public int quantity;
             public int replaced_quantity;
             public BundleItem[] bundle;
         }
 
         [Serializable]
         public class BundleItem
         {
             public string item;
             public int replaced_quantity;
             public int quantity;
         }
 
         [Serializable]
         public class BillingMethod
         {
             public string content_id;
             public string currency;
             public string currency_symbol;
             public string display_price;
             public string replaced_display_price;
             public string name;
             public double price;
             public double replaced_price;
             public string type;
         }
 
         [Serializable]
         public class ItemsData
         {
             public Item[] items;
 
             /// <summary>
             /// JsonUtility.FromJson fills public fields whose names match JSON keys. Keys without
             /// a field are ignored, and fields without a key keep their default values, such as
             /// null arrays or 0.
             /// </summary>
             public static ItemsData CreateFromJSON(string json)
             {
                 return UnityEngine.JsonUtility.FromJson<ItemsData>(json);
             }
         }
         
         /// <summary>
         /// The offline form of an item. Prices here are int, while BillingMethod uses double, and
         /// nothing shown converts one into the other.
         /// </summary>
         [Serializable]
         public class OfflineItem
         {
             public string Name;
             public OfflinePrice[] Prices;
             public string ID;
             public int Amount;
             public int ReplacedAmount;
             public OfflineBundleItem[] Bundles;
         }
 
         [Serializable]
         public class OfflinePrice
         {
             public string Currency;
             public int Price;
             public int ReplacedPrice;
         }
 
         [Serializable]
         public class OfflineBundleItem
         {
             public string Item;
             public int ReplacedQuantity;
             public int Quantity;
         }
         
        #endregion
        #region Popup data
        /// <summary>
        /// CRM popup data keyed by JSON field name, including its trigger data, offline flag and
        /// priority group.
        /// </summary>
        [Serializable]
         public class PopupData{
             public string campaign_id;
             public int crm_action_type;
             public string fatigue_group;
             public bool offline;
             public string pointcut_arguments;
             public string pointcut_id;
             public string popup_id;
             public int priority;
             public string priority_group;
             public PopupTriggerData trigger_data;
         }
         
         /// <summary>
         /// Holds only the section name that triggers the popup.
         /// </summary>
         [Serializable]
         public class PopupTriggerData
         {
             public string section;           
         }
         
         
     

        #endregion
    }

}
