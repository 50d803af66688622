/// <summary>
/// Kinds of scheduled local notification.
/// </summary>
public enum LocalPushNotificationType
{
    INACTIVE_1DAY = 0,
    INACTIVE_3DAY,
    INACTIVE_7DAY,
    IDLE_EARNING_CAP,
} // public enum LocalPushNotificationType
