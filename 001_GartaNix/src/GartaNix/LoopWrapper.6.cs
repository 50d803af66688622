/*
 * Implements the IGP, leaderboard, offline item, pop-up, push notification and save parts of the
 * LoopWrapper singleton, mostly as a thin layer over the atlas native libraries. Native callbacks
 * arrive in static methods marked for AOT, which only record their data on LoopWrapper.Instance.
 * Leaderboard and pop-up results go into queues that LBUpdate and PopUpUpdate drain one item per
 * call before handing them to the registered C# handlers. Start_LB and Start_PopUp must run before
 * the matching requests, because they create the delegates the native side calls. Scores are
 * posted over HTTP to the game portal, while leaderboards are read through the native library and
 * parsed with JsonUtility.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace GartaNix
{
    using LeaderboardList = LoopWrapper.LeaderboardList;

    public partial class LoopWrapper: Singleton<LoopWrapper>, atlas.AdsManager.IAdsListener
    {
        //--------------------------------------------------------------------------
        //IGP
        //--------------------------------------------------------------------------

        public void ShowIGP()
        {
            Utility.Log("[GartaNix.IGP] ShowIGP");
            // The IGP is launched only when the last status applied to moreFreeGamesStatus is
            // anything other than NOT_AVAILABLE; otherwise the call only logs.
            if (moreFreeGamesStatus != MoreFreeGamesStatus.NOT_AVAILABLE)
            {
                atlas.IGP.LaunchIGP();
            }
        }

        [LoopDummyMethodInfo(DummyArgs = "Action<MoreFreeGamesStatus> callback")]
        public void RegisterMoreFreeGamesStatusCallback(System.Action<MoreFreeGamesStatus> callback)
        {
            // Assignment replaces any earlier callback, so only one listener is kept, unlike the
            // leaderboard and pop-up registrations that combine delegates with +=.
            moreFreeGamesStatusHandler = callback;
        }

        /// <summary>
        /// The attribute lets AOT builds hand this static method to native code as a callback;
        /// because the method is static, it reaches the object through LoopWrapper.Instance, as do
        /// the other native callbacks below.
        /// </summary>
        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.IGP.CallbackDelegate_IGPMoreFreeGamesStatusChanged))]
        public static void OnIGPFreeGamesStatusChanged(atlas.IGP.MoreFreeGamesStatus status)
        {
            Utility.Log("[GartaNix.IGP] OnIGPFreeGamesStatusChanged() status:" + status.ToString());
            // The native status is cast straight to the wrapper's enum, so both enums must share
            // underlying values. Only newMoreFreeGamesStatus is written here; the callback stored
            // by RegisterMoreFreeGamesStatusCallback is not called in this method.
            LoopWrapper.Instance.newMoreFreeGamesStatus = (MoreFreeGamesStatus)status;
        }

        //--------------------------------------------------------------------------
        //Leaderboard
        //--------------------------------------------------------------------------

        [LoopDummyMethodInfo(IsHidden = true)]
        public void RegisterGetLeaderboardCallback(GetLeaderboardCallback callback)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] RegisterGetLeaderboardCallback");
            // Handlers are combined with +=, so registering the same delegate twice makes it run
            // twice per result, and it then takes two unregister calls to remove it.
            m_getLeaderboardCallbackHandler += callback;
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public void UnRegisterGetLeaderboardCallback(GetLeaderboardCallback callback)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] RegisterGetLeaderboardCallback");
            // Removes one occurrence of the delegate; removing one that was never added leaves the
            // handler unchanged.
            m_getLeaderboardCallbackHandler -= callback;
        }

        /// <summary>
        /// The property has no getter; mLeaderboardName is read directly by the post and get
        /// requests below.
        /// </summary>
        public string LeaderboardName
        {
            set
            {
                // Null or empty names fall back to DefaultLeaderboard, and longer names are cut to
                // their first 63 characters, e.g. a 70-character name keeps characters 0 to 62.
                if(string.IsNullOrEmpty(value))
                {
                    mLeaderboardName = "DefaultLeaderboard";
                }
                else
                {
                    if(value.Length > 63)
                    {
                        mLeaderboardName = value.Substring(0, 63);
                    }
                    else
                    {
                        mLeaderboardName = value;
                    }
                }
                Utility.Log("[GartaNix.LeaderboardHelper] Leaderboard name: " + mLeaderboardName);
            }
        }

        public string DisplayName
        {
            get
            {
                // Read on every post from LoopWrapper.Instance.Username, so a change of user name
                // takes effect on the next post.
                return LoopWrapper.Instance.Username;
            }
        }

        public bool IsAscendent
        {
            set
            {
                // Stored for both paths: posts send it as sort asc or desc, and every
                // GetLeaderboard call passes it as the sort flag.
                mIsAscendent = value;
                Utility.Log("[GartaNix.LeaderboardHelper] Sort: " + (mIsAscendent ? "Ascendent" : "Descendent"));
            }
        }

        /// <summary>
        /// Replace user's old score in the leaderboard?
        ///
        /// 'LOWER' sends "lower", 'HIGHER' sends "higher",
        /// any other value sends an empty string.
        ///
        /// SetupLeaderboard sets 'HIGHER'.
        /// </summary>
        public LBREPLACE_SCORE_IF ReplaceScoreIf
        {
            set
            {
                if(value == LBREPLACE_SCORE_IF.LOWER)
                {
                    mReplaceScoreIf = "lower";
                }
                else if(value == LBREPLACE_SCORE_IF.HIGHER)
                {
                    mReplaceScoreIf = "higher";
                }
                else
                {
                    mReplaceScoreIf = string.Empty;
                }
                Utility.Log("[GartaNix.LeaderboardHelper] Replace score if [" + mReplaceScoreIf + "]");
            }
        }

        public DateTime ExpirationDate
        {
            set
            {
                // Each part is written with plain ToString and no zero padding, and the time parts
                // are joined by '-' with 'z' appended; for example month 3, day 5, hour 7, minute
                // 8 and second 9 give 3-5 7-8-9z after the year. Once set, the value stays in
                // mExpirationDate for every later post.
                mExpirationDate = (value.Year).ToString()
                                + "-"
                                + (value.Month).ToString()
                                + "-"
                                + (value.Day).ToString()
                                + " "
                                + (value.Hour).ToString()
                                + "-"
                                + (value.Minute).ToString()
                                + "-"
                                + (value.Second).ToString()
                                + "z";
                Utility.Log("[GartaNix.LeaderboardHelper] Expiration date: " + mExpirationDate);
            }
        }
        public TimeSpan ExpirationDuration
        {
            set
            {
                // Total seconds in invariant culture, so 90 minutes becomes 5400 and 1.5 seconds
                // becomes 1.5 with a dot, whatever the device locale; fractions are kept, not
                // rounded.
                mExpirationDuration = value.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
                Utility.Log("[GartaNix.LeaderboardHelper] Expiration duration " + mExpirationDuration);
            }
        }

        /// <summary>
        /// Default settings applied by Start_LB: board high_score, descending sort, and the server
        /// asked to replace an entry only when the new score is higher. Any values set before
        /// Start_LB runs are overwritten.
        /// </summary>
        void SetupLeaderboard()
        {
            LeaderboardName = "high_score";
            IsAscendent = false;
            ReplaceScoreIf = LBREPLACE_SCORE_IF.HIGHER;
        }

        void Start_LB()
        {
            Utility.Log("[GartaNix.LeaderboardHelper] Awake");
            SetupLeaderboard();
            // One delegate per LBType, held in a static array so native code keeps a live
            // reference. The slots are filled in the order TOP, AROUND_ME, FRIENDS, LOCATION and
            // read back by (int)LBType, so the two stay matched only while the enum keeps that
            // order. A Get*Leaderboard call made before Start_LB finds the array null.
            s_leaderboardCallbackPtr = new atlas.Gaia.CallbackDelegate_GetLeaderboard[4];
            s_leaderboardCallbackPtr[0] = OnGetTopLeaderboard;
            s_leaderboardCallbackPtr[1] = OnGetAroundMeLeaderboard;
            s_leaderboardCallbackPtr[2] = OnGetFriendsLeaderboard;
            s_leaderboardCallbackPtr[3] = OnGetLocationLeaderboard;
        }

        [LoopDummyMethodInfo(DummyArgs = "float score")]
        public void PostScoreToLeaderboard(float score)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] PostScoreToLeaderboard() score:" + score);
            // BestScore is updated before any of the posting checks, so it changes even when the
            // post itself is skipped.
            BestScore = score;
            PostLeaderboardEntry(BestScore);
        }

        /// <summary>
        /// The guards run in order, and each one only logs and returns: no connection, libraries
        /// not initialized, a credential that starts with anonymous:, then no login. Nothing is
        /// queued, so a skipped score is not sent later by this code.
        /// </summary>
        void PostLeaderboardEntry(float score)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] PostLeaderboardEntry() score: " + score);

            if(false == IsOnline)
            {
                Utility.LogError("[GartaNix.LeaderboardHelper] PostLeaderboardEntry() No internet connection. Can not post score.");
                return;
            }

            if(false == IsAllLibsInitialized)
            {
                Utility.LogError("[GartaNix.LeaderboardHelper] PostLeaderboardEntry() Libraries are not initialized. Can not post score.");
                return;
            }

            if(false == string.IsNullOrEmpty(GetCredential()) && GetCredential().StartsWith("anonymous:"))
            {
                Utility.LogError("[GartaNix.LeaderboardHelper] PostLeaderboardEntry() Facebook Auto Login doesn't work correctly. Don't post score.");
                return;
            }

            if(false == IsFacebookLoggedIn())
            {
                Utility.LogWarning("[GartaNix.LeaderboardHelper] PostLeaderboardEntry() Facebook isn't logged in. Don't post score.");
                return;
            }

            // When both expiration values are set, the duration is cleared and the date is kept.
            // RequestPostEntry adds the value that is set to the post form.
            if(false == string.IsNullOrEmpty(mExpirationDate) && false == string.IsNullOrEmpty(mExpirationDuration))
            {
                mExpirationDuration = string.Empty;
                Utility.LogWarning("[GartaNix.LeaderboardHelper] Warning: Either EXPIRATION DATE or EXPIRATOIN DURATION should be provided but not both. Use EXPIRATION DATE for this case.");
            }

            RequestPostEntry(score);
        }

        void RequestPostEntry(float score)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] RequestPostEntry score:" + score);

            // The credential is sent as it is. An empty access token is replaced by the text Empty
            // before it is added to the form.
            string credential = LoopWrapper.Instance.GetCredential();
            string access_token = LoopWrapper.Instance.GetAccessToken();
            if(string.IsNullOrEmpty(access_token))
            {
                access_token = "Empty";
            }

            atlas.GameConfig config = GetLoopConfig();
            System.Text.StringBuilder pandoraURL = new System.Text.StringBuilder(1024);
            // GetServiceURL writes the service address into the supplied builder. The pandora
            // address is forwarded as a form field, while the game_portal address forms the
            // request URL below.
            atlas.Gaia.GetServiceURL("pandora", pandoraURL);

            System.Text.StringBuilder gamePortalURL = new System.Text.StringBuilder(1024);
            atlas.Gaia.GetServiceURL("game_portal", gamePortalURL);

            WWWForm postData = new WWWForm();
            postData.AddField("op_code", "post_leaderboad_entry");
            postData.AddField("pandora", pandoraURL.ToString());
            postData.AddField("client_id", config.client_id);

            postData.AddField("credential", credential);
            postData.AddField("name", mLeaderboardName);
            postData.AddField("sort", (mIsAscendent) ? "asc" : "desc");

            postData.AddField("display_name", DisplayName);
            // Invariant culture keeps the decimal point a dot, e.g. 12.5 is sent as 12.5 rather
            // than 12,5 on locales that use a comma.
            postData.AddField("score", score.ToString(System.Globalization.CultureInfo.InvariantCulture));
            postData.AddField("replace_score_if", mReplaceScoreIf);
            postData.AddField("access_token", access_token);
            // At most one of these two fields is present, because PostLeaderboardEntry clears the
            // duration when both are set.
            if(false == string.IsNullOrEmpty(mExpirationDate))
            {
                postData.AddField("expiration_date", mExpirationDate);
            }
            if(false == string.IsNullOrEmpty(mExpirationDuration))
            {
                postData.AddField("expiration_duration", mExpirationDuration);
            }


            // The URL is the game portal address, a slash, config.pid, then the script path; the
            // reply is handled in the lambda once the request completes.
            string url = (gamePortalURL.ToString() + "/" + config.pid + "/Scripts/EntryPoint_portal.wsgi");
            HTTPUtils.SendHttpPost(url, postData, (HTTPUtils.HTTPResponse response) =>
            {
                if(response.isSuccess)
                {
                    Utility.Log("[GartaNix.LeaderboardHelper] RequestPostEntry Result: " + response.data);

                    // The reply body is checked by plain text search, so it matches only this
                    // exact spelling with one space after the colon. On a match the top
                    // leaderboard is fetched again, which refreshes BestScore through
                    // ProcessLeaderboard.
                    if (response.data.Contains("\"status\": 409"))
                    {
                        GetTopLeaderboard();
                    }
                }
                else
                {
                    // Failures are only logged; the score is not resent.
                    Utility.LogError("[GartaNix.LeaderboardHelper] RequestPostEntry Error: " + response.errorCode);
                }
            }, 5);
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetTopLeaderboard(int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] GetTopLeaderboard maxEntryAmount:" + maxEntryAmount);
            // Every getter passes the same name and sort flag and differs in the first argument
            // and the callback slot. The result does not come back here; it travels through the
            // native callback, the response queue and LBUpdate.
            atlas.Gaia.GetLeaderboard(1, mLeaderboardName, mIsAscendent, 0, maxEntryAmount, true, 0, true, s_leaderboardCallbackPtr[(int)LBType.TOP]);
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetAroundMeLeaderboard(int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] GetAroundMeLeaderboard maxEntryAmount:" + maxEntryAmount);
            atlas.Gaia.GetLeaderboard(2, mLeaderboardName, mIsAscendent, 0, maxEntryAmount, true, 0, true, s_leaderboardCallbackPtr[(int)LBType.AROUND_ME]);

        }
        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetFriendLeaderboard(int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] GetFriendLeaderboard maxEntryAmount:" + maxEntryAmount);
            atlas.Gaia.GetLeaderboard(3, mLeaderboardName, mIsAscendent, 0, maxEntryAmount, true, 0, true, s_leaderboardCallbackPtr[(int)LBType.FRIENDS]);
        }

        [LoopDummyMethodInfo(IsHidden = true)]
        public void GetLocationLeaderboard(int distance, int maxEntryAmount = MAX_ENTRY_AMOUNT)
        {
            Utility.Log("[GartaNix.LeaderboardHelper] GetLocationLeaderboard distance:" + distance + " maxEntryAmount:" + maxEntryAmount);
            // Only this getter passes distance, in the position where the other three pass 0.
            atlas.Gaia.GetLeaderboard(4, mLeaderboardName, mIsAscendent, 0, maxEntryAmount, true, distance, true, s_leaderboardCallbackPtr[(int)LBType.LOCATION]);
        }

        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.Gaia.CallbackDelegate_GetLeaderboard))]
        private static void OnGetTopLeaderboard(int responseCode, string response)
        {
            // Each native callback only packs its code, text and LBType into a queue item on
            // LoopWrapper.Instance; parsing and user handlers wait until LBUpdate dequeues the
            // item.
            LeaderboardResponseItem itm = new LeaderboardResponseItem();
            itm.response = response;
            itm.responseCode = responseCode;
            itm.type = LBType.TOP;
            LoopWrapper.Instance.mLeaderboardResponseQueue.Enqueue(itm);
        }

        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.Gaia.CallbackDelegate_GetLeaderboard))]
        private static void OnGetAroundMeLeaderboard(int responseCode, string response)
        {
            LeaderboardResponseItem itm = new LeaderboardResponseItem();
            itm.response = response;
            itm.responseCode = responseCode;
            itm.type = LBType.AROUND_ME;
            LoopWrapper.Instance.mLeaderboardResponseQueue.Enqueue(itm);
        }
        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.Gaia.CallbackDelegate_GetLeaderboard))]
        private static void OnGetFriendsLeaderboard(int responseCode, string response)
        {
            LeaderboardResponseItem itm = new LeaderboardResponseItem();
            itm.response = response;
            itm.responseCode = responseCode;
            itm.type = LBType.FRIENDS;
            LoopWrapper.Instance.mLeaderboardResponseQueue.Enqueue(itm);
        }
        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.Gaia.CallbackDelegate_GetLeaderboard))]
        private static void OnGetLocationLeaderboard(int responseCode, string response)
        {
            LeaderboardResponseItem itm = new LeaderboardResponseItem();
            itm.response = response;
            itm.responseCode = responseCode;
            itm.type = LBType.LOCATION;
            LoopWrapper.Instance.mLeaderboardResponseQueue.Enqueue(itm);
        }


        //
        //	ProcessLeaderboard
        //
        private void LBUpdate()
        {
            // Handles at most one response per call, so queued results reach the handlers one
            // LBUpdate call at a time, in arrival order.
            if(mLeaderboardResponseQueue.Count <= 0)
            {
                return;
            }
            LeaderboardResponseItem itm = mLeaderboardResponseQueue.Dequeue();
            ProcessLeaderboard(itm.responseCode, itm.response, itm.type);
        }
        private void ProcessLeaderboard(int responseCode, string response, LBType type)
        {
            // Starts as FAIL_UNKNOWN_REASON and is replaced by one of the branches below; a
            // non-zero responseCode takes precedence over an empty response.
            LBResultCode resultCode = LBResultCode.FAIL_UNKNOWN_REASON;
            Utility.Log("[GartaNix.LeaderboardHelper] OnGetLeaderboard() responseCode:" + responseCode);
            Utility.Log("[GartaNix.LeaderboardHelper] OnGetLeaderboard() type:" + type);
            if(0 != responseCode)
            {
                Utility.LogError("[GartaNix.LeaderboardHelper] OnGetLeaderboard() Failed");
                resultCode = LBResultCode.FAIL_INTERNAL_ERROR;
            }
            else if(string.IsNullOrEmpty(response))
            {
                Utility.LogError("[GartaNix.LeaderboardHelper] OnGetLeaderboard() Response is null");
                resultCode = LBResultCode.FAIL_EMPTY_RESULT;
            }
            else
            {
                Utility.Log("[GartaNix.LeaderboardHelper] OnGetLeaderboard() response: " + response);
                try
                {
                    // JsonUtility cannot read a top-level array and needs a wrapping object. TOP
                    // and AROUND_ME text is first put in brackets, so a reply {...} becomes
                    // {"Data":[ {...} ]} with one element; other types are only wrapped in the
                    // object, so their text is read as the array itself.
                    if(type == LBType.TOP || type == LBType.AROUND_ME)
                    {
                        response = "[ " + response + " ]";
                    }

                    response = "{\"Data\":" + response + "}";
                    // s_leaderboards is static and overwritten by each parse, so the object a
                    // handler receives is replaced by the next parse. The type is written onto
                    // Data[0] so the handler can tell which query produced it.
                    s_leaderboards = JsonUtility.FromJson<LeaderboardList>(response);
                    // An empty Data array gives FAIL_NO_LEADERBOARD, which is distinct from empty
                    // response text, which gives FAIL_EMPTY_RESULT.
                    if(s_leaderboards.Data.Length > 0)
                    {
                        Utility.Log("[GartaNix.LeaderboardHelper] OnGetLeaderboard() Parsed Leaderboard ID:" + s_leaderboards.Data[0].id + " TotalEntries:" + s_leaderboards.Data[0].total_entries);
                        s_leaderboards.Data[0].type = type;
                        resultCode = LBResultCode.SUCCESS;
                        // BestScore takes the player's own entry from the first leaderboard on
                        // every successful query of any type, so a refetch after a 409 post reply
                        // replaces the locally set score with the server's.
                        BestScore = (float)s_leaderboards.Data[0].my_entry.score;
                    }
                    else
                    {
                        Utility.Log("[GartaNix.LeaderboardHelper] OnGetLeaderboard() There isn't any leaderboard");
                        resultCode = LBResultCode.FAIL_NO_LEADERBOARD;
                    }
                }
                catch(Exception e)
                {
                    // Any exception while wrapping, parsing or reading Data, including a null
                    // Data, ends as FAIL_PARSE_RESPONSE_ERROR instead of reaching the caller, even
                    // if SUCCESS had already been set.
                    Utility.LogError("[GartaNix.LeaderboardHelper] OnGetLeaderboard() Error: " + e.Message);
                    resultCode = LBResultCode.FAIL_PARSE_RESPONSE_ERROR;
                }
            }

            // With no callback registered (for example the refetch after a 409 post reply) the
            // result is only kept in s_leaderboards and BestScore.
            if(m_getLeaderboardCallbackHandler == null)
            {
                return;
            }
            if(resultCode == LBResultCode.SUCCESS)
            {
                // On success the handler receives only Data[0]; any further elements are not
                // passed on. Every failure code is delivered with null.
                m_getLeaderboardCallbackHandler(resultCode, s_leaderboards.Data[0]);
            }
            else
            {
                m_getLeaderboardCallbackHandler(resultCode, null);
            }
        }

        //--------------------------------------------------------------------------
        //OfflineItems
        //--------------------------------------------------------------------------
        /// <summary>
        /// Get a list of available offline items
        /// </summary>
        /// 
        [LoopDummyMethodInfo(IsHidden = true)]
        public OfflineItem[] OfflineItems
        {
            get
            {
                Utility.Log("[GartaNix.OfflineItems] OfflineItems");
                // Loads lazily on first read. A failed load leaves the field null, so each later
                // read tries the native store again, while a successful load is cached and not
                // refreshed by this getter.
                if(m_offlineItemData == null)
                {
                    UpdateOfflineItems();
                }
                return m_offlineItemData;
            }
        }

        /// <summary>
        /// Get offline item price by name
        /// </summary>
        /// <returns>The item price by name. -1 if failed</returns>
        /// <param name="name">Item name.</param>
        /// 
        [LoopDummyMethodInfo(IsHidden = true)]
        public int GetItemPriceByName(string name)
        {
            // Goes through the property so the first call triggers the load. Names match
            // case-insensitively, the first match wins, and only Prices[0] is returned; e.g. items
            // Coin and COIN both match coin, and the one listed first is used.
            OfflineItem[] items = this.OfflineItems;
            if(items == null)
            {
                return -1;
            }

            foreach(OfflineItem item in items)
            {
                if(item.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    Utility.Log("[GartaNix.OfflineItems] GetItemPriceByName(" + name + "): " + item.Prices[0].Price);
                    return item.Prices[0].Price;
                }
            }
            Utility.Log("[GartaNix.OfflineItems] GetItemPriceByName(" + name + "): Item not found");
            return -1;
        }
        //Update the offline items data
        private void UpdateOfflineItems()
        {
            Utility.Log("[GartaNix.OfflineItems] UpdateOfflineItems");
            // The builder starts at capacity 1 and is grown to the size the native store reports
            // before it is filled, so the read takes two steps: a size query, then a copy.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(1);
            int sizeNeeded = atlas.offlineitems.OfflineStore.ComputeAndGetOfflineStoreDataSize();
            if(sizeNeeded == 0)
            {
                Utility.LogError("[GartaNix.OfflineItems] Load failed: ATLAS_ComputeAndGetOfflineStoreDataSize return 0");
                return;
            }
            sb.Capacity = sizeNeeded;

            // Any non-zero return code stops the load and keeps the previous m_offlineItemData,
            // since the field is only assigned further down.
            int retCode = atlas.offlineitems.OfflineStore.GetOfflineStoreData(sb, sb.Capacity);
            if(retCode != 0)
            {
                Utility.LogError("[GartaNix.OfflineItems] Load failed: ATLAS_GetOfflineStoreData return 0");
                return;
            }
            string jsonResult = sb.ToString();

            //Parse
            atlas.offlineitems.OfflineItemsData offlineItemsData = atlas.offlineitems.OfflineItemsData.CreateFromJSON(jsonResult);
            // A null parse result also keeps the previous data.
            if(offlineItemsData == null)
            {
                Utility.Log("[GartaNix.OfflineItems] UpdateOfflineItems - No result");
                return;
            }

            Utility.Log("[GartaNix.OfflineItems] UpdateOfflineItems - Total: " + offlineItemsData.items.Length);

            // Each native item is copied field by field into the wrapper's own OfflineItem,
            // OfflinePrice and OfflineBundleItem types, so callers of OfflineItems get these types
            // rather than the atlas ones.
            m_offlineItemData = new OfflineItem[offlineItemsData.items.Length];
            for(int i = 0; i < offlineItemsData.items.Length; ++i)
            {
                atlas.offlineitems.OfflineItem item = offlineItemsData.items[i];
                m_offlineItemData[i] = new OfflineItem();

                m_offlineItemData[i].Name = item.name;
                m_offlineItemData[i].ID = item._id;
                m_offlineItemData[i].Amount = item.amount;
                m_offlineItemData[i].ReplacedAmount = item.replaced_amount;

                //Prices
                m_offlineItemData[i].Prices = new OfflinePrice[item.prices.Length];
                for(int j = 0; j < item.prices.Length; ++j)
                {
                    atlas.offlineitems.OfflinePrice p = item.prices[j];
                    m_offlineItemData[i].Prices[j] = new OfflinePrice();
                    m_offlineItemData[i].Prices[j].Currency = p.currency;
                    m_offlineItemData[i].Prices[j].Price = p.price;
                    m_offlineItemData[i].Prices[j].ReplacedPrice = p.replaced_price;
                }

                //Bundles
                if(item.bundle != null)
                {
                    m_offlineItemData[i].Bundles = new OfflineBundleItem[item.bundle.Length];
                    for(int j = 0; j < item.bundle.Length; ++j)
                    {
                        atlas.offlineitems.OfflineBundleItem b = item.bundle[j];
                        m_offlineItemData[i].Bundles[j] = new OfflineBundleItem();
                        m_offlineItemData[i].Bundles[j].Item = b.item;
                        m_offlineItemData[i].Bundles[j].Quantity = b.quantity;
                        m_offlineItemData[i].Bundles[j].ReplacedQuantity = b.replaced_quantity;
                    }
                }
                else
                {
                    // A missing bundle list is kept as null rather than an empty array, so readers
                    // such as OfflineItemsToString test for null before using Bundles.
                    m_offlineItemData[i].Bundles = null;
                }
            }
            Utility.Log("[GartaNix.OfflineItems] UpdateOfflineItems Done");
        }

        public string OfflineItemsToString()
        {
            // Reads m_offlineItemData directly and does not trigger a load, so it reports empty
            // until OfflineItems has been read successfully. The output is indented text: a header
            // with the count, then each item's fields, each price and, when present, each bundle.
            string str = string.Empty;

            if(m_offlineItemData != null && m_offlineItemData.Length > 0)
            {
                str += "Total Items: " + m_offlineItemData.Length + "\n";
                for(int i = 0; i < m_offlineItemData.Length; ++i)
                {
                    str += "[" + (i) + "] " + "Name          : " + m_offlineItemData[i].Name + "\n";
                    str += "    " + "ID            : " + m_offlineItemData[i].ID + "\n";
                    str += "    " + "Amount        : " + m_offlineItemData[i].Amount + "\n";
                    str += "    " + "Replace Amount: " + m_offlineItemData[i].ReplacedAmount + "\n";
                    str += "    " + "Num of price types: " + m_offlineItemData[i].Prices.Length + "\n";

                    //Prices
                    for(int j = 0; j < m_offlineItemData[i].Prices.Length; ++j)
                    {
                        str += "        " + "Currency      : " + m_offlineItemData[i].Prices[j].Currency + "\n";
                        str += "        " + "Price         : " + m_offlineItemData[i].Prices[j].Price + "\n";
                        str += "        " + "Replaced Price: " + m_offlineItemData[i].Prices[j].ReplacedPrice + "\n";
                    }

                    //Bundles
                    if(m_offlineItemData[i].Bundles != null)
                    {
                        str += "    " + "Num of bundles: " + m_offlineItemData[i].Bundles.Length + "\n";
                        for(int j = 0; j < m_offlineItemData[i].Bundles.Length; ++j)
                        {
                            str += "        " + "Item             : " + m_offlineItemData[i].Bundles[j].Item + "\n";
                            str += "        " + "Quantity         : " + m_offlineItemData[i].Bundles[j].Quantity + "\n";
                            str += "        " + "Replaced Quantity: " + m_offlineItemData[i].Bundles[j].ReplacedQuantity + "\n";
                        }
                    }
                }
            }
            else
            {
                str += "Offline items is empty";
            }

            return str;
        }

        //--------------------------------------------------------------------------
        //PopUp
        //--------------------------------------------------------------------------

        private void InitPopUp()
        {
            // With no stored position the default layout spans the full 0 to 1 range on every side
            // with aspect ratio 1; otherwise the position saved by the four-argument overload is
            // applied.
            if(m_popUpPosition == null)
            {
                atlas.PopUpsLib.SetDefaultLayout(new atlas.PopUpsLib.PopUpPosition { left = 0.0f, right = 1.0f, top = 0.0f, bottom = 1.0f, aspectRatio = 1.0f });
            }
            else
            {
                atlas.PopUpsLib.SetDefaultLayout(m_popUpPosition);
            }
        }

        public void InitPopUp(float left, float right, float top, float bottom)
        {
            // The values are stored in m_popUpPosition, which is created on first use and reused
            // afterwards, and aspectRatio is always reset to 1.
            if(m_popUpPosition == null)
            {
                m_popUpPosition = new atlas.PopUpsLib.PopUpPosition();
            }
            m_popUpPosition.left = left;
            m_popUpPosition.right = right;
            m_popUpPosition.top = top;
            m_popUpPosition.bottom = bottom;
            m_popUpPosition.aspectRatio = 1.0f;

            //If InitializeAllLibs hasn't been called, its not init yet
            if(s_isPopUpsInit)
            {
                // When pop-ups are not yet initialized, the stored position is applied later by
                // the parameterless InitPopUp.
                atlas.PopUpsLib.SetDefaultLayout(m_popUpPosition);
            }
        }

        // Kept in static fields, like s_leaderboardCallbackPtr, so the delegates stay referenced
        // for as long as native code may call them.
        private static atlas.PopUpsLib.CallbackDelegate_PopUpsRedirect s_popUpRedirectCallbackPtr = null;
        private static atlas.PopUpsLib.CallbackDelegate_PopUpShown s_popUpShownCallbackPtr = null;
        private static atlas.PopUpsLib.CallbackDelegate_PopUpClosed s_popUpClosedCallbackPtr = null;

        void Start_PopUp()
        {
            // Each delegate is stored in its static field before it is registered, so the
            // reference the native side receives stays alive.
            s_popUpRedirectCallbackPtr = Callback_PopUpRedirect;
            atlas.PopUpsLib.RegisterOnPopUpRedirectCallback(s_popUpRedirectCallbackPtr);

            s_popUpShownCallbackPtr = Callback_PopUpShown;
            atlas.PopUpsLib.RegisterOnPopUpShownCallback(s_popUpShownCallbackPtr);

            s_popUpClosedCallbackPtr = Callback_PopUpClosed;
            atlas.PopUpsLib.RegisterOnPopUpClosedCallback(s_popUpClosedCallbackPtr);
        }

        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.PopUpsLib.CallbackDelegate_PopUpsRedirect))]
        static void Callback_PopUpRedirect(string resultMessage)
        {
            Utility.Log("[GartaNix.PopUpHelper] Callback_PopUpRedirect() resultMessage: " + resultMessage);

            // Like the leaderboard callbacks, these only enqueue. The redirect item carries the
            // message, and the shown and closed items carry the animation flag.
            PopUpResponseItem itm = new PopUpResponseItem();
            itm.popUpActionType = PopUpActionType.POP_UP_REDIRECT;
            itm.resultMessage = resultMessage;
            LoopWrapper.Instance.mPopUpResponseQueue.Enqueue(itm);
        }

        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.PopUpsLib.CallbackDelegate_PopUpShown))]
        static void Callback_PopUpShown(bool isAnimated)
        {
            Utility.Log("[GartaNix.PopUpHelper] Callback_PopUpShown() isAnimated: " + isAnimated);
            PopUpResponseItem itm = new PopUpResponseItem();
            itm.popUpActionType = PopUpActionType.POP_UP_SHOWN;
            itm.isAnimated = isAnimated;
            LoopWrapper.Instance.mPopUpResponseQueue.Enqueue(itm);
        }
        [AOT.MonoPInvokeCallbackAttribute(typeof(atlas.PopUpsLib.CallbackDelegate_PopUpClosed))]
        static void Callback_PopUpClosed(bool isAnimated)
        {
            Utility.Log("[GartaNix.PopUpHelper] Callback_PopUpClosed() isAnimated: " + isAnimated);
            PopUpResponseItem itm = new PopUpResponseItem();
            itm.popUpActionType = PopUpActionType.POP_UP_CLOSED;
            itm.isAnimated = isAnimated;
            LoopWrapper.Instance.mPopUpResponseQueue.Enqueue(itm);
        }

        [LoopDummyMethodInfo(DummyArgs = "PopUpRedirectCallback callback")]
        public void RegisterPopUpRedirectCallback(PopUpRedirectCallback callback)
        {
            // Multicast, so every registered handler runs for each redirect; the same applies to
            // the shown and closed registrations below.
            m_popUpRedirectCallbackHandler += callback;
        }

        [LoopDummyMethodInfo(DummyArgs = "PopUpRedirectCallback callback")]
        public void UnRegisterPopUpRedirectCallback(PopUpRedirectCallback callback)
        {
            m_popUpRedirectCallbackHandler -= callback;
        }

        [LoopDummyMethodInfo(DummyArgs = "PopUpShownCallback callback")]
        public void RegisterPopUpShownCallback(PopUpShownCallback callback)
        {
            m_popUpShownCallbackHandler += callback;
        }

        [LoopDummyMethodInfo(DummyArgs = "PopUpShownCallback callback")]
        public void UnRegisterPopUpShownCallback(PopUpShownCallback callback)
        {
            m_popUpShownCallbackHandler -= callback;
        }

        [LoopDummyMethodInfo(DummyArgs = "PopUpClosedCallback callback")]
        public void RegisterPopUpClosedCallback(PopUpClosedCallback callback)
        {
            m_popUpClosedCallbackHandler += callback;
        }

        [LoopDummyMethodInfo(DummyArgs = "PopUpShownCallback callback")]
        public void UnRegisterPopUpClosedCallback(PopUpClosedCallback callback)
        {
            m_popUpClosedCallbackHandler -= callback;
        }

        private void PopUpUpdate()
        {
            // One pop-up event per call, in the order the native callbacks enqueued them.
            if(mPopUpResponseQueue.Count <= 0)
            {
                return;
            }
            PopUpResponseItem itm = mPopUpResponseQueue.Dequeue();
            ProcessPopUp(itm);
        }

        void ProcessPopUp(PopUpResponseItem itm)
        {
            if(itm == null)
            {
                return;
            }

            // Each event type goes to its own handler. An event whose handler is null is dropped
            // rather than kept for a later registration, and a type outside the three cases is
            // ignored.
            switch(itm.popUpActionType)
            {
                case PopUpActionType.POP_UP_REDIRECT:
                    if(m_popUpRedirectCallbackHandler != null)
                    {
                        m_popUpRedirectCallbackHandler(itm.resultMessage);
                    }
                    break;
                case PopUpActionType.POP_UP_SHOWN:
                    if(m_popUpShownCallbackHandler != null)
                    {
                        m_popUpShownCallbackHandler(itm.isAnimated);
                    }
                    break;
                case PopUpActionType.POP_UP_CLOSED:
                    if(m_popUpClosedCallbackHandler != null)
                    {
                        m_popUpClosedCallbackHandler(itm.isAnimated);
                    }
                    break;
            }
        }

        //--------------------------------------------------------------------------
        //PushNotification
        //--------------------------------------------------------------------------

        public bool EnableLocalPushNotification
        {
            get; set;
        }

        public bool EnableOnlinePushNotification
        {
            get; set;
        }

        public void Start_PushNofication()
        {
            Utility.Log("[GartaNix] Start_PushNofication()");
            // Both kinds start disabled, so every push call below except SetNotificationSoundPath
            // does nothing until the game sets the matching property to true after this runs.
            EnableLocalPushNotification = false;
            EnableOnlinePushNotification = false;
        }

        /// <summary>
        /// Registers for online push notifications.
        /// You should call only once upon your application starup.
        /// </summary>
        public void RegisterOnlinePN()
        {
            if(!EnableOnlinePushNotification)
            {
                Utility.LogWarning("[GartaNix] RegisterOnlinePN() PN is disabled!");
                return;
            }

            // PlayerPrefs.GetInt returns 0 for a missing key, so the first call registers and
            // stores 1. Later calls skip registration for as long as that stored flag remains,
            // across app restarts.
            int didOnlinePNRegister = PlayerPrefs.GetInt(DID_ONLINE_PN_REGISTER_KEY);
            Utility.Log("[GartaNix] RegisterOnlinePN() didOnlinePNRegister:" + (didOnlinePNRegister != 0));
            if(didOnlinePNRegister == 0)
            {
                Utility.Log("[GartaNix] RegisterOnlinePN() Registering...");
                atlas.OnlineLibsUtils.RegisterForPushNotifications();
                didOnlinePNRegister = 1;
                PlayerPrefs.SetInt(DID_ONLINE_PN_REGISTER_KEY, didOnlinePNRegister);
                Utility.Log("[GartaNix] RegisterOnlinePN() Success");
            }
        }

        /// <summary>
        /// Sent a local push notification.
        /// </summary>
        /// <param name="subject">Message subject.</param>
        /// <param name="body">Message body.</param>
        /// <param name="type">Notification Type.</param>
        /// <param name="delay">Delay in seconds to deliver the notification.</param>
        [LoopDummyMethodInfo(DummyArgs = "System.String subject, System.String body, PushNotificationType.E_Type type, UInt32 delay")]
        public void SendLocalPN(string subject, string body, PushNotificationType.E_Type type, uint delay)
        {
            // Returns without logging when local notifications are disabled.
            // PushNotificationType.GetString turns the enum into text, while the string overload
            // below sends its type unchanged; both pass the path last given to
            // SetNotificationSoundPath.
            if(!EnableLocalPushNotification)
            {
                return;
            }

            Utility.Log("[GartaNix] SendLocalPN");
            atlas.OnlineLibsUtils.SendLocalNotification(subject, body, PushNotificationType.GetString(type), delay, soundPath);

        }

        /// <summary>
        /// Sent a local push notification.
        /// </summary>
        /// <param name="subject">Message subject.</param>
        /// <param name="body">Message body.</param>
        /// <param name="type">Notification Type.</param>
        /// <param name="delay">Delay in seconds to deliver the notification.</param>
        public void SendLocalPN(string subject, string body, string type, uint delay)
        {
            if(!EnableLocalPushNotification)
            {
                return;
            }

            Utility.Log("[GartaNix] SendLocalPN");
            atlas.OnlineLibsUtils.SendLocalNotification(subject, body, type, delay, soundPath);

        }

        /// <summary>
        /// Cancels all local notifications.
        /// </summary>
        public void CancelAllLocalNotifications()
        {
            if(!EnableLocalPushNotification)
            {
                return;
            }
            Utility.Log("[GartaNix] CancelAllLocalNotifications");
            // Gated only on the local setting; the online setting has no effect here.
            atlas.OnlineLibsUtils.ATLAS_CancelAllLocalNotifications();
        }

        /// <summary>
        /// Launch a dialog to ask user to turn on notification in the setting. (iOS ONLY)
        /// </summary>
        public void AskForNotificationPermission()
        {
            // Runs if either kind is enabled and, like RegisterOnlinePN, asks at most once,
            // tracked by the DID_PN_ASK_PERMISSION flag in PlayerPrefs.
            if(!EnableLocalPushNotification && !EnableOnlinePushNotification)
            {
                return;
            }

            Utility.Log("[GartaNix] AskForNotificationPermission");
            int didPNAskPermission = PlayerPrefs.GetInt(DID_PN_ASK_PERMISSION);
            Utility.Log("[GartaNix] AskForNotificationPermission() didPNAskPermission:" + (didPNAskPermission != 0));
            if(didPNAskPermission == 0)
            {
                Utility.Log("[GartaNix] AskForNotificationPermission() asking...");
                atlas.OnlineLibsUtils.ATLAS_AskForNotificationPermission();
                didPNAskPermission = 1;
                PlayerPrefs.SetInt(DID_PN_ASK_PERMISSION, didPNAskPermission);
            }
        }

        /// <summary>
        /// Sets sound path / name for push notifications
        /// </summary>
        /// <param name="path">Path.</param>
        [LoopDummyMethodInfo(DummyArgs = "System.String path")]
        public void SetNotificationSoundPath(string path)
        {
            soundPath = path; // Store path plugin will use when sending local notifications
        }

        //--------------------------------------------------------------------------
        //Save Utilities
        //--------------------------------------------------------------------------
        /// <summary>
        /// Save the specified fileName and data.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="data">Data.</param>
        public int Save(string fileName, string data)
        {
            Utility.Log("[GartaNix.SaveHelper] Save to file " + fileName);
            Utility.Log("[GartaNix.SaveHelper] Save data = " + data);
            // The length passed is data.Length, the count of UTF-16 characters in the string, and
            // SaveGame's result is returned unchanged. The full data is also written to the log on
            // the line above.
            return atlas.SaveGameManager.SaveGame(fileName, data, data.Length);
        }
    }
}
