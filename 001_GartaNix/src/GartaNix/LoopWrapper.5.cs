/*
 * Connects the LoopWrapper singleton to the atlas native libraries for game-service achievements,
 * leaderboards and user info, for in-app purchases, and for in-game browser pages, and tracks a
 * more-free-games status. Native results arrive through static MonoPInvokeCallback methods. These
 * do not call game code directly: they pack the result into a SocialEvent or IAPResponseItem and
 * enqueue it on the singleton. ProcessGameServiceEvent and IAPUpdate/ProcessIAP later hand each
 * queued item to the registered handler delegate. Social requests pass through
 * ProcessPendingRequest, which lets only one native request run at a time by means of the shared
 * _isRunningSocialRequest flag; each social result callback clears that flag. Result handlers are
 * stored in fields before a request is issued, so a newer call replaces the handler of an older
 * one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using atlas;

namespace GartaNix
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, AdsManager.IAdsListener
    {
        #region GameService API
        /// <summary>
        /// Only GameCenter can reset achievements; any other SNS gets FAILED immediately. The
        /// callback is invoked directly on the failure paths, so it must not be null. On success it
        /// runs later, when a RESET_ACHIEVEMENT_RESULT event reaches ProcessGameServiceEvent.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode> callback")]
        public void ResetGameServiceAchievements(Action<SocialResultCode> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] ResetGameServiceAchievements");
            if (_supportedGameSNS == SNS.GameCenter)
            {
                if (IsGameServiceLoggedIn())
                {
                    // The handler is stored before the request is issued, so the queued result
                    // event can find it. A second reset before the first result arrives overwrites
                    // this field, and both results then go to the newer callback.
                    gameServiceResetAchievementsResultHandler = callback;
                    SocialServiceResetAchievements(_supportedGameSNS);
                }
                else
                {
                    // This is reported synchronously, inside this call, and no native request is
                    // made.
                    callback(SocialResultCode.NOT_LOGGED_IN);
                }
            }
            else
            {
                // A non-GameCenter SNS fails here even when it is logged in, because the SNS check
                // comes before the login check.
                callback(SocialResultCode.FAILED);
            }
        }

        /// <summary>
        /// GameAPI is allowed to open the achievements view without a login check; every other SNS
        /// must be logged in. The callback runs later on a GET_ALL_ACHIEVEMENT_RESULT event, or
        /// immediately with NOT_LOGGED_IN.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode> callback")]
        public void ShowGameServiceAchievements(Action<SocialResultCode> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceShowAllAchievements");
            if (IsGameServiceLoggedIn() || (_supportedGameSNS == SNS.GameAPI))
            {
                gameServiceShowAllAchievementsResultHandler = callback;
                SocialServiceShowAllAchievements(_supportedGameSNS);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN);
            }
        }

        /// <summary>
        /// Static so the native library can call it through the delegate type named in the
        /// attribute. It records the singleton's current _supportedGameSNS, not a value from native
        /// code, and defers handler invocation to ProcessGameServiceEvent by enqueueing the event.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged))]
        static private void OnGameSNSLoginChanged(bool connected, string errorMsg)
        {
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.LOGIN_STATUS_CHANGED;
            // The keys "connected" and "errorMsg" must match the ones read in the
            // LOGIN_STATUS_CHANGED case of ProcessGameServiceEvent.
            socialEvent.AddBoolData("connected", connected);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            // Clearing the flag lets ProcessPendingRequest start the next native request instead
            // of queueing it.
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of GLSocialGetUserId issued from ProcessPendingRequest. The success flag, user id
        /// and error text are stored under keys that ProcessGameServiceEvent reads back for
        /// GET_USER_ID_RESULT.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserIdResult))]
        static private void OnGameSNSGetUserIdResult(bool success, string userId, string errorMsg)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameSNSGetUserIdResult success = " + success + " userId = " + userId + " errorMsg = " + errorMsg);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.GET_USER_ID_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("userId", userId);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Native code passes only a token here, with no success flag. ProcessGameServiceEvent
        /// therefore reports this result as SUCCESSFUL whatever the token holds.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetAccessTokenResult))]
        static private void OnGameSNSGetAccessTokenResult(string accessToken)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameApiAccessTokenResult accessToken = " + accessToken);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.GET_ACCESS_TOKEN_RESULT;
            socialEvent.AddStringData("accessToken", accessToken);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of GLSocialGetUserName. The fields are keyed "success", "userName" and "errorMsg"
        /// for the GET_USERNAME_RESULT case.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserNameResult))]
        static private void OnGameSNSGetUserNameResult(bool success, string userName, string errorMsg)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameSNSGetUserNameResult success = " + success + " userName = " + userName + " errorMsg = " + errorMsg);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.GET_USERNAME_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("userName", userName);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of an avatar lookup. The URL is stored under "avatarUrl", and
        /// ProcessGameServiceEvent passes it to gameServiceGetUserAvatarResultHandler.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserAvatarResult))]
        static private void OnGameSNSGetUserAvatarResult(bool success, string avatarUrl, string errorMsg)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameSNSGetUserAvatarResult success = " + success + " userName = " + avatarUrl + " avatarUrl = " + errorMsg);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.GET_AVATAR_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("avatarUrl", avatarUrl);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }
        
        /// <summary>
        /// Result of GLSocialPostAchievement. Only the success flag is carried, and it becomes
        /// SUCCESSFUL or FAILED when processed.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSPostAchievementResult))]
        static private void OnGameSNSPostAchievementResult(bool success)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameApiPostAchievementResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.POST_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of GLSocialChangeAchievement, which ProcessPendingRequest issues with an
        /// achievement id and a score.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSChangeAchievementResult))]
        static private void OnGameSNSChangeAchievementResult(bool success)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameApiChangeAchievementResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.CHANGE_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of the reset started by ResetGameServiceAchievements. Its event type
        /// RESET_ACHIEVEMENT_RESULT routes it to gameServiceResetAchievementsResultHandler.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSResetAchievementsResult))]
        static private void OnGameSNSResetAchievementsResult(bool success)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameApiResetAchievementsResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.RESET_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// The show-all-achievements result is tagged GET_ALL_ACHIEVEMENT_RESULT, which is the case
        /// that invokes gameServiceShowAllAchievementsResultHandler.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSShowAllAchievementsResult))]
        static private void OnGameSNSShowAllAchievementsResult(bool success)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameApiGetAllAchievementsResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.GET_ALL_ACHIEVEMENT_RESULT;
            socialEvent.AddBoolData("success", success);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of GLSocialShowLeaderboardById. It becomes a SHOW_LEADERBOARD_RESULT event.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSShowLeaderboardByIdResult))]
        static private void OnGameSNSShowLeaderboardByIdResult(bool success)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameApiShowLeaderboardResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.SHOW_LEADERBOARD_RESULT;
            socialEvent.AddBoolData("success", success);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of a leaderboards query. Both the success flag and the returned data string are
        /// stored on the event.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetLeaderboardsResult))]
        static private void OnGameSNSGetLeaderboardsResult(bool success, string data)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameSNSGetLeaderboardsResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.GET_LEADERBOARDS_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("data", data);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Result of GLSocialPostLeaderboardScore, issued for a POST_LEADERBOARD request.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSPostLeaderboardScoreResult))]
        static private void OnGameSNSPostLeaderboardScoreResult(bool success)
        {
            Utility.Log("[GartaNix.SocialHelper] OnGameApiPostLeaderboardScoreResult success = " + success);
            SocialEvent socialEvent = new SocialEvent();
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = SocialResultType.POST_LEADERBOARD_SCORE_RESULT;
            socialEvent.AddBoolData("success", success);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
            _isRunningSocialRequest = false;
        }

        /// <summary>
        /// Dispatches one queued event to the handler field that matches its ResultType. A true
        /// success flag becomes SUCCESSFUL and a false one becomes FAILED. A null handler means the
        /// event is logged and dropped. Result types with no case here are ignored.
        /// </summary>
        private void ProcessGameServiceEvent(SocialEvent socialEvent)
        {
            Utility.Log("[GartaNix.SocialHelper] Process " + socialEvent.SNSType + " event");
            switch (socialEvent.ResultType)
            {
                case SocialResultType.LOGIN_STATUS_CHANGED:
                    {
                        bool connected = socialEvent.GetBoolData("connected");
                        string errorMsg = socialEvent.GetStringData("errorMsg");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() LOG_IN_CHANGED connected:" + connected + " errorMsg:" + errorMsg);
                        // The code is always SUCCESSFUL for a login change. The real state is
                        // carried by connected and errorMsg, so a logout arrives as SUCCESSFUL
                        // with connected false.
                        if (gameServiceLogInStatusHandler != null)
                            gameServiceLogInStatusHandler(SocialResultCode.SUCCESSFUL, connected, errorMsg);
                    }
                    break;
                case SocialResultType.GET_USER_ID_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        string userID = socialEvent.GetStringData("userId");
                        string errorMsg = socialEvent.GetStringData("errorMsg");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() GET_USER_ID_RESULT success:" + success + " userId:" + userID + " errorMsg:" + errorMsg);
                        // Example: a GET_USER_ID_RESULT event with success false and userId ""
                        // reaches the handler as (FAILED, "", errorMsg).
                        if (gameServiceGetUserIdResultHandler != null)
                            gameServiceGetUserIdResultHandler((success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED), userID, errorMsg);
                    }
                    break;
                case SocialResultType.GET_USERNAME_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        string userName = socialEvent.GetStringData("userName");
                        string errorMsg = socialEvent.GetStringData("errorMsg");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() GET_USERNAME_RESULT success:" + success + " userName:" + userName + " errorMsg:" + errorMsg);
                        if (gameServiceGetUserNameResultHandler != null)
                            gameServiceGetUserNameResultHandler((success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED), userName, errorMsg);
                    }
                    break;
                case SocialResultType.GET_AVATAR_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        string avatarUrl = socialEvent.GetStringData("avatarUrl");
                        string errorMsg = socialEvent.GetStringData("errorMsg");

                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() GET_AVATAR_RESULT success:" + success + " avatarUrl:" + avatarUrl + " errorMsg:" + errorMsg);
                        if (gameServiceGetUserAvatarResultHandler != null)
                            gameServiceGetUserAvatarResultHandler((success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED), avatarUrl, errorMsg);
                    }
                    break;
                case SocialResultType.GET_ACCESS_TOKEN_RESULT:
                    {
                        string accessToken = socialEvent.GetStringData("accessToken");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() GET_ACCESS_TOKEN_RESULT accessToken:" + accessToken);
                        // No failure code is possible on this path, so callers must judge the
                        // token itself, for example whether it is empty.
                        if (gameServiceGetAccessTokenResultHandler != null)
                            gameServiceGetAccessTokenResultHandler(SocialResultCode.SUCCESSFUL, accessToken);
                    }
                    break;
                case SocialResultType.SHOW_LEADERBOARD_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() SHOW_LEADERBOARD_RESULT success:" + success);
                        if (gameServiceShowLeaderboardResultHandler != null)
                            gameServiceShowLeaderboardResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                    }
                    break;
                // This event type is routed to gameServiceShowAllLeaderboardsResultHandler, and
                // the handler receives only the result code.
                case SocialResultType.GET_LEADERBOARDS_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() GET_LEADERBOARDS_RESULT success:" + success);
                        if (gameServiceShowAllLeaderboardsResultHandler != null)
                            gameServiceShowAllLeaderboardsResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                    }
                    break;
                case SocialResultType.POST_LEADERBOARD_SCORE_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() POST_LEADERBOARD_SCORE_RESULT success:" + success);
                        if (gameServicePostLeaderboardScoreResultHandler != null)
                            gameServicePostLeaderboardScoreResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                    }
                    break;
                case SocialResultType.GET_ALL_ACHIEVEMENT_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() GET_ALL_ACHIEVEMENT_RESULT success:" + success);
                        // This field was set by ShowGameServiceAchievements just before the native
                        // call.
                        if (gameServiceShowAllAchievementsResultHandler != null)
                            gameServiceShowAllAchievementsResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                    }
                    break;
                case SocialResultType.POST_ACHIEVEMENT_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() POST_ACHIEVEMENT_RESULT success:" + success);
                        if (gameServicePostAchievementResultHandler != null)
                            gameServicePostAchievementResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                    }
                    break;
                case SocialResultType.CHANGE_ACHIEVEMENT_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() CHANGE_ACHIEVEMENT_RESULT success:" + success);
                        if (gameServiceChangeAchievementResultHandler != null)
                            gameServiceChangeAchievementResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                    }
                    break;
                case SocialResultType.RESET_ACHIEVEMENT_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");

                        Utility.Log("[GartaNix.SocialHelper] ProcessSocialServiceEvent() RESET_ACHIEVEMENT_RESULT success:" + success);
                        // This field was set by ResetGameServiceAchievements.
                        if (gameServiceResetAchievementsResultHandler != null)
                            gameServiceResetAchievementsResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                    }
                    break;
            }
        }

        /// <summary>
        /// Serialises native social requests. If a request is already running, the event is
        /// appended to _queuedSocialRequests and no native call is made now. Otherwise the flag is
        /// raised and the request goes out. Example: while GET_USER_ID is waiting for
        /// OnGameSNSGetUserIdResult, a POST_ACHIEVEMENT request waits in the queue.
        /// </summary>
        private void ProcessPendingRequest(SocialEvent socialEvent)
        {
            if (_isRunningSocialRequest)
            {
                _queuedSocialRequests.Enqueue(socialEvent);
            }
            else
            {
                // The flag is raised before the native call and cleared by whichever static result
                // callback answers that call.
                _isRunningSocialRequest = true;
                Utility.Log("[GartaNix.SocialHelper] ProcessPendingRequest() socialEvent.RequestType:" + socialEvent.RequestType);
                switch (socialEvent.RequestType)
                {
                    case SocialRequestType.GET_USER_ID:
                        {
                            // Each case passes the matching static callback as a delegate. The
                            // native result then comes back through the enqueue-and-clear-flag
                            // path above.
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserIdResult handler = OnGameSNSGetUserIdResult;
                            atlas.SocialLib.GLSocialManager.GLSocialGetUserId(socialEvent.SNSType, handler);
                        }
                        break;
                    case SocialRequestType.GET_USER_NAME:
                        {
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserNameResult handler = OnGameSNSGetUserNameResult;
                            atlas.SocialLib.GLSocialManager.GLSocialGetUserName(socialEvent.SNSType, handler);
                        }
                        break;
                    case SocialRequestType.GET_ACCESS_TOKEN:
                        {
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetAccessTokenResult handler = OnGameSNSGetAccessTokenResult;
                            atlas.SocialLib.GLSocialManager.GLSocialGetAccessToken(socialEvent.SNSType, handler);
                        }
                        break;
                    // The leaderboard id and score are read from keys "leaderboardId" and "score",
                    // which the code that builds the request must have set.
                    case SocialRequestType.POST_LEADERBOARD:
                        {
                            string leaderboardId = socialEvent.GetStringData("leaderboardId");
                            int score = socialEvent.GetIntData("score");
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSPostLeaderboardScoreResult handler = OnGameSNSPostLeaderboardScoreResult;
                            atlas.SocialLib.GLSocialManager.GLSocialPostLeaderboardScore(socialEvent.SNSType, leaderboardId, score, handler);
                        }
                        break;
                    case SocialRequestType.SHOW_LEADERBOARD_BY_ID:
                        {
                            string leaderboardId = socialEvent.GetStringData("leaderboardId");
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSShowLeaderboardByIdResult handler = OnGameSNSShowLeaderboardByIdResult;
                            atlas.SocialLib.GLSocialManager.GLSocialShowLeaderboardById(socialEvent.SNSType, leaderboardId, handler);
                        }
                        break;
                    // The achievement id is read from key "achievementId"; CHANGE_ACHIEVEMENT
                    // below also reads "score".
                    case SocialRequestType.POST_ACHIEVEMENT:
                        {
                            string achievementId = socialEvent.GetStringData("achievementId");
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSPostAchievementResult handler = OnGameSNSPostAchievementResult;
                            atlas.SocialLib.GLSocialManager.GLSocialPostAchievement(socialEvent.SNSType, achievementId, handler);
                        }
                        break;
                    case SocialRequestType.CHANGE_ACHIEVEMENT:
                        {
                            string achievementId = socialEvent.GetStringData("achievementId");
                            int score = socialEvent.GetIntData("score");
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSChangeAchievementResult handler = OnGameSNSChangeAchievementResult;
                            atlas.SocialLib.GLSocialManager.GLSocialChangeAchievement(socialEvent.SNSType, achievementId, score, handler);
                        }
                        break;
                    case SocialRequestType.RESET_ACHIEVEMENT:
                        {
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSResetAchievementsResult handler = OnGameSNSResetAchievementsResult;
                            atlas.SocialLib.GLSocialManager.GLSocialResetAchievements(socialEvent.SNSType, handler);
                        }
                        break;
                    case SocialRequestType.SHOW_ALL_ACHIEVEMENTS:
                        {
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSShowAllAchievementsResult handler = OnGameSNSShowAllAchievementsResult;
                            atlas.SocialLib.GLSocialManager.GLSocialShowAllAchievements(socialEvent.SNSType, handler);
                        }
                        break;
                }
            }
        }
        #endregion




        #region GameIAP API
        /// <summary>
        /// Registers the static completion callback with the native IAP manager. It must run before
        /// purchases or restores, or their completions are not delivered to mIAPResponseQueue.
        /// </summary>
        public void Start_IAP()
        {
            atlas.IAP.IAPManager.CallbackDelegate_TransactionCompleted callback;

            callback = Callback_TransactionCompleted;
            atlas.IAP.IAPManager.RegisterTransactionCompletedCallback(callback);
        }

        /// <summary>
        /// The transaction result is queued rather than delivered here. The registered handlers run
        /// when IAPUpdate dequeues the item and passes it to ProcessIAP.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(atlas.IAP.IAPManager.CallbackDelegate_TransactionCompleted))]
        static private void Callback_TransactionCompleted(string item, int result, string resultMessage)
        {
            Utility.Log("[GartaNix.IAPHelper] Callback_TransactionCompleted() deliver: " + item + " result:" + result + " resultMessage:" + resultMessage);

            IAPResponseItem responseItem = new IAPResponseItem();
            responseItem.iapActionType = IAPActionType.IAP_TRANSACTION_COMPLETED;
            responseItem.item = item;
            responseItem.result = result;
            responseItem.resultMessage = resultMessage;
            Instance.mIAPResponseQueue.Enqueue(responseItem);
        }

        /// <summary>
        /// Reads the item catalogue from native code in two steps. First it asks for the data size,
        /// then it sizes a StringBuilder to that value and has GetIAPData fill it. A zero from
        /// either step, or a JSON parse that yields null, returns null.
        /// </summary>
        private Item[] LoadItemsFromServer()
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(1);
            int jsonDataSize = atlas.IAP.IAPManager.ComputeAndGetIAPDataSize();
            if (jsonDataSize == 0)
            {
                Utility.Log("[GartaNix.IAPHelper] Load failed: ATLAS_ComputeAndGetIAPDataSize return 0");
                return null;
            }

            // The capacity is passed as the maximum length, so the buffer must be enlarged to the
            // reported size before the fill. Otherwise it would stay at its initial capacity of 1.
            buffer.Capacity = jsonDataSize;
            jsonDataSize = atlas.IAP.IAPManager.GetIAPData(buffer, buffer.Capacity);
            if (jsonDataSize == 0)
            {
                Utility.Log("[GartaNix.IAPHelper] Load failed: ATLAS_GetIAPData return 0");
                return null;
            }

            string json = buffer.ToString();
            Utility.Log("[GartaNix.IAPHelper] LoadItemsFromServer: " + json);
            ItemsData itemsData = ItemsData.CreateFromJSON(json);
            if (itemsData == null)
            {
                return null;
            }

            return itemsData.items;
        }

        /// <summary>
        /// Caches the catalogue in m_items. A null or empty cache triggers a reload on every call,
        /// so a failed load is retried the next time this is called; a non-empty list is never
        /// refreshed here.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return null;")]
        public Item[] GetItems()
        {
            Utility.Log("[GartaNix.IAPHelper] GetItems()");
            if (m_items == null || m_items.Length <= 0)
            {
                m_items = LoadItemsFromServer();
            }
            return m_items;
        }

        /// <summary>
        /// Accepts only entry ids present in the cached m_items. If GetItems has not yet loaded
        /// anything, m_items is null, the loop sees an empty array, and the call returns false
        /// without contacting native code.
        /// </summary>
        [LoopDummyMethodInfo(DummyBody = "return false;")]
        public bool BuyItem(string entryId)
        {
            Boolean isValid = false;
            // The comparison is an exact, case-sensitive string match against entry_id, and the
            // loop stops at the first match.
            foreach (Item itm in m_items ?? new Item[0])
            {
                if (entryId == itm.entry_id)
                {
                    isValid = true;
                    break;
                }
            }

            if (isValid)
            {
                Utility.Log("[GartaNix.IAPHelper] Buying item " + entryId);
                // True means the purchase was started. The outcome arrives later through
                // Callback_TransactionCompleted and the registered IAP handlers.
                atlas.IAP.IAPManager.IAPBuy(entryId);
                return true;
            }
            else
            {
                Utility.Log("[GartaNix.IAPHelper] Item " + entryId + " does not exist!");
                return false;
            }
        }

        /// <summary>
        /// Restored transactions are expected to come back through the same transaction-completed
        /// callback path.
        /// </summary>
        public void RestorePurchases()
        {
            Utility.Log("[GartaNix.IAPHelper] RestoreTransaction()");
            atlas.IAP.IAPManager.RestorePurchases();
        }

        /// <summary>
        /// The handler is added to a multicast delegate. Registering the same callback twice makes
        /// it run twice per transaction, and each unregister removes one copy.
        /// </summary>
        [LoopDummyMethodInfo(DummyArgs = "IAPTransactionCompletedCallback callback")]
        public void RegisterIAPTransactionCompletedCallback(IAPTransactionCompletedCallback callback)
        {
            m_iapTransactionCompletedCallbackHandler += callback;
        }

        [LoopDummyMethodInfo(DummyArgs = "IAPTransactionCompletedCallback callback")]
        public void UnRegisterIAPTransactionCompletedCallback(IAPTransactionCompletedCallback callback)
        {
            m_iapTransactionCompletedCallbackHandler -= callback;
        }

        /// <summary>
        /// Handles at most one queued response per call. Three completed transactions therefore
        /// need three calls before all handlers have seen them.
        /// </summary>
        private void IAPUpdate()
        {
            if (mIAPResponseQueue.Count <= 0)
                return;

            IAPResponseItem itm = mIAPResponseQueue.Dequeue();
            ProcessIAP(itm);
        }

        /// <summary>
        /// Only IAP_TRANSACTION_COMPLETED has an action. Other types, and a null item, are consumed
        /// without effect.
        /// </summary>
        private void ProcessIAP(IAPResponseItem itm)
        {
            if (itm == null)
                return;

            switch (itm.iapActionType)
            {
                case IAPActionType.IAP_TRANSACTION_COMPLETED:
                    if (m_iapTransactionCompletedCallbackHandler != null)
                        m_iapTransactionCompletedCallbackHandler(itm.item, itm.result, itm.resultMessage);
                    break;
                default:
                    break;
            }
        }

        #endregion




        #region GameIGB API

        /// <summary>
        /// Each of these browser helpers logs and forwards directly to InGameBrowser, with no state
        /// of its own.
        /// </summary>
        public void ShowPrivacyPolicy()
        {
            Utility.Log("[GartaNix.IGB] ShowPrivacyPolicy");
            InGameBrowser.ShowPrivacyPolicy();
        }

        public void ShowEULA()
        {
            Utility.Log("[GartaNix.IGB] ShowEULA");
            InGameBrowser.ShowEULA();
        }

        public void ShowTermsOfUse()
        {
            Utility.Log("[GartaNix.IGB] ShowTermsOfUse");
            InGameBrowser.ShowTermsOfUse();
        }

        public void ShowCustomerCare()
        {
            Utility.Log("[GartaNix.IGB] ShowCustomerCare");
            InGameBrowser.ShowCustomerCare();
        }

        /// <summary>
        /// With isExternal false by default, the URL is handed to InGameBrowser.IGBOpenURL with
        /// that flag.
        /// </summary>
        public void ShowCustomURL(string url, bool isExternal = false)
        {
            Utility.Log("[GartaNix.IGB] ShowPrivacyPolicy url:" + url);
            InGameBrowser.IGBOpenURL(url, isExternal);
        }

        /// <summary>
        /// Order of preference: the system rate-game function if it is available, then the
        /// configured short link, then the browser's default review page. The first and last
        /// branches make the same call.
        /// </summary>
        public void ShowGameReview(bool useExternalBrowser)
        {
            Utility.Log("[GartaNix.IGB] ShowGameReview useExternalBrowser:" + useExternalBrowser);
            if (CanUseSystemRateGameFunction())
            {
                InGameBrowser.ShowGameReview(useExternalBrowser);
            }
            else if (GetLoopConfig().useShortLinkForRateGame)
            {
                ShowGameReviewCustomURL();
            }
            else
            {
                InGameBrowser.ShowGameReview(useExternalBrowser);
            }
        }

        /// <summary>
        /// When no rateGameLink is configured (null or empty), it falls back to the default review
        /// page and forces an external browser. Otherwise it opens the configured link externally.
        /// </summary>
        public void ShowGameReviewCustomURL()
        {
            Utility.Log("[GartaNix.IGB] ShowGameReviewCustomURL rateGameLink:" + GetLoopConfig().rateGameLink);
            if (string.IsNullOrEmpty(GetLoopConfig().rateGameLink))
            {
                InGameBrowser.ShowGameReview(true);
            }
            else
            {
                InGameBrowser.IGBOpenURL(GetLoopConfig().rateGameLink, true);
            }
        }

        /// <summary>
        /// With useShortLinkForUpdateGame set, the caller's useExternalBrowser choice is ignored,
        /// because the custom-URL path always opens externally.
        /// </summary>
        public void ShowGameUpdateVersion(bool useExternalBrowser)
        {
            Utility.Log("[GartaNix.IGB] ShowGameUpdateVersion useExternalBrowser:" + useExternalBrowser);
            if (GetLoopConfig().useShortLinkForUpdateGame)
            {
                ShowGameUpdateCustomURL();
            }
            else
            {
                InGameBrowser.ATLAS_ShowGameUpdateVersion(useExternalBrowser);
            }
        }

        /// <summary>
        /// An empty or null updateGameLink falls back to the default update page in an external
        /// browser.
        /// </summary>
        public void ShowGameUpdateCustomURL()
        {
            Utility.Log("[GartaNix.IGB] ShowGameReviewCustomURL rateGameLink:" + GetLoopConfig().rateGameLink);
            if (string.IsNullOrEmpty(GetLoopConfig().updateGameLink))
            {
                InGameBrowser.ATLAS_ShowGameUpdateVersion(true);
            }
            else
            {
                InGameBrowser.IGBOpenURL(GetLoopConfig().updateGameLink, true);
            }
        }

        public void ShowFacebookPage(bool useExternalBrowser)
        {
            Utility.Log("[GartaNix.IGB] ShowFacebookPage useExternalBrowser:" + useExternalBrowser);
            InGameBrowser.ATLAS_ShowFacebookPage(useExternalBrowser);
        }

        /// <summary>
        /// With no facebookPageLink configured, it uses the default page through ShowFacebookPage
        /// with an external browser.
        /// </summary>
        public void ShowFacebookPageCustomURL()
        {
            Utility.Log("[GartaNix.IGB] ShowFacebookPageCustomURL facebookPageLink:" + GetLoopConfig().facebookPageLink);
            if (string.IsNullOrEmpty(GetLoopConfig().facebookPageLink))
            {
                ShowFacebookPage(true);
            }
            else
            {
                InGameBrowser.IGBOpenURL(GetLoopConfig().facebookPageLink, true);
            }
        }

        /// <summary>
        /// Reports the status last applied by IGPUpdate, not the pending newMoreFreeGamesStatus.
        /// </summary>
        public MoreFreeGamesStatus IGPStatus { get { return moreFreeGamesStatus; } }

        /// <summary>
        /// Both fields start equal, so IGPUpdate reports nothing until something sets
        /// newMoreFreeGamesStatus to a different value.
        /// </summary>
        public void Start_IGP()
        {
            moreFreeGamesStatus = MoreFreeGamesStatus.NOT_AVAILABLE;
            newMoreFreeGamesStatus = MoreFreeGamesStatus.NOT_AVAILABLE;
        }

        /// <summary>
        /// Fires moreFreeGamesStatusHandler only when the pending status differs from the applied
        /// one. Example: if newMoreFreeGamesStatus changes away from NOT_AVAILABLE, the next call
        /// copies it over and notifies once, and later calls stay silent until it changes again.
        /// </summary>
        public void IGPUpdate()
        {
            if (moreFreeGamesStatus != newMoreFreeGamesStatus)
            {
                moreFreeGamesStatus = newMoreFreeGamesStatus;
                if (moreFreeGamesStatusHandler != null)
                    moreFreeGamesStatusHandler(moreFreeGamesStatus);
            }
        }
        #endregion

    }

}
