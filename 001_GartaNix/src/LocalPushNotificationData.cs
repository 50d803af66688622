using System;
using UnityEngine;

/// <summary>
/// The local notifications PushNotificationMgr schedules, one item per kind.
/// </summary>
public class LocalPushNotificationData : ScriptableObject
{
    public LocalPushNotificationItem[] items;
}

/// <summary>
/// Title and body are localization keys.
/// </summary>
[Serializable]
public class LocalPushNotificationItem
{
    public LocalPushNotificationType Type;
    public string TitleTextID;
    public string BodyTextID;
}
