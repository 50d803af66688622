/*
 * Defines zero-based enums for like-button style and auxiliary position; each ends with a COUNT
 * member whose value, 3, equals the number of members before it.
 */
namespace atlas.SocialLib
{
    public enum FBLikeButtonStyle
    {
        FB_LIKE_BUTTON_STYLE_STANDARD = 0,
        FB_LIKE_BUTTON_STYLE_BOXCOUNT,
        FB_LIKE_BUTTON_STYLE_BUTTON,
        FB_LIKE_BUTTON_STYLE_COUNT
    }

    public enum FBLikeButtonAuxPosition
    {
        FB_LIKE_BUTTON_AUX_POSITION_INLINE = 0,
        FB_LIKE_BUTTON_AUX_POSITION_TOP,
        FB_LIKE_BUTTON_AUX_POSITION_BOTTOM,
        FB_LIKE_BUTTON_AUX_POSITION_COUNT
    }
}
