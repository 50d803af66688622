/*
 * Routes ad-library callbacks, an encrypted streaming-asset config, connectivity checks and CRM
 * pointcut triggers into per-frame work on the LoopWrapper singleton. The ad listener callbacks
 * only log and enqueue event objects on responseData. AdsUpdate later drains that queue, and
 * _AdsEventCallbackUpdate hands each event to the registered handlers or to the current
 * incentivized-ad request, so those handlers run wherever AdsUpdate is called. CRM trigger
 * callbacks fill m_CRMEventQueue in the same way, and CRMUpdate takes one event per call. The AYCE
 * path reads, decrypts and parses a key-value file into ayceData, which
 * UpdateAYCEDataToLoopSettings copies into the Android config; connectivity uses a timer that
 * starts a federation check and reports status changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using AOT;

namespace GartaNix
{
    public partial class LoopWrapper : Singleton<LoopWrapper>, atlas.AdsManager.IAdsListener
    {
        #region ADS

        #region 3rd party ads

        /// <summary>
        /// Chooses the event type from mWaitingDeliveryCheck, which the IvFinish branch sets when
        /// the finished request was waiting for delivery. With a pending check the reward becomes
        /// IvRewardDeliveryCheck and goes to the check's callback; without one it becomes a plain
        /// IvReward and goes to the current request.
        /// </summary>
        public void OnIncentivizedAdReward(atlas.AdsManager.AdType adType, atlas.AdsManager.AdProvider adProvider, bool rewardDelivered, string rewardName, string location, string uuid, int campaignID, int creativeID)
        {
            Utility.Log("[GartaNix.AdsHelper] OnIncentivizedAdReward adType:" + adType +
                                            " adProvider:" + adProvider +
                                            " rewardDelivered:" + rewardDelivered +
                                            " rewardName:" + rewardName +
                                            " location:" + location);

            if (mWaitingDeliveryCheck != null)
            {
                responseData.Enqueue(new AdsIvRewardEvent(EAdsEventType.IvRewardDeliveryCheck, rewardDelivered, rewardName, location));
            }
            else
            {
                responseData.Enqueue(new AdsIvRewardEvent(EAdsEventType.IvReward, rewardDelivered, rewardName, location));
            }
        }

        public void OnAdInGameRedirectTo(atlas.AdsManager.AdType adType, string destination)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdInGameRedirectTo adType:" + adType +
                                            " destination:" + destination);

            // The destination is only logged; the queued event carries just the type and false, so
            // handlers cannot see where the ad redirected.
            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsRedirect, false));
        }

        public void OnAdHasResumedUserMusic()
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdHasResumedUserMusic");

            responseData.Enqueue(new AdsEvent(EAdsEventType.ResumeMusic, false));
        }

        public void OnMRAIDBannerWillExpand(string location)
        {
            Utility.Log("[GartaNix.AdsHelper] OnMRAIDBannerWillExpand location:" + location);
            // Both the expand and close callbacks record BANNER as the on-screen ad type; the show
            // and hide state itself is tracked through isAdsOnScreen when the queued event is
            // handled.
            adTypeOnScreen = AdType.BANNER;

            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsMRAIDShow, false));
        }

        public void OnAdWillPauseUserMusic()
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdWillPauseUserMusic");

            responseData.Enqueue(new AdsEvent(EAdsEventType.PauseMusic, false));
        }

        public void OnMRAIDBannerWasClosed(string location)
        {
            Utility.Log("[GartaNix.AdsHelper] OnMRAIDBannerWasClosed location:" + location);
            adTypeOnScreen = AdType.BANNER;

            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsMRAIDHide, false));
        }

        public void OnAdSendTraking(uint eventId, string jsonString)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdSendTraking eventId:" + eventId +
                                            " jsonString:" + jsonString);

            // Only the event type is queued; eventId and jsonString are logged here and not passed
            // on.
            responseData.Enqueue(new AdsEvent(EAdsEventType.AdsSendTracking, false));
        }

        [LoopDummyMethodInfo(DummyArgs = "OnlineLibsOrientationHelper.Orientation orientationValue")]
        public void OnAdOrientationLock(OnlineLibsOrientationHelper.Orientation orientationValue)
        {
            Utility.Log("[GartaNix.AdsHelper] OnAdOrientaionLock orientationValue:" + orientationValue);

            // The orientation value travels in the event, and the lock is applied later in the
            // OrientationLock branch of _AdsEventCallbackUpdate.
            responseData.Enqueue(new AdsOrientationEvent(orientationValue));
        }

        #endregion

        [LoopDummyMethodInfo(DummyBody = "return null;")]
        public RewardInfo GetPendingReward()
        {
            // Returns the oldest reward that arrived while no reward callback was available, or
            // null once the queue is empty, so callers can poll until null.
            if (mPendingRewardQueue.Count > 0)
            {
                return mPendingRewardQueue.Dequeue();
            }

            return null;
        }

        [LoopDummyMethodInfo(DummyBody = "Debug.Log(\"[LoopWrapper.AdsHelper] Add pending reward : \" + rewardName);")]
        public void AddPendingReward(string rewardName)
        {
            Debug.Log("AddPendingReward rewardName: " + rewardName);
            // Rewards added here carry only a name; rewards queued by _AdsEventCallbackUpdate also
            // carry the location.
            mPendingRewardQueue.Enqueue(new RewardInfo(rewardName));
        }

        private void AdsUpdate()
        {
            // Drains the whole queue in one call, so several callbacks queued between frames are
            // all handled in arrival order; an entry that is not an AdsEvent becomes null through
            // the cast and is ignored by the dispatcher.
            while (responseData.Count > 0)
            {
                // dequeue every delegate action
                BaseCallback request = responseData.Dequeue();
                _AdsEventCallbackUpdate(request as AdsEvent);
            }

            if (adsFinishedCountdownTime > 0f)
            {
                // The countdown can go below zero on the last step; IsAdsFinishCountDownTimeDone
                // treats any value at or below zero as done.
                adsFinishedCountdownTime -= Time.deltaTime;
            }
        }

        private void _AdsEventCallbackUpdate(AdsEvent eventData)
        {
            if (eventData == null)
            {
                return;
            }

            switch (eventData.eventName)
            {
                case EAdsEventType.PauseMusic:
                    if (pauseUserMusicHandlers != null)
                        pauseUserMusicHandlers();
                    break;
                case EAdsEventType.ResumeMusic:
                    if (resumeUserMusicHandlers != null)
                        resumeUserMusicHandlers();
                    break;
                case EAdsEventType.AdsFullScreenShow:
                // MRAID banner expansion is treated like a fullscreen ad, so the same
                // isAdsOnScreen flag and fullscreen handlers are used for both.
                case EAdsEventType.AdsMRAIDShow:
                    isAdsOnScreen = true;
                    if (fullscreenAdOnScreenHandlers != null)
                        fullscreenAdOnScreenHandlers();
                    break;
                case EAdsEventType.AdsFullScreenHide:
                case EAdsEventType.AdsMRAIDHide:
                    isAdsOnScreen = false;
                    if (fullscreenAdFinishHandlers != null)
                        fullscreenAdFinishHandlers(eventData.is3rdPartyAds);
                    break;
                case EAdsEventType.IvAvailable:
                    AdsIvAvailableEvent available_event = eventData as AdsIvAvailableEvent;
                    // Availability is reported only while no incentivized request is active; the
                    // bool passed on is true only when Status equals AVAILABLE.
                    if (available_event != null &&
                        ivAdsAvailableHandlers != null &&
                        mCurrentRequest == null)
                    {
                        ivAdsAvailableHandlers(available_event.Location, available_event.Status == atlas.AdsManager.AvailabilityStatus.AVAILABLE);
                    }
                    break;
                case EAdsEventType.IvError:
                    // The error callback runs first and the request is cleared right after, so the
                    // callback can still read mCurrentRequest.
                    if (mCurrentRequest != null && mCurrentRequest.onAdError != null)
                    {
                        mCurrentRequest.onAdError();
                    }

                    OnIvAdsRequestDone();

                    break;
                case EAdsEventType.IvFinish:
                    if (mCurrentRequest != null && mCurrentRequest.onAdFinished != null)
                    {
                        // onAdFinished is told whether the reward will come through a delivery
                        // check.
                        mCurrentRequest.onAdFinished(mCurrentRequest.waitingForDelivery);
                    }

                    // The new check copies the pointcut name and reward callback, so the later
                    // IvRewardDeliveryCheck event can be answered after mCurrentRequest has been
                    // cleared.
                    if (mCurrentRequest != null && mCurrentRequest.waitingForDelivery)
                    {
                        mWaitingDeliveryCheck = new AdsIvWaitingDeliveryCheck(mCurrentRequest.pointcutName);
                        mWaitingDeliveryCheck.onIncentivizedAdReward = mCurrentRequest.onIncentivizedAdReward;
                    }

                    // The clearing is handed to JobScheduler with 5f rather than done here, so
                    // mCurrentRequest stays set until that job runs and an IvReward arriving in
                    // between still reaches the request's callback.
                    JobScheduler.AddJobs(()=>{ OnIvAdsRequestDone(); }, 5f);

                    break;
                case EAdsEventType.IvLoaded:
                    if (mCurrentRequest != null && mCurrentRequest.onAdLoaded != null)
                    {
                        mCurrentRequest.onAdLoaded();
                    }
                    break;
                case EAdsEventType.IvView:
                    if (mCurrentRequest != null && mCurrentRequest.onAdView != null)
                    {
                        mCurrentRequest.onAdView();
                    }
                    break;
                case EAdsEventType.IvRequest:
                    if (mCurrentRequest != null && mCurrentRequest.onAdRequest != null)
                    {
                        mCurrentRequest.onAdRequest();
                    }
                    break;
                case EAdsEventType.IvRewardDeliveryCheck:
                    AdsIvRewardEvent reward_event = eventData as AdsIvRewardEvent;
                    // With no check or no callback the reward is kept in mPendingRewardQueue for
                    // GetPendingReward; the check is cleared in both cases, so one check answers
                    // one reward event.
                    if (mWaitingDeliveryCheck != null && mWaitingDeliveryCheck.onIncentivizedAdReward != null)
                    {
                        mWaitingDeliveryCheck.onIncentivizedAdReward(reward_event.IsSuccess, reward_event.RewardName, mWaitingDeliveryCheck.pointcutName);
                    }
                    else
                    {
                        mPendingRewardQueue.Enqueue(new RewardInfo(reward_event.RewardName, reward_event.Location));
                    }

                    mWaitingDeliveryCheck = null;

                    break;
                case EAdsEventType.IvReward:
                    AdsIvRewardEvent no_check_event = eventData as AdsIvRewardEvent;
                    // Same fallback as the delivery check: with no active request or callback, the
                    // reward is queued as pending instead of being dropped.
                    if (mCurrentRequest != null && mCurrentRequest.onIncentivizedAdReward != null)
                    {
                        mCurrentRequest.onIncentivizedAdReward(no_check_event.IsSuccess, no_check_event.RewardName, mCurrentRequest.pointcutName);
                    }
                    else
                    {
                        mPendingRewardQueue.Enqueue(new RewardInfo(no_check_event.RewardName, no_check_event.Location));
                    }
                    break;
                case EAdsEventType.InterstitialError:
                    if (onAdInterstitialErrorHandlers != null)
                        onAdInterstitialErrorHandlers(eventData.Location);
                    break;
                case EAdsEventType.InterstitialFinished:
                    if (onAdInterstitialFinishedHandlers != null)
                        onAdInterstitialFinishedHandlers(eventData.Location);
                    break;
                case EAdsEventType.OrientationLock:
                    AdsOrientationEvent orientation_event = eventData as AdsOrientationEvent;
                    // The orientation helper is created on the first lock event and reused
                    // afterwards.
                    if (m_orientationHelper == null)
                    {
                        m_orientationHelper = new OnlineLibsOrientationHelper();
                    }
                    m_orientationHelper.LockOrientation(orientation_event.orientation);
                    break;
                default:
                    break;
            }
        }

        private void OnIvAdsRequestDone()
        {
            Utility.Log("[GartaNix.AdsHelper] OnIvAdsRequestDone!");

            // Clearing the request lets IvAvailable events reach ivAdsAvailableHandlers again.
            mCurrentRequest = null;
        }

        public bool IsAdsFinishCountDownTimeDone()
        {
            // True whenever the countdown is zero or negative; AdsUpdate is the only code here
            // that lowers it.
            return (adsFinishedCountdownTime <= 0f);
        }

        public int GetAdRewardFromProfile(string rewardName)
        {
            // Forwards to the ads library; the value is whatever it reports for that reward name.
            return atlas.AdsManager.GetAdRewardFromProfile(rewardName);
        }
        #endregion

        #region AYCE

        // private
        private string ReadAYCEFileAndDecrypt(string fileName)
        {
            Utility.Log("[LoopWrapper.AYCE] fileName = " + fileName);
            // The file is looked up directly under the streaming-assets folder, so a fileName of
            // "a.txt" becomes streamingAssetsPath + "/a.txt".
            string filePath = Application.streamingAssetsPath + "/" + fileName;
            string pathForWWW = filePath;

            WWW www = new WWW(pathForWWW);
            // The empty loop keeps the method from returning until the request is done, so the
            // caller gets the text or an error at once.
            while (!www.isDone)
            {
            }

            if (string.IsNullOrEmpty(www.error))
            {
                Utility.Log("[LoopWrapper.AYCE] DecodeAYCEText www.text = " + www.text);
                return DecryptAYCEText(www.text);
            }
            else
            {
                Utility.Log("[LoopWrapper.AYCE] Decode www.error = " + www.error);
                // A load error yields an empty string, and ayceData is then left as it was,
                // because parsing happens only after a successful decryption.
                return string.Empty;
            }
        }

        // Decrypt
        private string DecryptAYCEText(string value)
        {
            // The text must be Base64; the conversion runs outside the try block below, so
            // malformed Base64 throws out of this method instead of returning an empty string.
            string input = value;

            //Decrypt
            byte[] toEncryptArray = System.Convert.FromBase64String(input);
            // The key comes from AYCE_KEY: SHA-256 gives 32 bytes, BitConverter writes them as
            // "3F-A0-..." pairs, removing the dashes and lowering the case gives 64 hex
            // characters, and the first 16 of those characters are used.
            System.Security.Cryptography.HashAlgorithm sha = new System.Security.Cryptography.SHA256CryptoServiceProvider();

            //compute hash from the bytes of text
            byte[] hashValue = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(AYCE_KEY));

            //get hash result after compute it
            string hash = System.BitConverter.ToString(hashValue);
            //replace "-" and convert to lower case
            hash = hash.Replace("-", System.String.Empty).ToLower();
            hash = hash.Substring(0, 16);
            // Those 16 ASCII hex characters encode to 16 bytes, which Rijndael takes as a 128-bit
            // key.
            byte[] obnotecHash = System.Text.Encoding.UTF8.GetBytes(hash);

            string result = null;

            //Decrypt string process 
            System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();

            rDel.Key = obnotecHash;
            // ECB uses no IV, which is why CreateDecryptor below gets null for it; PKCS7 padding
            // is removed by TransformFinalBlock.
            rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
            rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor(rDel.Key, null);

            try
            {
                // A wrong key or bad padding throws here and is turned into an empty result with a
                // log line.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                result = System.Text.Encoding.UTF8.GetString(resultArray);
            }
            catch
            {
                Utility.Log("[LoopWrapper.AYCE] AES Decrypt error!");
                return string.Empty;
            }

            // success to decrypt
            ConvertTextToAYCEData(result);

            Utility.Log("[LoopWrapper.AYCE] AES result = " + result);
            return result;
        }

        private void ConvertTextToAYCEData(string input)
        {
            // ayceData is rebuilt on every parse, but isUseAYCE is only ever set to true here and
            // never reset.
            ayceData = new AYCE_Data();

            string[] lines = input.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // remove \r in a line, \r used in WindowOS for a linebreak
                lines[i] = lines[i].Replace("\r", "");

                // Split key value pair
                Regex regex = new Regex(": ");
                // A line such as "KEY: VALUE" splits into exactly two parts; a line without ": ",
                // or whose value itself contains ": ", gives another count and is skipped.
                string[] keyAndValue = regex.Split(lines[i]);

                if (keyAndValue.Length == 2)
                {
                    // Keys are matched exactly against the constants; unknown keys are ignored and
                    // do not set isUseAYCE, and a key that appears twice keeps the value from its
                    // later line.
                    switch (keyAndValue[0])
                    {
                        case AYCE_IGP_CODE:
                            ayceData.igp_code = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_VERSION:
                            ayceData.version = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_PID:
                            ayceData.pid = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_GGI:
                            ayceData.ggi = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_GAME_CLIENT_ID:
                            ayceData.client_id = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        case AYCE_GAME_OPERATOR:
                            ayceData.game_operator = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        case FACEBOOK_PAGE:
                            ayceData.facebook_page = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        // drm_type sets isUseAYCE too, but it is not copied to the Android config
                        // below. It is read only by IsIxtarexShop and IsAYCE.
                        case DRM_TYPE:
                            ayceData.drm_type = keyAndValue[1];
                            isUseAYCE = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            
        }

        private void UpdateAYCEDataToLoopSettings()
        {
            // Does nothing unless a recognized key was parsed, so it has to run after
            // ConvertTextToAYCEData has filled ayceData.
            if (isUseAYCE)
            {
                Utility.Log("[LoopWrapper.AYCE] UpdateAYCEDataToLoopSettings");

                // Empty or missing values leave the existing Android config field untouched, so
                // the file only overrides the keys it contains.
                if (!string.IsNullOrEmpty(ayceData.igp_code))
                {
                    atlas.Bridge.androidConfig.igp_code = ayceData.igp_code;
                    Utility.Log("[LoopWrapper.AYCE] new igp_code = " + ayceData.igp_code);
                }

                if (!string.IsNullOrEmpty(ayceData.version))
                {
                    atlas.Bridge.androidConfig.version = ayceData.version;
                    Utility.Log("[LoopWrapper.AYCE] new version = " + ayceData.version);
                }

                if (!string.IsNullOrEmpty(ayceData.pid))
                {
                    atlas.Bridge.androidConfig.pid = ayceData.pid;
                    Utility.Log("[LoopWrapper.AYCE] new pid = " + ayceData.pid);
                }

                if (!string.IsNullOrEmpty(ayceData.ggi))
                {
                    atlas.Bridge.androidConfig.ggi = ayceData.ggi;
                    Utility.Log("[LoopWrapper.AYCE] new ggi = " + ayceData.ggi);
                }

                if (!string.IsNullOrEmpty(ayceData.client_id))
                {
                    atlas.Bridge.androidConfig.client_id = ayceData.client_id;
                    Utility.Log("[LoopWrapper.AYCE] new client_id = " + ayceData.client_id);
                }

                if (!string.IsNullOrEmpty(ayceData.game_operator))
                {
                    atlas.Bridge.androidConfig.game_operator = ayceData.game_operator;
                    Utility.Log("[LoopWrapper.AYCE] new game_operator = " + ayceData.game_operator);
                }

                if (!string.IsNullOrEmpty(ayceData.facebook_page))
                {
                    // The facebook_page value goes into the facebookPageLink config field.
                    atlas.Bridge.androidConfig.facebookPageLink = ayceData.facebook_page;
                    Utility.Log("[LoopWrapper.AYCE] new facebook_page = " + ayceData.facebook_page);
                }
            }
        }

        public bool IsIxtarexShop()
        {
            // 0 = AYCE, 1 = Ixtarex Shop
            return !string.IsNullOrEmpty(ayceData.drm_type) && ayceData.drm_type.Equals("1");
        }

        public bool IsAYCE()
        {
            // Matches the string "0" exactly; an empty drm_type makes both this and IsIxtarexShop
            // false, and values such as "00" or " 0" match neither.
            return !string.IsNullOrEmpty(ayceData.drm_type) && ayceData.drm_type.Equals("0");
        }
        #endregion

        #region Connectivity/Federation

        [LoopDummyMethodInfo(DummyBody = "return true;")]
        public bool IsOnline { get; private set; }

        [LoopDummyMethodInfo(DummyArgs = "System.Action<bool, DateTime> action")]
        public void CheckInternetStatus(Action<bool, DateTime> action = null)
        {
            // A null action is passed on unchanged.
            CheckForFederationResponse(action, 10);
        }

        private void Start_Connectivity()
        {
            IsOnline = false;

            // Native status and library-init callbacks are registered before the timer exists;
            // until the timer is created, UpdateCheckInternetStatus and
            // OnApplicationPause_Connectivity return early.
            var proxy = new InternetStatusCallback(InternetStatusCallbacker);
            RegisterInternetStatusCallback(proxy);

            var initProxy = new InitLibsStatusCallback(LibsStatusCallback);
            RegisterInitLibsStatusCallback(initProxy);

            s_brideCheckInternetStatusTimer = new atlas.Timer(CHECK_INTERNET_INTERVAL_SEC, true);
        }

        private void InternetStatusCallbacker(INTERNET_STATUS status)
        {
            Utility.Log(string.Format("[GartaNix.ConnectivityHelper] Internet {0}", status == INTERNET_STATUS.CONNECTED ? "Connected" : "Disconnected"));
            // Updates only IsOnline; the separate internetStatus field and internetStatusHandler
            // are driven by the federation check in UpdateCheckInternetStatus.
            IsOnline = (status == INTERNET_STATUS.CONNECTED);
        }

        private void LibsStatusCallback(int status)
        {
            Utility.Log("[GartaNix.ConnectivityHelper] InitLibsStatusCallback status = " + status);
            // The status is stored and flagged so the handler runs later from ConnectivityUpdate
            // rather than inside this callback; only RegisterOnlinePN, on status 0, runs right
            // away.
            s_connectToFedStatus = status;
            s_isNeedCallConnectToFedCallback = true;
            if (status == 0)
            {
                RegisterOnlinePN();
            }
        }

        private void ConnectivityUpdate(float dtSec)
        {
            UpdateCheckInternetStatus(dtSec);

            // If several init callbacks arrive before an update, only the last stored status
            // reaches the handler, and the flag is cleared even when no handler is set, so a
            // handler added later does not see that status.
            if (s_isNeedCallConnectToFedCallback)
            {
                if (m_connectToFedHandler != null)
                {
                    m_connectToFedHandler(s_connectToFedStatus);
                }
                s_isNeedCallConnectToFedCallback = false;
            }
        }

        private void OnApplicationPause_Connectivity(bool pauseStatus)
        {
         
            if (s_brideCheckInternetStatusTimer == null) return;
            // Only resuming (pauseStatus false) starts an immediate recheck; pausing changes
            // nothing.
            if (!pauseStatus)
            {
                ForceUpdateInternetStatus();
            }
        }

        public void ForceUpdateInternetStatus()
        {
            Utility.Log("[LoopWrapper.Connectivity] ForceUpdateInternetStatus");
            // Setting internetStatus to CONNECTING makes the next result differ from the stored
            // state whether it is connected or disconnected, so internetStatusHandler always fires
            // after a forced check. The timer is used without a null check, so Start_Connectivity
            // must have run first.
            IsOnline = false;
            internetStatus = INTERNET_STATUS.CONNECTING;
            s_brideCheckInternetStatusTimer.ForceDone();
        }

        private void UpdateCheckInternetStatus(float dtSec)
        {
            if (s_brideCheckInternetStatusTimer == null) return;
            // The timer advances by the dtSec that ConnectivityUpdate passes in, and a check
            // starts only on the update where it reports JustDone.
            s_brideCheckInternetStatusTimer.Update(dtSec);
            if (s_brideCheckInternetStatusTimer.JustDone())
            {
                // force to let both callbacks be called our of JustDone()
                s_brideCheckInternetStatusTimer.Reset();

                CheckForFederationResponse((isConnected, time) =>
                {
                    if (isConnected)
                    {
                        // The offset is the local clock minus the server time; a local clock 10
                        // seconds ahead of the reported time gives an offset of +10 seconds.
                        offsetServerTime = DateTime.Now - time;

                        // The handler fires only on a change of state, so repeated successful
                        // checks stay silent after the first.
                        if (internetStatus != INTERNET_STATUS.CONNECTED)
                        {
                            internetStatus = INTERNET_STATUS.CONNECTED;
                            if (internetStatusHandler != null)
                            {
                                internetStatusHandler(internetStatus);
                            }
                            else
                            {
                                Utility.Log(string.Format("[GartaNix.LoopWrapper] internetStatusHandler == NULL"));
                            }
                        }
                    }
                    else
                    {
                        // Disconnection is reported once as well, until a successful check changes
                        // the state back.
                        if (internetStatus != INTERNET_STATUS.DISCONNECTED)
                        {
                            internetStatus = INTERNET_STATUS.DISCONNECTED;
                            if (internetStatusHandler != null)
                            {
                                internetStatusHandler(internetStatus);
                            }
                            else
                            {
                                Utility.Log(string.Format("[GartaNix.LoopWrapper] internetStatusHandler == NULL"));
                            }
                        }
                    }
                }, 10);
            }
        }

        #endregion

        #region CRM

        /// <summary>
        /// Becomes true only in OnConfigRefreshed and is never set back to false here.
        /// </summary>
        public bool IsCRMInitialized { get { return m_isCRMInitialized; } }

        [LoopDummyMethodInfo(DummyReturnType = "List<string>")]
        public List<string> PointcutStringList
        {
            get
            {
                // The list is built once from the loaded pointcuts and cached, so m_pointcutsData
                // must already be loaded; later changes to the pointcut data are not reflected,
                // and the count is logged on every read.
                if (m_pointcutStringList == null)
                {
                    m_pointcutStringList = new List<string>();
                    foreach (PointcutData data in m_pointcutsData.Pointcuts)
                    {
                        m_pointcutStringList.Add(data.Name.ToString());
                    }
                }

                Utility.Log("[GartaNix.CRMHelper] PointcutStringList Count:" + m_pointcutStringList.Count);
                return m_pointcutStringList;
            }
        }

        private void Start_CRM()
        {
            // The queue is created before anything else because OnTriggerAction and CRMUpdate both
            // use it.
            m_CRMEventQueue = new Queue<CRMEvent>();

            LoadPointcutsFile();

            // Cleared at start so IsConfigRefreshed reports false until OnConfigRefreshed runs.
            s_isConfigRefreshed = false;
        }

        [LoopDummyMethodInfo(DummyBody = "Debug.Log(\" [LoopWrapperDummy] TriggerPointcut: \" + PointcutName);")]
        public void TriggerPointcut(string PointcutName)
        {
            if (m_isLoadedPointcuts)
            {
                // Linear search on Name; the first matching entry wins, and its Location and
                // Params are passed to the array overload.
                for (int i = 0; i < m_pointcutsData.Pointcuts.Length; i++)
                {
                    if (PointcutName == m_pointcutsData.Pointcuts[i].Name)
                    {
                        PointcutParams[] pointcutsParams = m_pointcutsData.Pointcuts[i].Params;
                        TriggerPointcut(m_pointcutsData.Pointcuts[i].Location, pointcutsParams);
                        return;
                    }
                }

                Utility.Log("[GartaNix.CRMHelper] Location " + PointcutName + " is not found");
            }
            else
            {
                Utility.Log("[GartaNix.CRMHelper] The config file is not loaded yet");
            }
        }

        [LoopDummyMethodInfo(DummyArgs = "string location, PointcutParams[] pointcutsParams")]
        public void TriggerPointcut(string location, PointcutParams[] pointcutsParams)
        {
            // Always builds three name and value slots, because the native trigger takes exactly
            // three pairs.
            string[] paramName = new string[3] { string.Empty, string.Empty, string.Empty };
            string[] paramValue = new string[3] { string.Empty, string.Empty, string.Empty };

            int paramsLength = 0;
            if (pointcutsParams != null)
            {
                paramsLength = pointcutsParams.Length;

                // Only the first three params are used; with two params the third pair stays as
                // empty strings, and a null or empty name or value also stays empty instead of
                // being passed as null.
                for (int i = 0; i < Math.Min(paramsLength, 3); i++)
                {
                    if (!string.IsNullOrEmpty(pointcutsParams[i].ParamName))
                    {
                        paramName[i] = pointcutsParams[i].ParamName;
                    }
                    if (!string.IsNullOrEmpty(pointcutsParams[i].ParamValue))
                    {
                        paramValue[i] = pointcutsParams[i].ParamValue;
                    }

                    Utility.Log("[GartaNix.CRMHelper] Param [" + paramName[i] + "," + paramValue[i] + "]");
                }
            }
            else
            {
                Utility.Log("[GartaNix.CRMHelper] pointcutsParams is null");
            }

            TriggerPointcut(location, paramName[0], paramValue[0], paramName[1], paramValue[1], paramName[2], paramValue[2]);
        }

        public void TriggerPointcut(string location, string param1Name, string param1Value, string param2Name, string param2Value, string param3Name, string param3Value)
        {
            Utility.Log("[GartaNix.CRMHelper] TriggerPointcut() " + location);
            // All seven strings are passed on as they are, empty ones included.
            atlas.CRM.CrmTriggerPointcut(location, param1Name, param1Value, param2Name, param2Value, param3Name, param3Value);
        }

        [MonoPInvokeCallback(typeof(atlas.CRM.CallbackDelegate_TriggerPointcut))]
        public static int OnTriggerAction(atlas.CRMActionType actionType, bool result, string jsondata)
        {
            CRMEvent ev = new CRMEvent();
            ev.actionType = actionType;
            ev.result = result;
            ev.jsondata = jsondata;
            Instance.m_CRMEventQueue.Enqueue(ev);
            return 0;
        }

        private void LoadPointcutsFile()
        {
            Utility.Log("[GartaNix.CRMHelper] LoadPointcutsFile...");
            // The pointcut list comes from a TextAsset in Resources, parsed with JsonUtility into
            // PointcutsList; the loaded flag is set only after parsing returns.
            TextAsset textAsset = Resources.Load("GartaNix/Pointcuts") as TextAsset;

            Utility.Log("[GartaNix.CRMHelper] JsonString: " + textAsset.ToString());
            m_pointcutsData = JsonUtility.FromJson<PointcutsList>(textAsset.ToString());
            m_isLoadedPointcuts = true;
        }

        public bool IsConfigRefreshed()
        {
            return s_isConfigRefreshed;
        }

        public void RefreshConfig()
        {
            // The refresh is requested only after IsGaiaInit; otherwise the call does nothing and
            // the refreshed flag keeps its current value.
            if (Instance.IsGaiaInit())
            {
                // The flag is cleared before the request so IsConfigRefreshed reads false until
                // OnConfigRefreshed sets it again.
                s_isConfigRefreshed = false;
                atlas.CRM.CrmRefreshConfigs();
            }
        }

        [MonoPInvokeCallback(typeof(atlas.CRM.CallbackDelegate_ConfigRefreshed))]
        public static void OnConfigRefreshed()
        {
            Utility.Log("[GartaNix.CRMHelper] OnConfigRefreshed");
            Instance.s_isConfigRefreshed = true;
            Instance.m_isCRMInitialized = true;

            Instance.UpdateOfflineItems();
            Instance.GetGameCampaignConfig();
        }

        private void CRMUpdate()
        {
            // Handles one event per call, so three queued events need three calls to be processed.
            if (m_CRMEventQueue.Count <= 0)
            {
                return;
            }

            CRMEvent ev = m_CRMEventQueue.Dequeue();
            _ProcessingTriggerAction(ev);
        }

        void _ProcessingTriggerAction(CRMEvent ev)
        {
            atlas.CRMActionType actionType = ev.actionType;
            string jsondata = ev.jsondata;
            Utility.Log("[GartaNix.CRMHelper] OnTriggerAction() actionType=" + actionType + " jsondata=" + jsondata);

            // Only the banner, interstitial, incentivized-video and native-ad actions lead to
            // calls, each receiving the raw jsondata; every other action type is just logged
            // above.
            switch (actionType)
            {
                case atlas.CRMActionType.CRM_ACTION_POPUP:
                    break;
                case atlas.CRMActionType.CRM_ACTION_GIFT:
                    break;
                case atlas.CRMActionType.CRM_ACTION_GIFT_SECURED:
                    break;
                case atlas.CRMActionType.CRM_ACTION_LAUNCH_URL:
                    break;
                case atlas.CRMActionType.CRM_ACTION_LAUNCH_STORE_ITEM:
                    break;
                case atlas.CRMActionType.CRM_ACTION_LOG:
                    break;
                case atlas.CRMActionType.CRM_ACTION_LOG_NAME:
                    break;
                case atlas.CRMActionType.CRM_ACTION_LOG_STATS:
                    break;
                case atlas.CRMActionType.CRM_ACTION_NOTIFICATION_ICON:
                    break;
                case atlas.CRMActionType.CRM_ACTION_GLADS_BANNER:
                    Instance.ShowBanner(jsondata);
                    break;
                case atlas.CRMActionType.CRM_ACTION_GLADS_INTERSTITIAL:
                    Instance.ShowInterstitial(jsondata);
                    break;
                case atlas.CRMActionType.CRM_ACTION_GLADS_INCENTIVIZED_VIDEO:
                    Instance.CheckIncentivesedAdsAvailable(jsondata);
                    break;
                case atlas.CRMActionType.CRM_ACTION_NATIVE_AD:
                    Instance.ShowNativeAds(jsondata);
                    break;
                case atlas.CRMActionType.CRM_LISTNER_INITIALIZE_CRM:
                    Utility.Log("[GartaNix.CRMHelper] crm callback initialize");
                    break;
                default:
                    break;
            }

        }
        #endregion

        [LoopDummyMethodInfo(DummyBody = "return false;")]
        public bool IsIPhoneX
        {
            get
            {
                Utility.Log("[GartaNix.LoopWrapper] DeviceModel: " + SystemInfo.deviceModel);
                // Logs the model on every read. True when the model string contains any of the six
                // listed identifiers, or as a fallback when the stored screenWidth equals the
                // safe-area width while screenHeight exceeds the safe-area height; for example
                // 1125 by 2436 against a 1125 by 2202 safe area returns true.
                return SystemInfo.deviceModel.Contains("iPhone10,3") ||
                       SystemInfo.deviceModel.Contains("iPhone10,6") ||
                       SystemInfo.deviceModel.Contains("iPhone11,2") ||
                       SystemInfo.deviceModel.Contains("iPhone11,4") ||
                       SystemInfo.deviceModel.Contains("iPhone11,6") ||
                       SystemInfo.deviceModel.Contains("iPhone11,8") ||
                       (screenWidth == Screen.safeArea.width && screenHeight > Screen.safeArea.height);
            }
        }

        /// <summary>
        /// The stored size is used only by the fallback check in IsIPhoneX, so it needs to be set
        /// before that property is read.
        /// </summary>
        public void SetOriginalScreenSize(int width, int height)
        {
            screenWidth = width;
            screenHeight = height;
        }
    }

}
