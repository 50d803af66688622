/*
 * Reward sources in declaration order: Idle = 0, ActionPhase = 1, Boss = 2.
 */
using UnityEngine;

public enum RewardType
{
    Idle,

    ActionPhase,

    Boss
}
