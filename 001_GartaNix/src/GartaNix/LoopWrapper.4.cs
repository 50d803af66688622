/*
 * Brings native social-network results (Facebook and the game service network held in
 * _supportedGameSNS) and the Gaia backend into the game loop of the LoopWrapper singleton. The
 * static MonoPInvokeCallback methods called from native code do almost no game work: they pack
 * each result into a SocialEvent or GaiaInitEvent and enqueue it on Instance, or write it into
 * instance fields and flags. ProcessFacebookEvent and GaiaUpdate handle those results later,
 * updating the cached Facebook user info, the credential, the access token and the campaign
 * config, and then calling the handler the game registered. The game service methods store one
 * callback per operation in a field and forward the request, or answer NOT_LOGGED_IN at once.
 * Because each operation has a single handler field, a later call replaces the callback of an
 * earlier one still waiting.
 */
using UnityEngine;

namespace GartaNix
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, atlas.AdsManager.IAdsListener
    {
        //------------------------------------------------------------------------------------
        // SNS
        //------------------------------------------------------------------------------------
        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetAccessTokenResult))]
        static void OnFacebookGetAccessTokenResult(string accessToken)
        {
            // Only whether the token is empty is logged, never the token itself; the same holds
            // for the GET_ACCESS_TOKEN_RESULT log further down.
            Utility.Log("[GartaNix.SocialHelper] OnGameApiAccessTokenResult accessToken received, empty = " + string.IsNullOrEmpty(accessToken));

            // The callback only records the result. The game-facing work (storing the token and
            // calling facebookGetAccessTokenResultHandler) happens when ProcessFacebookEvent
            // reaches the GET_ACCESS_TOKEN_RESULT case.
            LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
            socialEvent.SNSType = atlas.SNS.Facebook;
            socialEvent.ResultType = LoopWrapper.SocialResultType.GET_ACCESS_TOKEN_RESULT;
            socialEvent.AddStringData("accessToken", accessToken);
            // Static native callbacks have no this, so every one of them reaches the queue through
            // the singleton Instance.
            Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserNameResult))]
        static void OnFacebookGetUserNameResult(bool success, string userName, string errorMsg)
        {
            Utility.Log("[GartaNix.SocialHelper] OnFacebookGetUserNameResult success = " + success + " userName = " + userName + " errorMsg = " + errorMsg);

            LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
            socialEvent.SNSType = atlas.SNS.Facebook;
            socialEvent.ResultType = LoopWrapper.SocialResultType.GET_USERNAME_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("userName", userName);
            socialEvent.AddStringData("errorMsg", errorMsg);
            // The success flag and both strings travel together, so the GET_USERNAME_RESULT case
            // can store the name only on success but still report errorMsg to the handler.
            Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserAvatarResult))]
        static void OnFacebookGetUserAvatarResult(bool success, string avatarUrl, string errorMsg)
        {
            Utility.Log("[GartaNix.SocialHelper] OnFacebookGetUserAvatarResult success = " + success + " userName = " + avatarUrl + " avatarUrl = " + errorMsg);

            LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
            // Unlike the other Facebook callbacks, this event is tagged with _supportedGameSNS
            // rather than atlas.SNS.Facebook, although ProcessFacebookEvent reads it through its
            // GET_AVATAR_RESULT case.
            socialEvent.SNSType = Instance._supportedGameSNS;
            socialEvent.ResultType = LoopWrapper.SocialResultType.GET_AVATAR_RESULT;
            socialEvent.AddBoolData("success", success);
            socialEvent.AddStringData("avatarUrl", avatarUrl);
            socialEvent.AddStringData("errorMsg", errorMsg);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSLoginChanged))]
        static void OnFacebookLoginGaiaResult(bool success)
        {
            // Only the success flag is carried. The LOGIN_GAIA_RESULT case turns it into
            // SUCCESSFUL or FAILED for facebookLoginGaiaHandler after refreshing the credential
            // and access token.
            LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
            socialEvent.SNSType = atlas.SNS.Facebook;
            socialEvent.ResultType = LoopWrapper.SocialResultType.LOGIN_GAIA_RESULT;
            socialEvent.AddBoolData("success", success);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.Gaia.CallbackDelegate_GetAssetURL))]
        public static void OnGetFacebookSharePicture(int gaiaResponse, string response)
        {
            // The picture URL goes straight into m_postContent before the event is queued, so it
            // is in place when the share case builds the wall post. It is stored whatever
            // gaiaResponse holds.
            Instance.m_postContent.assetURL = response;

            LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
            socialEvent.SNSType = atlas.SNS.Facebook;
            socialEvent.ResultType = LoopWrapper.SocialResultType.GET_FACEBOOK_SHARE_PICTURE_RESULT;
            // isShare is always true from this path, so handling this event always goes on to post
            // to the wall.
            socialEvent.AddBoolData("isShare", true);
            Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.SocialLib.GLSocialManager.CallbackDelegate_FbPostToWallResult))]
        static void OnFacebookPostToWallResult(bool isSuccess, string errorMessage)
        {
            LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
            socialEvent.SNSType = atlas.SNS.Facebook;
            socialEvent.ResultType = LoopWrapper.SocialResultType.SHARE_FACEBOOK_RESULT;
            socialEvent.AddBoolData("success", isSuccess);
            socialEvent.AddStringData("errorMsg", errorMessage);
            // This is the last step of a share: GET_FACEBOOK_SHARE_PICTURE_RESULT starts
            // GLSocialFbPostToWall with this method as its callback, and the result comes back
            // here as SHARE_FACEBOOK_RESULT.
            Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.Gaia.CallbackDelegate_ImportFriends))]
        static void OsirisImportFriendsResult(bool success)
        {
            LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
            socialEvent.SNSType = atlas.SNS.Facebook;
            socialEvent.ResultType = LoopWrapper.SocialResultType.IMPORT_FACEBOOK_FRIENDS_RESULT;
            socialEvent.AddBoolData("success", success);
            // Only the success flag is queued; the IMPORT_FACEBOOK_FRIENDS_RESULT case just logs
            // it and calls no handler.
            Instance._queuedSocialEvents.Enqueue(socialEvent);
        }

        /// <summary>
        /// Handles one dequeued Facebook SocialEvent by its ResultType. Each case reads back the
        /// keys its producer wrote with AddBoolData or AddStringData, updates _facebookUserInfo or
        /// other cached state, and calls the matching handler only when it is non-null. Result
        /// types with no case fall to default and are dropped.
        /// </summary>
        void ProcessFacebookEvent(LoopWrapper.SocialEvent socialEvent)
        {
            switch (socialEvent.ResultType)
            {
                case LoopWrapper.SocialResultType.LOGIN_STATUS_CHANGED:
                    {
                        bool connected = socialEvent.GetBoolData("connected");
                        string errorMsg = socialEvent.GetStringData("errorMsg");

                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() LOG_IN_CHANGED connected:" + connected + " errorMsg:" + errorMsg);
                        // The credential and the access token are refreshed on both login and
                        // logout, so the Gaia values follow the Facebook session either way.
                        isFacebookLoggedIn = connected;
                        RequestCredential();
                        RequestAccessToken();
                        //---------------------------------------------
                        // get info
                        //---------------------------------------------
                        if (connected)
                        {
                            // These three requests are asynchronous. Their answers return through
                            // the static callbacks above as GET_USERNAME_RESULT,
                            // GET_ACCESS_TOKEN_RESULT and GET_AVATAR_RESULT events, handled later
                            // by this same method.
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserNameResult cbGetUserName = OnFacebookGetUserNameResult;
                            atlas.SocialLib.GLSocialManager.GLSocialGetUserName(atlas.SNS.Facebook, cbGetUserName);

                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetAccessTokenResult cbGetAccessToken = OnFacebookGetAccessTokenResult;
                            atlas.SocialLib.GLSocialManager.GLSocialGetAccessToken(atlas.SNS.Facebook, cbGetAccessToken);

                            atlas.SocialLib.GLSocialManager.CallbackDelegate_SNSGetUserAvatarResult cbAvatar = OnFacebookGetUserAvatarResult;
                            atlas.SocialLib.GLSocialManager.GLSocialGetUserAvatar(atlas.SNS.Facebook, cbAvatar);

                            // The UID is read synchronously here, while name, token and avatar
                            // fill in later as their events arrive.
                            _facebookUserInfo.UID = GetFacebookUserID();
                            _shouldImportFriend = true;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                // A cancelled login, or any disconnect during a logout in
                                // progress, has its message blanked. For example, errorMsg "User
                                // canceled login" reaches the handler as an empty string, so the
                                // game can tell it apart from a real failure.
                                if (errorMsg.Contains("Operation canceled") ||
                                   errorMsg.Contains("User canceled") ||
                                    _isLoggingOut)
                                {
                                    errorMsg = string.Empty;
                                }
                            }

                            // After any disconnect the logout flag is cleared and cached user info
                            // is wiped, so no stale UID, name, token or avatar outlives the
                            // session.
                            _isLoggingOut = false;
                            _shouldImportFriend = false;
                            _facebookUserInfo.Clear();
                        }

                        if (facebookLogInStatusHandler != null)
                        {
                            // The result code is always SUCCESSFUL here; the outcome is carried by
                            // connected and, on failure, by errorMsg.
                            facebookLogInStatusHandler(SocialResultCode.SUCCESSFUL, connected, errorMsg);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.LOGIN_GAIA_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() LOGIN_GAIA_RESULT success:" + success);
                        RequestCredential();
                        RequestAccessToken();
                        if (facebookLoginGaiaHandler != null)
                        {
                            facebookLoginGaiaHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.GET_FACEBOOK_SHARE_PICTURE_RESULT:
                    {
                        bool isShare = socialEvent.GetBoolData("isShare");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() GET_FACEBOOK_SHARE_PICTURE_RESULT isShare:" + isShare);
                        if (isShare)
                        {
                            string link = m_postContent.Link + "?title=" + WWW.EscapeURL(m_postContent.Title) + "&description=" + WWW.EscapeURL(m_postContent.Message);
                            atlas.SocialLib.GLSocialManager.CallbackDelegate_FbPostToWallResult callback = OnFacebookPostToWallResult;
                            // The picture URL here was set by OnGetFacebookSharePicture before
                            // this event was queued. m_postContent.Message is passed both as the
                            // first argument and again after the picture URL.
                            atlas.SocialLib.GLSocialManager.GLSocialFbPostToWall(m_postContent.Message, link, m_postContent.Title,
                                m_postContent.assetURL, m_postContent.Message, m_postContent.Description, m_postContent.GameName, callback);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.SHARE_FACEBOOK_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() SHARE_FACEBOOK_RESULT success:" + success + " errorMsg:" + errorMsg);
                        if (facebookPostToWallResultHandler != null)
                        {
                            facebookPostToWallResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.GET_USER_ID_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        string userId = socialEvent.GetStringData("userId");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() GET_USER_ID_RESULT success:" + success + " userId:" + userId + " errorMsg:" + errorMsg);
                        // The UID is overwritten even when success is false, so a failed lookup
                        // can leave _facebookUserInfo.UID empty or with whatever the event
                        // carried.
                        _facebookUserInfo.UID = userId;
                        if (facebookGetUserIdResultHandler != null)
                        {
                            facebookGetUserIdResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED, userId, errorMsg);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.GET_ACCESS_TOKEN_RESULT:
                    {
                        string accessToken = socialEvent.GetStringData("accessToken");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() GET_ACCESS_TOKEN_RESULT accessToken empty:" + string.IsNullOrEmpty(accessToken));
                        // The token is stored even when empty, and the handler always gets
                        // SUCCESSFUL, so callers must check the string itself.
                        _facebookUserInfo.AccessToken = accessToken;
                        if (facebookGetAccessTokenResultHandler != null)
                        {
                            facebookGetAccessTokenResultHandler(SocialResultCode.SUCCESSFUL, accessToken);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.GET_USERNAME_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        string userName = socialEvent.GetStringData("userName");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() GET_USERNAME_RESULT success:" + success + " userName:" + userName + " errorMsg:" + errorMsg);
                        // Username and the cached name change only on success; on failure the old
                        // values stay, but the handler is still called with FAILED.
                        if (success)
                        {
                            Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() GET_USERNAME_RESULT userName:" + userName);
                            Username = userName;
                            _facebookUserInfo.UserName = userName;
                        }
                        if (facebookGetUserNameResultHandler != null)
                        {
                            facebookGetUserNameResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED, userName, errorMsg);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.GET_AVATAR_RESULT:
                    {
                        bool success = socialEvent.GetBoolData("success");
                        string avatarUrl = socialEvent.GetStringData("avatarUrl");
                        string errorMsg = socialEvent.GetStringData("errorMsg");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() GET_AVATAR_RESULT success:" + success + " avatarUrl:" + avatarUrl + " errorMsg:" + errorMsg);
                        if (success)
                        {
                            // The avatar URL is cached only on success; the handler is informed in
                            // both cases.
                            _facebookUserInfo.Avatar = avatarUrl;
                        }
                        if (facebookGetUserAvatarResultHandler != null)
                        {
                            facebookGetUserAvatarResultHandler(success ? SocialResultCode.SUCCESSFUL : SocialResultCode.FAILED, avatarUrl, errorMsg);
                        }
                    }
                    break;

                case LoopWrapper.SocialResultType.IMPORT_FACEBOOK_FRIENDS_RESULT:
                    {
                        // Friend import results are only logged; nothing is stored and no handler
                        // is called.
                        bool success = socialEvent.GetBoolData("success");
                        Utility.Log("[GartaNix.SocialHelper] ProcessFacebookEvent() IMPORT_FACEBOOK_FRIENDS_RESULT success:" + success);
                    }
                    break;

                default:
                    break;
            }
        }
        //------------------------------------------------------------------------------------
        // GAIA
        //------------------------------------------------------------------------------------
        [AOT.MonoPInvokeCallback(typeof(atlas.Gaia.CallbackDelegate_GaiaInit))]
        public static void OnGaiaInit(atlas.Gaia.GaiaOperationCode opCode, atlas.Gaia.GaiaErrorCode gaiaResponse, string response, string configStatus)
        {
            // Gaia init results are not acted on here. The event waits in mGaiaEventQueue until
            // GaiaUpdate passes it to GaiaInitUpdate.
            GaiaInitEvent ev = new GaiaInitEvent();
            ev.gaiaOperationCode = opCode;
            ev.gaiaErrorCode = gaiaResponse;
            ev.response = response;
            ev.configStatus = configStatus;
            Instance.mGaiaEventQueue.Enqueue(ev);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.Gaia.CallbackDelegate_PostLeaderboardEntry))]
        static void OnAuthorizeCallback(int errorCode, string response)
        {
            Utility.Log("[GartaNix.LoopWrapper] OnAuthorizeCallback errorCode:" + errorCode);
            // Error code 0 stores the response as the token; any other code sets it to null, so
            // GetAccessToken returns null after a failed authorize until a later one succeeds.
            Instance.m_accessToken = (errorCode == 0) ? response : null;
        }

        void RequestCredential()
        {
            // An empty or null credential never replaces the stored one, so m_credential keeps the
            // last good value.
            string response = atlas.Gaia.GetCredential();
            if (!string.IsNullOrEmpty(response))
            {
                m_credential = response;
                Utility.Log("[GartaNix.LoopWrapper] RequestCredential m_credential updated");
            }
            else
            {
                Utility.Log("[GartaNix.LoopWrapper] RequestCredential m_credential:null -> use old value");
            }
        }

        void RequestAccessToken()
        {
            Utility.Log("[GartaNix.LoopWrapper] RequestAccessToken");
            // The requested Gaia scopes are one space-separated string.
            string atlasServices = "auth config storage social leaderboard";
            atlas.Gaia.CallbackDelegate_Authorize authorizeCallback = OnAuthorizeCallback;
            // Authorization is asynchronous. m_accessToken changes only when OnAuthorizeCallback
            // runs, so GetAccessToken called right after this still returns the previous token.
            atlas.Gaia.GaiaAuthorize(atlasServices, true, authorizeCallback);
        }

        public string GetCredential()
        {
            Utility.Log("[GartaNix.LoopWrapper] GetUserCredential");
            // Returns the cached value from RequestCredential; it does not ask Gaia again.
            return m_credential;
        }

        public string GetAccessToken()
        {
            Utility.Log("[GartaNix.LoopWrapper] GetAccessToken");
            return m_accessToken;
        }

        [LoopDummyMethodInfo(
            DummyArgs = "string url, System.Action<string> callback"
        )]
        public void GetIrisAsset(string url, System.Action<string> callback)
        {
            // The request is sent even with a null callback, and the result is then dropped. On
            // success the callback gets res.data, on failure res.error, through the same string
            // parameter, so the caller cannot tell them apart by type.
            HTTPUtils.SendHttpGet(url, (res) =>
            {
                if (callback == null)
                    return;

                if (res.isSuccess)
                {
                    callback(res.data);
                }
                else
                {
                    callback(res.error);
                }
            }, 5);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.Gaia.CallbackDelegate_GetConfig))]
        static void GetConfigCallback(bool success, string response)
        {
            // A successful fetch only stores the config and moves the status to CALLBACK.
            // GaiaUpdate later turns CALLBACK into SUCCESSFUL and calls gameConfigCallback, so the
            // game callback runs from the update path, not from this native callback.
            if (success)
            {
                Utility.Log("[GartaNix.LoopWrapper.Gaia] response = " + response);
                Instance.gameCampaign = response;
                Instance.gameCampaignStatus = ACTION_RESULT.CALLBACK;
            }
            else
            {
                Utility.Log("[GartaNix.LoopWrapper.Gaia] Failure to retrieve the Hestia config");
                Instance.gameCampaignStatus = ACTION_RESULT.UNKNOWN_ERROR;
            }
        }

        [LoopDummyMethodInfo(
            DummyBody = "return ACTION_RESULT.SUCCESSFUL;"
        )]
        public ACTION_RESULT GetGameCampaignStatus()
        {
            // The status moves IS_RUNNING, then CALLBACK, then SUCCESSFUL on a good fetch, or
            // IS_RUNNING then UNKNOWN_ERROR on a failed one.
            return gameCampaignStatus;
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public string GetGameCampaign()
        {
            // Holds the last successfully fetched config string; a failed fetch leaves the
            // previous value in place.
            return gameCampaign;
        }

        public void GetGameCampaignConfig()
        {
            // The status is set before the request so that GetGameCampaignStatus reports
            // IS_RUNNING until GetConfigCallback answers.
            gameCampaignStatus = ACTION_RESULT.IS_RUNNING;
            atlas.Gaia.CallbackDelegate_GetConfig cb = LoopWrapper.GetConfigCallback;
            atlas.Gaia.GetCrmConfig("game", cb);
        }
        //------------------------------------------------------------------------------------
        // GAME SERVICE - SNS
        //------------------------------------------------------------------------------------
        void GaiaUpdate()
        {
            // Only one init event is handled per call. With three events queued, three GaiaUpdate
            // calls are needed to drain them.
            if (mGaiaEventQueue.Count > 0)
            {
                GaiaInitEvent ev = mGaiaEventQueue.Dequeue();
                GaiaInitUpdate(ev);
            }

            if (gameCampaignStatus == ACTION_RESULT.CALLBACK)
            {
                // Moving from CALLBACK to SUCCESSFUL before calling back means each finished fetch
                // reaches gameConfigCallback at most once through this path.
                gameCampaignStatus = ACTION_RESULT.SUCCESSFUL;

                if (gameConfigCallback != null)
                    gameConfigCallback(gameCampaign);
            }

            //-------------------------------------------------------------------
            // GetAssetURL Task
            //-------------------------------------------------------------------
            if (hasResponseGetAssetURL)
            {
                // The flag is cleared before the callback runs. There is a single response slot,
                // so two asset URL answers arriving between updates leave only the later one to
                // deliver.
                hasResponseGetAssetURL = false;
                if (gameGetAssetURLCallback != null)
                    gameGetAssetURLCallback(gaiaResponseGetAssetURL, responseGetAssetURL);
            }
        }

        /// <summary>
        /// Acts on one Gaia init result by its operation code; codes with no case, and the ignored
        /// ones, do nothing beyond the log line.
        /// </summary>
        void GaiaInitUpdate(GaiaInitEvent ev)
        {
            atlas.Gaia.GaiaOperationCode opCode = ev.gaiaOperationCode;
            atlas.Gaia.GaiaErrorCode gaiaResponse = ev.gaiaErrorCode;
            string response = ev.response; // for GaiaInitialize is underlying string from atlas.GaiaApiResponse, for GaiaInitializeWithDataCenter is plain string
            string configStatus = ev.configStatus; //for GaiaInitializeWithDataCenter_DataCenterFallback
            Utility.Log("[GartaNix.LoopWrapper] OnGaiaInit() gaiaOperationCode: " + opCode.ToString() + " gaiaErrorCode: " + gaiaResponse.ToString() + " response: " + response + " configStatus: " + configStatus);

            switch (opCode)
            {
                case atlas.Gaia.GaiaOperationCode.OP_EVE_LIST_DATA_CENTERS:
                    //--------------------------
                    // IGNORE
                    //--------------------------
                    break;

                case atlas.Gaia.GaiaOperationCode.OP_DATA_CENTER_MGR_WAIT_USER_DC_SELECTION:
                    Utility.Log("[GartaNix.LoopWrapper] OnGaiaInit() Waiting for user select data center...");
                    break;

                case atlas.Gaia.GaiaOperationCode.OP_DATA_CENTER_MGR_RESTART_REQUIRED:
                    Utility.Log("[GartaNix.LoopWrapper] OnGaiaInit() Restart Required. Shuting down...");
                    // Gaia asks for a restart, so the game schedules Application.Quit with a delay
                    // of 3.
                    QuitGameLater(3);
                    break;

                case atlas.Gaia.GaiaOperationCode.OP_GAIA_INITIALIZE:
                case atlas.Gaia.GaiaOperationCode.OP_GAIA_INITIALIZE_WITH_DATA_CENTER:
                    {
                        // A finished initialization, with or without a data center, refreshes the
                        // credential, starts authorization, updates offline items and starts the
                        // campaign config fetch, in that order.
                        RequestCredential();
                        RequestAccessToken();
                        UpdateOfflineItems();
                        GetGameCampaignConfig();
                    }
                    break;

                case atlas.Gaia.GaiaOperationCode.OP_GAIA_LOGIN:
                    break;
            }
        }
        //-------------------------------------------------------------------
        // HESTIA CALLBACK registration
        //------------------------------------------------------------------- 
        [LoopDummyMethodInfo(
            DummyArgs = "System.Action<string> action",
            IsHidden = true
        )]
        public void SetConfigCallbackAction(System.Action<string> action)
        {
            // Replaces any earlier config callback; only the most recent one is ever called.
            gameConfigCallback = action;

            // It fires straight away only when a fetch has already finished as SUCCESSFUL, with
            // that config; otherwise it waits for the fetch to deliver it.
            if (gameConfigCallback != null)
                if (gameCampaignStatus == ACTION_RESULT.SUCCESSFUL)
                    gameConfigCallback(gameCampaign);
        }

        public int GetVersionUpdateStatus()
        {
            // Passes the Gaia value straight through with no caching.
            return atlas.Gaia.GetVersionUpdateStatus();
        }

        [LoopDummyMethodInfo(
            DummyArgs = "string assetId, System.Action<int, string> action"
        )]
        public void GetAssetURL(string assetId, System.Action<int, string> gameCallback)
        {
            // One callback slot serves all requests. A second GetAssetURL before the first answer
            // replaces the callback, and both answers go to the newer one.
            gameGetAssetURLCallback = gameCallback;
            atlas.Gaia.CallbackDelegate_GetAssetURL cb = LoopWrapper.CallbackGetAssetURL;
            atlas.Gaia.GetAssetURL(assetId, cb);
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.Gaia.CallbackDelegate_GetAssetURL))]
        public static void CallbackGetAssetURL(int gaiaResponse, string response)
        {
            Utility.Log("[GartaNix.Gaia] CallbackGetAssetURL gaiaResponse:" + gaiaResponse + " response:" + response);
            // The flag and values are written here and delivered to gameGetAssetURLCallback by the
            // next GaiaUpdate.
            Instance.hasResponseGetAssetURL = true;
            Instance.gaiaResponseGetAssetURL = gaiaResponse;
            Instance.responseGetAssetURL = response;
        }

        [LoopDummyMethodInfo(
            DummyArgs = "Action<bool, DateTime> callback",
            DummyBody = "if(callback!=null) callback(true, DateTime.Now);"
        )]
        public void GetServerTime(System.Action<bool, System.DateTime> callback)
        {
            // The callback is stored even when Gaia is not ready; in that case no request is sent,
            // so this call does not lead to it being invoked.
            m_serverTimeCallback = callback;
            if (IsGaiaInit())
            {
                Utility.Log("[GartaNix.Gaia] GetServerTime() Requesting...");
                atlas.Gaia.CallbackDelegate_GetServerTimestamp cb = OnGetServerTimestampResult;
                atlas.Gaia.GetServerTimestamp(cb);
            }
            else
            {
                Utility.LogError("[GartaNix.Gaia] GetServerTime() Gaia is not initialized yet!");
            }
        }

        [AOT.MonoPInvokeCallback(typeof(atlas.Gaia.CallbackDelegate_GetServerTimestamp))]
        static void OnGetServerTimestampResult(int gaiaResponse, int response)
        {
            bool success = false;
            // The Unix epoch in UTC is the default result. On error, success stays false and the
            // caller gets 1970-01-01 00:00 UTC.
            System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            if (gaiaResponse == 0) // no error
            {
                Utility.Log("[GartaNix.Gaia] OnGetServerTimestampResult() Parsing response: " + response);
                // response is seconds since the epoch. For example, 86400 gives 1970-01-02 00:00
                // UTC, then converted to the device's local time.
                dt = dt.AddSeconds(response).ToLocalTime();
                success = true;
            }
            Utility.Log("[GartaNix.Gaia] OnGetServerTimestampResult() DateTime:" + dt.ToString());

            // The callback is invoked directly from this native callback, unlike the queued events
            // above.
            if (Instance.m_serverTimeCallback != null)
                Instance.m_serverTimeCallback(success, dt);
        }

        public void SetDataCenter(string dcName)
        {
            Utility.Log("[GartaNix.LoopWrapper] SetDataCenter: " + dcName);
            atlas.Gaia.SetDataCenter(dcName);
            // Changing the data center is followed by a scheduled quit with a delay of 5;
            // ResetDataCenter does the same.
            QuitGameLater(5);
        }

        public void ResetDataCenter()
        {
            Utility.Log("[GartaNix.LoopWrapper] ResetDataCenter");
            atlas.Gaia.ResetDataCenter();
            QuitGameLater(5);
        }

        [LoopDummyMethodInfo(
            DummyBody = "return \"Unknown\";"
        )]
        public string GetDataCenter()
        {
            // The native side reports how large a buffer the ID needs; a size of 0 returns an
            // empty string without reading the ID.
            int bufferSize = atlas.Gaia.ATLAS_GetDataCenterIDBufferSize();
            Utility.Log("[GartaNix.LoopWrapper] GetDataCenter bufferSize = " + bufferSize);

            if (bufferSize == 0)
            {
                return string.Empty;
            }

            // The StringBuilder is created with that capacity and filled in place by the native
            // call.
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder(bufferSize);
            atlas.Gaia.ATLAS_GetDataCenterID(strBuilder, bufferSize);
            Utility.Log("[GartaNix.LoopWrapper] GetDataCenter: " + strBuilder.ToString());
            return strBuilder.ToString();
        }

        void QuitGameLater(int sec)
        {
            Utility.Log("[GartaNix.LoopWrapper] Shuting down...");
            // The quit action and sec are handed to JobScheduler; the method itself returns at
            // once.
            JobScheduler.AddJobs(() =>
            {
                Application.Quit();
            }, sec);
        }
        //------------------------------------------------------------------------------------
        void Start_GameService()
        {
        }

        [LoopDummyMethodInfo(
            DummyArgs = "Action<SocialResultCode, bool, string> callback"
        )]
        public void RegisterGameServiceLogInCallback(System.Action<SocialResultCode, bool, string> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] RegisterGameServiceLogInCallback");
            gameServiceLogInStatusHandler = callback;
            if (IsGameServiceLoggedIn())
            {
                gameServiceLogInStatusHandler(SocialResultCode.SUCCESSFUL, true, string.Empty);
            }
        }

        [LoopDummyMethodInfo(
            DummyBody = "return false;"
        )]
        public bool IsGameServiceLoggedIn()
        {
            return atlas.SocialLib.GLSocialManager.GLSocialIsLoggedIn(_supportedGameSNS);
        }

        [LoopDummyMethodInfo(
            DummyArgs = "Action<SocialResultCode, bool, string> callback"
        )]
        public void LogInGameService(System.Action<SocialResultCode, bool, string> callback)
        {
            // Login and logout share gameServiceLogInStatusHandler with
            // RegisterGameServiceLogInCallback, so each call replaces the handler set by the
            // others.
            gameServiceLogInStatusHandler = callback;
            SocialServiceLogIn(_supportedGameSNS);
        }

        [LoopDummyMethodInfo(
            DummyArgs = "Action<SocialResultCode, bool, string> callback"
        )]
        public void LogOutGameService(System.Action<SocialResultCode, bool, string> callback)
        {
            gameServiceLogInStatusHandler = callback;
            SocialServiceLogOut(_supportedGameSNS);
        }

        [LoopDummyMethodInfo(
            DummyArgs = "Action<SocialResultCode, string, string> callback"
        )]
        public void GetGameServiceUserID(System.Action<SocialResultCode, string, string> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] GetGameServiceUserID");
            // When logged in, the handler is stored and the request forwarded; when not, the
            // callback is answered at once with NOT_LOGGED_IN, an empty ID and an error message.
            // The name, avatar and access token getters below follow the same pattern.
            if (IsGameServiceLoggedIn())
            {
                gameServiceGetUserIdResultHandler = callback;
                SocialServiceGetUserID(_supportedGameSNS);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN, string.Empty, "Not logged in!");
            }
        }

        [LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode, string, string> callback")]
        public void GetGameServiceUserName(System.Action<SocialResultCode, string, string> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] GetGameServiceUserName");
            if (IsGameServiceLoggedIn())
            {
                gameServiceGetUserNameResultHandler = callback;
                SocialServiceGetUserName(_supportedGameSNS);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN, string.Empty, "Not logged in!");
            }
        }

        [LoopDummyMethodInfo(DummyArgs = "Action<SocialResultCode, string, string> callback")]
        public void GetGameServiceUserAvatar(System.Action<SocialResultCode, string, string> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] GetGameServiceUserAvatar");
            if (IsGameServiceLoggedIn())
            {
                gameServiceGetUserAvatarResultHandler = callback;
                SocialServiceGetUserAvatar(_supportedGameSNS);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN, string.Empty, "Not logged in!");
            }
        }

        [LoopDummyMethodInfo(
            DummyArgs = "Action<SocialResultCode, string> callback"
        )]
        public void GetGameServiceAccessToken(System.Action<SocialResultCode, string> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] GetGameServiceAccessToken");
            if (IsGameServiceLoggedIn())
            {
                gameServiceGetAccessTokenResultHandler = callback;
                SocialServiceGetAccessToken(_supportedGameSNS);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN, string.Empty);
            }
        }

        [LoopDummyMethodInfo(
            DummyArgs = "string leaderboardId, int score, Action<SocialResultCode> callback"
        )]
        public void PostGameServiceLeaderboardScore(string leaderboardId, int score, System.Action<SocialResultCode> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] PostGameServiceLeaderboardScore leaderboardId = " + leaderboardId + " score = " + score);
            if (IsGameServiceLoggedIn())
            {
                // Unlike the other game service calls, a score post is not sent directly but
                // queued on _queuedSocialRequests as a POST_LEADERBOARD request with ResultType
                // NONE, carrying the leaderboard ID and the score.
                gameServicePostLeaderboardScoreResultHandler = callback;

                LoopWrapper.SocialEvent socialEvent = new LoopWrapper.SocialEvent();
                socialEvent.SNSType = Instance._supportedGameSNS;
                socialEvent.RequestType = LoopWrapper.SocialRequestType.POST_LEADERBOARD;
                socialEvent.ResultType = LoopWrapper.SocialResultType.NONE;
                socialEvent.AddStringData("leaderboardId", leaderboardId);
                socialEvent.AddIntData("score", score);
                _queuedSocialRequests.Enqueue(socialEvent);
            }
            else
            {
                // This is the only game service method here that checks the callback for null
                // before reporting NOT_LOGGED_IN.
                if (callback != null)
                {
                    callback(SocialResultCode.NOT_LOGGED_IN);
                }
            }
        }

        [LoopDummyMethodInfo(
            DummyArgs = "string leaderboardId, Action<SocialResultCode> callback"
        )]
        public void ShowGameServiceLeaderboard(string leaderboardId, System.Action<SocialResultCode> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] ShowGameServiceLeaderboard leaderboardId = " + leaderboardId);
            // On GameAPI the leaderboard is shown even when not logged in; other networks need a
            // login.
            if (IsGameServiceLoggedIn() || _supportedGameSNS == atlas.SNS.GameAPI)
            {
                gameServiceShowLeaderboardResultHandler = callback;
                SocialServiceShowLeaderboardById(_supportedGameSNS, leaderboardId);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN);
            }
        }

        [LoopDummyMethodInfo(
            DummyArgs = "Action<SocialResultCode> callback"
        )]
        public void ShowAllGameServiceLeaderboards(System.Action<SocialResultCode> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] ShowAllGameServiceLeaderboards");
            if (IsGameServiceLoggedIn())
            {
                gameServiceShowAllLeaderboardsResultHandler = callback;
                SocialServiceShowAllLeaderboards(_supportedGameSNS);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN);
            }
        }

        [LoopDummyMethodInfo(
            DummyArgs = "string achievementId, Action<SocialResultCode> callback"
        )]
        public void PostGameServiceAchievement(string achievementId, System.Action<SocialResultCode> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] PostGameServiceAchievement achievementId = " + achievementId);
            if (IsGameServiceLoggedIn())
            {
                // The handler is kept until the achievement result comes back through
                // SocialServicePostAchievement's path; a second post before then replaces it.
                gameServicePostAchievementResultHandler = callback;
                SocialServicePostAchievement(_supportedGameSNS, achievementId);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN);
            }
        }

        [LoopDummyMethodInfo(
            DummyArgs = "string achievementId, int score, Action<SocialResultCode> callback"
        )]
        public void ChangeGameServiceAchievement(string achievementId, int score, System.Action<SocialResultCode> callback)
        {
            Utility.Log("[GartaNix.SocialHelper] SocialServiceChangeAchievement");
            if (IsGameServiceLoggedIn())
            {
                // Stores the handler, then forwards the achievement ID and score for the
                // configured network; when logged out it answers NOT_LOGGED_IN at once.
                gameServiceChangeAchievementResultHandler = callback;
                SocialServiceChangeAchievement(_supportedGameSNS, achievementId, score);
            }
            else
            {
                callback(SocialResultCode.NOT_LOGGED_IN);
            }
        }
    }
}
