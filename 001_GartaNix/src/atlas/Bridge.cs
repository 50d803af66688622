using UnityEngine;
using AOT;
using System;
using System.Runtime.InteropServices;
using atlas.IAP;
using atlas.SocialLib;
using System.Text;
namespace atlas
{
    public class Bridge : MonoBehaviour
    {
        /// <summary>
        /// One configuration per platform. The fields are serialized with JsonUtility and sent as
        /// the creation settings.
        /// </summary>
        public static GameConfig win32Config = new GameConfig
        {
            SKU = "AKFKC",
            gameVersion = "2.7.4",
            hasIAP = true,
        };
        public static GameConfig androidConfig = new GameConfig
        {
            SKU = "AKAAC",
            gameVersion = "2.7.4",
            hasIAP = true,
        };
        public static GameConfig iOSConfig = new GameConfig
        {
            SKU = "AKABC",
            gameVersion = "2.7.4",
            hasIAP = true,
        };

        /// <summary>
        /// Holds the configuration most recently applied in Start.
        /// </summary>
        public static GameConfig s_config;

        public delegate void CallbackDelegate_BridgeInit(string message);

        /// <summary>
        /// The native side passes the file name as an ANSI string. The size is returned through
        /// data, and the return value points to unmanaged memory.
        /// </summary>
        public delegate System.IntPtr CallbackDelegate_ReadStreamingAsset([MarshalAs(UnmanagedType.LPStr)] string filename, ref int data);
        public delegate void CallbackDelegate_Log([MarshalAs(UnmanagedType.LPStr)] string msg);

        public delegate void CallbackDelegate_UserMusicStatusChanged(bool isPlaying);

        public delegate long CallbackDelegate_GetIAPSignature(int index);

        static double m_timestamp;

        public const string dllname = "Atlas";

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_CreateFromJson")] static private extern ResponseValue ATLAS_CreateFromJson(string creationSettings);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_Update")] static private extern void ATLAS_Update(uint dt);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_Pause")] static private extern ResponseValue ATLAS_Pause();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_Resume")] static private extern ResponseValue ATLAS_Resume();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_Destroy")] static private extern ResponseValue ATLAS_Destroy();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_InitializeBridge")] static private extern ResponseValue ATLAS_InitializeBridge(IntPtr fp);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_GetStatus")] static private extern BridgeStatus ATLAS_GetStatus();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_EnableCustomLogs")] static private extern void ATLAS_EnableCustomLogs(IntPtr cb);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_DisableCustomLogs")] static private extern void ATLAS_DisableCustomLogs();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_EnableFileLogger", CallingConvention = CallingConvention.Cdecl)] static private extern ResponseValue ATLAS_EnableFileLogger();

        /// <summary>
        /// fp is a function pointer to
        /// 
        /// IntPtr ReadStreamingAsset(filename, data)
        ///     string filename - The name of the file to read
        ///     int * out_size - an int pointer to write back the size of the file
        ///     retvalue - pointer to binary, use memmove to write it your unmanaged space
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_RegisterReadStreamingAssetCallback")] static private extern ResponseValue ATLAS_RegisterReadStreamingAssetCallback(IntPtr fp);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_SetGameLanguage")] static private extern ResponseValue ATLAS_SetGameLanguage(string isoCode);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_SetApplicationDataPath")] static private extern ResponseValue ATLAS_SetApplicationDataPath(string path);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_FreeUnmanagedMemory")] static private extern ResponseValue ATLAS_FreeUnmanagedMemory(ref System.IntPtr data);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_ShowCannotGoBack")] public extern static void ATLAS_ShowCannotGoBack();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_IsUserMusicIsPlaying", CallingConvention = CallingConvention.Cdecl)] public extern static bool ATLAS_IsUserMusicIsPlaying();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_RequestStoragePermission")] public extern static bool ATLAS_RequestStoragePermission();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_IsStoragePermissionEnabled")] public extern static bool ATLAS_IsStoragePermissionEnabled();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_RequestMicrophonePermission")] public extern static bool ATLAS_RequestMicrophonePermission();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_IsMicrophonePermissionEnabled")] public extern static bool ATLAS_IsMicrophonePermissionEnabled();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_CanUseSystemRateGameFunction")] public extern static bool ATLAS_CanUseSystemRateGameFunction();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_RegisterUserMusicStatusChanged", CallingConvention = CallingConvention.Cdecl)] public extern static void ATLAS_RegisterUserMusicStatusChanged(IntPtr fp);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_NativeShare", CallingConvention = CallingConvention.Cdecl)] public extern static void ATLAS_NativeShare(string body, string subject, string url, string filePath, string mimeType, bool chooser, string chooserText);

        /// <summary>
        /// Query this size first and allocate a StringBuilder with at least that capacity before
        /// calling ATLAS_GetIxtarexShopDownloadLink.
        /// </summary>
        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_GetIxtarexShopDownloadLinkBufferSize")] public extern static int ATLAS_GetIxtarexShopDownloadLinkBufferSize(bool isBeta);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_GetIxtarexShopDownloadLink")] public extern static void ATLAS_GetIxtarexShopDownloadLink(StringBuilder link, int bufferSize, bool isBeta);

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_PauseAds")] static private extern ResponseValue ATLAS_PauseAds();

        [DllImport(dllname, CharSet = CharSet.Ansi, EntryPoint = "ATLAS_ResumeAds")] static private extern ResponseValue ATLAS_ResumeAds();

        /// <summary>
        /// Delegates handed to native code are kept in static fields so the garbage collector
        /// cannot reclaim them while the native side still holds their function pointers.
        /// </summary>
        static private CallbackDelegate_ReadStreamingAsset s_readStreamingAssetCallback;
        static private CallbackDelegate_BridgeInit s_callbackInit;
        static private bool s_shouldInit = false;
        static private CallbackDelegate_Log s_logCallback;
        static private CallbackDelegate_UserMusicStatusChanged s_userMusicStatusChangedCallback;
        public static ResponseValue RegisterReadStreamingAssetCallback(CallbackDelegate_ReadStreamingAsset deleg)
        {
            if (deleg == null)
            {
                return ResponseValue.CALLBACK_IS_NULL;
            }

            s_readStreamingAssetCallback = deleg;
            // The pointer comes from the static field, not from the parameter, so the delegate it
            // wraps stays reachable for as long as it is registered.
            ResponseValue response = ATLAS_RegisterReadStreamingAssetCallback(Marshal.GetFunctionPointerForDelegate(s_readStreamingAssetCallback));

            // The delegate is already stored above, so a bridge that is not created yet is
            // reported as CALLBACK_SAVED rather than as a failure.
            if (response == ResponseValue.BRIDGE_NOT_CREATED)
            {
                return ResponseValue.CALLBACK_SAVED;
            }
            return response;
        }

        /// <summary>
        /// Forwards the code unchanged; no validation is done on the managed side.
        /// </summary>
        public static ResponseValue SetGameLanguage(string isoCode)
        {
            return ATLAS_SetGameLanguage(isoCode);
        }

        public static ResponseValue SetApplicationDataPath(string path)
        {
            return ATLAS_SetApplicationDataPath(path);
        }

        public static bool CheckStatusFlag(BridgeStatus flag)
        {
            BridgeStatus returnVal = ATLAS_GetStatus();
            // Every bit in flag must be set. A flag that combines several bits returns true only
            // when all of them are present in the status.
            return (returnVal & flag) == flag;
        }

        public static BridgeStatus GetStatus()
        {
            return ATLAS_GetStatus();
        }

        /// <summary>
        /// Native initialization is deferred to the next Update call; this only stores the callback
        /// and raises the pending flag.
        /// </summary>
        public static void Initialize(CallbackDelegate_BridgeInit cb)
        {
            s_callbackInit = cb;
            s_shouldInit = true;
        }

        static void SetGameConfig(GameConfig config)
        {
            s_config = config;
        }

        /// <summary>
        /// For Atlas to read back the streaming assets
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(CallbackDelegate_ReadStreamingAsset))]
        static private System.IntPtr ReadStreamingAsset(string fileName, ref int data)
        {
            string path = Application.streamingAssetsPath + "/" + fileName;

            // A missing file is only logged here. The read below still runs, and its error decides
            // the result.
            if (System.IO.File.Exists(path) == false)
            {
                UnityEngine.Debug.Log(path + " not found");
            }

            WWW wwwReader = new WWW(path);
            
            while (!wwwReader.isDone)
            {
            }

            // On a read error this returns a zero pointer and leaves data unchanged, so the native
            // side has to check the pointer before using the size.
            if (string.IsNullOrEmpty(wwwReader.error) == false)
            {
                Debug.Log("---------------" + wwwReader.error);
                return new System.IntPtr(0);
            }

            byte[] fileData = wwwReader.bytes;

            // A byte has a size of 1, so size equals the file length. For example, a 2048-byte
            // file allocates 2048 bytes.
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(byte)) * fileData.Length;

            // The unmanaged block is not freed here; after the return it belongs to the caller.
            System.IntPtr mallocBytes = Marshal.AllocHGlobal(size);
            Marshal.Copy(fileData, 0, mallocBytes, fileData.Length);
            // data is written only on success and carries the byte count that matches the returned
            // buffer.
            data = fileData.Length;
            return mallocBytes;
        }

        public static void RegisterLogCallback(CallbackDelegate_Log deleg)
        {
            s_logCallback = deleg;
        }

        public static ResponseValue EnableFileLogging()
        {
            return ATLAS_EnableFileLogger();
        }

        /// <summary>
        /// ONLY TO BE CALLED AFTER INITALIZATION IS DONE
        /// </summary>
        public static void Start()
        {
            PrintLog("Bridge::Start()");
            // The configuration of the platform built for; Android unless iOS or Windows.
#if UNITY_IOS
            GameConfig config = iOSConfig;
#elif UNITY_STANDALONE_WIN
            GameConfig config = win32Config;
#else
            GameConfig config = androidConfig;
#endif
            SetGameConfig(config);
            string returnStr = JsonUtility.ToJson(config);

            // The log callback must be set through RegisterLogCallback before Start.
            // Marshal.GetFunctionPointerForDelegate throws on a null delegate.
            ATLAS_EnableCustomLogs(Marshal.GetFunctionPointerForDelegate(s_logCallback));

            PrintLog("creationsettings=" + returnStr);
            // Creation comes before the callback registrations below, so those registrations reach
            // a bridge that already exists. The response is not checked.
            ATLAS_CreateFromJson(returnStr);
            RegisterReadStreamingAssetCallback(ReadStreamingAsset);

            // Each failed registration is only logged, and Start continues with the remaining
            // callbacks.
            if(IAPManager.RegisterTransactionCompletedCallback(IAPManager.s_transactionCompletedCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: iap transaction completed callback not registered");

            if (CRM.RegisterTriggerPointcutCallback(CRM.s_triggerPointcutCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: trigger pointcut callback not registered");

            if (CRM.RegisterCrmConfigRefreshedCallback(CRM.s_crmConfigRefreshedCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: crm refresh callback not registered");

            if (Gaia.RegisterGaiaInitCallback(Gaia.s_gaiaInitCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: gaia init callback not registered");

            if (Gaia.RegisterGaiaListDatacentersCallback(Gaia.s_gaiaListDatacentersCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: gaia list datacenters callback not registered");

            if (GLSocialManager.GLSocialRegisterAutoLoginCompletedCallback(SNS.Facebook, GLSocialManager.s_fbLoginChangedCompletedCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: facebook autologin callback not registered");

            if (GLSocialManager.GLSocialRegisterAutoLoginCompletedCallback(SNS.GameCenter, GLSocialManager.s_gcLoginChangedCompletedCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: game center autologin callback not registered");

            if (GLSocialManager.GLSocialRegisterAutoLoginCompletedCallback(SNS.GameAPI, GLSocialManager.s_gapiLoginChangedCompletedCallback) != ResponseValue.SUCCESS)
                PrintLog("ATLAS C# Warning: gamer api autologin callback not registered");

            // The music callback is passed to native code only if
            // RegisterUserMusicStatusChangedCallback ran before Start. Registering it later only
            // stores it in the field.
            if (s_userMusicStatusChangedCallback != null)
            {
                ATLAS_RegisterUserMusicStatusChanged(Marshal.GetFunctionPointerForDelegate(s_userMusicStatusChangedCallback));
            }
            else
            {
                UnityEngine.Debug.Log("OLCB C# Warning: User Music Status Changed callback not registered");
            }

            GLAds.RegisterCallbacks();
            AdsManager.RegisterCallbacks();
            
            // The data path is sent last, after creation and all callback registration.
            string appDataPath = Application.persistentDataPath;
            ATLAS_SetApplicationDataPath(appDataPath);
        }

        public static void Update(float dtSec)
        {
            // Runs only once. If cb was null, s_shouldInit stays true and the check repeats every
            // frame until a callback is supplied through Initialize.
            if (s_shouldInit && s_callbackInit != null)
            {
                ATLAS_InitializeBridge(Marshal.GetFunctionPointerForDelegate(s_callbackInit));
                s_shouldInit = false;
            }
            // m_timestamp starts at 0, so the first frame reports the whole time since startup as
            // its delta.
            double last = m_timestamp;
            m_timestamp = Time.realtimeSinceStartup;
            // The cast below truncates. For example, 0.0167 s becomes 16.7 ms and is sent as 16,
            // so sub-millisecond remainders are dropped every frame.
            double dtMs = (m_timestamp - last) * 1000; // elapsed milliseconds since last call
            ATLAS_Update((uint)dtMs);
        }

        #region MonoBehaviour methods

        public static void OnApplicationQuit()
        {
            PrintLog("ATLAS::OnQuit");

            // The bridge is paused before it is destroyed, so shutdown goes through the same pause
            // path as backgrounding the app.
            ATLAS_Pause();
            ATLAS_Destroy();

            PrintLog("Application ending after " + Time.time + " seconds");
        }

        public static void OnApplicationPause(bool pauseStatus)
        {
            // true means the app is going to the background and false means it is returning. Each
            // call is forwarded without tracking the previous state.
            if (pauseStatus) { ATLAS_Pause(); }
            else { ATLAS_Resume(); }
        }

        #endregion

        #region bridge_management

        /// <summary>
        /// Print a a debug message using the Unity Debug.Log() function.
        /// </summary>
        /// <param name="str">The string to print in the Unity console as a debug message.</param>
        public static void PrintLog(string str)
        {
            UnityEngine.Debug.Log(str);
        }

        /// <summary>
        /// Un-registers all currently registered callbacks
        /// </summary>
        private static void UnRegisterAllCallback()
        {
            // Passing a zero pointer clears a registration on the native side.
            ATLAS_RegisterReadStreamingAssetCallback(System.IntPtr.Zero);
            ATLAS_RegisterUserMusicStatusChanged(IntPtr.Zero);
        }
        #endregion

        public static void RegisterUserMusicStatusChangedCallback(CallbackDelegate_UserMusicStatusChanged deleg)
        {
            s_userMusicStatusChangedCallback = deleg;
        }
    }
}
