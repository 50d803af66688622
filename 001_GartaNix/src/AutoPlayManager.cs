/*
 * Enable starts a new statistics record, seeded with the current wave and prestige level, and
 * begins an active phase; until then Update returns at once. Each frame, Update adds the frame
 * time to the totals and lets RecordWave log any change. It switches between active and idle when
 * phaseTimer runs out, and in the active phase it calls Play every actionInterval seconds.
 * CheckPrestige runs in both phases, so a prestige can come during idle.
 */
using System.Collections.Generic;
using GartaNix;
using UnityEngine;

/// <summary>
/// Debug auto play. Once enabled it alternates an active spell, tapping and spending coins on the
/// cheapest tower buy or upgrade, with an idle spell doing nothing; it prestiges a few seconds
/// after the required wave is reached and records in AutoPlayStatistics when each wave was reached.
/// </summary>
public class AutoPlayManager : MonoBehaviour
{
    public static AutoPlayManager Instance;

    [SerializeField] private TowerConfig towerConfig;
    /// <summary>
    /// All durations are seconds of scaled game time, because every timer counts down by
    /// Time.deltaTime.
    /// </summary>
    [SerializeField] private float activeDuration = 60f;
    [SerializeField] private float idleDuration = 30f;
    [SerializeField] private float prestigeDelay = 10f;
    [SerializeField] private float actionInterval = 0.5f;

    private bool isEnabled;
    private bool isIdle;
    private float phaseTimer;
    /// <summary>
    /// Enable does not reset this timer; from its starting zero, the first active frame plays at
    /// once.
    /// </summary>
    private float actionTimer;
    private float prestigeTimer;
    private AutoPlayStatistics statistics;

    void Awake()
    {
        Instance = this;
    }

    public void Enable()
    {
        Utility.Log("[AutoPlayManager] Enable()");
        isEnabled = true;
        isIdle = false;
        phaseTimer = activeDuration;
        prestigeTimer = prestigeDelay;

        // Each Enable starts a new record, so the wave history of an earlier run is dropped.
        statistics = new AutoPlayStatistics();
        statistics.waveInfo = new List<AutoPlayStatistics.WaveInfo>();
        // Seeded so that the wave already reached is not logged as a new one.
        statistics.currentWave = SpawnManager.Instance.CurrentWave;
        statistics.currentPrestige = PrestigeManager.Instance.CurrentPrestigeLevel;

        UIEvent.UI_SHOW_AUTOPLAY_INDICATOR.Raise(true);
    }

    void Update()
    {
        // statistics is null before the first Enable, so nothing below may run.
        if (!isEnabled)
        {
            return;
        }

        float dt = Time.deltaTime;
        statistics.timeTotal += dt;
        if (isIdle)
        {
            statistics.timeIdle += dt;
        }
        else
        {
            statistics.timeActive += dt;
        }

        RecordWave();

        phaseTimer -= dt;
        // The timer is set, not added to, so any overshoot is dropped: with 60 and 30, the phases
        // run about 60 s active, then 30 s idle, and repeat.
        if (phaseTimer <= 0)
        {
            isIdle = !isIdle;
            phaseTimer = isIdle ? idleDuration : activeDuration;
        }

        if (isIdle)
        {
            UIEvent.UI_SHOW_AUTOPLAY_IDLE_COUNTDOWN.Raise(phaseTimer);
        }
        else
        {
            actionTimer -= dt;
            if (actionTimer <= 0)
            {
                // Overshoot is dropped and Play runs at most once a frame; at 0.5 that is about
                // two actions a second.
                actionTimer = actionInterval;
                Play();
            }
        }

        CheckPrestige(dt);
    }

    private void RecordWave()
    {
        long wave = SpawnManager.Instance.CurrentWave;
        long prestige = PrestigeManager.Instance.CurrentPrestigeLevel;
        // A change in either value makes an entry, so an earlier wave number reached again under a
        // new prestige level is still logged.
        if (wave == statistics.currentWave && prestige == statistics.currentPrestige)
        {
            return;
        }

        AutoPlayStatistics.WaveInfo info = new AutoPlayStatistics.WaveInfo();
        info.waveNumber = wave;
        info.prestigeNumber = prestige;
        info.timeToReach = statistics.timeTotal;
        info.towerLevel = TowerManager.Instance.CurrentTotalLevel;
        statistics.waveInfo.Add(info);
        statistics.currentWave = wave;
        statistics.currentPrestige = prestige;

        Utility.Log("[AutoPlayManager] wave:" + wave + " prestige:" + prestige + " time:" + info.timeToReach
            + " towerLevel:" + info.towerLevel + " active:" + statistics.timeActive + " idle:" + statistics.timeIdle);
    }

    /// <summary>
    /// One tap at the screen centre, then the cheapest affordable purchase: the first buy of a free
    /// slot or a damage or speed level.
    /// </summary>
    private void Play()
    {
        TapManager.Instance.TouchHit(new Vector2(Screen.width / 2f, Screen.height / 2f));

        Tower cheapestTower = null;
        Tower.Characteristic cheapestCharacteristic = Tower.Characteristic.Damage;
        double cheapestCost = double.MaxValue;
        foreach (Tower tower in TowerManager.Instance.GetTowers())
        {
            // A level of zero marks an unbought tower. The first affordable one is bought and Play
            // ends, so new towers come before upgrades.
            if (tower.TotalLevel == 0)
            {
                if (towerConfig.FirstBuyCost <= GameManager.Instance.VisualCurrency)
                {
                    tower.OnFirstBuy();
                    return;
                }
                continue;
            }

            // Strict comparisons keep the first tower found on a tie, and pick damage over speed
            // at equal cost.
            if (tower.UpgradeDamageCost < cheapestCost)
            {
                cheapestTower = tower;
                cheapestCharacteristic = Tower.Characteristic.Damage;
                cheapestCost = tower.UpgradeDamageCost;
            }

            if (tower.UpgradeSpeedCost < cheapestCost)
            {
                cheapestTower = tower;
                cheapestCharacteristic = Tower.Characteristic.Speed;
                cheapestCost = tower.UpgradeSpeedCost;
            }
        }

        // Nothing is spent when no candidate was found or when the cheapest cost exceeds the coins
        // shown.
        if (cheapestTower == null || cheapestCost > GameManager.Instance.VisualCurrency)
        {
            return;
        }

        GameManager.Instance.RealCurrency -= cheapestCost;
        GameManager.Instance.VisualCurrency -= cheapestCost;
        if (cheapestCharacteristic == Tower.Characteristic.Damage)
        {
            cheapestTower.UpgradeDamage();
        }
        else
        {
            cheapestTower.UpgradeSpeed();
        }
    }

    private void CheckPrestige(float dt)
    {
        // Below the required wave, the countdown pauses and keeps what is left of it.
        if (SpawnManager.Instance.CurrentWave < PrestigeManager.Instance.RequiredWave)
        {
            return;
        }

        prestigeTimer -= dt;
        UIEvent.UI_SHOW_AUTOPLAY_PRESTIGE_COUNTDOWN.Raise(prestigeTimer);
        if (prestigeTimer <= 0)
        {
            // The timer is reset first, so with prestigeDelay 10 the next prestige again waits ten
            // seconds at the required wave.
            prestigeTimer = prestigeDelay;
            PrestigeManager.Instance.OnConfirmPrestige();
        }
    }
}
