/*
 * Plays the whole game through GameSession scenes, driven by text commands ("click", "hold",
 * "tap", "wait", "focus") and named cheats. Until polls the game until a condition holds, and the
 * assertions read the manager singletons, components and UI texts. The helpers find live enemies,
 * wait for the wrapper to go online, jump to boss waves and measure a skill by how far an enemy
 * moves after a press. The Engine collection keeps xUnit from running these tests in parallel with
 * others that share the engine's static state. Dispose clears the static skill-unlock flag so the
 * next test starts with it off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GartaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GartaNix.Tests
{
    /// <summary>
    /// Jobs 1-8 (boot, waves, towers, upgrades, taps, bosses, defence line and revive,
    /// tower skills) through the Player's scenes.
    /// </summary>
    [Collection("Engine")]
    public class CombatJobTests : IDisposable
    {
        /// <summary>
        /// Real currency, which the top bar shows through VisualCurrency.
        /// </summary>
        private static double Coins => GameManager.Instance.RealCurrency;

        private static Tower Tower0 => TowerManager.Instance.GetTowers()[0];

        /// <summary>
        /// The exact type check drops every subclass of Enemy, bosses included, and dead enemies
        /// are left out.
        /// </summary>
        private static Enemy[] Enemies => Object.FindObjectsOfType<Enemy>().Where(e => e.GetType() == typeof(Enemy) && !e.IsDead).ToArray();

        // Enemies and bosses walking down (not the bombs and healers that circle a boss, nor a care package).
        private static Enemy[] Walkers => Object.FindObjectsOfType<Enemy>()
            .Where(e => e.State == EnemyState.MOVING && !(e is BossBoomBomb || e is BossHealedHealer || e is CarePackageItem)).ToArray();

        // The wrapper starts and goes online once the federation server on loopback has answered, in real time.
        private static void Online(GameSession game)
        {
            // Each round runs 0.02 s of game time and sleeps 5 ms of real time, so the loopback
            // server has real time in which to answer. After 1000 rounds, about 5 s of sleep, the
            // loop returns without failing; only the boot test asserts on the result.
            for (int i = 0; i < 1000 && !(LoopWrapper.Instance.IsAllLibsInitialized && LoopWrapper.Instance.IsOnline); i++)
            {
                game.Run("wait 0.02");
                Thread.Sleep(5);
            }
        }

        // Jumps to that boss wave (as the idle return does) and waits for its boss.
        private static T Boss<T>(GameSession game, long wave) where T : Boss
        {
            SpawnManager.Instance.TeleportToWave(wave);
            game.Until(() => GameSession.Find<T>() != null);
            return GameSession.Find<T>();
        }

        // Waits until the towers stand (no enemy has reached the line) and a wave walks far enough from
        // the line for the few moves that follow.
        private static void Standing(GameSession game)
        {
            // A non-empty Walkers is also what lets Activate pick an enemy, since Last on an empty
            // sequence throws.
            game.Until(() => GameManager.Instance.State == GameManager.GameState.PLAYING && Walkers.Length > 0
                && Object.FindObjectsOfType<Enemy>().All(e => e.transform.position.y > -1.5f));
        }

        // Long press on the tower's skill button opens its panel, where the skill is chosen.
        private static void Choose(GameSession game, string tower, SkillType skill)
        {
            // 0.6 s counts as a long press that opens the panel, where Activate's 0.04 s hold uses
            // the skill.
            game.Run("hold " + tower + "/tower_skill_btn 0.6", "click " + tower + "/panelSkillSelection/" + skill);
        }

        // A short press uses the skill: how far the highest walking enemy moves down in the next half second.
        private static float Activate(GameSession game)
        {
            Standing(game);
            // Enemies walk toward lower y, so the largest y is the enemy furthest from the line.
            Enemy enemy = Walkers.OrderBy(e => e.transform.position.y).Last();
            game.Run("hold Tower0/tower_skill_btn 0.04");
            // The height is read after the press. A negative result means the enemy kept walking,
            // zero means it stopped, and a positive one means it was pushed back up. For example,
            // -0.2 is 0.2 units walked in the half second.
            float y = enemy.transform.position.y;
            game.Run("wait 0.5");
            return enemy.transform.position.y - y;
        }

        [Fact]
        public void BootLoadsTheGameSceneAndStartsTheWrapper()
        {
            using (GameSession game = new GameSession(false))
            {
                // The splash screen is already gone once the session is built.
                Assert.Null(GameSession.Find<SplashScreen>());
                Assert.True(GameManager.Instance.Started);
                Online(game);
                Assert.True(LoopWrapper.Instance.IsAllLibsInitialized && LoopWrapper.Instance.IsOnline);
            }
        }

        [Fact]
        public void WavesOfFourTiersWalkDownFillTheBarAndCompleteIntoTheNext()
        {
            using (GameSession game = new GameSession())
            {
                // Two +10 cheats move the wave from 0 to 20, and the texts show it one higher, as
                // "Wave 21".
                game.Cheat("WaveID +10", "WaveID +10");
                game.Until(() => Enemies.Length > 0);
                Assert.Equal(new[] { 1, 2, 3, 4 }, Enemies.Select(e => e.Tier).Distinct().OrderBy(t => t));
                Assert.Equal("Wave 21", GameSession.Text("txtIncomingWave"));
                Enemy first = Enemies[0];
                float y = first.transform.position.y;
                game.Run("wait 1");
                Assert.True(first.transform.position.y < y);

                Slider bar = GameSession.Find<UIWavePanel>().GetComponentInChildren<Slider>();
                // Six level cheats let the towers kill, which fills the wave bar partway before
                // the wave ends.
                game.Cheat("TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10");
                game.Until(() => bar.value > 0f);
                Assert.True(bar.value < 1f);
                // CurrentWave reaching 21 marks the wave shown as 21 as done with a full bar. The
                // bar drops to 0 once txtCurrentWave moves on to 22.
                game.Until(() => SpawnManager.Instance.CurrentWave == 21);
                Assert.Equal("Wave 21 completed", GameSession.Text("txtIncomingWave"));
                Assert.Equal(1f, bar.value, 3);
                game.Until(() => GameSession.Text("txtCurrentWave") == "22");
                Assert.Equal("Wave 22", GameSession.Text("txtIncomingWave"));
                Assert.Equal(0f, bar.value);
            }
        }

        [Fact]
        public void ABoughtTowerFiresAtEnemiesAndItsHitsAndKillsPayCoinsShownInTheTopBar()
        {
            using (GameSession game = new GameSession())
            {
                // The first buy gives damage level 1 and speed level 1, so TotalLevel is 2.
                game.Run("click OnFirstBuy");
                Assert.Equal(2, Tower0.TotalLevel);
                Assert.True(GameSession.Active("panelUpgrade"));
                game.Until(() => GameSession.Find<Bullet>() != null);
                // By the first tower kill, its hits and the kill have paid coins.
                game.Until(() => TrackingData.GetInstance().towerKill > 0);
                Assert.True(Coins > 0);
                Assert.Equal(LargeNumberDisplayer.NumberToString(GameManager.Instance.VisualCurrency), GameSession.Text("rewardsText"));
            }
        }

        [Fact]
        public void UpgradeButtonsFollowTheCoinsChargeTheCostAndRaiseTheLevel()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy");
                Button damage = GameSession.Find<UIUpgradePanel>().GetComponentsInChildren<Button>().First(b => b.name == "btnDamage");
                // There are no coins yet, so the button starts disabled.
                Assert.False(damage.interactable);
                game.Cheat("Add 1K coins");
                Assert.True(damage.interactable);
                // Both costs are read before buying, since each purchase raises the next price.
                double cost = Tower0.UpgradeDamageCost + Tower0.UpgradeSpeedCost;
                game.Run("click btnDamage", "click btnSpeed");
                Assert.Equal(1000 - cost, Coins);
                // Each click adds one level: 2 + 1 + 1 = 4.
                Assert.Equal(4, Tower0.TotalLevel);
                // The label already shows the price of the next damage level.
                Assert.Equal(LargeNumberDisplayer.NumberToString(Tower0.UpgradeDamageCost), GameSession.Text("txtDamageCost"));
                // A hold past the repeat interval buys once as it repeats, and not again on release.
                game.Run("hold btnDamage 0.5");
                Assert.Equal(5, Tower0.TotalLevel);
            }
        }

        [Fact]
        public void TapsFireRocketsAndFillTheMeterWhoseFullTapFiresSeveral()
        {
            using (GameSession game = new GameSession())
            {
                // A single +10 cheat gives wave 11, with enough enemies to tap at.
                game.Cheat("WaveID +10");
                // Rockets go for enemies that have come into view (below y 4.5).
                game.Until(() => Enemies.Count(e => e.transform.position.y < 4f) > 4);
                // A collider with the enemy tag and layer but no Enemy lies among them.
                GameObject other = new GameObject("other") { tag = TagsManager.ENEMY_TAG, layer = LayerMask.NameToLayer(TagsManager.ENEMY_MASK) };
                // With this fake among the targets, one tap must still make exactly one rocket.
                other.AddComponent<CircleCollider2D>();
                game.Run("tap 540 1200");
                Assert.Single(Object.FindObjectsOfType<TapRocket>());
                Slider meter = GameSession.Find<UITapCounter>().GetComponentInChildren<Slider>();
                // Each tap adds 0.05, so 20 taps fill the meter: this one plus the 19 below.
                Assert.Equal(0.05f, meter.value);
                for (int i = 0; i < 19; i++)
                {
                    game.Run("tap 540 1200");
                }
                Assert.Equal(1f, meter.value);
                game.Run("wait 1");
                // The full tap fires several rockets, so it waits for more than four enemies in
                // view again.
                game.Until(() => Enemies.Count(e => e.transform.position.y < 4f) > 4);
                game.Run("tap 540 1200");
                // The tap on a full meter makes four rockets and resets the meter to 0.
                Assert.Equal(4, Object.FindObjectsOfType<TapRocket>().Length);
                Assert.Equal(0f, meter.value);
            }
        }

        [Fact]
        public void EachBossKindShowsItsBehaviourAndABeatenBossPaysItsReward()
        {
            using (GameSession game = new GameSession())
            {
                // The first wave is out, so that its launch comes after no jump.
                game.Until(() => Enemies.Length > 0);
                // Boss waves are the indices 4, 9, 14, 19 and 24, where wave + 1 is a multiple of
                // 5.
                Boss<BossSimple>(game, 4);
                game.Run("tap 540 1200", "wait 1");
                Assert.NotEmpty(Enemies);
                Boss<BossArmy>(game, 9);
                game.Run("tap 540 1200", "wait 1");
                Assert.NotEmpty(Enemies);

                BossHealed healed = Boss<BossHealed>(game, 24);
                game.Run("tap 540 1200");
                // A tap hurts the boss. Within 2 s three healers appear, and a second later its
                // health is back to full.
                game.Until(() => GameSession.Find<BossHealedHealer>() != null, 2f);
                Assert.Equal(3, Object.FindObjectsOfType<BossHealedHealer>().Length);
                Assert.True(healed.CurrentLife < healed.OriginalLife);
                game.Run("wait 1");
                Assert.Equal(healed.OriginalLife, healed.CurrentLife);

                BossBoom boom = Boss<BossBoom>(game, 19);
                game.Run("wait 2.5");
                // After 2.5 s, six bombs hang under the boss's transform.
                Assert.Equal(6, Object.FindObjectsOfType<BossBoomBomb>().Count(b => b.transform.parent == boom.transform));

                // Five level cheats let the towers bring the cloned boss past its first split
                // within the 5 s wait.
                game.Cheat("TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10");
                BossCloned cloned = Boss<BossCloned>(game, 14);
                // Health when the first split step (3 x 0.3) is crossed; no hit lands while the boss vanishes.
                double vanished = 0;
                game.Until(() =>
                {
                    // Keeps the first reading below 90 % of the boss's original life, and a
                    // nonzero value is never replaced. For example, with an original life of 1000,
                    // a first reading of 880 is kept, and each fake must start at 880.
                    vanished = vanished == 0 && cloned.CurrentLife < 0.9 * cloned.OriginalLife ? cloned.CurrentLife : vanished;
                    return GameSession.Find<BossClonedFake>() != null;
                }, 5f);
                Assert.All(Object.FindObjectsOfType<BossClonedFake>(), f => Assert.Equal(vanished, f.CurrentLife));
                Assert.Equal(2, Object.FindObjectsOfType<BossClonedFake>().Length);
                // The expected reward is three times TowerManager's highest upgrade cost, for
                // example 500 gives 1500, shown formatted in the popup.
                double reward = TowerManager.Instance.HighestUpgradeCost * 3;
                game.Until(() => GameSession.Active("popupBoss"));
                Assert.Equal(LargeNumberDisplayer.NumberToString(reward), GameSession.Text("rewardText"));
                double before = Coins;
                game.Run("click popupBoss/OnOkBtnClicked");
                // Coins rise by exactly the reward when OK is clicked.
                Assert.Equal(before + reward, Coins);
            }
        }

        [Fact]
        public void AnEnemyOnTheLineEndsTheWaveThenARevivePopupByAdOrCoinsOrTheWaveRestarts()
        {
            using (GameSession game = new GameSession())
            {
                game.Cheat("WaveID +10");
                Online(game);
                game.Until(() => Enemies.Length > 0);
                // The wave's enemy count, which a revive must bring back in full.
                int count = Enemies.Length;
                game.Until(() => GameSession.Active("btnReviveNormal"));
                Assert.Equal(GameManager.GameState.WAVE_OVER, GameManager.Instance.State);
                Assert.Empty(Enemies);
                // After the loss the progress text reads 0%.
                Assert.Equal("0%", GameSession.Text("txtCurrentPercent"));
                game.Run("click btnReviveNormal", "wait 2");
                Assert.Equal(count, Enemies.Length);
                Assert.Equal(1, ProfileManager.Instance.userProfile.Stats.ReviveUsed);

                // A second loss after the revive fails the wave and restarts it, with no ad revive
                // offered.
                game.Until(() => GameSession.Text("txtIncomingWave") == "Wave 11 failed");
                game.Until(() => GameSession.Text("txtIncomingWave") == "Restarting wave 11");
                Assert.False(GameSession.Active("btnReviveNormal"));

                // Marks the remove-ads product as bought, after which the popup offers the coin
                // revive instead.
                atlas.IAP.IAPManager.CompletePurchaseForTest("gartanix_remove_ads");
                game.Until(() => GameSession.Active("btnReviveRemovedAds"));
                game.Run("wait 0.1");
                Button pay = GameSession.Find<UIRevivePopup>().GetComponentsInChildren<Button>().First(b => b.name == "btnReviveRemovedAds");
                // The button stays disabled until coins cover the cost.
                Assert.False(pay.interactable);
                game.Cheat("Add 1K coins");
                // The cost is read from its label, and the coin check rounds to 0 decimal places
                // in case the label shows a rounded number.
                double cost = double.Parse(GameSession.Text("txtCost"));
                game.Run("click btnReviveRemovedAds", "wait 2");
                Assert.Equal(1000 - cost, Coins, 0);
                Assert.Equal(count, Enemies.Length);
            }
        }

        [Fact]
        public void ARemovedAdsRevivePopupOffersNoAdAfterTheAppRegainsFocus()
        {
            using (GameSession game = new GameSession())
            {
                game.Cheat("No Ads Flow", "WaveID +10");
                game.Until(() => GameSession.Active("btnReviveRemovedAds"));
                // Losing and regaining focus, then waiting 0.6 s, must leave the coin revive in
                // place with no ad button.
                game.Run("focus false", "focus true", "wait 0.6");
                Assert.True(GameSession.Active("btnReviveRemovedAds"));
                Assert.False(GameSession.Active("btnReviveNormal"));
            }
        }

        [Fact]
        public void TowerSkillsAreChosenInThePanelAndEachOfTheTwelveActsThenCoolsDown()
        {
            using (GameSession game = new GameSession())
            {
                // Two buys give the two towers that the scene paths name Tower0 and Tower1.
                game.Run("click OnFirstBuy", "click OnFirstBuy");
                game.Cheat("Unlock All Skills");
                Choose(game, "Tower1", SkillType.LASER);
                Choose(game, "Tower0", SkillType.LASER);
                TowerSkillController skills = Tower0.GetTowerSkillController(), other = TowerManager.Instance.GetTowers()[1].GetTowerSkillController();
                // A freshly chosen skill starts cooling down, so the first press shows no laser.
                // After 20 s it is ready, and the press fires the laser and starts the cooldown
                // again.
                Assert.False(skills.IsSkillReady());
                Activate(game);
                Assert.False(GameSession.Active("laser"));
                game.Run("wait 20");
                Activate(game);
                Assert.True(GameSession.Active("laser"));
                Assert.False(skills.IsSkillReady());

                // Each check gets Activate's dy, the enemy's change in y over the half second
                // after the press. PUSH moves it up, FREEZE and ELECTRIC stop it, and TIME_BUBBLE
                // lets it walk less than 0.15 units. ENHANCE and RELOAD act on Tower1. These
                // eleven plus LASER make twelve.
                var acts = new (SkillType skill, Func<float, bool> check)[]
                {
                    (SkillType.BURST, dy => Tower0.IsBursting),
                    (SkillType.PUSH, dy => dy > 0f),
                    (SkillType.TIME_BUBBLE, dy => dy > -0.15f),
                    (SkillType.SHOCKWAVE, dy => GameSession.Find<ShockwaveExplosion>() != null),
                    (SkillType.FREEZE, dy => dy == 0f),
                    (SkillType.ALLY, dy => GameSession.Find<MiniTower>() != null),
                    (SkillType.TRAP, dy => GameSession.Find<MineTrap>() != null),
                    (SkillType.DAMAGE_FIELD, dy => GameSession.Find<DamageField>() != null),
                    (SkillType.ELECTRIC, dy => dy == 0f && GameSession.Find<ElectricExplosion>() != null),
                    (SkillType.ENHANCE, dy => other.IsEnhance),
                    (SkillType.RELOAD, dy => other.IsSkillReady() && !skills.IsSkillReady()),
                };
                foreach ((SkillType skill, Func<float, bool> check) in acts)
                {
                    Standing(game);
                    Choose(game, "Tower0", skill);
                    // Back to the first wave, so that no boss comes.
                    game.Cheat("Reload All Skills", "WaveID -10");
                    if (skill == SkillType.RELOAD)
                    {
                        // Tower1's skill is spent first, so RELOAD can be seen to make it ready
                        // while Tower0 cools down.
                        game.Run("hold Tower1/tower_skill_btn 0.04");
                        Assert.False(other.IsSkillReady());
                    }
                    Assert.True(check(Activate(game)), skill.ToString());
                }
            }
        }

        [Fact]
        public void TowerDamageFollowsTheLevelsAfterSpeedUpgradesAndABurstAndTheLabLengthensTheField()
        {
            using (GameSession game = new GameSession())
            {
                TowerConfig config = Resources.Load<TowerConfig>("Configs/TowerConfig");
                game.Run("click OnFirstBuy");
                // Levels 36 each: the speed is past its minimum, which is folded into damage once.
                game.Cheat("TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10");
                // Compared to 9 decimal places.
                Assert.Equal(config.GetAttDamageAppliedByMinSpeed(36), Tower0.damage, 9);

                game.Cheat("Unlock All Skills", "Add 10K coins");
                Choose(game, "Tower0", SkillType.BURST);
                game.Cheat("Reload All Skills");
                Activate(game);
                game.Until(() => !Tower0.IsBursting);
                List<double> shots = new List<double>();
                StatEvents.ON_DAMAGE_DEALT_BY_TOWERS += shots.Add;
                game.Until(() => shots.Count > 10);
                // After the burst, every hit must deal some tower's current damage, so no boosted
                // damage is left behind.
                Assert.All(shots, d => Assert.Contains(d, TowerManager.Instance.GetTowers().Select(t => t.damage)));

                Assert.True(SkillLabManager.Instance.UpgradeSkill(SkillType.DAMAGE_FIELD));
                Choose(game, "Tower0", SkillType.DAMAGE_FIELD);
                game.Cheat("Reload All Skills", "WaveID -10");
                Activate(game);
                // Lab level 1 lengthens the 5 s field by 5 %.
                game.Run("wait 4.6");
                Assert.NotNull(GameSession.Find<DamageField>());
            }
        }

        [Fact]
        public void AnUpgradeWithoutCoinsAndTapsOnButtonsDoNothing()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy", "hold btnDamage 0.1");
                // Without coins, the 0.1 s hold buys nothing: the level stays 1 and coins stay 0.
                Assert.Equal(1, Tower0.DamageLevel);
                Assert.Equal(0, Coins);
                game.Run("click btnMainMenu");
                // A click on a button is not a tap, so no rocket appears and the meter stays
                // empty.
                Assert.Null(GameSession.Find<TapRocket>());
                Assert.Equal(0f, TapManager.Instance.TapPercent);
            }
        }

        [Fact]
        public void WithoutARevivalAdTheWaveFailsAtOnce()
        {
            using (GameSession game = new GameSession())
            {
                game.Cheat("WaveID +10");
                Online(game);
                game.Until(() => PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_REVIVE));
                game.Until(() => GameManager.Instance.State == GameManager.GameState.WAVE_OVER);
                string location = PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_REVIVE);
                // Calls the wrapper's ad-availability callback directly, reporting the
                // incentivised ad as unavailable at the revive location.
                LoopWrapper.Instance.OnAdCheckAdAvailable(atlas.AdsManager.AdType.INCENTIVISED, atlas.AdsManager.AvailabilityStatus.NOT_AVAILABLE, location);
                game.Run("wait 1.1");
                // After 1.1 s the wave reads as failed, and no ad revive button is shown.
                Assert.Equal("Wave 11 failed", GameSession.Text("txtIncomingWave"));
                Assert.False(GameSession.Active("btnReviveNormal"));
                game.Until(() => GameSession.Text("txtIncomingWave") == "Restarting wave 11");
            }
        }

        public void Dispose()
        {
            UISelectableSkillBtn.AllSkillUnlocked = false;
        }
    }
}
