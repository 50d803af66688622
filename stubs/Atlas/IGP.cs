// Stand-in for the publisher SDK's "more games" service (atlas.IGP): once the bridge is initialized
// it reports the status AtlasStandIn.json gives; launching it only logs.
using UnityEngine;

namespace atlas
{
    public class IGP
    {
        /// <summary>
        /// Same numbering as LoopWrapper.MoreFreeGamesStatus, which it is cast to.
        /// </summary>
        public enum MoreFreeGamesStatus
        {
            NOT_AVAILABLE,
            AVAILABLE_WITH_NEW_GAMES,
            AVAILABLE
        }

        public delegate void CallbackDelegate_IGPMoreFreeGamesStatusChanged(MoreFreeGamesStatus status);

        static CallbackDelegate_IGPMoreFreeGamesStatusChanged s_statusChangedCallback;

        public static void RegisterIGPFreeGamesStatusChanged(CallbackDelegate_IGPMoreFreeGamesStatusChanged callback)
        {
            s_statusChangedCallback = callback;
        }

        internal static void OnBridgeInitialized()
        {
            if (s_statusChangedCallback != null)
            {
                s_statusChangedCallback((MoreFreeGamesStatus)(int)AtlasStandIn.Settings["moreGamesStatus"]);
            }
        }

        public static void LaunchIGP()
        {
            Debug.Log("[IGP stand-in] more games");
        }
    }
}
