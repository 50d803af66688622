// Stand-in for the publisher SDK's online services (atlas.Gaia): init once the bridge is initialized,
// data centres, service and asset URLs on the loopback server, server time, credential, remote CRM
// config, leaderboards, and the version check (GameConfig.version against AtlasStandIn.json).
using System;
using System.Text;
using UnityEngine;

namespace atlas
{
    public class Gaia
    {
        public enum GaiaOperationCode
        {
            OP_EVE_LIST_DATA_CENTERS,
            OP_DATA_CENTER_MGR_WAIT_USER_DC_SELECTION,
            OP_DATA_CENTER_MGR_RESTART_REQUIRED,
            OP_GAIA_INITIALIZE,
            OP_GAIA_INITIALIZE_WITH_DATA_CENTER,
            OP_GAIA_LOGIN
        }

        public enum GaiaErrorCode
        {
            SUCCESS
        }

        public delegate void CallbackDelegate_GaiaInit(GaiaOperationCode opCode, GaiaErrorCode errorCode, string response, string configStatus);
        public delegate void CallbackDelegate_ListDatacenters(string response);
        public delegate void CallbackDelegate_GetAssetURL(int gaiaResponse, string response);
        public delegate void CallbackDelegate_GetConfig(bool success, string response);
        public delegate void CallbackDelegate_GetServerTimestamp(int gaiaResponse, int response);
        public delegate void CallbackDelegate_Authorize(int errorCode, string response);
        public delegate void CallbackDelegate_PostLeaderboardEntry(int errorCode, string response);
        public delegate void CallbackDelegate_ImportFriends(bool success);
        public delegate void CallbackDelegate_GetLeaderboard(int responseCode, string response);

        public static CallbackDelegate_GaiaInit s_gaiaInitCallback;
        public static CallbackDelegate_ListDatacenters s_gaiaListDatacentersCallback;

        const string DATA_CENTER_KEY = "atlas.DataCenter";

        public static ResponseValue RegisterGaiaInitCallback(CallbackDelegate_GaiaInit callback)
        {
            s_gaiaInitCallback = callback;
            AtlasStandIn.ListenForBridgeInitialized();
            return AtlasStandIn.Register(callback);
        }

        public static ResponseValue RegisterGaiaListDatacentersCallback(CallbackDelegate_ListDatacenters callback)
        {
            s_gaiaListDatacentersCallback = callback;
            return AtlasStandIn.Register(callback);
        }

        internal static void OnBridgeInitialized()
        {
            if (s_gaiaListDatacentersCallback != null)
            {
                s_gaiaListDatacentersCallback(AtlasStandIn.Settings["dataCenters"].ToJsonString());
            }
            if (s_gaiaInitCallback != null)
            {
                s_gaiaInitCallback(GaiaOperationCode.OP_GAIA_INITIALIZE, GaiaErrorCode.SUCCESS, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// 0 up to date, 1 an optional update (older than the latest version), 2 a required one
        /// (older than the required version).
        /// </summary>
        public static int GetVersionUpdateStatus()
        {
            Version version = new Version(Bridge.s_config.version);
            if (version < new Version((string)AtlasStandIn.Settings["requiredVersion"]))
            {
                return 2;
            }
            return version < new Version((string)AtlasStandIn.Settings["latestVersion"]) ? 1 : 0;
        }

        public static void GetAssetURL(string assetId, CallbackDelegate_GetAssetURL callback)
        {
            callback(0, AtlasStandIn.ServerUrl + "/assets/" + assetId);
        }

        public static void GetServerTimestamp(CallbackDelegate_GetServerTimestamp callback)
        {
            callback(0, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        public static void SetDataCenter(string dcName)
        {
            PlayerPrefs.SetString(DATA_CENTER_KEY, dcName);
        }

        public static void ResetDataCenter()
        {
            PlayerPrefs.DeleteKey(DATA_CENTER_KEY);
        }

        static string DataCenterID
        {
            get { return PlayerPrefs.GetString(DATA_CENTER_KEY, (string)AtlasStandIn.Settings["dataCenter"]); }
        }

        public static int ATLAS_GetDataCenterIDBufferSize()
        {
            return DataCenterID.Length + 1;
        }

        public static void ATLAS_GetDataCenterID(StringBuilder dataCenterId, int bufferSize)
        {
            dataCenterId.Clear().Append(DataCenterID);
        }

        public static string GetCredential()
        {
            return "anonymous:" + AtlasStandIn.LocalUser;
        }

        public static void GaiaAuthorize(string services, bool forceRefresh, CallbackDelegate_Authorize callback)
        {
            callback(0, "standin-access-token");
        }

        public static void GetServiceURL(string serviceName, StringBuilder url)
        {
            url.Clear().Append(AtlasStandIn.ServerUrl + "/" + serviceName);
        }

        public static void GetCrmConfig(string configName, CallbackDelegate_GetConfig callback)
        {
            var config = AtlasStandIn.Settings["crmConfig"][configName];
            callback(config != null, config != null ? config.ToJsonString() : string.Empty);
        }

        /// <summary>
        /// Nothing posts to a leaderboard here, so there is no such leaderboard: an empty answer (no
        /// object for top and around-me, an empty list for friends and location), which the wrapper
        /// reads as FAIL_EMPTY_RESULT and FAIL_NO_LEADERBOARD.
        /// </summary>
        public static void GetLeaderboard(int type, string name, bool isAscending, int offset, int limit, bool includeMyEntry, int distance, bool includeData, CallbackDelegate_GetLeaderboard callback)
        {
            callback(0, type <= 2 ? string.Empty : "[]");
        }

        public static void OsirisImportFriends(string accessToken, CallbackDelegate_ImportFriends callback)
        {
            callback(true);
        }
    }
}
