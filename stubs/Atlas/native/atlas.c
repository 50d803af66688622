/*
 * Stand-in for the publisher SDK's native library "Atlas" (libAtlas.so).
 * Exports every DllImport("Atlas") entry point of atlas/Bridge.cs and atlas/AdsManager.cs.
 * The bridge goes INITIAL -> CREATED (ATLAS_CreateFromJson) -> 0, all initialized, once the init
 * callback given to ATLAS_InitializeBridge has been called from ATLAS_Update. Ads are played as
 * watched: every ad event is delivered on the next ATLAS_Update. A shown banner is a rewarded one:
 * ATLAS_StandIn_TapBanner (the player's tap on it) delivers its reward on the next ATLAS_Update.
 * C# bool is a 4-byte int here.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

enum { SUCCESS = 0, BRIDGE_NOT_CREATED = 1, BRIDGE_ALREADY_CREATED = 2, CALLBACK_IS_NULL = 3 };
enum { ADS_SUCCESS = 0, ADS_LIB_NOT_INITIALIZED = 1 };
enum { BANNER = 0, INTERSTITIAL = 1, NATIVE = 2, INCENTIVISED = 3, AD_TYPES = 4 };
enum { PROVIDER_GLADS = 2, STATUS_AVAILABLE = 2 };
enum { EV_VIEW, EV_REWARD, EV_FINISHED, EV_CHECK };

#define STATUS_CREATED 0x3FFE
#define STATUS_INITIAL 0x3FFF
#define MAX_EVENTS 64
#define LOCATION_SIZE 128

typedef void (*cb_string)(const char *);
typedef void (*cb_void)(void);
typedef void (*cb_int_int_string)(int, int, const char *);
typedef void (*cb_int_int_string_string_int_int)(int, int, const char *, const char *, int, int);
typedef void (*cb_reward)(int, int, int, const char *, const char *, const char *, int, int);

typedef struct
{
    int kind;
    int adType;
    char location[LOCATION_SIZE];
} AdEvent;

static int s_status = STATUS_INITIAL;
static int s_initPending = 0;
static cb_string s_initCallback;
static cb_void s_initializedCallback;
static cb_string s_logCallback;
static cb_int_int_string_string_int_int s_onAdView;
static cb_int_int_string_string_int_int s_onAdFinished;
static cb_int_int_string s_onAdCheckAdAvailable;
static cb_reward s_onIncentivizedAdReward;
static AdEvent s_events[MAX_EVENTS];
static int s_eventCount = 0;
static char s_shownLocation[AD_TYPES][LOCATION_SIZE];
static int s_shown[AD_TYPES];
static int s_adCounter = 0;

static void Log(const char *format, ...)
{
    char message[512];
    va_list args;
    if (s_logCallback == NULL)
        return;
    va_start(args, format);
    vsnprintf(message, sizeof(message), format, args);
    va_end(args);
    s_logCallback(message);
}

static int IsCreated(void)
{
    return s_status != STATUS_INITIAL;
}

static void Queue(int kind, int adType, const char *location)
{
    if (s_eventCount == MAX_EVENTS)
        return;
    s_events[s_eventCount].kind = kind;
    s_events[s_eventCount].adType = adType;
    snprintf(s_events[s_eventCount].location, LOCATION_SIZE, "%s", location ? location : "");
    s_eventCount++;
}

static void Dispatch(const AdEvent *ev)
{
    char uuid[32];
    snprintf(uuid, sizeof(uuid), "standin-ad-%d", ++s_adCounter);
    switch (ev->kind)
    {
    case EV_VIEW:
        if (s_onAdView) s_onAdView(ev->adType, PROVIDER_GLADS, ev->location, uuid, 0, 0);
        break;
    case EV_REWARD:
        if (s_onIncentivizedAdReward) s_onIncentivizedAdReward(ev->adType, PROVIDER_GLADS, 1, "reward", ev->location, uuid, 0, 0);
        break;
    case EV_FINISHED:
        if (s_onAdFinished) s_onAdFinished(ev->adType, PROVIDER_GLADS, ev->location, uuid, 0, 0);
        break;
    case EV_CHECK:
        if (s_onAdCheckAdAvailable) s_onAdCheckAdAvailable(ev->adType, STATUS_AVAILABLE, ev->location);
        break;
    }
}

/* ---- Bridge ---- */

int ATLAS_CreateFromJson(const char *creationSettings)
{
    if (IsCreated())
        return BRIDGE_ALREADY_CREATED;
    s_status = STATUS_CREATED;
    Log("[Atlas stand-in] bridge created with %s", creationSettings);
    return SUCCESS;
}

void ATLAS_Update(unsigned int dt)
{
    AdEvent events[MAX_EVENTS];
    int count = s_eventCount, i;
    (void)dt;
    if (s_initPending)
    {
        s_initPending = 0;
        s_status = 0;
        Log("[Atlas stand-in] all libraries initialized");
        s_initCallback("all libraries initialized");
        if (s_initializedCallback) s_initializedCallback();
    }
    /* Events queued by the callbacks below wait for the next update. */
    for (i = 0; i < count; i++)
        events[i] = s_events[i];
    s_eventCount = 0;
    for (i = 0; i < count; i++)
        Dispatch(&events[i]);
}

int ATLAS_Pause(void) { return IsCreated() ? SUCCESS : BRIDGE_NOT_CREATED; }
int ATLAS_Resume(void) { return IsCreated() ? SUCCESS : BRIDGE_NOT_CREATED; }

int ATLAS_Destroy(void)
{
    if (!IsCreated())
        return BRIDGE_NOT_CREATED;
    Log("[Atlas stand-in] bridge destroyed");
    s_status = STATUS_INITIAL;
    s_initPending = 0;
    s_eventCount = 0;
    return SUCCESS;
}

int ATLAS_InitializeBridge(cb_string callback)
{
    if (!IsCreated())
        return BRIDGE_NOT_CREATED;
    if (callback == NULL)
        return CALLBACK_IS_NULL;
    s_initCallback = callback;
    s_initPending = 1;
    return SUCCESS;
}

int ATLAS_GetStatus(void) { return s_status; }
void ATLAS_EnableCustomLogs(cb_string callback) { s_logCallback = callback; }
void ATLAS_DisableCustomLogs(void) { s_logCallback = NULL; }
int ATLAS_EnableFileLogger(void) { return SUCCESS; }
int ATLAS_RegisterReadStreamingAssetCallback(void *callback) { (void)callback; return IsCreated() ? SUCCESS : BRIDGE_NOT_CREATED; }

int ATLAS_SetGameLanguage(const char *isoCode)
{
    Log("[Atlas stand-in] game language %s", isoCode);
    return SUCCESS;
}

int ATLAS_SetApplicationDataPath(const char *path)
{
    Log("[Atlas stand-in] data path %s", path);
    return SUCCESS;
}

int ATLAS_FreeUnmanagedMemory(void **data)
{
    free(*data);
    *data = NULL;
    return SUCCESS;
}

void ATLAS_ShowCannotGoBack(void) { Log("[Atlas stand-in] cannot go back"); }
int ATLAS_IsUserMusicIsPlaying(void) { return 0; }
int ATLAS_RequestStoragePermission(void) { return 1; }
int ATLAS_IsStoragePermissionEnabled(void) { return 1; }
int ATLAS_RequestMicrophonePermission(void) { return 1; }
int ATLAS_IsMicrophonePermissionEnabled(void) { return 1; }
int ATLAS_CanUseSystemRateGameFunction(void) { return 0; }
void ATLAS_RegisterUserMusicStatusChanged(void *callback) { (void)callback; }

void ATLAS_NativeShare(const char *body, const char *subject, const char *url, const char *filePath, const char *mimeType, int chooser, const char *chooserText)
{
    (void)filePath; (void)mimeType; (void)chooser; (void)chooserText;
    Log("[Atlas stand-in] share \"%s\" \"%s\" %s", subject, body, url);
}

int ATLAS_GetIxtarexShopDownloadLinkBufferSize(int isBeta) { (void)isBeta; return 0; }

void ATLAS_GetIxtarexShopDownloadLink(char *link, int bufferSize, int isBeta)
{
    (void)isBeta;
    if (bufferSize > 0) link[0] = '\0';
}

int ATLAS_PauseAds(void) { return SUCCESS; }
int ATLAS_ResumeAds(void) { return SUCCESS; }

/* Not in Bridge.cs: lets the managed stand-ins (atlas.Gaia, atlas.IGP) hear that the bridge is initialized. */
void ATLAS_StandIn_RegisterInitializedCallback(cb_void callback) { s_initializedCallback = callback; }

/* ---- AdsManager ---- */

static int Show(int adType, const char *location)
{
    if (s_status != 0)
        return ADS_LIB_NOT_INITIALIZED;
    Log("[Atlas stand-in] show ad type %d at %s", adType, location);
    Queue(EV_VIEW, adType, location);
    if (adType == INCENTIVISED)
        Queue(EV_REWARD, adType, location);
    if (adType == INCENTIVISED || adType == INTERSTITIAL)
    {
        Queue(EV_FINISHED, adType, location);
    }
    else
    {
        s_shown[adType] = 1;
        snprintf(s_shownLocation[adType], LOCATION_SIZE, "%s", location ? location : "");
    }
    return ADS_SUCCESS;
}

int ATLAS_AdsManager_ShowBanner(const char *location, int posX, int posY, int anchor)
{
    (void)posX; (void)posY; (void)anchor;
    return Show(BANNER, location);
}

int ATLAS_AdsManager_ChangeBannerPosition(int posX, int posY, int anchor) { (void)posX; (void)posY; (void)anchor; return ADS_SUCCESS; }

int ATLAS_AdsManager_ShowNativeAds(const char *location, unsigned int posX, unsigned int posY, unsigned int sizeX, unsigned int sizeY, int renderWidth, int renderHeight, const char *layoutName)
{
    (void)posX; (void)posY; (void)sizeX; (void)sizeY; (void)renderWidth; (void)renderHeight; (void)layoutName;
    return Show(NATIVE, location);
}

int ATLAS_AdsManager_ChangeNativePosition(unsigned int posX, unsigned int posY, unsigned int sizeX, unsigned int sizeY, int renderWidth, int renderHeight)
{
    (void)posX; (void)posY; (void)sizeX; (void)sizeY; (void)renderWidth; (void)renderHeight;
    return ADS_SUCCESS;
}

int ATLAS_AdsManager_ShowInterstitial(const char *location) { return Show(INTERSTITIAL, location); }
int ATLAS_AdsManager_ShowIncentivized(const char *location, int waitForDelivery) { (void)waitForDelivery; return Show(INCENTIVISED, location); }

/* Not in AdsManager.cs: the player taps the shown banner (the Player's tap on its strip). Returns 0 when none is shown. */
int ATLAS_StandIn_TapBanner(void)
{
    if (!s_shown[BANNER])
        return 0;
    Log("[Atlas stand-in] banner tapped at %s", s_shownLocation[BANNER]);
    Queue(EV_REWARD, BANNER, s_shownLocation[BANNER]);
    return 1;
}

int ATLAS_AdsManager_HideAd(int adType)
{
    if (adType >= 0 && adType < AD_TYPES && s_shown[adType])
    {
        s_shown[adType] = 0;
        Queue(EV_FINISHED, adType, s_shownLocation[adType]);
    }
    return ADS_SUCCESS;
}

int ATLAS_AdsManager_CheckAdAvailable(int adType, const char *location)
{
    if (s_status != 0)
        return ADS_LIB_NOT_INITIALIZED;
    Queue(EV_CHECK, adType, location);
    return ADS_SUCCESS;
}

int ATLAS_AdsManager_GetBannerSize(int *sizeX, int *sizeY)
{
    *sizeX = 320;
    *sizeY = 50;
    return SUCCESS;
}

int ATLAS_GetAdRewardFromProfile(const char *rewardName) { (void)rewardName; return 0; }

void ATLAS_AdsManager_Register_OnAdView(cb_int_int_string_string_int_int callback) { s_onAdView = callback; }
void ATLAS_AdsManager_Register_OnAdFinished(cb_int_int_string_string_int_int callback) { s_onAdFinished = callback; }
void ATLAS_AdsManager_Register_OnAdCheckAdAvailable(cb_int_int_string callback) { s_onAdCheckAdAvailable = callback; }
void ATLAS_AdsManager_Register_OnIncentivizedAdReward(cb_reward callback) { s_onIncentivizedAdReward = callback; }

/* Events the stand-in never raises: the registrations are accepted and not kept. */
void ATLAS_AdsManager_Register_OnAdLoaded(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnAdError(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnAdClicked(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnAdRequest(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnAdChangeProvider(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnAdInGameRedirectTo(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnAdHasResumedUserMusic(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnMRAIDBannerWillExpand(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnAdWillPauseUserMusic(void *callback) { (void)callback; }
void ATLAS_AdsManager_Register_OnMRAIDBannerWasClosed(void *callback) { (void)callback; }
