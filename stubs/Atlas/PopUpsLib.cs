// Stand-in for the publisher SDK's CRM pop-ups (atlas.PopUpsLib). A pop-up is played as the player
// answering it: shown, then redirected with the answer AtlasStandIn.json gives for its location
// ("exit:" when none), then closed.
using UnityEngine;

namespace atlas
{
    public class PopUpsLib
    {
        public class PopUpPosition
        {
            public float left;
            public float right;
            public float top;
            public float bottom;
            public float aspectRatio;
        }

        public enum PopUpShowResultCode { }
        public enum PopUpQuestionResult { }
        public enum PopUpRedirectResult { }
        public enum PopUpBannerResult { }

        public delegate void CallbackDelegate_PopUpsRedirect(string resultMessage);
        public delegate void CallbackDelegate_PopUpShown(bool isAnimated);
        public delegate void CallbackDelegate_PopUpClosed(bool isAnimated);

        static CallbackDelegate_PopUpsRedirect s_redirectCallback;
        static CallbackDelegate_PopUpShown s_shownCallback;
        static CallbackDelegate_PopUpClosed s_closedCallback;

        public static void SetDefaultLayout(PopUpPosition layout)
        {
            Debug.Log("[PopUps stand-in] layout left " + layout.left + " right " + layout.right + " top " + layout.top + " bottom " + layout.bottom);
        }

        public static void RegisterOnPopUpRedirectCallback(CallbackDelegate_PopUpsRedirect callback)
        {
            s_redirectCallback = callback;
        }

        public static void RegisterOnPopUpShownCallback(CallbackDelegate_PopUpShown callback)
        {
            s_shownCallback = callback;
        }

        public static void RegisterOnPopUpClosedCallback(CallbackDelegate_PopUpClosed callback)
        {
            s_closedCallback = callback;
        }

        internal static void Show(string location)
        {
            string answer = (string)AtlasStandIn.Settings["popups"][location] ?? "exit:";
            Debug.Log("[PopUps stand-in] pop-up " + location + " answered " + answer);
            if (s_shownCallback != null)
            {
                s_shownCallback(false);
            }
            if (s_redirectCallback != null)
            {
                s_redirectCallback(answer);
            }
            if (s_closedCallback != null)
            {
                s_closedCallback(false);
            }
        }
    }
}
