using UnityEngine;

/// <summary>
/// The screen's density and render size.
/// </summary>
public class DisplayDevice
{
    public float GetDPI()
    {
        return Screen.dpi;
    }

    /// <summary>
    /// Renders at the given fraction of the screen's pixel size.
    /// </summary>
    public void SetScreenScale(float scale)
    {
        Screen.SetResolution((int)(Screen.width * scale), (int)(Screen.height * scale), true);
    }
}
