// Stand-in for the publisher SDK's billing (atlas.IAP.IAPManager). The store lists the items of
// AtlasStandIn.json; every purchase answers unpaid and a restore restores nothing. Only a test's own
// call to CompletePurchaseForTest makes a purchase succeed.
using System.Text;
using UnityEngine;

namespace atlas.IAP
{
    public class IAPManager
    {
        public delegate void CallbackDelegate_TransactionCompleted(string item, int result, string resultMessage);

        public static CallbackDelegate_TransactionCompleted s_transactionCompletedCallback;

        const int UNPAID = -1;

        static string StoreData
        {
            get { return AtlasStandIn.Settings["store"].ToJsonString(); }
        }

        public static ResponseValue RegisterTransactionCompletedCallback(CallbackDelegate_TransactionCompleted callback)
        {
            s_transactionCompletedCallback = callback;
            return AtlasStandIn.Register(callback);
        }

        public static int ComputeAndGetIAPDataSize()
        {
            return StoreData.Length + 1;
        }

        public static int GetIAPData(StringBuilder data, int bufferSize)
        {
            data.Clear().Append(StoreData);
            return data.Length;
        }

        public static void IAPBuy(string entryId)
        {
            Debug.Log("[Billing stand-in] " + entryId + ": not paid");
            Complete(string.Empty, UNPAID, "not paid (billing stand-in)");
        }

        public static void RestorePurchases()
        {
            Debug.Log("[Billing stand-in] restore: nothing to restore");
        }

        /// <summary>
        /// For tests only: completes the purchase of an entry as paid, delivering {"item":"1"}.
        /// </summary>
        internal static void CompletePurchaseForTest(string entryId)
        {
            foreach (var item in AtlasStandIn.Settings["store"]["items"].AsArray())
            {
                if ((string)item["entry_id"] == entryId)
                {
                    Complete("{\"" + (string)item["item"] + "\":\"1\"}", 0, "paid (test)");
                }
            }
        }

        static void Complete(string item, int result, string resultMessage)
        {
            if (s_transactionCompletedCallback != null)
            {
                s_transactionCompletedCallback(item, result, resultMessage);
            }
        }
    }
}
