// Stand-in for the publisher SDK's in-game browser (atlas.InGameBrowser): nothing is shown, each
// page it would open is logged.
using UnityEngine;

namespace atlas
{
    public class InGameBrowser
    {
        static void Open(string page)
        {
            Debug.Log("[Browser stand-in] open " + page);
        }

        public static void ShowPrivacyPolicy()
        {
            Open("privacy policy");
        }

        public static void ShowEULA()
        {
            Open("EULA");
        }

        public static void ShowTermsOfUse()
        {
            Open("terms of use");
        }

        public static void ShowCustomerCare()
        {
            Open("customer care");
        }

        public static void IGBOpenURL(string url, bool isExternal)
        {
            Open(url);
        }

        public static void ShowGameReview(bool useExternalBrowser)
        {
            Open("game review");
        }

        public static void ATLAS_ShowGameUpdateVersion(bool useExternalBrowser)
        {
            Open("game update");
        }

        public static void ATLAS_ShowFacebookPage(bool useExternalBrowser)
        {
            Open("facebook page");
        }
    }
}
