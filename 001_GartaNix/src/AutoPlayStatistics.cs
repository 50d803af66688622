using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Auto-play timing totals, plus one WaveInfo entry per tracked wave.
/// </summary>
public class AutoPlayStatistics
{

    public float timeTotal;     /* Total real time player used to Idle */
    public float timeActive;    /* How much within total time player played*/
    public float timeIdle;      /* How much within total time user Idled */

    /* Track progress */
    public List<WaveInfo> waveInfo;
    public long currentWave;
    public long currentPrestige;

    [Serializable]
    public class WaveInfo
    {

        public long waveNumber;
        public long prestigeNumber;
        /// <summary>
        /// Time taken to reach this wave, in the same time units as timeTotal.
        /// </summary>
        public float timeToReach;
        public long towerLevel;

    }
}
