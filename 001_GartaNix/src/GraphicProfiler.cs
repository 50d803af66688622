/*
 * Picks a device quality level at startup and derives screen scaling, per-option levels and a
 * frame-rate target from it. Init must run before the getters. It sets the level from the graphics
 * tier and lets a per-device override replace it. It then shrinks the render scale toward a DPI
 * cap, sets every game option to 0 for LOW or 1 otherwise, and calls UpdateFPS. All state is in
 * static fields, so calling Init again recomputes everything.
 */
using UnityEngine;
using UnityEngine.Rendering;

/**
* Used to customize graphic settings as our convenience
* First, call GraphicProfiler.Init
*/
public static class GraphicProfiler
{
    public enum QualityLevel
    {
        LOW,
        HIGH,
        VERY_HIGH
    }

    public enum GameOption
    {
        FPS_LEVEL = 0,
        GAME_EFFECT_LEVEL,
        BACKGROUND_LEVEL,
        MODEL_LEVEL,
        DECORATION_LEVEL,
        FONT_LEVEL,
        MUSIC_LEVEL,
        COUNT
    }
    
    /// <summary>
    /// PlayerPrefs key that caches the override lookup. When absent it reads as -1, meaning not yet
    /// looked up. -2 means the device list had no match, and any other value is a cast
    /// QualityLevel.
    /// </summary>
    private static readonly string OVERRIDE_PROFILE_CACHE = "OverrideGraphicProfile";
    private static QualityLevel qualityLevel;

    /// <summary>
    /// Indexed by GameOption, with COUNT sizing the array, so a new option must be declared before
    /// COUNT.
    /// </summary>
    private static int[] gameOptions = new int[(int) GameOption.COUNT];

    public static QualityLevel GetQualityLevel()
    {
        return qualityLevel;
    }

    private static void SetGameOption(GameOption option, int value)
    {
        gameOptions[(int) option] = value;
    }

    public static int GetGameOption(GameOption option)
    {
        return gameOptions[(int) option];
    }

    public static void Init()
    {
        GraphicsTier deviceGraphicsTier = Graphics.activeTier;
        // Only Tier1 maps to LOW. VERY_HIGH is never chosen here and can only come from a cached
        // override value.
        if (deviceGraphicsTier == GraphicsTier.Tier1)
        {
            qualityLevel = QualityLevel.LOW;
        }
        else
        {
            qualityLevel = QualityLevel.HIGH;

        }

        // read override file
        QualityLevel tempQualityLevel = QualityLevel.LOW;
        if (LookupOverride(ref tempQualityLevel))
        {
            qualityLevel = tempQualityLevel;
        }

        /*  RESIZE GAME SCREEN */
        float deviceDPI = Singleton<DisplayDevice>.Instance.GetDPI();

        // Diagonal size in inches. For example, 1080x2340 at 400 dpi gives 2.7 by 5.85 inches, a
        // diagonal of about 6.44, so the device is not a large phone.
        float screenWidthInches = Screen.width * 1.0f / Screen.dpi;
        float screenHeightInches = Screen.height * 1.0f / Screen.dpi;

        float screenSize = Mathf.Sqrt(
            screenWidthInches * screenWidthInches +
            screenHeightInches * screenHeightInches
        );

        bool isLargePhone = screenSize > 6.5f;

        float maxPixel;
        // The effective caps are 132 DPI (large phone) or 196 for LOW, and 290 or 326 for other
        // levels. The inner assignment replaces the outer one.
        if (qualityLevel == QualityLevel.LOW)
        {
            maxPixel = isLargePhone ? 290f : 326f;

            if (qualityLevel == QualityLevel.LOW)
            {
                maxPixel = isLargePhone ? 132f : 196f;
            }
        }
        else
        {
            maxPixel = isLargePhone ? 290f : 326f;
        }

        // Example: a cap of 326 on a 480 DPI display gives 0.68, so the screen is scaled down. At
        // or below the cap the scale is 1 or more and nothing changes.
        float scale = maxPixel / deviceDPI;
        // no scale up
        if (scale < 1.0f)
        {
            Singleton<DisplayDevice>.Instance.SetScreenScale(scale);
        }

        /////////// set Option Level ////////////////
        if (qualityLevel == QualityLevel.LOW)
        {
            SetGameOption(GameOption.FPS_LEVEL, 0);
            SetGameOption(GameOption.GAME_EFFECT_LEVEL, 0);
            SetGameOption(GameOption.BACKGROUND_LEVEL, 0);
            SetGameOption(GameOption.MODEL_LEVEL, 0);
            SetGameOption(GameOption.DECORATION_LEVEL, 0);
            SetGameOption(GameOption.FONT_LEVEL, 0);
            SetGameOption(GameOption.MUSIC_LEVEL, 0);
        }
        else
        {
            SetGameOption(GameOption.FPS_LEVEL, 1);
            SetGameOption(GameOption.GAME_EFFECT_LEVEL, 1);
            SetGameOption(GameOption.BACKGROUND_LEVEL, 1);
            SetGameOption(GameOption.MODEL_LEVEL, 1);
            SetGameOption(GameOption.DECORATION_LEVEL, 1);
            SetGameOption(GameOption.FONT_LEVEL, 1);
            SetGameOption(GameOption.MUSIC_LEVEL, 1);
        }

        UpdateFPS();

        GartaNix.Utility.Log("GraphicProfiler " + deviceGraphicsTier.ToString());
    }
    
    public static void UpdateFPS()
    {
        int fpsOptionLevel = GetGameOption(GraphicProfiler.GameOption.FPS_LEVEL);

        // Unity ignores targetFrameRate while vSyncCount is nonzero, so vSync is switched off
        // first.
        QualitySettings.vSyncCount = 0;

        // The frame rate comes only from the hardware check: 60 or 30.
        if (IsAndroidHighend())
        {
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 30;
        }
    }

    private static bool LookupOverride(ref QualityLevel output)
    {
        int profileId = PlayerPrefs.GetInt(OVERRIDE_PROFILE_CACHE, -1);
        if (profileId == -2)
        {
            return false;
        }
        else if (profileId != -1)
        {
            output = (QualityLevel)profileId;
            return true;
        }
        else
        {
            // Each line of the resource is "model;profile" and is trimmed first. The model must
            // exactly equal the lower-cased device model. Profile "1" means HIGH, and anything
            // else means LOW.
            string deviceModel = SystemInfo.deviceModel.ToLower();
            TextAsset asset = Resources.Load("GraphicProfiler/customDevice") as TextAsset;
            if (asset == null)
            {
                // A missing list is not cached, so the next Init looks again.
                return false;
            }

            string text = asset.text;
            string[] lines = text.Split('\n');
            for (int i = 0, count = lines.Length; i < count; i++)
            {
                string[] entry = lines[i].Trim().Split(';');
                if (entry.Length == 2)
                {
                    string deviceId = entry[0];
                    string profile = entry[1];
                    if (deviceModel.Equals(deviceId))
                    {
                        if (profile.Equals("1"))
                        {
                            output = QualityLevel.HIGH;
                        }
                        else
                        {
                            output = QualityLevel.LOW;
                        }

                        // Caching the match lets later launches skip loading and parsing the list.
                        PlayerPrefs.SetInt(OVERRIDE_PROFILE_CACHE, (int)output);

                        // unload asset memory
                        Resources.UnloadAsset(asset);
                        return true;
                    }
                }
            }

            // Records that no entry matched, so later launches return false at once.
            PlayerPrefs.SetInt(OVERRIDE_PROFILE_CACHE, -2);

            // unload asset memory
            Resources.UnloadAsset(asset);
            return false;
        }
    }
    
    public static bool IsAndroidHighend()
    {
        // systemMemorySize is in megabytes, so this needs at least 8 cores and about 3 GB of
        // memory.
        bool isNormal = SystemInfo.processorCount >= 8 &&
            SystemInfo.systemMemorySize >= 3000f;

        return isNormal;
    }

}
