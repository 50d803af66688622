// Stand-in for the publisher SDK's older ads entry points (atlas.GLAds); the ads themselves are
// played by the native stand-in through atlas.AdsManager.
namespace atlas
{
    public class GLAds
    {
        /// <summary>
        /// The stand-in has no events of its own to register.
        /// </summary>
        public static void RegisterCallbacks()
        {
        }

        public static void GetBannerSize(ref int size_x, ref int size_y, int renderWidth, int renderHeight)
        {
            size_x = 320;
            size_y = 50;
        }

        public static void OnBackPressed()
        {
        }
    }
}
