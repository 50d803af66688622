// Stand-in for the publisher SDK's CRM (atlas.CRM). A triggered pointcut is answered with the action
// its "crm_action" param names (from Resources/GartaNix/Pointcuts), with {"ads_location": location};
// a pop-up action also plays the CRM pop-up of that location (atlas.PopUpsLib).
using System;
using UnityEngine;

namespace atlas
{
    public class CRM
    {
        public delegate int CallbackDelegate_TriggerPointcut(CRMActionType actionType, bool result, string jsondata);
        public delegate void CallbackDelegate_ConfigRefreshed();

        public static CallbackDelegate_TriggerPointcut s_triggerPointcutCallback;
        public static CallbackDelegate_ConfigRefreshed s_crmConfigRefreshedCallback;

        public static ResponseValue RegisterTriggerPointcutCallback(CallbackDelegate_TriggerPointcut callback)
        {
            s_triggerPointcutCallback = callback;
            return AtlasStandIn.Register(callback);
        }

        public static ResponseValue RegisterCrmConfigRefreshedCallback(CallbackDelegate_ConfigRefreshed callback)
        {
            s_crmConfigRefreshedCallback = callback;
            return AtlasStandIn.Register(callback);
        }

        public static void CrmTriggerPointcut(string location, string param1Name, string param1Value, string param2Name, string param2Value, string param3Name, string param3Value)
        {
            string actionName = param1Name == "crm_action" ? param1Value : param2Name == "crm_action" ? param2Value : param3Name == "crm_action" ? param3Value : null;
            CRMActionType action;
            if (!Enum.TryParse(actionName, out action))
            {
                Debug.Log("[CRM stand-in] pointcut " + location + " asks for no action");
                return;
            }

            Debug.Log("[CRM stand-in] pointcut " + location + " -> " + action);
            if (s_triggerPointcutCallback != null)
            {
                s_triggerPointcutCallback(action, true, "{\"ads_location\":\"" + location + "\"}");
            }
            if (action == CRMActionType.CRM_ACTION_POPUP)
            {
                PopUpsLib.Show(location);
            }
        }

        public static void CrmRefreshConfigs()
        {
            if (s_crmConfigRefreshedCallback != null)
            {
                s_crmConfigRefreshedCallback();
            }
        }
    }
}
