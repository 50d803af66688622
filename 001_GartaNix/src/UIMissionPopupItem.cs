/*
 * Holds the four text fields that one mission popup row displays. It has no behaviour of its own.
 */
using TMPro;
using UnityEngine;

public class UIMissionPopupItem : MonoBehaviour
{
    public TMP_Text MissionName;
    public TMP_Text Progress;
    public TMP_Text Target;
    public TMP_Text IsCompleted;
}
