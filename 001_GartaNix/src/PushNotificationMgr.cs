/*
 * Schedules local push notifications while the app is in the background and cancels them when it
 * comes back. On pause or quit, it walks the configured items, turns each item's type into a delay
 * in seconds, shifts that delay out of the late-night window, and passes it to LoopWrapper with
 * the localized title and body. On resume and in Awake, it cancels every pending local
 * notification. Items whose type has no delay rule are logged and skipped.
 */
using UnityEngine;
using System;
using GartaNix;

/// <summary>
/// This class is in charge of sending PN
/// </summary>
public class PushNotificationMgr : MonoBehaviour
{
    public static PushNotificationMgr Instance;

    /// <summary>
    /// Asset listing the notifications to schedule; if it is unassigned, scheduling is skipped with
    /// a log message.
    /// </summary>
    [SerializeField]
    LocalPushNotificationData localPushNotificationData;

    /// <summary>
    /// Supplies MaxIdleTime, the delay used for the idle-earning-cap notification.
    /// </summary>
    [SerializeField]
    private RewardConfig rewardConfig;

    /// <summary>
    /// The silent window runs from 23:30 to 08:00 local time, and PostponeIfMidnight moves
    /// notifications that would land inside it.
    /// </summary>
    private const int START_SILENT_HOUR = 23;
    private const int START_SILENT_MINUTE = 30;
    private const int END_SILENT_HOUR = 8;

    #region UNITY_CALLBACK
    private void OnApplicationPause(bool isPause)
    {
        Utility.Log("[PushNotificationMgr] OnApplicationPause() isPause:" + isPause);
        if (isPause)
        {
            RegisterLocalPushNotifications();
        }
        else
        {
            UnregisterLocalPushNotifications();
        }
    }

    void Awake()
    {
        Instance = this;

        // Clears anything still scheduled from the last session, so nothing fires while the game
        // is open.
        UnregisterLocalPushNotifications();
    }

    private void OnApplicationQuit()
    {
        RegisterLocalPushNotifications();
    }
    #endregion

    #region UNITY_PN
    private void RegisterLocalPushNotifications()
    {
        if (localPushNotificationData == null)
        {
            Utility.Log("[PushNotificationMgr] RegisterLocalPushNotifications() localPushNotificationData == null");
            return;
        }

        // Clears earlier schedules first, so a pause followed by a quit does not schedule each
        // item twice.
        UnregisterLocalPushNotifications();

        int numLocalPushNotifications = localPushNotificationData.items.Length;
        Utility.Log("[PushNotificationMgr] RegisterLocalPushNotifications() numLocalPushNotifications:" + numLocalPushNotifications);

        for (int i = 0; i < numLocalPushNotifications; i++)
        {
            LocalPushNotificationItem item = localPushNotificationData.items[i];

            DateTime now = DateTime.Now;
            string title = Localization.Instance.GetString(item.TitleTextID);
            string body = Localization.Instance.GetString(item.BodyTextID);

            // -1 marks an item type with no delay rule, and the check below skips it.
            double timeDelay = -1; // in seconds

            switch (item.Type)
            {
                case LocalPushNotificationType.INACTIVE_1DAY:
                    // 1, 3 and 7 days expressed in seconds, where one day is 24 × 3600 = 86400.
                    timeDelay = 86400;
                    break;
                case LocalPushNotificationType.INACTIVE_3DAY:
                    timeDelay = 259200;
                    break;
                case LocalPushNotificationType.INACTIVE_7DAY:
                    timeDelay = 604800;
                    break;
                case LocalPushNotificationType.IDLE_EARNING_CAP:
                    timeDelay = rewardConfig.MaxIdleTime;
                    break;
            }

            if (timeDelay < 0)
            {
                Utility.Log("[PushNotificationMgr] RegisterLocalPushNotifications() Missing Implement logic for PN: " + item.Type);
                continue;
            }

            timeDelay = PostponeIfMidnight(timeDelay);
            Utility.Log("[PushNotificationMgr] RegisterLocalPushNotifications() timeDelay:" + timeDelay + " body:" + body);
            // The double delay is cast to uint, dropping any fraction of a second.
            Singleton<LoopWrapper>.Instance.SendLocalPN(title, body, LoopWrapper.PushNotificationType.E_Type.LAUNCH, (uint)timeDelay);
        }
    }

    private void UnregisterLocalPushNotifications()
    {
        Utility.Log("[PushNotificationMgr] UnregisterLocalPushNotifications()");

        Singleton<LoopWrapper>.Instance.CancelAllLocalNotifications();
    }

    /// <summary>
    /// Returns the delay unchanged unless now + delay falls in the silent window; in that case it
    /// returns the seconds until 08:00. Example: at 02:00, a 1-day delay lands at 02:00 the next
    /// day, before 08:00, so it moves to 08:00 that day, giving 30 hours or 108000 seconds.
    /// </summary>
    private double PostponeIfMidnight(double timeDelay)
    {
        DateTime now = DateTime.Now;
        // The delay is truncated to whole seconds and must fit in an int.
        var newNow = new TimeSpan(0, 0, (int)timeDelay);
        var potentialEvent = now + newNow;

        if (potentialEvent.Hour >= START_SILENT_HOUR && potentialEvent.Minute >= START_SILENT_MINUTE)
        {
            // Late evening: move to 08:00 on the following day, so a 1-day delay from 23:45 grows
            // by 8 h 15 min.
            potentialEvent = new DateTime(potentialEvent.Year, potentialEvent.Month, potentialEvent.Day, 8, 0, 0).AddDays(1);
            return (potentialEvent - now).TotalSeconds;
        }

        if (potentialEvent.Hour < END_SILENT_HOUR)
        {
            // Early morning: keep the same day and move to 08:00.
            potentialEvent = new DateTime(potentialEvent.Year, potentialEvent.Month, potentialEvent.Day, 8, 0, 0);
            return (potentialEvent - now).TotalSeconds;
        }

        return timeDelay;
    }
    #endregion

    #region DEBUG_FUNCTION
    int currentCheatPN = 0;
    /// <summary>
    /// Sends the configured items one at a time with a 2-second delay, wrapping back to the first
    /// item after the last.
    /// </summary>
    public void SendCheatPN()
    {
        if (currentCheatPN >= localPushNotificationData.items.Length)
        {
            currentCheatPN = 0;
        }

        string title = Localization.Instance.GetString(localPushNotificationData.items[currentCheatPN].TitleTextID);
        string body = Localization.Instance.GetString(localPushNotificationData.items[currentCheatPN].BodyTextID);

        uint timeDelayInSeconds = 2;
        Singleton<LoopWrapper>.Instance.SendLocalPN(title, body, LoopWrapper.PushNotificationType.E_Type.LAUNCH, timeDelayInSeconds);

        currentCheatPN++;
    }
    #endregion
}
