using UnityEngine;

/// <summary>
/// The screen's density and render size.
/// </summary>
public class DisplayDevice
{
    // The screen's native pixel size, as first seen; later scales start from it, not from the last render size.
    private readonly int nativeWidth = Screen.width, nativeHeight = Screen.height;

    public float GetDPI()
    {
        return Screen.dpi;
    }

    /// <summary>
    /// Renders at the given fraction of the screen's native pixel size.
    /// </summary>
    public void SetScreenScale(float scale)
    {
        Screen.SetResolution((int)(nativeWidth * scale), (int)(nativeHeight * scale), true);
    }
}
