/*
 * Drives the progress jobs through a GameSession in each test. The tests mix the player's commands
 * and console cheats with direct manager calls, reflection on private fields, and edits to config
 * assets loaded through Resources, so that timers, rolls and thresholds reach the wanted state
 * quickly. The helpers find active UI by the tail of a full hierarchy path, read coins, and check
 * a minimum gain. WaitOnline and Until spend real time so the loopback server can answer while
 * game time advances. TapAt turns a world point into the pixel coordinates the tap command takes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using GartaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GartaNix.Tests
{
    /// <summary>
    /// Jobs 9-17 (skill lab, care packages, prestige, idle earnings, boosters,
    /// action-phase rewards, missions, commander level, statistics) through the Player's scenes.
    /// </summary>
    [Collection("Engine")]
    public class ProgressJobTests
    {
        /// <summary>
        /// The spendable coin count that every payment check compares against.
        /// </summary>
        private static double Coins => GameManager.Instance.RealCurrency;

        // At least that many coins were paid since then (sums of doubles, so within rounding).
        private static void Paid(double before, double amount) => Assert.True(Coins - before >= amount * (1 - 1e-9));

        // The active button, object or text whose path ends with that one.
        private static Button Button(string path) => Object.FindObjectsOfType<Button>().FirstOrDefault(b => Path(b.transform).EndsWith("/" + path));

        /// <summary>
        /// Unity's FindObjectsOfType skips inactive objects, so Shown is true only for an active
        /// object at that path.
        /// </summary>
        private static bool Shown(string path) => Object.FindObjectsOfType<Transform>().Any(t => Path(t).EndsWith("/" + path));

        /// <summary>
        /// Returns the text of the first active TextMeshPro object at that path, or null if none is
        /// found.
        /// </summary>
        private static string Text(string path) => Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => Path(t.transform).EndsWith("/" + path)).Select(t => t.text).FirstOrDefault();

        /// <summary>
        /// Builds "/root/child/leaf" recursively. The leading slash lets EndsWith("/" + path) match
        /// whole names only: "/Canvas/popupIdle/rewardText" matches "popupIdle/rewardText", but an
        /// object named "myrewardText" does not match "rewardText".
        /// </summary>
        private static string Path(Transform t) => t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name;

        private static void Set(object target, string field, object value)
        {
            // Writes a private instance field declared on the runtime type itself; a private field
            // of a base class is not found, and a wrong name throws NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        // Online once the loopback server has answered the wrapper's probe (asked again, as on a
        // resume: the wrapper outlives a session), in real time while the game waits.
        private static void WaitOnline()
        {
            // The wrapper lives across sessions, so a fresh probe is forced rather than trusting
            // an old status.
            LoopWrapper.Instance.ForceUpdateInternetStatus();
            // The loop runs at most 1000 times with 2 ms sleeps, at least about 2 s of real time,
            // each pass moving the wrapper on by 0.05 s of its own time.
            for (int i = 0; i < 1000 && !LoopWrapper.Instance.IsOnline; i++)
            {
                Thread.Sleep(2);
                LoopWrapper.Instance.Update(0.05f);
            }
            Assert.True(LoopWrapper.Instance.IsOnline);
        }

        // Taps the screen where the main camera sees that world point.
        private static void TapAt(GameSession game, Vector3 world)
        {
            Vector3 p = Camera.main.transform.position;
            // h is the orthographic half-height in world units, and w is the half-width for a
            // 1080x1920 screen.
            float h = Camera.main.orthographicSize, w = h * 1080f / 1920f;
            // A point at the camera's x and y gives (540, 960), the screen centre; a point h above
            // the camera gives y = 1920. Invariant formatting keeps a dot as the decimal separator
            // whatever the culture.
            game.Run(FormattableString.Invariant($"tap {((world.x - p.x) / w + 1f) * 540f} {((world.y - p.y) / h + 1f) * 960f}"));
        }

        [Fact]
        public void SkillLabUnlocksWithTheTowerLevelAndUpgradesASkillForCoinsKeptAfterRestart()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy");
                // Before any tower level cheats, the skill lab button is not interactable.
                Assert.False(Button("UISkillLabBtn/button").interactable);

                // Thirty tower levels unlock the skill lab, and 1K coins cover the first upgrade.
                game.Cheat("TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "Add 1K coins");
                game.Run("click btnMainMenu", "click UISkillLabBtn/button", "wait 0.1");
                double before = Coins;
                game.Run("click btnUpgrade", "wait 0.1");

                Assert.Equal(1, SkillLabManager.Instance.GetCurrentSkillLevel(SkillType.LASER));
                // The first LASER upgrade costs between 400 and 500 coins, and the next price
                // reads "1.2K".
                Assert.InRange(before - Coins, 400, 500);
                Assert.Equal("1.2K", GameSession.Text("txtPrice"));
                game.Restart();
                Assert.Equal(1, SkillLabManager.Instance.GetCurrentSkillLevel(SkillType.LASER));
            }
        }

        [Fact]
        public void CarePackageFliesItsPathAndATapClaimsEachOfTheFiveRewards()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy");
                CarePackageConfig config = Resources.Load<CarePackageConfig>("Configs/CarePackageConfig");
                // AvailableWave 0 lets a package come at the current wave, and a single chance
                // entry makes each roll give the kind under test.
                config.AvailableWave = 0;
                foreach (CarePackageType kind in new[] { CarePackageType.COINS, CarePackageType.CRITIC_TAP, CarePackageType.EXPLOSION, CarePackageType.BOOSTER, CarePackageType.FREEZE })
                {
                    config.chances = new[] { new CarePackageConfig.PackageChance { Type = kind, Weight = 1 } };
                    // The cheat cuts the wait; two seconds later the package exists, and one
                    // second after that it must have moved from where it was.
                    game.Cheat("Reduce Care Package Time");
                    game.Run("wait 2");
                    CarePackageItem item = GameSession.Find<CarePackageItem>();
                    Vector3 start = item.transform.position;
                    game.Run("wait 1");
                    Assert.NotEqual(start, item.transform.position);

                    // The highest upgrade cost is read before the tap, because a COINS package
                    // must pay at least that much.
                    double before = Coins, cost = TowerManager.Instance.HighestUpgradeCost;
                    TapAt(game, item.transform.position);
                    game.Run("wait 2");
                    // A claimed package is made inactive rather than left flying.
                    Assert.False(item.gameObject.activeInHierarchy);
                    switch (kind)
                    {
                        case CarePackageType.COINS: Paid(before, cost); break;
                        case CarePackageType.CRITIC_TAP: Assert.True(TapManager.Instance.IsFull); break;
                        case CarePackageType.EXPLOSION: Assert.NotNull(GameSession.Find<CpExplosionVFX>()); break;
                        case CarePackageType.BOOSTER: Assert.True(GameManager.Instance.IsInBoostCpEffect); break;
                        case CarePackageType.FREEZE: Assert.NotNull(GameSession.Find<CpFreezeVFX>()); break;
                    }
                }
            }
        }

        [Fact]
        public void CarePackageComesAgainAfterARollOfNoKind()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy");
                CarePackageConfig config = Resources.Load<CarePackageConfig>("Configs/CarePackageConfig");
                config.AvailableWave = 0;
                // Only a kind not unlocked yet: the roll gives NONE.
                config.chances = new[] { new CarePackageConfig.PackageChance { Type = CarePackageType.COINS, Weight = 1, UnlockWave = 99 } };
                game.Cheat("Reduce Care Package Time");
                game.Run("wait 2");
                // After a roll that gives NONE, no package item exists.
                Assert.Null(GameSession.Find<CarePackageItem>());

                config.chances = new[] { new CarePackageConfig.PackageChance { Type = CarePackageType.COINS, Weight = 1 } };
                // A new cooldown of 60 to 120 s.
                for (int i = 0; i < 121 && GameSession.Find<CarePackageItem>() == null; i++)
                {
                    game.Run("wait 1");
                }
                Assert.NotNull(GameSession.Find<CarePackageItem>());
            }
        }

        [Fact]
        public void PrestigeRanksUpResetsWithAHigherBonusAndOffersATimeWarp()
        {
            using (GameSession game = new GameSession())
            {
                // The prestige test waits for the wrapper to be online before its first command.
                WaitOnline();
                game.Run("click OnFirstBuy", "click ShowComfirmation");
                // Below the required wave, confirming is disabled, and the requirement label ends
                // in " 50".
                Assert.False(Button("btnConfirm").interactable);
                Assert.EndsWith(" 50", GameSession.Text("txtRequiredWave"));

                // Five jumps of ten reach wave 50. The extra 1K coins let the reset be seen as
                // coins going back to 0.
                game.Cheat("WaveID +10", "WaveID +10", "WaveID +10", "WaveID +10", "WaveID +10", "Add 1K coins");
                game.Run("click ShowComfirmation", "click btnConfirm");
                Assert.True(Shown("RankUpPopup/Panel"));
                game.Run("click OnExitRankedPopup");

                Assert.Equal(1, PrestigeManager.Instance.CurrentPrestigeLevel);
                // After the first rank-up, the bonus factor reads 2, and both wave and coins are
                // reset to 0.
                Assert.Equal(2, PrestigeManager.Instance.BonusFactor);
                Assert.Equal(0, SpawnManager.Instance.CurrentWave);
                Assert.Equal(0, Coins);
                game.Run("wait 5.5");
                // After 5.5 s the time warp offer shows; the asserts expect the text 25 and a
                // stored wave of 24 after confirming.
                Assert.Equal("25", GameSession.Text("txtWaveValue"));
                game.Run("click btnConfirmNormal", "wait 1");
                Assert.Equal(24, SpawnManager.Instance.CurrentWave);
                Assert.True(Coins > 0);
            }
        }

        [Fact]
        public void ComingBackAfterAnHourShowsTheIdleRewardDoubledThroughAnAd()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy", "wait 2");
                game.Restart();
                // LastDate is written one hour back, in DateTime.ToBinary form, right after the
                // restart and before the game goes online, so the idle reward is worked out from
                // that hour.
                ProfileManager.Instance.userProfile.LastDate = DateTime.Now.AddHours(-1).ToBinary();
                WaitOnline();
                game.Run("wait 6");

                Assert.True(GameSession.Active("popupIdle"));
                double idle = ProfileManager.Instance.userProfile.Stats.OfflineCoinsEarned;
                Assert.True(idle > 0);
                // The popup text uses the same large-number formatter, so the expected string is
                // built with it.
                Assert.Equal(LargeNumberDisplayer.NumberToString(idle), Text("popupIdle/rewardText"));
                game.Run("click btnDoubleEarningNormal", "wait 1");
                Assert.Equal(LargeNumberDisplayer.NumberToString(idle * 2), Text("popupIdle/rewardText"));
                double before = Coins;
                game.Run("click popupIdle/OnOkBtnClicked");
                Assert.False(GameSession.Active("popupIdle"));
                Paid(before, idle * 2);
                // The gain must be at least the doubled reward and less than 50 coins above it,
                // which leaves room for coins the game earns during the click.
                Assert.True(Coins - before < idle * 2 + 50);
                // Once the claim is done, no pending ad reward is left in PlayerPrefs.
                Assert.Equal(string.Empty, PlayerPrefs.GetString("PriorAdsReward", string.Empty));
            }
        }

        [Fact]
        public void AFailedIdleAdKeepsTheAdsManagerAndTheRemovedAdsDoubleIsFreeBeforeItsFirstUse()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy", "wait 2");
                game.Restart();
                ProfileManager.Instance.userProfile.LastDate = DateTime.Now.AddHours(-1).ToBinary();
                WaitOnline();
                game.Run("wait 6", "click btnDoubleEarningNormal");
                // The SDK reports an error for the idle ad while it shows.
                LoopWrapper.Instance.OnAdError(atlas.AdsManager.AdType.INCENTIVISED, atlas.AdsManager.AdProvider.GLADS, atlas.AdsManager.SdkResult.ADS_UNKNOWN_ERROR, PointcutTrigger.GetLocationString(AdsLocation.ENTER_SECTION_DOUBLE_IDLE_EARNING));
                game.Run("wait 1");
                // After the failed ad, the ActionPhaseAdsManager object still exists.
                Assert.NotNull(GameSession.Find<ActionPhaseAdsManager>());

                game.Run("click popupIdle/OnOkBtnClicked");
                // The cheat puts the profile into the removed-ads state; the next restart with
                // LastDate set back must offer the free double button.
                game.Cheat("No Ads Flow");
                game.Restart();
                ProfileManager.Instance.userProfile.LastDate = DateTime.Now.AddHours(-1).ToBinary();
                game.Run("wait 1");
                Assert.True(Button("popupIdle/btnDoubleEarningRemovedAds").interactable);
            }
        }

        [Fact]
        public void BoosterAdDoublesTheCoinsOfEachHitWhileActive()
        {
            using (GameSession game = new GameSession())
            {
                WaitOnline();
                // The booster is set to last 15 s, which the wait below relies on.
                Resources.Load<RewardConfig>("Configs/RewardConfig").BoosterDuration = 15;
                // The booster button is only clicked once an ad is available for its location.
                game.Until(() => PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_BOOSTER));
                game.Run("click OnFirstBuy", "click btnMainMenu", "click boosterAdBtn/button", "wait 1");
                Assert.True(GameManager.Instance.IsInBoostAdEffect);
                Assert.False(Button("boosterAdBtn/button").interactable);

                game.Until(() => GameSession.Find<Enemy>() != null);
                Enemy enemy = GameSession.Find<Enemy>();
                double before = Coins;
                enemy.Hit(0.5, Vector2.zero, enemy.transform.position);
                // While boosted, this 0.5-damage hit must add exactly one coin, compared to six
                // decimal places.
                Assert.Equal(1, Coins - before, 6);
                game.Run("wait 15");
                // After the 15 s duration the boost ends and the button becomes clickable again.
                Assert.False(GameManager.Instance.IsInBoostAdEffect);
                Assert.True(Button("boosterAdBtn/button").interactable);
            }
        }

        [Fact]
        public void GiftButtonPaysByAdOrDirectlyAndATapOnTheBannerPaysItsReward()
        {
            using (GameSession game = new GameSession())
            {
                WaitOnline();
                game.Run("click OnFirstBuy");
                game.Cheat("Reduce AP Ads Time");
                // The roll's threshold: an ad offer, then a direct one.
                Set(ActionPhaseAdsManager.Instance, "adsThreshold", 1f);
                game.Until(() => GameSession.Active("giftButton"));
                // With the threshold at 1 the popup has no double button, and its reward equals
                // GetActionPhaseReward(true).
                double before = Coins, reward = ActionPhaseAdsManager.Instance.GetActionPhaseReward(true);
                game.Run("click giftButton", "wait 0.5");
                Assert.False(Shown("popupAp/btnDoubleReward"));
                Assert.Equal(LargeNumberDisplayer.NumberToString(reward), Text("popupAp/rewardText"));
                game.Run("click popupAp/OnOkBtnClicked");
                Paid(before, reward);

                // With the threshold at -1 the next gift offers the double button, and its reward
                // equals GetActionPhaseReward(false).
                Set(ActionPhaseAdsManager.Instance, "adsThreshold", -1f);
                game.Until(() => GameSession.Active("giftButton"));
                reward = ActionPhaseAdsManager.Instance.GetActionPhaseReward(false);
                game.Run("click giftButton");
                // The double button only becomes interactable once an ad is ready, so this waits
                // for it.
                game.Until(() => Button("popupAp/btnDoubleReward").interactable);
                Assert.Equal(LargeNumberDisplayer.NumberToString(reward), Text("popupAp/rewardText"));
                game.Run("click popupAp/OnOkBtnClicked");

                game.Until(() => LoopWrapper.Instance.IsBannerOnScreen());
                // (540, 1850) is near the bottom centre of the 1080x1920 screen, where the tap
                // opens the banner popup.
                game.Run("tap 540 1850", "wait 0.5");
                Assert.True(GameSession.Active("popupBanner"));
                before = Coins;
                // The banner's reward matches GetActionPhaseReward(true), read while the popup is
                // open.
                reward = ActionPhaseAdsManager.Instance.GetActionPhaseReward(true);
                Assert.Equal(LargeNumberDisplayer.NumberToString(reward), Text("popupBanner/rewardAmount"));
                game.Run("click popupBanner/OnOkBtnClicked");
                Paid(before, reward);
                Assert.False(GameSession.Active("popupBanner"));
            }
        }

        [Fact]
        public void MissionProgressesCompletesPaysOnceAndTheNextComesAfterTheCooldown()
        {
            using (GameSession game = new GameSession())
            {
                int rewardPopups = 0;
                game.Run("click OnFirstBuy");
                Assert.False(MissionManager.Instance.IsFeatureUnlocked);
                // Twenty tower levels and ten waves are given, then the test waits until the
                // mission feature reports itself unlocked.
                game.Cheat("TowerLevel +10", "TowerLevel +10", "WaveID +10");
                game.Until(() => MissionManager.Instance.IsFeatureUnlocked);
                // The handler is added after the unlock and counts every mission reward popup
                // opened from here on.
                UIEvent.UI_OPEN_MISSION_REWARD_CONTROLLER += (reward, id) => rewardPopups++;
                Assert.Equal(MissionID.KillT1Enemy, MissionManager.Instance.ActiveMissionID);
                game.Until(() => MissionManager.Instance.ProgressOfActiveMission > 0);
                // Disabled and enabled again, it counts each kill once.
                MissionManager.Instance.enabled = false;
                MissionManager.Instance.enabled = true;
                game.Until(() => Object.FindObjectsOfType<Enemy>().Any(e => e.Tier == 1));
                // A tier 1 enemy is killed with one huge hit; after the disable and enable, its
                // record must rise by exactly one.
                Enemy enemy = Object.FindObjectsOfType<Enemy>().First(e => e.Tier == 1);
                int kills = MissionManager.Instance.MissionItems[MissionID.KillT1Enemy].Record;
                enemy.Hit(1e9, Vector2.zero, enemy.transform.position);
                Assert.Equal(kills + 1, MissionManager.Instance.MissionItems[MissionID.KillT1Enemy].Record);
                game.Run("click btnMainMenu");
                Assert.Equal("Kill 50 tier 1 enemies", GameSession.Text("missionDesc"));

                game.Cheat("Increase Mission Difficult");
                // The difficulty cheat raises the target of this mission from 50 to 150.
                Assert.Equal(150, MissionManager.Instance.MissionItems[MissionID.KillT1Enemy].Target);
                double reward = MissionManager.Instance.RewardAmount;
                game.Cheat("Complete Mission");
                game.Run("wait 0.1");
                Assert.True(GameSession.Active("popupMission"));
                Assert.Equal(LargeNumberDisplayer.NumberToString(reward), Text("popupMission/rewardAmount"));
                double before = Coins;
                game.Run("click popupMission/OnOkBtnClicked", "wait 1");
                // A second completion after claiming must open no second popup and pay nothing
                // more.
                game.Cheat("Complete Mission");
                game.Run("wait 1");
                Assert.Equal(1, rewardPopups);
                Assert.False(GameSession.Active("popupMission"));
                Paid(before, reward);

                game.Run("click btnClose", "click btnMainMenu");
                Assert.True(GameSession.Active("coolDownPanel"));
                // A claimed mission starts a cooldown that reads just under 30 minutes.
                Assert.StartsWith("00:29:", GameSession.Text("missionCoolDown"));
                game.Cheat("Skip Mission Cooldown");
                game.Run("wait 0.1");
                Assert.NotEqual(MissionID.KillT1Enemy, MissionManager.Instance.ActiveMissionID);
                // Skipping the cooldown brings a different mission that is not yet completed.
                Assert.False(MissionManager.Instance.IsActiveMissionCompleted);

                // Half an hour in the background also ends the cooldown.
                game.Cheat("Complete Mission");
                game.Run("wait 0.1", "click popupMission/OnOkBtnClicked", "focus false");
                // While focus is away, the last activation time is moved 31 minutes back through
                // reflection.
                Set(MissionManager.Instance, "lastActivateTime", DateTime.Now.AddMinutes(-31));
                game.Run("focus true", "wait 0.1");
                Assert.False(MissionManager.Instance.IsActiveMissionCompleted);
            }
        }

        [Fact]
        public void WavesGiveCommanderXpAndALevelUpShowsTheHigherCriticalRate()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy");
                game.Cheat("Clear All Enemies And Win");
                // One won wave gives one commander XP.
                Assert.Equal(1, ProfileManager.Instance.userProfile.commanderExp);

                game.Cheat("Increase Commander Level");
                game.Run("wait 0.1");
                Assert.Equal(1, ProfileManager.Instance.userProfile.commanderLevel);
                Assert.True(GameSession.Find<CommanderLevelUpPopup>().IsShowing);
                Assert.Equal("2.00%", GameSession.Text("oldCritRateText"));
                Assert.Equal("2.50%", GameSession.Text("newCritRateText"));
                // After the level up, the crit rate goes from 2% to 2.5%, and GetCritRate returns
                // 0.025 to five decimals.
                Assert.Equal(0.025f, CommanderLevelManager.Instance.GetCritRate(), 5);
            }
        }

        [Fact]
        public void StatisticsPopupShowsTheLifetimeCounts()
        {
            using (GameSession game = new GameSession())
            {
                WaitOnline();
                game.Cheat("Add 1K coins");
                game.Until(() => PointcutTrigger.IsIVAvailable(AdsLocation.ENTER_SECTION_BOOSTER));
                // The commands buy one damage upgrade and use one booster, then play 20 s before
                // the statistics popup opens.
                game.Run("click OnFirstBuy", "click btnDamage", "click btnMainMenu", "click boosterAdBtn/button", "wait 20", "click UIStatisticsPopup/Show");

                ProfileManager.StatProfile stats = ProfileManager.Instance.userProfile.Stats;
                Assert.True(stats.TotalEnemyKilled > 0);
                Assert.Equal(stats.TotalEnemyKilled.ToString(), GameSession.Text("txtEnemiesKilled"));
                Assert.Equal(stats.AmountOfDamageUpgrade.ToString(), GameSession.Text("txtDamageUpgrade"));
                Assert.Equal("1", GameSession.Text("txtBoosterUsed"));
                // At prestige level 0 the coin rate reads "x1".
                Assert.Equal("x1", GameSession.Text("txtCoinRate"));
                Assert.Equal("0", GameSession.Text("txtPrestigeLevel"));
            }
        }

        [Fact]
        public void SkillLabUpgradeNeedsEnoughCoinsAndAnUnlockedSkill()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OnFirstBuy");
                game.Cheat("TowerLevel +10", "TowerLevel +10", "TowerLevel +10");
                game.Run("click btnMainMenu", "click UISkillLabBtn/button", "wait 0.1");
                Assert.True(Coins < 500);
                Assert.DoesNotContain(Object.FindObjectsOfType<Button>(), b => b.name == "btnUpgrade" && b.interactable);
                // With fewer than 500 coins the upgrade call returns false, and the level stays 0.
                Assert.False(SkillLabManager.Instance.UpgradeSkill(SkillType.LASER));

                game.Cheat("Add 1M coins");
                game.Run("wait 0.1");
                bool[] upgradable = Object.FindObjectsOfType<Button>().Where(b => b.name == "btnUpgrade").Select(b => b.interactable).ToArray();
                // Twelve upgrade buttons are expected, in the order they are found, with only the
                // first five upgradable.
                Assert.Equal(new[] { true, true, true, true, true, false, false, false, false, false, false, false }, upgradable);
                // The text "Unlocked at level 35" must be on screen for a skill that is still
                // locked.
                Assert.Contains("Unlocked at level 35", Object.FindObjectsOfType<TMPro.TMP_Text>().Select(t => t.text));
                Assert.Equal(0, SkillLabManager.Instance.GetCurrentSkillLevel(SkillType.LASER));
            }
        }

        [Fact]
        public void RemovedAdsBoosterNeedsNoAdAndWaitsForItsCooldown()
        {
            using (GameSession game = new GameSession())
            {
                // The booster lasts 5 s here, so after 10.5 s it is over and the button is in
                // cooldown.
                Resources.Load<RewardConfig>("Configs/RewardConfig").BoosterDuration = 5;
                game.Run("click OnFirstBuy");
                game.Until(() => LoopWrapper.Instance.IsConfigRefreshed());
                atlas.IAP.IAPManager.CompletePurchaseForTest("gartanix_remove_ads");
                game.Run("wait 1", "click btnMainMenu", "click boosterAdBtn/button");
                Assert.True(GameManager.Instance.IsInBoostAdEffect);

                game.Run("wait 10.5");
                Assert.False(GameManager.Instance.IsInBoostAdEffect);
                Assert.False(Button("boosterAdBtn/button").interactable);
                // The countdown reads nine-odd minutes, and a click during it adds no booster use.
                Assert.StartsWith("0:9:", GameSession.Text("txtTime"));
                game.Run("click boosterAdBtn/button");
                Assert.Equal(1, ProfileManager.Instance.userProfile.Stats.BoosterUsed);

                // With the last booster moved 601 s into the past, the next click starts the
                // booster again.
                ProfileManager.Instance.userProfile.LastBoosterDate = DateTime.Now.AddSeconds(-601).ToBinary();
                game.Run("wait 0.1", "click boosterAdBtn/button");
                Assert.True(GameManager.Instance.IsInBoostAdEffect);
                Assert.Equal(2, ProfileManager.Instance.userProfile.Stats.BoosterUsed);
            }
        }

        [Fact]
        public void BossAndGiftRewardsDoubleOnlyWhenTheirOwnAdIsDelivered()
        {
            using (GameSession game = new GameSession())
            {
                double boss = 0;
                WaitOnline();
                game.Run("click OnFirstBuy");
                game.Cheat("TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "TowerLevel +10", "Reduce AP Ads Time");
                // A threshold of -1 makes the gift an ad offer, so its reward can be doubled.
                Set(ActionPhaseAdsManager.Instance, "adsThreshold", -1f);
                game.Until(() => GameSession.Active("giftButton"));
                double gift = ActionPhaseAdsManager.Instance.GetActionPhaseReward(false);
                game.Run("click giftButton");
                // The boss reward is captured from the event that opens its popup, so the popup
                // texts can be checked against it.
                UIEvent.UI_OPEN_BOSS_REWARD_CONTROLLER += reward => boss = reward;
                game.Cheat("Jump to Boss Wave");
                game.Until(() => GameSession.Active("popupBoss"));

                game.Run("wait 0.5", "click popupBoss/btnDoubleReward", "wait 0.5");
                Assert.Equal(LargeNumberDisplayer.NumberToString(boss * 2), Text("popupBoss/rewardText"));
                // After the boss reward is doubled, its double button is gone, and the gift popup
                // still shows the undoubled gift.
                Assert.False(Shown("popupBoss/btnDoubleReward"));
                Assert.Equal(LargeNumberDisplayer.NumberToString(gift), Text("popupAp/rewardText"));
                // No ad to offer: the wrapper takes no new request until 5 s after one has finished.
                Assert.False(Button("popupAp/btnDoubleReward").interactable);
                // Six seconds is more than the 5 s the wrapper waits, so the gift's own ad can now
                // double it.
                game.Run("wait 6", "click popupAp/btnDoubleReward", "wait 0.5");
                Assert.Equal(LargeNumberDisplayer.NumberToString(gift * 2), Text("popupAp/rewardText"));
                double before = Coins;
                game.Run("click popupBoss/OnOkBtnClicked");
                // Claiming the boss popup pays at least the doubled boss reward.
                Paid(before, boss * 2);
            }
        }
    }
}
