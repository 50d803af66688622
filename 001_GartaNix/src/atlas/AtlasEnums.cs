/*
 * Declares shared integer constants for the atlas code as enums for social network, CRM action
 * type and response values, plus plain integer error codes in a nested namespace.
 */
namespace atlas
{
    public enum SNS
    {
        /// <summary>
        /// Undefined is member 0, so a default SNS value reads as Undefined.
        /// </summary>
        Undefined,
        Facebook,
        GameCenter,
        GameAPI,
    };

    public enum CRMActionType
    {
        /// <summary>
        /// Numbering starts at 5 and rises by one per member, so CRM_ACTION_POPUP is 6 and
        /// CRM_ACTION_COUNT is 28, which is not the number of members.
        /// </summary>
        LOG = 5,
        CRM_ACTION_POPUP,
        CRM_ACTION_GIFT,
        CRM_ACTION_GIFT_SECURED,
        CRM_ACTION_GIVE_BUNDLE,
        CRM_ACTION_GIVE_BUNDLE_SECURED,
        CRM_ACTION_LAUNCH_URL,
        CRM_ACTION_LAUNCH_STORE_ITEM,
        CRM_ACTION_LOG,
        CRM_ACTION_LOG_NAME,
        CRM_ACTION_LOG_STATS,
        CRM_ACTION_NOTIFICATION_ICON,
        CRM_ACTION_NATIVE_POPUP,
        CRM_ACTION_LOCAL_NOTIFICATION,
        CRM_LISTNER_INITIALIZE_CRM,
        CRM_ACTION_GLADS_BANNER,
        CRM_ACTION_GLADS_INTERSTITIAL,
        CRM_ACTION_GLADS_INCENTIVIZED_VIDEO,
        CRM_ACTION_NATIVE_AD,
        CRM_LISTNER_DISPLAY_ADS_FAILED,
        CRM_LISTNER_DISPLAY_BANNER_FAILED,
        CRM_LISTNER_BANNER_STATE_CHANGE,
        CRM_LISTNER_FULLSCREEN_STATE_CHANGE,
        CRM_ACTION_COUNT,
    };

    public enum ResponseValue
    {
        /// <summary>
        /// The members after SUCCESS take the values 1 to 5 in order.
        /// </summary>
        SUCCESS = 0,
        BRIDGE_NOT_CREATED,
        BRIDGE_ALREADY_CREATED,
        CALLBACK_IS_NULL,
        CALLBACK_SAVED,
        BAD_PARAMETER
    };
}

namespace atlas.AnubisLib
{
    public static class ErrorCodes
    {
        /// <summary>
        /// Success is zero and each failure code is negative.
        /// </summary>
        public const int OPERATION_SUCCESSFULL = 0;

        public const int FAILED_TO_INIT_SERVICE = -1;

        public const int ACCOUNT_DOES_NOT_EXIST = -2;

    }
}
