// Stand-in for the publisher SDK's offline store (atlas.offlineitems): the items of AtlasStandIn.json.
using System;
using System.Text;
using UnityEngine;

namespace atlas.offlineitems
{
    public class OfflineStore
    {
        static string StoreData
        {
            get { return AtlasStandIn.Settings["offlineStore"].ToJsonString(); }
        }

        public static int ComputeAndGetOfflineStoreDataSize()
        {
            return StoreData.Length + 1;
        }

        public static int GetOfflineStoreData(StringBuilder data, int bufferSize)
        {
            data.Clear().Append(StoreData);
            return 0;
        }
    }

    [Serializable]
    public class OfflineItemsData
    {
        public OfflineItem[] items;

        public static OfflineItemsData CreateFromJSON(string json)
        {
            return JsonUtility.FromJson<OfflineItemsData>(json);
        }
    }

    [Serializable]
    public class OfflineItem
    {
        public string name;
        public string _id;
        public int amount;
        public int replaced_amount;
        public OfflinePrice[] prices;
        public OfflineBundleItem[] bundle;
    }

    [Serializable]
    public class OfflinePrice
    {
        public string currency;
        public int price;
        public int replaced_price;
    }

    [Serializable]
    public class OfflineBundleItem
    {
        public string item;
        public int quantity;
        public int replaced_quantity;
    }
}
