/*
 * Holds tag and mask name strings as shared constants for lookups by name.
 */
using UnityEngine;

public class TagsManager : MonoBehaviour
{
    public const string ENEMY_TAG = "EnemyTag";
    public const string TOWER_SLOT_TAG = "TowerSlotTag";

    public const string ENEMY_MASK = "EnemyMask";
    public const string TOWER_SLOT_MASK = "TowerSlotMask";
}
