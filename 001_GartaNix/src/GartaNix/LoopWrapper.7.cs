/*
 * Part of the LoopWrapper singleton: language-code mapping, save data loaded through the native
 * save manager, and prefixed PlayerPrefs storage that backs a JSON user profile. Social calls go
 * to the native GLSocialManager, each with a result callback chosen by SNS type. Requests made
 * before a GameAPI login are queued, and SocialHelperUpdate drains its queues one item per call.
 * SetAgeAndGender and SendUserProfile ask the native layer for the privacy policy; its callback
 * queues an event under a lock, and UserProfileUpdate later parses it, saves the profile and
 * notifies registered handlers. Start_Social and Start_UserProfile must run first because they
 * create the queues that the other methods use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using AOT;

namespace GartaNix
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, atlas.AdsManager.IAdsListener

    {
        public partial class Language
        {
            /// <summary>
            /// Codes used by the two switches below: GetLanguageString emits one code per language,
            /// while GetLanguageCode also accepts alias codes for some languages.
            /// </summary>
            private const string EN = "en";
            private const string FR = "fr";
            private const string DE = "de";
            private const string ES = "es";
            private const string SP = "sp";
            private const string BR = "br"; // brazil
            private const string BZ = "bz";
            private const string RU = "ru"; // Russian
            private const string IN = "in"; // no- India code, we use Indonesian instead
            private const string ID = "id"; // Indonesian
            private const string VI = "vi"; // Vietnamese
            private const string VN = "vn"; // Vietnamese
            private const string JA = "ja";
            private const string JP = "jp";
            private const string TH = "th"; // Thailand
            private const string KO = "ko"; // Korean
            private const string KR = "kr"; // Korean
            private const string CN = "cn";
            private const string CS = "cs";
            private const string ZH = "zh"; // Chinese
            private const string ZT = "zt";
            private const string MS = "ms"; // Malaysia
            private const string IT = "it"; // Italian
            private const string PT = "pt"; // Portuguese

            /// <summary>
            /// Any LanguageCode value not listed falls back to "en". Portuguese is emitted as "br",
            /// which GetLanguageCode accepts, so Portuguese -&gt; "br" -&gt; Portuguese
            /// round-trips.
            /// </summary>
            public static string GetLanguageString(LanguageCode lang)
            {
                switch (lang)
                {
                    case LanguageCode.English: return EN;
                    case LanguageCode.French: return FR;
                    case LanguageCode.German: return DE;
                    case LanguageCode.Spanish: return ES;
                    case LanguageCode.Russian: return RU;
                    case LanguageCode.Indonesian: return ID;
                    case LanguageCode.Vietnamese: return VI;
                    case LanguageCode.Thai: return TH;
                    case LanguageCode.Korean: return KO;
                    case LanguageCode.Chinese: return ZH;
                    case LanguageCode.Malaysia: return MS;
                    case LanguageCode.Italian: return IT;
                    case LanguageCode.Portuguese: return BR;
                }
                return EN;
            }

            /// <summary>
            /// The string switch is an exact, case-sensitive match, so "EN", "pt-BR" or null match
            /// no case and give English.
            /// </summary>
            public static LanguageCode GetLanguageCode(string lang)
            {
                switch (lang)
                {
                    case EN: return LanguageCode.English;
                    case FR: return LanguageCode.French;
                    case DE: return LanguageCode.German;
                    case ES: return LanguageCode.Spanish;
                    case RU: return LanguageCode.Russian;
                    // Several inputs collapse to one language here and on the Vietnamese and
                    // Portuguese lines; the reverse mapping picks just one of them.
                    case ID: case IN: return LanguageCode.Indonesian;
                    case VI: case VN: return LanguageCode.Vietnamese;
                    case TH: return LanguageCode.Thai;
                    case KO: return LanguageCode.Korean;
                    case ZH: return LanguageCode.Chinese;
                    case MS: return LanguageCode.Malaysia;
                    case IT: return LanguageCode.Italian;
                    case BR: case BZ: case PT: return LanguageCode.Portuguese;
                }
                return LanguageCode.English;
            }
        }

        /// <summary>
        /// Prepended to every PlayerPrefs key by SaveFileUnSafe and LoadFileUnSafe, so the key
        /// "profile" is stored as "Loop.profile".
        /// </summary>
        static readonly string PLAYER_PREF_KEYSPACE = "Loop.";

        public static string LeaderboardID = "YOUR_LEADERBOARD_ID";


        #region Safe
        /// <summary>
        /// The native LoadGame fills a pointer and a byte size. A nonzero return is passed back as
        /// the error code with an empty buffer. On success a size of 0 also leaves the buffer
        /// empty.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "System.String fileName, out System.String buffer",
        DummyBody = @"Debug.Log("" [LoopWrapperDummy] Load""); buffer = System.String.Empty; return 0;")]
        public int Load(string fileName, out string buffer)
        {
            Utility.Log("[GartaNix.SaveHelper] Load from file " + fileName);
            buffer = string.Empty;
            IntPtr ptr = new IntPtr(0);
            int size = 0;

            int ret = atlas.SaveGameManager.LoadGame(fileName, ref ptr, ref size);
            if (ret != 0)
            {
                Utility.Log("[GartaNix.SaveHelper] Can not load file, error code: " + ret);
                buffer = string.Empty;
                return ret;
            }

            if (size > 0)
            {
                // PtrToStringAnsi reads up to the first zero byte, so the string can run past the
                // reported size. The check below cuts it back: with size 5 and a 7-character read,
                // "abcdefg" becomes "abcde". A shorter string is kept as is.
                string string_data = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                Utility.Log("[GartaNix.SaveHelper] Load size: " + size);
                Utility.Log("[GartaNix.SaveHelper] Load save string: " + string_data);

                if (size < string_data.Length)
                {
                    string_data = string_data.Substring(0, size);
                }
                buffer = string_data;
            }

            return ret;
        }
        #endregion

        #region UnSafe
        /// <summary>
        /// The key is namespaced with PLAYER_PREF_KEYSPACE; WriteFile stores the whole profile JSON
        /// through this.
        /// </summary>
        public void SaveFileUnSafe(string key, string val)
		{
		    PlayerPrefs.SetString(PLAYER_PREF_KEYSPACE + key, val);
		}

        /// <summary>
        /// PlayerPrefs.GetString returns an empty string for a missing key, which ReadFile relies
        /// on when it checks Length.
        /// </summary>
        public string LoadFileUnSafe(string name)
        {
            return PlayerPrefs.GetString(PLAYER_PREF_KEYSPACE + name);
        }
        #endregion

        #region Social
        /// <summary>
        /// Both queues are created here, so this must run before SocialHelperUpdate or the Show
        /// methods, which dereference them.
        /// </summary>
        void Start_Social()
        {
            Utility.Log("[GartaNix.SocialHelper] Start");
            _supportedGameSNS = atlas.SNS.GameAPI;
            _queuedSocialEvents = new Queue<SocialEvent>();
            _queuedSocialRequests = new Queue<SocialEvent>();
            
            Start_Facebook();
            Start_GameService();
        }
        
        [LoopDummyMethodInfo(DummyBody = "return false;")]
        private bool IsSocialServiceLoggedIn(atlas.SNS snsType)
        {
            // Reports the native login state only; the Show methods use it to choose between
            // calling directly and queueing behind a login.
            return atlas.SocialLib.GLSocialManager.GLSocialIsLoggedIn(snsType);
        }
        
        /// <summary>
        /// The Facebook SNS routes its result to the Facebook handler; every other type, GameCenter
        /// included, goes to the game SNS handler. The logout, user ID, name, avatar and
        /// access-token methods below use the same split.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceLogIn(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceLogIn");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged callback;
            if(snsType == atlas.SNS.Facebook)
            {
                callback = OnFacebookLoginChanged;
            }
            else
            {
                callback = OnGameSNSLoginChanged;
            }
            atlas.SocialLib.GLSocialManager.GLSocialLogin(snsType, callback);
        }
        
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceLogOut(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceLogOut");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged callback;
            if(snsType == atlas.SNS.Facebook)
            {
                callback = OnFacebookLoginChanged;
            }
            else
            {
                callback = OnGameSNSLoginChanged;
            }
            
            atlas.SocialLib.GLSocialManager.GLSocialLogout (snsType, callback);
        }
        
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceGetUserID(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceGetUserID");
            
            // Same Facebook-or-other split as login; the result arrives later through the chosen
            // callback, not as a return value.
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserIdResult callback;
            if(snsType == atlas.SNS.Facebook)
            {
                callback = OnFacebookGetUserIdResult;
            }
            else
            {
                callback = OnGameSNSGetUserIdResult;
            }
            atlas.SocialLib.GLSocialManager.GLSocialGetUserId(snsType, callback);
        }
        
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceGetUserName(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceGetUserName");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserNameResult callback;
            if(snsType == atlas.SNS.Facebook)
            {
                callback = OnFacebookGetUserNameResult;
            }
            else
            {
                callback = OnGameSNSGetUserNameResult;
            }
            atlas.SocialLib.GLSocialManager.GLSocialGetUserName(snsType, callback);
        }
        
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceGetUserAvatar(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceGetUserAvatar");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserAvatarResult callback;
            if(snsType == atlas.SNS.Facebook)
            {
                callback = OnFacebookGetUserAvatarResult;
            }
            else
            {
                callback = OnGameSNSGetUserAvatarResult;
            }
            atlas.SocialLib.GLSocialManager.GLSocialGetUserAvatar(snsType, callback);
        }
        
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceGetAccessToken(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceGetAccessToken");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetAccessTokenResult callback;
            if(snsType == atlas.SNS.Facebook)
            {
                callback = OnFacebookGetAccessTokenResult;
            }
            else
            {
                callback = OnGameSNSGetAccessTokenResult;
            }
            atlas.SocialLib.GLSocialManager.GLSocialGetAccessToken(snsType, callback);
        }
        
        /// <summary>
        /// The result always goes to the game SNS handler whatever snsType is, and no login check
        /// is made before posting.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType, string leaderboardId, int score, Action<SocialResultCode> callback")]
        private void SocialServicePostLeaderboardScore(atlas.SNS snsType, string leaderboardId, int score)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServicePostLeaderboardScore");

            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSPostLeaderboardScoreResult callback = OnGameSNSPostLeaderboardScoreResult;
            atlas.SocialLib.GLSocialManager.GLSocialPostLeaderboardScore (snsType, leaderboardId, score, callback);
        }
        
        /// <summary>
        /// If logged in, the leaderboard opens at once. Otherwise, only for GameAPI, the request is
        /// queued and a login started; SocialHelperUpdate replays it once no request is running.
        /// Other SNS types that are not logged in get no action.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType, string leaderboardId")]
        private void SocialServiceShowLeaderboardById(atlas.SNS snsType, string leaderboardId)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceShowLeaderboardById");
            
            if(IsSocialServiceLoggedIn(snsType) == true)
            {
                atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSShowLeaderboardByIdResult callback = OnGameSNSShowLeaderboardByIdResult;
                atlas.SocialLib.GLSocialManager.GLSocialShowLeaderboardById (snsType, leaderboardId, callback);
            }
            else
            {
                if(snsType == atlas.SNS.GameAPI)
                {
                    SocialEvent se = new SocialEvent();
                    se.SNSType = atlas.SNS.GameAPI;
                    se.RequestType = SocialRequestType.SHOW_LEADERBOARD_BY_ID;
                    // The id travels inside the queued event so the replayed request still knows
                    // which leaderboard to open.
                    se.AddStringData("leaderboardId", leaderboardId);
                    _queuedSocialRequests.Enqueue(se);
                    
                    atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged callback = OnGameSNSLoginChanged;
                    atlas.SocialLib.GLSocialManager.GLSocialLogin (snsType, callback);
                }
            }
        }
        
        /// <summary>
        /// Unlike the leaderboard-by-id and achievements methods, there is no queue-and-login path
        /// here: when not logged in, nothing happens.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceShowAllLeaderboards(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceShowAllLeaderboards");
            
            if(IsSocialServiceLoggedIn(snsType) == true)
            {
                atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetLeaderboardsResult callback = OnGameSNSGetLeaderboardsResult;
                atlas.SocialLib.GLSocialManager.GLSocialGetLeaderboards (snsType, callback);
            }
        }
        
        /// <summary>
        /// Posts without a login check; the outcome arrives in OnGameSNSPostAchievementResult.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType, string achievementId")]
        private void SocialServicePostAchievement(atlas.SNS snsType, string achievementId)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServicePostAchievement");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSPostAchievementResult callback = OnGameSNSPostAchievementResult;
            atlas.SocialLib.GLSocialManager.GLSocialPostAchievement (snsType, achievementId, callback);
        }
        
        /// <summary>
        /// Sends score as the new value for the achievement; the outcome goes to
        /// OnGameSNSChangeAchievementResult.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType, string achievementId, int score")]
        private void SocialServiceChangeAchievement(atlas.SNS snsType, string achievementId, int score)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceChangeAchievement");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSChangeAchievementResult callback = OnGameSNSChangeAchievementResult;
            atlas.SocialLib.GLSocialManager.GLSocialChangeAchievement (snsType, achievementId, score, callback);
        }
        
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceResetAchievements(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceResetAchievements");
            
            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSResetAchievementsResult callback = OnGameSNSResetAchievementsResult;
            atlas.SocialLib.GLSocialManager.GLSocialResetAchievements (snsType, callback);
        }
        
        /// <summary>
        /// Same queue-then-login path as SocialServiceShowLeaderboardById, but the queued event
        /// carries no extra data.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "atlas.SNS snsType")]
        private void SocialServiceShowAllAchievements(atlas.SNS snsType)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceShowAllAchievements");
            
            if(IsSocialServiceLoggedIn(snsType) == true)
            {
                atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSShowAllAchievementsResult callback = OnGameSNSShowAllAchievementsResult;
                atlas.SocialLib.GLSocialManager.GLSocialShowAllAchievements (snsType, callback);
            }
            else
            {
                if(snsType == atlas.SNS.GameAPI)
                {
                    SocialEvent se = new SocialEvent();
                    se.SNSType = atlas.SNS.GameAPI;
                    se.RequestType = SocialRequestType.SHOW_ALL_ACHIEVEMENTS;
                    _queuedSocialRequests.Enqueue(se);
                    
                    atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged callback = OnGameSNSLoginChanged;
                    atlas.SocialLib.GLSocialManager.GLSocialLogin (snsType, callback);
                }
            }
        }
        
        /// <summary>
        /// GameCenter and GameAPI share one handler; any other SNS type is dropped without
        /// processing.
        /// </summary>
        private void ProcessSocialEvent(SocialEvent socialEvent)
        {
            switch(socialEvent.SNSType)
            {
            case atlas.SNS.Facebook:
                ProcessFacebookEvent(socialEvent);
                break;
                
            case atlas.SNS.GameCenter:
            case atlas.SNS.GameAPI:
                ProcessGameServiceEvent(socialEvent);
                break;
            }
        }
        
        /// <summary>
        /// At most one event and one request are handled per call. Requests are dequeued only while
        /// _isRunningSocialRequest is false, so they run one at a time.
        /// </summary>
        private void SocialHelperUpdate()
        {
            if(_queuedSocialEvents.Count > 0)
            {
                ProcessSocialEvent(_queuedSocialEvents.Dequeue());
            }
            if(_queuedSocialRequests.Count > 0 && _isRunningSocialRequest == false)
            {
                ProcessPendingRequest(_queuedSocialRequests.Dequeue());
            }
            // Friend import needs the flag, a credential starting with "facebook:" and a non-empty
            // access token. Until all three hold, the flag stays set and the check repeats on each
            // call.
            if(_shouldImportFriend == true && m_credential.StartsWith("facebook:") == true && string.IsNullOrEmpty(_facebookUserInfo.AccessToken) == false)
            {
                Utility.Log("[GartaNix.SocialHelper] SocialHelperUpdate() Import friends...");
                // Cleared before the native call so later calls do not start a second import.
                _shouldImportFriend = false;
                
                atlas.Gaia.CallbackDelegate_ImportFriends callback = OsirisImportFriendsResult;
                atlas.Gaia.OsirisImportFriends (_facebookUserInfo.AccessToken, callback);
            }
        }
        #endregion
        
        #region Tracking
        /// <summary>
        /// Wraps a native Glot event whose type is set from id and returns it through the
        /// TrackingEvent type.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return new TrackingEvent();")]
        public TrackingEvent CreateTrackingEvent(int id)
        {
            GLTrackingEvent te = new GLTrackingEvent();
            te.trackingEvent = new atlas.Glot.Event();
            te.trackingEvent.SetType(id);
            return te;
        }
        #endregion

        #region UserProfile
        void Start_UserProfile()
        {
            // The queue must exist before GetPrivacyPolicyCallback locks and fills it.
            m_UserProfileEventQueue = new Queue<UserProfileEvent>();
        }

        /// <summary>
        /// For age 30 the birthday becomes the date thirty years before now. If the age is
        /// rejected, the privacy request below still runs but carries the age the profile already
        /// held. GAIA_NOT_INIT_ERROR is returned after the local changes have been made.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return ACTION_RESULT.SUCCESSFUL;")]
        public ACTION_RESULT SetAgeAndGender(uint age, Gender gender)
        {
            Utility.Log("[GartaNix.UserProfile] Set age: " + age);
            profile.gender = gender;

            // Only ages 1 to 99 are stored and saved, with the gender. Gender is still set in
            // memory when the age is rejected, but it is not written to the file on that path.
            if (age > 0 && age < 100)
            {
                profile.age = age;

                // Convert age to birthday
                DateTime now = DateTime.Now;
                now = now.AddYears(-(int)age);
                // Stored as a long date string that GetAgeFromBirthday later parses back with
                // DateTime.Parse.
                profile.birthday = now.ToLongDateString();

                if (string.IsNullOrEmpty(profile.country))
                    profile.country = atlas.OnlineLibsUtils.DeviceInfo.GetCountryCode();
                WriteFile();
            }
            else
                Utility.LogError("[GartaNix.UserProfile] Invalid age number. It must be between 1-99.");

            if (this.IsGaiaInit())
            {
                Utility.Log("[GartaNix.UserProfile] ATLAS_SetUserAge " + age);
                atlas.OnlineFramework.UserProfile.CallbackDelegate_GetPrivacyPolicy callback = GetPrivacyPolicyCallback;
                atlas.OnlineFramework.UserProfile.GetPrivacyPolicy(profile.country, (int)profile.age, ConvertToAtlasGender(gender), callback);

                return ACTION_RESULT.SUCCESSFUL;
            }
            else
            {
                Utility.Log("[GartaNix.UserProfile] SetAge ACTION_RESULT.GAIA_NOT_INIT_ERROR");
                return ACTION_RESULT.GAIA_NOT_INIT_ERROR;
            }
        }

        /// <summary>
        /// The getter reads the file only when the cached name is empty, then falls back to a
        /// random name, which the getter does not save. The setter turns a null or empty value into
        /// a random name and always saves.
        /// </summary>
        public string Username
        {
            get
            {
                if (string.IsNullOrEmpty(profile.username))
                {
                    ReadFile();
                    if (string.IsNullOrEmpty(profile.username))
                        profile.username = GetRandomUsername();
                }
                Utility.Log("[GartaNix.UserProfile] Get Username: " + profile.username);
                return profile.username;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    profile.username = GetRandomUsername();
                else
                    profile.username = value;
                Utility.Log("[GartaNix.UserProfile] Set Username: " + profile.username);
                WriteFile();
            }
        }

        string GetRandomUsername()
        {
            // Next(1, 99999) yields 1 to 99998, padded to five digits, so 42 gives "Player00042".
            // The seed is the current millisecond, 0 to 999.
            var random = new System.Random(DateTime.Now.Millisecond);
            return "Player" + random.Next(1, 99999).ToString("00000");
        }

        public float BestScore
        {
            get
            {
                return profile.bestScore;
            }
            set
            {
                // Only a higher score is kept and saved; equal or lower values are ignored.
                if (value > profile.bestScore)
                {
                    profile.bestScore = value;
                    WriteFile();
                }
            }
        }

        public void ResetBestScore()
        {
            // Changes memory only; the zero is saved when some later path calls WriteFile, and a
            // ReadFile before that replaces it with the stored profile.
            profile.bestScore = 0;
        }

        void WriteFile()
        {
            Utility.Log("[GartaNix.UserProfile] Write text to file " + profileFileName);
            // The whole profile is serialized with JsonUtility, so every field is rewritten on
            // each save.
            string data = JsonUtility.ToJson(profile);
            Utility.Log("[GartaNix.UserProfile] WriteFile data = " + data);
            Singleton<LoopWrapper>.Instance.SaveFileUnSafe(profileFileName, data);
        }

        /// <summary>
        /// When stored data exists, the in-memory profile is replaced by the deserialized one. With
        /// nothing stored, the current profile is kept. A positive age is then refreshed from the
        /// birthday and true is returned.
        /// </summary>
        bool ReadFile()
        {
            Utility.Log("[GartaNix.UserProfile] Read file from " + profileFileName);
            string save_string = Singleton<LoopWrapper>.Instance.LoadFileUnSafe(profileFileName);
            if (save_string.Length > 0)
            {
                profile = JsonUtility.FromJson<Profile>(save_string);

                Utility.Log("[GartaNix.UserProfile] age = " + profile.age.ToString());
                Utility.Log("[GartaNix.UserProfile] gender = " + profile.gender.ToString());
                Utility.Log("[GartaNix.UserProfile] isAgeSentToSeshat = " + profile.isCheckAgePrivacyPolicy.ToString());
            }

            if (profile.age > 0)
            {
                UpdateAgeFromBirthday();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike SetAgeAndGender, no 1 to 99 range check is made and gender and country are left
        /// untouched.
        /// </summary>
        public void WriteAgeToSaveFile(uint age)
        {
            profile.age = age;

            // Convert age to birthday
            DateTime now = DateTime.Now;
            now = now.AddYears(-(int)age);
            profile.birthday = now.ToLongDateString();

            WriteFile();
        }

        uint GetAgeFromSaveFile()
        {
            // ReadFile can also refresh the age from the stored birthday before it is returned.
            ReadFile();

            return profile.age;
        }

        public string GetCountryCode()
        {
            // Filled from the device on first use and cached in the profile, but not saved here.
            if (profile.country == null || profile.country.Length == 0)
                profile.country = atlas.OnlineLibsUtils.DeviceInfo.GetCountryCode();
            return profile.country;
        }

        [LoopDummyMethodInfo(DummyBody = "return 18;")]
        public uint GetAge()
        {
            // The file is read only while the cached age is 0; with no saved profile the result
            // stays 0.
            if (profile.age == 0)
                GetAgeFromSaveFile();
            return profile.age;
        }

        /// <summary>
        /// Only ages from 1 to 99 are accepted, and the profile is saved only when the value
        /// changed. For example, a birthday saved at age 30 yields 31 a year later, which is then
        /// written.
        /// </summary>
        public void UpdateAgeFromBirthday()
        {
            uint age = GetAgeFromBirthday();
            if (age > 0 && age < 100)
            {
                if (age != profile.age)
                {
                    profile.age = age;
                    WriteFile();
                }
            }
        }

        /// <summary>
        /// Divides elapsed days by 365 and truncates, so 3650 days gives 10. An empty or
        /// unparseable birthday returns 0, which callers treat as no age.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return 18;")]
        public uint GetAgeFromBirthday()
        {
            if (profile.birthday != null && profile.birthday.Length > 0)
            {
                try
                {
                    DateTime bd = System.DateTime.Parse(profile.birthday);
                    TimeSpan span = DateTime.Now - bd;
                    double age = span.TotalDays / 365.0;
                    return (uint)age;
                }
                catch
                {
                    return 0;
                }
            }
            return 0; // invalid
        }

        /// <summary>
        /// If Gaia is not ready, one retry is scheduled after timeWaitSendAgeToGaia. The retry's
        /// own result is not checked, and other results are not retried.
        /// </summary>
        public void SendUserProfile()
        {
            ACTION_RESULT result = SendUserProfileToGaia();
            if (result == ACTION_RESULT.GAIA_NOT_INIT_ERROR)
            {
                JobScheduler.AddJobs(
                    () => {
                        SendUserProfileToGaia();
                    }, timeWaitSendAgeToGaia);

            }
        }

        /// <summary>
        /// With a saved age, the real age and gender are sent. With none and the age gate off, age
        /// 18 and DECLINED are sent. With none and the age gate on, CACHE_FILE_NOT_EXIST is
        /// returned.
        /// </summary>
        ACTION_RESULT SendUserProfileToGaia()
        {
            Utility.Log("[GartaNix.UserProfile] SendUserProfileToGaia");
            if (this.IsGaiaInit())
            {
                // Loads the stored profile so country, age and gender below come from the save.
                ReadFile();

                if (string.IsNullOrEmpty(profile.country))
                    GetCountryCode();

                if (string.IsNullOrEmpty(profile.country))
                    GetCountryCode();

                if (GetAgeFromSaveFile() > 0)
                {
                    Utility.Log("[GartaNix.UserProfile] ATLAS_SetUserAge: " + profile.age);
                    Utility.Log("[GartaNix.UserProfile] ATLAS_SetUserGender: " + profile.gender);

                    if (profile.age > 0)
                    {
                        atlas.OnlineFramework.UserProfile.CallbackDelegate_GetPrivacyPolicy callback = GetPrivacyPolicyCallback;
                        atlas.OnlineFramework.UserProfile.GetPrivacyPolicy(profile.country, (int)profile.age, ConvertToAtlasGender(profile.gender), callback);
                    }
                }
                else if (!GetLoopConfig().useAgeGate)
                {
                    atlas.OnlineFramework.UserProfile.CallbackDelegate_GetPrivacyPolicy callback = GetPrivacyPolicyCallback;
                    atlas.OnlineFramework.UserProfile.GetPrivacyPolicy(profile.country, 18, atlas.OnlineFramework.GENDER.DECLINED, callback);
                }
                else
                {
                    Utility.Log("[GartaNix.UserProfile] CACHE_FILE_NOT_EXIST");
                    return ACTION_RESULT.CACHE_FILE_NOT_EXIST; // if ageGate is enable, it should not happen that user profile file not exist
                }

                return ACTION_RESULT.SUCCESSFUL;
            }
            else
            {
                Utility.Log("[GartaNix.UserProfile] GAIA_NOT_INIT_ERROR");
                return ACTION_RESULT.GAIA_NOT_INIT_ERROR;
            }
        }

        /// <summary>
        /// Static and marked for MonoPInvokeCallback so native code can call it in ahead-of-time
        /// builds; it only logs.
        /// </summary>
        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.OnlineFramework.UserProfile.CallbackDelegate_SetGender))]
        public static void SetGenderCallback(int errorCode)
        {
            Utility.Log("[GartaNix.UserProfile] SetGenderCallback errorCode = " + errorCode);
        }

        /// <summary>
        /// Does no profile work here: the error code and raw answer are copied into an event and
        /// queued under the same lock UserProfileUpdate takes, so parsing and saving happen when
        /// UserProfileUpdate runs.
        /// </summary>
        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.OnlineFramework.UserProfile.CallbackDelegate_GetPrivacyPolicy))]
        public static void GetPrivacyPolicyCallback(int errorCode, atlas.OnlineFramework.PrivacyPolicyData responseData)
        {
            Utility.Log("[GartaNix.UserProfile] GetPrivacyPolicyCallback errorCode = " + errorCode);
            Utility.Log("[GartaNix.UserProfile] GetPrivacyPolicyCallback privacyPolicyRawAnswer = " + responseData.privacyPolicyRawAnswer);
            Utility.Log("[GartaNix.UserProfile] GetPrivacyPolicyCallback age = " + responseData.age);

            UserProfileEvent ev = new UserProfileEvent();
            ev.jsondata = responseData.privacyPolicyRawAnswer;
            ev.errorCode = errorCode;
            ev.type = UserProfileEventType.PRIVACY_POLICY_CALLBACK;
            lock (Singleton<LoopWrapper>.Instance.m_UserProfileEventQueue)
            {
                Singleton<LoopWrapper>.Instance.m_UserProfileEventQueue.Enqueue(ev);
            }
        }

        /// <summary>
        /// Multicast: adding one handler twice makes it run twice, and each addition needs its own
        /// removal.
        /// </summary>
        public void RegisterSetAgeCallback(SetAgeCallback cb)
        {
            setAgeHandlers += cb;
        }

        public void UnRegisterSetAgeCallback(SetAgeCallback cb)
        {
            setAgeHandlers -= cb;
        }

        /// <summary>
        /// One queued event is handled per call. The queue is locked, as the native callback may
        /// fill it from another thread.
        /// </summary>
        void UserProfileUpdate()
        {
            UserProfileEvent ev = null;
            lock (m_UserProfileEventQueue)
            {
                if (m_UserProfileEventQueue.Count > 0)
                    ev = m_UserProfileEventQueue.Dequeue();
            }
            if (ev != null)
                ProcessUserProfileEvent(ev);
        }

        void ProcessUserProfileEvent(UserProfileEvent ev)
        {
            switch (ev.type)
            {
                // Only a zero errorCode is acted on; failed answers are dequeued and dropped. The
                // order is parse, then save, then notify, so handlers see the saved compliance
                // value.
                case UserProfileEventType.PRIVACY_POLICY_CALLBACK:
                    {
                        if (ev.errorCode == 0)
                        {
                            ParsePrivacyPolicyRawAnswer(ev.jsondata);
                            this.WriteFile();
                            if (setAgeHandlers != null)
                                setAgeHandlers(this.profile.isCompliant);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// GDPR is checked first, then COPPA, then ITALY, and only the first present key counts. If
        /// that key lacks "compliant", the stored value is left unchanged. An ITALY false maps to
        /// GDPR_FALSE.
        /// </summary>
        void ParsePrivacyPolicyRawAnswer(string privacyPolicyRawAnswer)
        {
            if (string.IsNullOrEmpty(privacyPolicyRawAnswer))
                return;
            GartaNix.SimpleJSON.JSONNode data = GartaNix.SimpleJSON.JSON.Parse(privacyPolicyRawAnswer);
            if (data.ContainsKey("GDPR"))
            {
                if (data["GDPR"].ContainsKey("compliant"))
                {
                    bool isCompliant = data["GDPR"]["compliant"].AsBool;
                    if (isCompliant)
                        profile.isCompliant = COMPLIANT_TYPE.TRUE;
                    else
                        profile.isCompliant = COMPLIANT_TYPE.GDPR_FALSE;
                }
            }
            else if (data.ContainsKey("COPPA"))
            {
                if (data["COPPA"].ContainsKey("compliant"))
                {
                    bool isCompliant = data["COPPA"]["compliant"].AsBool;
                    if (isCompliant)
                        profile.isCompliant = COMPLIANT_TYPE.TRUE;
                    else
                        profile.isCompliant = COMPLIANT_TYPE.COPPA_FALSE;
                }
            }
            else if (data.ContainsKey("ITALY"))
            {
                if (data["ITALY"].ContainsKey("compliant"))
                {
                    bool isCompliant = data["ITALY"]["compliant"].AsBool;
                    if (isCompliant)
                        profile.isCompliant = COMPLIANT_TYPE.TRUE;
                    else
                        profile.isCompliant = COMPLIANT_TYPE.GDPR_FALSE;
                }
            }
            else
            {
                // Fallback: the last child that has "compliant" wins, so
                // {"A":{"compliant":false},"B":{"compliant":true}} gives TRUE. No such child also
                // gives TRUE.
                bool isCompliant = true;
                foreach (var j in data.Children)
                {
                    if (j.ContainsKey("compliant"))
                        isCompliant = j["compliant"].AsBool;
                }
                if (isCompliant)
                    profile.isCompliant = COMPLIANT_TYPE.TRUE;
                else
                    profile.isCompliant = COMPLIANT_TYPE.GDPR_FALSE;
            }
        }

        /// <summary>
        /// Returns the cached value without reading the file; it is set by
        /// ParsePrivacyPolicyRawAnswer or by ReadFile.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return COMPLIANT_TYPE.TRUE;")]
        public COMPLIANT_TYPE GetCompliantType()
        {
            return profile.isCompliant;
        }

        atlas.OnlineFramework.GENDER ConvertToAtlasGender(Gender value)
        {
            // Any Gender value not listed below is sent as DECLINED.
            atlas.OnlineFramework.GENDER atlasGender = atlas.OnlineFramework.GENDER.DECLINED;
            switch (value)
            {
                case Gender.DECLINED:
                    atlasGender = atlas.OnlineFramework.GENDER.DECLINED;
                    break;
                case Gender.MALE:
                    atlasGender = atlas.OnlineFramework.GENDER.MALE;
                    break;
                case Gender.FEMALE:
                    atlasGender = atlas.OnlineFramework.GENDER.FEMALE;
                    break;
                case Gender.UNSPECIFIED:
                    atlasGender = atlas.OnlineFramework.GENDER.UNSPECIFIED;
                    break;
            }
            return atlasGender;

        }
        #endregion
    }
}
