/*
 * Checks the combat formulas against the config assets loaded from Resources. It also builds Enemy
 * and SpawnManager directly as components and fills their private fields by reflection instead of
 * loading scenes. EngineHost.Reset runs before and after each test, while the static configs are
 * loaded once for the class and shared by all tests.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

namespace GartaNix.Tests
{
    /// <summary>
    /// Combat rules through the real classes and the shipped JSON configs.
    /// </summary>
    [Collection("Engine")]
    public class CombatRulesTests : IDisposable
    {
        private static readonly TowerConfig tower = Resources.Load<TowerConfig>("Configs/TowerConfig");
        private static readonly WaveConfig waves = Resources.Load<WaveConfig>("Configs/WaveConfig");
        private static readonly EnemyConfig enemies = Resources.Load<EnemyConfig>("Configs/EnemyConfig");

        public CombatRulesTests()
        {
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.Reset();
        }

        /// <summary>
        /// Walks up the base types until one declares the field, because GetField with these flags
        /// skips private fields of base classes. A name no class has steps past object to a null
        /// type, and the next GetField call throws NullReferenceException.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            FieldInfo info = null;
            while (info == null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type.BaseType;
            }
            info.SetValue(target, value);
        }

        private static SpawnManager StartWave(long wave)
        {
            // The wave and enemy config are set directly, and a PrestigeManager with its config is
            // added, whose DifficultyFactor the wave total check multiplies in.
            var spawnManager = new GameObject("SpawnManager").AddComponent<SpawnManager>();
            Set(spawnManager, "currentWave", wave);
            Set(spawnManager, "enemyConfig", enemies);
            var prestige = new GameObject("PrestigeManager").AddComponent<PrestigeManager>();
            Set(prestige, "prestigeConfig", Resources.Load<PrestigeConfig>("Configs/PrestigeConfig"));
            return spawnManager;
        }

        private static Enemy NewEnemy()
        {
            // Fills every reference Enemy is given here, with no renderers and a default gradient.
            var go = new GameObject("Enemy");
            var enemy = go.AddComponent<Enemy>();
            Set(enemy, "towerConfig", tower);
            Set(enemy, "enemyConfig", enemies);
            Set(enemy, "animator", go.AddComponent<Animator>());
            Set(enemy, "renderers", new SpriteRenderer[0]);
            Set(enemy, "gradient", new Gradient());
            Set(enemy, "txtHp", go.AddComponent<TextMeshPro>());
            return enemy;
        }

        [Fact]
        public void UpgradesCostMoreAtEachLevelAndTheFirstTowerIsPaidByTheFirstWave()
        {
            // Both costs are positive and strictly rising from level 1 to 300.
            for (long level = 1; level < 300; level++)
            {
                Assert.True(tower.GetAttDamageCost(level) > 0 && tower.GetAttSpeedCost(level) > 0);
                Assert.True(tower.GetAttDamageCost(level + 1) > tower.GetAttDamageCost(level));
                Assert.True(tower.GetAttSpeedCost(level + 1) > tower.GetAttSpeedCost(level));
            }
            // Prices outgrow the damage they buy: the idle curve slows down.
            Assert.True(tower.GetAttDamageCost(101) / tower.GetAttDamageCost(1) > tower.GetAttDamageValue(100) / tower.GetAttDamageValue(0));
            // Taps of damage 1 pay 1 coin a hit, so wave 0 pays its whole health.
            Assert.True(tower.GetAttDamageAppliedByMinSpeed(0) * waves.GetWaveTotalHit(0) >= tower.FirstBuyCost);
        }

        [Fact]
        public void SpeedBelowTheMinimumTurnsIntoDamage()
        {
            // fast ends at the first level whose speed value is below MinAttSpeed.
            long slow = 1;
            long fast = slow;
            while (tower.GetAttSpeedValue(fast) >= tower.MinAttSpeed)
            {
                fast++;
            }

            // Level 1 is above the minimum, so its values pass through unchanged, while fast is
            // clamped to MinAttSpeed.
            Assert.Equal(tower.GetAttDamageValue(slow), tower.GetAttDamageAppliedByMinSpeed(slow));
            Assert.Equal(tower.GetAttSpeedValue(slow), tower.GetAttSpeedAppliedByMinSpeed(slow));
            Assert.Equal(tower.MinAttSpeed, tower.GetAttSpeedAppliedByMinSpeed(fast));
            // Clamping the speed keeps the damage per second.
            Assert.Equal(tower.GetDPS(fast, fast), tower.GetAttDamageAppliedByMinSpeed(fast) / tower.GetAttSpeedAppliedByMinSpeed(fast), 9);
        }

        [Fact]
        public void EnemiesOfAWaveAddUpToTheWaveTotal()
        {
            foreach (long wave in new long[] { 0, 7, 23, 60 })
            {
                StartWave(wave);
                var counts = waves.GetAvailableEnemies(wave);
                double sum = 0;
                // Tiers count from 1, while counts is indexed from 0.
                for (int tier = 1; tier <= counts.Count; tier++)
                {
                    var enemy = NewEnemy();
                    enemy.Init(tier);
                    Assert.Equal(enemy.OriginalLife, enemy.CurrentLife);
                    sum += counts[tier - 1] * enemy.OriginalLife;
                }
                // The wave total is min-speed damage × total hits × difficulty factor, matched
                // within a relative 1e-9.
                double total = tower.GetAttDamageAppliedByMinSpeed(wave) * waves.GetWaveTotalHit(wave) * PrestigeManager.Instance.DifficultyFactor;
                Assert.Equal(total, sum, total * 1e-9);
            }

            // A revived enemy keeps its full life as OriginalLife, so the wave still adds up.
            var revived = NewEnemy();
            // The second argument sets the current life, while OriginalLife stays the tier's full
            // life.
            revived.Init(2, 1.5);
            Assert.Equal(1.5, revived.CurrentLife);
            Assert.True(revived.OriginalLife > revived.CurrentLife);
        }

        [Fact]
        public void DamageInFlightThatWillKillMakesTheEnemyDead()
        {
            StartWave(10);
            var enemy = NewEnemy();
            enemy.Init(1);
            enemy.InitSize();
            enemy.CurrentLife = 10;

            enemy.PreHit(4);
            Assert.False(enemy.IsDead);
            // The booked damage adds up to 7 against a life of 10, so the sum alone does not make
            // the enemy dead; the call with true does.
            enemy.PreHit(3, true);
            Assert.True(enemy.IsDead);

            // Clearing the booked damage makes it alive again.
            enemy.ClearHitBucket();
            Assert.False(enemy.IsDead);
        }

        [Fact]
        public void ABossComesEveryBossWaveInterval()
        {
            var spawnManager = StartWave(0);
            int interval = enemies.BossWaveInterval;
            Assert.InRange(interval, 2, 10);

            for (long wave = 0; wave < interval * 8; wave++)
            {
                // With an interval of 5, waves 4, 9 and 14 are boss waves, since wave + 1 is then
                // a multiple of 5.
                Assert.Equal((wave + 1) % interval == 0, spawnManager.IsBossWave(wave));
            }
            for (int n = 1; n < enemies.BossesOrder.Length; n++)
            {
                // The n-th boss comes at wave n × interval − 1 and is BossesOrder[n]; index 0 is
                // not checked.
                Set(spawnManager, "currentWave", (long)(n * interval - 1));
                Assert.Equal(enemies.BossesOrder[n], spawnManager.WaveBossType);
                Assert.True(enemies.GetBossMoveTime(spawnManager.WaveBossType) > 0);
            }
        }
    }
}
