// Stand-in for the publisher SDK's device and push-notification utilities (atlas.OnlineLibsUtils).
// Local notifications are kept in LocalNotifications (a test can read them) and logged; the device
// answers with this machine's culture.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace atlas
{
    public class OnlineLibsUtils
    {
        public class LocalNotification
        {
            public string subject;
            public string body;
            public string type;
            public uint delay;
        }

        public static readonly List<LocalNotification> LocalNotifications = new List<LocalNotification>();

        public class DeviceInfo
        {
            public static string GetCountryCode()
            {
                return RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }

            public static int ATLAS_GetDeviceLanguageBufferSize()
            {
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Length + 1;
            }

            public static void ATLAS_GetDeviceLanguage(StringBuilder language, int bufferSize)
            {
                language.Clear().Append(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            }
        }

        public static void RegisterForPushNotifications()
        {
            Debug.Log("[Push stand-in] registered for online notifications");
        }

        public static void ATLAS_AskForNotificationPermission()
        {
            Debug.Log("[Push stand-in] notification permission granted");
        }

        public static void SendLocalNotification(string subject, string body, string type, uint delay, string soundPath)
        {
            LocalNotifications.Add(new LocalNotification { subject = subject, body = body, type = type, delay = delay });
            Debug.Log("[Push stand-in] scheduled in " + delay + " s (" + type + "): " + subject + " - " + body);
        }

        public static void ATLAS_CancelAllLocalNotifications()
        {
            LocalNotifications.Clear();
            Debug.Log("[Push stand-in] all local notifications cancelled");
        }
    }
}
