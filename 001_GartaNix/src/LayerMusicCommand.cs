/// <summary>
/// Music layer commands: NONE = 0, then FADE_IN and FADE_OUT.
/// </summary>
public enum LayerMusicCommand
{
    NONE = 0,

    FADE_IN,
    FADE_OUT,
}
