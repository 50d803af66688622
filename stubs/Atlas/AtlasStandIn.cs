// Stand-in for the publisher SDK: what its managed stand-ins share. The server's answers come from
// AtlasStandIn.json (copied beside the game by Atlas.targets); the server's address is the setting
// GARTANIX_FEDERATION_URL, the same one the wrapper's federation probe reads.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;

namespace atlas
{
    internal static class AtlasStandIn
    {
        internal const string ServerUrlSetting = "GARTANIX_FEDERATION_URL";
        internal const string LocalUser = "local-user";

        delegate void CallbackDelegate_Initialized();

        [DllImport(Bridge.dllname)] static extern void ATLAS_StandIn_RegisterInitializedCallback(CallbackDelegate_Initialized callback);

        static readonly CallbackDelegate_Initialized s_initializedCallback = OnBridgeInitialized;
        static JsonNode s_settings;

        internal static JsonNode Settings
        {
            get
            {
                if (s_settings == null)
                {
                    s_settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "AtlasStandIn.json")));
                }
                return s_settings;
            }
        }

        internal static string ServerUrl
        {
            get { return (Environment.GetEnvironmentVariable(ServerUrlSetting) ?? "https://federation.example").TrimEnd('/'); }
        }

        internal static void ListenForBridgeInitialized()
        {
            ATLAS_StandIn_RegisterInitializedCallback(s_initializedCallback);
        }

        static void OnBridgeInitialized()
        {
            Gaia.OnBridgeInitialized();
            IGP.OnBridgeInitialized();
        }

        internal static ResponseValue Register(Delegate callback)
        {
            if (callback == null)
            {
                return ResponseValue.CALLBACK_IS_NULL;
            }
            return Bridge.CheckStatusFlag(BridgeStatus.NOT_CREATED) ? ResponseValue.CALLBACK_SAVED : ResponseValue.SUCCESS;
        }
    }
}
