/*
 * Runs a per-frame state machine that checks for a newer game version and shows an optional or
 * required update popup. After a 5 second delay it leaves START through either an offline cache
 * check or a live status query. Callbacks then fetch a message asset and advance the status. For
 * the shop reported by IsIxtarexShop, a direct download link is fetched before the popup. Update,
 * the callbacks and the popup actions share the status, update kind, message and link. The paths
 * that complete end in Finish, which sets DONE and raises END_NEW_VERSION_POPUP.
 */
using UnityEngine;
using System;
using GartaNix;

public class NewVersionUtils : MonoBehaviour
{
    public enum NVSStatus
    {
        START,
        GET_STATUS,
        GET_ASSET_URL,
        GET_JSON_MESSAGE,
        SHOW_POPUP,
        SHOW_POPUP_USE_OFFLINE_MESSAGE,
        GET_DIRECT_URL_IXTAREX_SHOP,
        WAIT_FOR_GLSHOP_URL,
        SHOWING,
        DONE
    }
    
    public enum PandoraUpdateStatus
    {
        NONE,
        OPTIONAL,
        REQUIRED
    }

    /// <summary>
    /// Filled by JsonUtility from the message asset, one field per language. An empty field makes
    /// the popup fall back to its default localized text.
    /// </summary>
    private class NVSJSON
    {
        public string en = string.Empty;
        public string id = string.Empty;
        public string vi = string.Empty;
        public string th = string.Empty;
        public string ms = string.Empty;
    }

    private NVSStatus               status;
    private PandoraUpdateStatus     versionUpdateStatus;
    private bool                    isShowLoading = false;
    private NVSJSON                 NVSText;
    private float                   timeOut = 0.0f;
    /// <summary>
    /// The popup status to return to once the direct shop link has been fetched.
    /// </summary>
    private NVSStatus               pendingStatus;
    
    /// <summary>
    /// Seconds to wait before the first state runs.
    /// </summary>
    private float                   delayToStart = 5f;
    /// <summary>
    /// Stays empty until a DOWNLOAD_URL line is found. While empty, the popup step first tries to
    /// fetch it, and ShowGameUpdate uses the default update page.
    /// </summary>
    private string                  directAPKURL = string.Empty;

    void Update()
    {
        if (delayToStart >= 0) {
            delayToStart -= Time.deltaTime;
            return;
        }

        // While loading is shown, a countdown runs (10 s offline, 30 s online). If it expires, it
        // ends the whole check.
        if (isShowLoading)
        {
            timeOut -= Time.deltaTime;
            if(timeOut <= 0.0f)
            {
                isShowLoading = false;
                ActionExt.Raise(UIEvent.UI_SHOW_LOADING, isShowLoading);
                this.Finish();
            }
        }

        switch (status)
        {
            case NVSStatus.START:
                status = this.CheckOfflineData();
                break;
            case NVSStatus.GET_STATUS:
                status = this.CheckNewVersion();
                break;
            // These states only wait; the asset callbacks set the next status.
            case NVSStatus.GET_ASSET_URL:
                break;
            case NVSStatus.GET_JSON_MESSAGE:
                break;
            case NVSStatus.SHOW_POPUP:
            case NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE:
                
                // The popup is deferred once to look up a direct link. After a successful lookup,
                // status returns here with directAPKURL set, so this branch is skipped.
                if (directAPKURL.Equals(string.Empty) && Singleton<LoopWrapper>.Instance.IsIxtarexShop()) {
                    pendingStatus = status;
                    status = NVSStatus.GET_DIRECT_URL_IXTAREX_SHOP;
                } else {
                    // Because the flag is cleared and status moves to SHOWING, this block runs
                    // once.
                    if(isShowLoading)
                    {
                        isShowLoading = false;
                        // The language is fixed to English. The offline-message variant passes an
                        // empty message so the default popup text is used.
                        Language currentLanguage = Language.English;
                        string message = string.Empty;
                        if (status != NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE)
                            message = GetLocalizeText(currentLanguage);

                        ActionExt.Raise(UIEvent.UI_SHOW_LOADING, isShowLoading);
                        status = NVSStatus.SHOWING;

                        if (versionUpdateStatus == PandoraUpdateStatus.OPTIONAL)
                        {
                            this.ShowOptionalNVS(message);
                        }
                        if (versionUpdateStatus == PandoraUpdateStatus.REQUIRED)
                        {
                            this.ShowRequiredNVS(message);
                        }
                    }
                }
                break;
            case NVSStatus.GET_DIRECT_URL_IXTAREX_SHOP:

                string gameId = Singleton<LoopWrapper>.Instance.GetDataCenter();
                // A data-center name containing "beta", in any case, selects the test-server link.
                bool isTestServer = gameId.ToLower().Contains("beta");

                string url = Singleton<LoopWrapper>.Instance.GetIxtarexShopDownloadLink(isTestServer);
                Utility.Log("[NVS] url: " + url);

                if (url.Equals(string.Empty)) {
                    DoneChecking();
                    break;
                }

                HTTPUtils.SendHttpGet(
                    url,
                    response => {
                        // A body containing "error", in any case, counts as a failure even when
                        // the request succeeded.
                        bool isErrorResponse = response.data.ToLower().Contains("error");
                        if (response.isSuccess && !isErrorResponse) {
                            // Splits on each platform newline character and takes everything after
                            // the first '=' on the first DOWNLOAD_URL line. For example,
                            // "DOWNLOAD_URL=x" yields "x".
                            string[] lines = response.data.Split(Environment.NewLine.ToCharArray());
                            for (int k=0;k<lines.Length;k++) {
                                if (lines[k].Contains("DOWNLOAD_URL")) {
                                    directAPKURL = lines[k].Substring(lines[k].IndexOf('=') + 1);
                                    break;
                                }
                            }

                            if (directAPKURL.Equals(string.Empty)) {
                                DoneChecking();
                            } else {
                                // Restores the saved popup state so the popup now shows with the
                                // direct link.
                                status = pendingStatus;
                            }
                        } else {
                            DoneChecking();
                        }
                        Utility.Log("[NVS] response data: " + response.data + " with next status : " + status);
                    },
                    5
                );

                // Parks the machine; only the HTTP callback moves it on.
                status = NVSStatus.WAIT_FOR_GLSHOP_URL;
                
                break;
            case NVSStatus.WAIT_FOR_GLSHOP_URL:
            case NVSStatus.SHOWING:
                break;

        }
    }

    NVSStatus CheckOfflineData()
    {
        // The cached result is used only when offline; online, a fresh status is always requested.
        if(!Singleton<LoopWrapper>.Instance.IsOnline)
        {
            int status = LoadVersionUpdateStatus();
            if(status != 0)
            {
                versionUpdateStatus = (PandoraUpdateStatus)status;
                isShowLoading = true;
                ActionExt.Raise(UIEvent.UI_SHOW_LOADING, isShowLoading);

                timeOut = 10f;
                string message = LoadCacheMessage();
                if (!string.IsNullOrEmpty(message))
                {
                    // Reuses a message cached by an earlier online check. Without one, the popup
                    // uses its default text.
                    NVSText = JsonUtility.FromJson<NVSJSON>(message);
                    return NVSStatus.SHOW_POPUP;
                }
                return NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE;
            }
        }

        return NVSStatus.GET_STATUS;
    }

    NVSStatus CheckNewVersion()
    {
        // Stays in GET_STATUS and retries every frame until IsGaiaInit reports true.
        if (Singleton<LoopWrapper>.Instance.IsGaiaInit())
        {
            if(Singleton<LoopWrapper>.Instance.IsAYCE())
            {
                GartaNix.Utility.Log("[NVS] IsAYCE: TRUE");
                DoneChecking();
                return NVSStatus.DONE;
            }

            int nvsStatus = Singleton<LoopWrapper>.Instance.GetVersionUpdateStatus();

            GartaNix.Utility.Log("[Game] GetVersionUpdateStatus = " + nvsStatus);

            versionUpdateStatus = (PandoraUpdateStatus)nvsStatus;
            // Saved even when NONE, so a later offline launch reads 0 and skips the popup.
            this.SaveVersionUpdateStatus(nvsStatus);

            if (versionUpdateStatus != PandoraUpdateStatus.NONE)
            {
                isShowLoading = true;
                ActionExt.Raise(UIEvent.UI_SHOW_LOADING, isShowLoading);
                timeOut = 30f;
                GetAssetURL();
                return NVSStatus.GET_ASSET_URL;
            }
            else
            {
                Finish();
                return NVSStatus.DONE;
            }
        }
        return NVSStatus.GET_STATUS;
    }

    void SaveVersionUpdateStatus(int updateStatus)
    {
        // Without a loop config nothing is cached, and LoadVersionUpdateStatus returns 0 in the
        // same case.
        if (Singleton<LoopWrapper>.Instance.GetLoopConfig() == null)
            return;

        Singleton<LoopWrapper>.Instance.SaveFileUnSafe("savedVersion", Singleton<LoopWrapper>.Instance.GetLoopConfig().version);

        Singleton<LoopWrapper>.Instance.SaveFileUnSafe("versionUpdateStatus", updateStatus.ToString());
    }

    int LoadVersionUpdateStatus()
    {
        if (Singleton<LoopWrapper>.Instance.GetLoopConfig() == null)
            return 0;

        string savedVersion = Singleton<LoopWrapper>.Instance.LoadFileUnSafe("savedVersion");
        string gameCurrentVersion = Singleton<LoopWrapper>.Instance.GetLoopConfig().version;
        // The cache belongs to one game version. After a version change, the stored status and
        // message are cleared and no offline popup is shown.
        if (savedVersion != gameCurrentVersion)
        {
            Singleton<LoopWrapper>.Instance.SaveFileUnSafe("savedVersion", gameCurrentVersion);
            Singleton<LoopWrapper>.Instance.SaveFileUnSafe("versionUpdateStatus", string.Empty);
            Singleton<LoopWrapper>.Instance.SaveFileUnSafe("updateMessage", string.Empty);
            return 0;
        }

        string stringStatus = Singleton<LoopWrapper>.Instance.LoadFileUnSafe("versionUpdateStatus");
        if (string.IsNullOrEmpty(stringStatus))
        {
            return 0;
        }
        else
        {
            // A stored value that is not an integer makes int.Parse throw.
            int status = int.Parse(stringStatus);
            return status;
        }
    }

    void SaveCacheMessage(string message)
    {
        Singleton<LoopWrapper>.Instance.SaveFileUnSafe("updateMessage", message);
    }

    string LoadCacheMessage()
    {
        string message = Singleton<LoopWrapper>.Instance.LoadFileUnSafe("updateMessage");
        
        return message;
    }

    void GetAssetURL()
    {
        Singleton<LoopWrapper>.Instance.GetAssetURL("NVS.JSON", GetAssetURLCallback);
    }

    void GetAssetURLCallback(int gaiaResponse, string response)
    {
        // Any nonzero response skips the message fetch, and the popup uses its default text.
        if (gaiaResponse != 0)
        {
            status = NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE;
            return;
        }
        Singleton<LoopWrapper>.Instance.GetIrisAsset(response, GetNVSMessageCallback);
        status = NVSStatus.GET_JSON_MESSAGE;
    }

    void GetNVSMessageCallback(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            status = NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE;
            return;
        }

        // Caching the raw JSON lets CheckOfflineData show the same message on a later offline
        // launch.
        SaveCacheMessage(value);
        NVSText = JsonUtility.FromJson<NVSJSON>(value);
        status = NVSStatus.SHOW_POPUP;
    }

    string GetLocalizeText(Language language)
    {
        if (NVSText == null)
            return string.Empty;

        // The ms field is never selected; unlisted languages get the English text.
        switch (language)
        {
            case Language.English: return NVSText.en;
            case Language.Indonesian: return NVSText.id;
            case Language.Vietnamese: return NVSText.vi;
            case Language.Thai: return NVSText.th;
            default: break;
        }
        return NVSText.en;
    }

    void ShowOptionalNVS(string message)
    {
        GartaNix.Utility.Log("NVS ShowOptionalNVS");
        string title = Localization.Instance.GetString("UI_NVS_TITLE");
        string body = message;
        if (string.IsNullOrEmpty(body))
            body = Localization.Instance.GetString("UI_POPUP_NVS_OPTIONAL_DES");

        // Accepting leads to ShowGameUpdate; declining just finishes.
        ActionExt.Raise(UIEvent.UI_SHOW_QUESTION_POPUP, body,
            new Action(ShowGameUpdate),
            new Action(Finish));
    }

    void ShowRequiredNVS(string message)
    {
        GartaNix.Utility.Log("NVS ShowRequiredNVS");
        string title = Localization.Instance.GetString("UI_NVS_TITLE");
        string body = message;
        if (string.IsNullOrEmpty(body))
            body = Localization.Instance.GetString("UI_POPUP_NVS_MANDATORY_DES");

        // The popup's only action leads to ShowGameUpdate.
        ActionExt.Raise(UIEvent.UI_SHOW_OK_POPUP, body,
            new Action(ShowGameUpdate));
    }

    void DoneChecking()
    {
        // Hides the loading indicator if it is shown; Finish alone leaves it up.
        if(isShowLoading)
        {
            isShowLoading = false;
            ActionExt.Raise(UIEvent.UI_SHOW_LOADING, isShowLoading);
        }
        Finish();
    }

    void Finish()
    {
        status = NVSStatus.DONE;
        ActionExt.Raise(UIEvent.END_NEW_VERSION_POPUP);
    }

    void ShowGameUpdate()
    {
        // Finishing first raises END_NEW_VERSION_POPUP before the update page or the offline
        // notice opens.
        Finish();
        // Offline, a notice appears whose OK action reopens the same update popup, so the update
        // can be tried again.
        if(!Singleton<LoopWrapper>.Instance.IsOnline)
        {
            ActionExt.Raise(UIEvent.UI_SHOW_OK_POPUP,
                Localization.Instance.GetString("UI_POPUP_OFFLINE_BODY"), new Action(() => {
                    if (versionUpdateStatus == PandoraUpdateStatus.REQUIRED) {
                        ShowRequiredNVS(GetLocalizeText(Language.English));
                    } else {
                        ShowOptionalNVS(GetLocalizeText(Language.English));
                    }
                }));
            return;
        }

        if (directAPKURL.Equals(string.Empty)) {
            Singleton<LoopWrapper>.Instance.ShowGameUpdateVersion(true);
        } else {
            Singleton<LoopWrapper>.Instance.ShowCustomURL(directAPKURL, true);
        }

        // For a required update, the popup is shown again after the update page is opened.
        if (versionUpdateStatus == PandoraUpdateStatus.REQUIRED) {
            ShowRequiredNVS(GetLocalizeText(Language.English));
        }
    }
}
