/*
 * Three float tuning values stored as a Unity ScriptableObject asset.
 */
using UnityEngine;

public class GeneralConfig : ScriptableObject
{
    public float RevivePopupTime;
    public float IapReviveCostRate;
    public float SlowdownTimeScale;
}
