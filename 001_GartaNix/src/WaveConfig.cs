using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemies of a regular wave, per tier 1 to 4: a tier appears from its unlock wave with its base
/// count, then gains CountGrowth enemies per wave up to its maximum.
/// </summary>
public class WaveConfig : ScriptableObject
{
    private const string ENEMY_CONFIG_PATH = "Configs/EnemyConfig";

    public int[] UnlockWaves;
    public int[] BaseCounts;
    public float[] CountGrowths;
    public int[] MaxCounts;

    public float SpawnWidthRatio;
    public float SpawnHeight;

    private EnemyConfig enemyConfig;

    public List<int> GetAvailableEnemies(long wave)
    {
        var counts = new List<int>(UnlockWaves.Length);
        for (int i = 0; i < UnlockWaves.Length; i++)
        {
            int count = 0;
            if (wave >= UnlockWaves[i])
            {
                count = Mathf.Min(BaseCounts[i] + (int)((wave - UnlockWaves[i]) * CountGrowths[i]), MaxCounts[i]);
            }
            counts.Add(count);
        }
        return counts;
    }

    /// <summary>
    /// Hits of a tower at the wave's level needed to clear the wave, as SpawnManager adds them up.
    /// </summary>
    public long GetWaveTotalHit(long wave)
    {
        if (enemyConfig == null)
        {
            enemyConfig = Resources.Load<EnemyConfig>(ENEMY_CONFIG_PATH);
        }

        var counts = GetAvailableEnemies(wave);
        long totalHit = 0;
        for (int i = 0; i < counts.Count; i++)
        {
            totalHit += counts[i] * enemyConfig.GetFullHit(i + 1);
        }
        return totalHit;
    }
}
