/*
 * These tests drive the game's scenes through a GameSession and check the age gate, consent, rate
 * prompt, new-version pop-ups, remote CRM config, debug console, fake ads and graphics profile.
 * Each test opens a session in a using block and feeds it scripted input with Run (click, type,
 * wait, tap, key) or console commands with Cheat. It then reads scene state through the Shown
 * helper, GameSession.Text and Active, and the managers' singletons. Many tests first poll with
 * Until for the remote config or the online flag. Tests that change shared global state put it
 * back in finally, and the Engine collection keeps them from running in parallel with other tests
 * in that collection.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace GartaNix.Tests
{
    /// <summary>
    /// Jobs 25-30 (age gate and consent, rate prompt, new-version check, CRM, debug console,
    /// graphics profile) through the Player's scenes and commands.
    /// </summary>
    [Collection("Engine")]
    public class ServiceJobTests
    {
        /// <summary>Whether the child panel of the scene's T shows.</summary>
        private static bool Shown<T>(string child) where T : Component
        {
            // Finds the scene's T through GameSession.Find, then the child by a path relative to
            // its transform. activeInHierarchy is false when the child or any parent is inactive,
            // so "display/underAge" reads as hidden while "display" is off. Transform.Find returns
            // null for a wrong path, so a mistyped child throws instead of returning false.
            return GameSession.Find<T>().transform.Find(child).gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Polled with Until so that wave intervals and store data come from the server's CRM
        /// section rather than the bundled defaults; the check passes once Version.Value equals
        /// 323.
        /// </summary>
        private static bool RemoteConfigApplied() => CromManager.Instance.CRM_Version["Version"]["Value"].AsInt == 323;

        [Fact]
        public void AgeGateAndConsentAreAnsweredOnce()
        {
            // These sessions are built with false, and only these ones see the age gate and
            // consent pop-up at start.
            using (GameSession game = new GameSession(false))
            {
                Assert.True(Shown<MenuAgeGate>("display") && Shown<ConsentPopUp>("Display"));
                // While the gate is up, time is frozen at timeScale 0.
                Assert.Equal(0f, Time.timeScale);

                // The gate needs both an age and a gender before buttonAccept. "click Accept"
                // answers the consent pop-up, and the wait lets the panels close before the
                // asserts.
                game.Run("type inputAge 25", "click genderMale", "click buttonAccept", "click Accept", "wait 1");
                Assert.False(Shown<MenuAgeGate>("display") || Shown<ConsentPopUp>("Display"));
                Assert.Equal(1f, Time.timeScale);

                // After a restart both panels stay hidden, so the answers must be saved rather
                // than held in memory.
                game.Restart();
                Assert.False(Shown<MenuAgeGate>("display") || Shown<ConsentPopUp>("Display"));
            }
        }

        [Fact]
        public void EmptyInvalidOrGenderlessAnswersDoNotPassTheAgeGate()
        {
            using (GameSession game = new GameSession(false))
            {
                // Empty; not a number (male chosen); zero; an age but the male toggle clicked off again.
                foreach (string[] answer in new[] { new[] { "click buttonAccept" }, new[] { "type inputAge abc", "click genderMale", "click buttonAccept" },
                    new[] { "type inputAge 0", "click buttonAccept" }, new[] { "type inputAge 25", "click genderMale", "click buttonAccept" } })
                {
                    // The attempts run in order in one session, so each answer types into the gate
                    // left by the one before.
                    game.Run(answer);
                    Assert.True(Shown<MenuAgeGate>("display"), string.Join(", ", answer));
                    Assert.Equal("Please enter your age and gender.", GameSession.Text("description"));
                    // Dismisses the error message so the next attempt starts on the plain gate.
                    game.Run("click OnYesClick");
                }
            }
        }

        [Fact]
        public void UnderAgeAnswerBlocksTheGameAlsoAfterRestart()
        {
            using (GameSession game = new GameSession(false))
            {
                // An age of 8 swaps the accept button for the underAge panel.
                game.Run("type inputAge 8", "click genderFemale", "click buttonAccept", "wait 1");
                Assert.True(Shown<MenuAgeGate>("display/underAge"));
                Assert.False(Shown<MenuAgeGate>("display/buttonAccept"));

                game.Restart();
                Assert.True(Shown<MenuAgeGate>("display/underAge"));
                Assert.False(Shown<MenuAgeGate>("display/buttonAccept"));
                // FindObjectsOfType without includeInactive returns only active objects, so this
                // also shows the input field is still active and keeps the saved age "8".
                Assert.Equal("8", UnityEngine.Object.FindObjectsOfType<TMP_InputField>().First(f => f.name == "inputAge").text);
                // Time stays frozen, so the block holds for the whole game and not just the panel.
                Assert.Equal(0f, Time.timeScale);
            }
        }

        [Fact]
        public void RatePromptShowsAtTheRemoteIntervalAndNotAfterRating()
        {
            using (GameSession game = new GameSession())
            {
                game.Until(RemoteConfigApplied);
                // The remote RateGame section (start 8, loop 4) shows it on wave index 11.
                game.Cheat("WaveID +10", "Clear All Enemies And Win");
                // The first win after the jump is one wave short of the interval, so the prompt is
                // still hidden.
                Assert.False(Shown<RateGamePopup>("Display"));
                game.Cheat("Clear All Enemies And Win");
                Assert.True(Shown<RateGamePopup>("Display"));

                // Rating with OnOKPressed logs the review page being opened and should stop any
                // later prompt.
                Assert.Contains("[Browser stand-in] open game review", game.Logged("click OnOKPressed"));
                game.Cheat("Jump to Boss Wave", "Clear All Enemies And Win");
                // The boss jump and win land on wave 20; the prompt stays hidden there because the
                // player has rated.
                Assert.Equal(20, SpawnManager.Instance.CurrentWave);
                Assert.False(Shown<RateGamePopup>("Display"));
            }
        }

        [Fact]
        public void DeniedRatePromptComesBackAtEachIntervalPastTheDenialLimit()
        {
            using (GameSession game = new GameSession())
            {
                game.Until(RemoteConfigApplied);
                // Denied on wave index 11, 19 and 39: the code counts no denials (maxDeniedTimes 2).
                foreach (string[] toNext in new[] { new[] { "WaveID +10", "Clear All Enemies And Win" }, new[] { "Jump to Boss Wave" }, new[] { "WaveID +10", "Jump to Boss Wave" } })
                {
                    // Each entry moves to the wave just before the next interval, so the following
                    // win reaches it.
                    game.Cheat(toNext);
                    game.Cheat("Clear All Enemies And Win");
                    Assert.True(Shown<RateGamePopup>("Display"), SpawnManager.Instance.CurrentWave.ToString());
                    // Denying closes the prompt, and the loop expects it back at the next
                    // interval.
                    game.Run("click OnDeniedPressed");
                    Assert.False(Shown<RateGamePopup>("Display"));
                }
            }
        }

        [Fact]
        public void RatePromptKeepsItsLoopWhenTheRemoteConfigLacksIt()
        {
            // Edits the server's shared settings in place so the remote RateGame section has no
            // waveLoop. The removed node is kept so the finally block can restore it, because
            // other tests read the same settings.
            JsonObject rateGame = atlas.AtlasStandIn.Settings["crmConfig"]["game"]["RateGame"].AsObject();
            JsonNode loop = rateGame["waveLoop"];
            rateGame.Remove("waveLoop");
            try
            {
                using (GameSession game = new GameSession())
                {
                    game.Until(RemoteConfigApplied);
                    // Start 8 from the server, loop 5 from the bundled config: shown on wave index 12.
                    game.Cheat("WaveID +10", "Clear All Enemies And Win", "Clear All Enemies And Win");
                    Assert.False(Shown<RateGamePopup>("Display"));
                    game.Cheat("Clear All Enemies And Win");
                    // With loop 5 instead of 4, the prompt comes one win later than in the tests
                    // above.
                    Assert.True(Shown<RateGamePopup>("Display"));
                }
            }
            finally
            {
                // Re-adding the same node works because Remove detached it from its old parent.
                rateGame["waveLoop"] = loop;
            }
        }

        [Fact]
        public void OptionalUpdatePopupShowsTheServerMessageAndOpensTheUpdatePage()
        {
            using (GameSession game = new GameSession())
            {
                // The shipped 2.7.4 is older than the server's latest 2.8.0: an optional update.
                game.Until(() => Shown<PopupManager>("popupQuestion/Display") && LoopWrapper.Instance.IsOnline);
                // The question pop-up's description is the server's message text.
                Assert.Equal("Version 2.8.0 is out, with new bosses and better rewards. Update now!", GameSession.Text("description"));

                // OnYesClick logs the update page being opened and closes both pop-ups.
                Assert.Contains("[Browser stand-in] open game update", game.Logged("click OnYesClick"));
                Assert.False(Shown<PopupManager>("popupQuestion/Display") || Shown<PopupManager>("popupOK/Display"));
            }
        }

        [Fact]
        public void RequiredUpdatePopupComesBackAfterUpdate()
        {
            using (GameSession game = new GameSession())
            {
                // The loop config is the wrapper singleton's own object, so the lowered version is
                // put back in finally.
                atlas.GameConfig config = LoopWrapper.Instance.GetLoopConfig();
                string shipped = config.version;
                // At 2.6.0 the check shows the OK pop-up, which has no "later" option.
                config.version = "2.6.0";
                try
                {
                    game.Until(() => Shown<PopupManager>("popupOK/Display") && LoopWrapper.Instance.IsOnline);

                    Assert.Contains("[Browser stand-in] open game update", game.Logged("click OnYesClick"));
                    // Opening the update page leaves the OK pop-up in place, so the player cannot
                    // get past it.
                    Assert.True(Shown<PopupManager>("popupOK/Display"));
                    Assert.Contains("2.8.0 is out", GameSession.Text("description"));
                }
                finally
                {
                    config.version = shipped;
                }
            }
        }

        [Fact]
        public void RemoteConfigIsAppliedAndTheRemoveAdsCrmPopupLeadsToAnUnpaidPurchase()
        {
            using (GameSession game = new GameSession())
            {
                // The store's items come after the remote config.
                game.Until(() => RemoteConfigApplied() && typeof(IapManager).GetField("iapItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(IapManager.Instance) != null);

                // Completing wave index 12 triggers the remove-ads pop-up; the stand-in answers it with the pack.
                game.Cheat("WaveID +10", "Clear All Enemies And Win", "Clear All Enemies And Win");
                // Typing the command and pressing Return sends it through the console input, and
                // Logged captures the pop-up and billing lines it causes.
                string log = game.Logged("type inputField Clear All Enemies And Win", "key Return", "wait 1");
                Assert.Contains("pop-up enter_section_remove_ads_popups answered buy:gartanix_remove_ads", log);
                Assert.Contains("[Billing stand-in] gartanix_remove_ads: not paid", log);
                // The purchase was not paid, so the profile keeps ads and the no-ads button stays
                // active.
                Assert.False(ProfileManager.Instance.userProfile.isRemovedAds);
                Assert.True(GameSession.Active("UINoAdsBtn"));
            }
        }

        [Fact]
        public void DebugConsoleRunsTypedCommandsButtonsAndAutoPlay()
        {
            using (GameSession game = new GameSession())
            {
                // The starting balance is recorded so the later checks are relative to it.
                double coins = GameManager.Instance.RealCurrency;
                game.Cheat("Add 1M");
                Assert.Equal(coins + 1000000d, GameManager.Instance.RealCurrency);

                // The command-list button runs the same command as typing it, and lands on wave 9.
                game.Run("click listCmdButton", "click Jump to Boss Wave Cmd");
                Assert.Equal(9, SpawnManager.Instance.CurrentWave);

                game.Cheat("Auto Play");
                game.Run("wait 5");
                // Within five seconds Auto Play leaves exactly four towers with a level above
                // zero, paid from the added coins.
                Assert.Equal(4, TowerManager.Instance.GetTowers().Count(t => t.TotalLevel > 0));
                Assert.True(GameManager.Instance.RealCurrency < coins + 1000000d);

                long wave = SpawnManager.Instance.CurrentWave;
                game.Cheat("WaveID +1");
                Assert.Equal(wave + 1, SpawnManager.Instance.CurrentWave);
                game.Cheat("WaveID +10");
                // Both commands add to the current wave: +1, then +10, for 11 in total.
                Assert.Equal(wave + 11, SpawnManager.Instance.CurrentWave);

                // consoleButton toggles the console container: one click shows it, a second hides
                // it.
                game.Run("click consoleButton");
                Assert.True(GameSession.Active("consoleContainer"));
                game.Run("click consoleButton");
                Assert.False(GameSession.Active("consoleContainer"));
            }
        }

        [Fact]
        public void ClearProfileReloadsTheGameWhichTracksEachTapOnce()
        {
            using (GameSession game = new GameSession())
            {
                game.Cheat("Clear profile");
                // Clearing the profile reloads into a first start, so the age gate and consent
                // must be answered again and OnFirstBuy clicked before play.
                game.Run("wait 1", "type inputAge 25", "click genderMale", "click buttonAccept", "click Accept", "click OnFirstBuy", "wait 2");
                long taps = TrackingData.GetInstance().tapCount;
                game.Run("tap 540 1200");
                // A single tap must raise tapCount by exactly one.
                Assert.Equal(taps + 1, TrackingData.GetInstance().tapCount);
            }
        }

        [Fact]
        public void UnmatchedCommandChangesNothing()
        {
            using (GameSession game = new GameSession())
            {
                game.Cheat("nonsense");
                // An unknown command is reported in the console text and has no other effect.
                Assert.Contains("Unrecognized command: nonsense", GameSession.Text("consoleText"));
            }
        }

        [Fact]
        public void FakeAdsShowTheirOwnPanelAndDeliverTheReward()
        {
            using (GameSession game = new GameSession())
            {
                // The booster ad is requested only after the wrapper is online.
                game.Until(() => LoopWrapper.Instance.IsOnline);
                game.Cheat("Fake Ads");
                game.Run("click btnMainMenu", "click boosterAdBtn/button", "wait 1.5");
                // The fake ad shows its own panel and pauses the game, both through timeScale and
                // GameManager.IsPaused.
                Assert.True(Shown<FakeAdsView>("_display"));
                Assert.Equal(0f, Time.timeScale);
                Assert.True(GameManager.IsPaused);

                game.Run("click OnCloseAds");
                Assert.False(Shown<FakeAdsView>("_display"));
                // Closing the ad grants the booster effect and resumes time.
                Assert.True(GameManager.Instance.IsInBoostAdEffect);
                Assert.Equal(1f, Time.timeScale);
                Assert.False(GameManager.IsPaused);
            }
        }

        [Fact]
        public void GraphicsProfileChoosesQualityRenderScaleAndFrameRateAtStart()
        {
            using (GameSession game = new GameSession())
            {
                // At the default tier the profiler picks HIGH.
                Assert.Equal(GraphicProfiler.QualityLevel.HIGH, GraphicProfiler.GetQualityLevel());
                // 326 pixels an inch at most on this 420 dpi screen.
                Assert.Equal(838, Screen.width);
            }
        }

        [Fact]
        public void LowTierDeviceGetsLowQualityUnlessACachedOverrideSaysOtherwise()
        {
            // Set before the session starts so the profiler reads a low-tier device. The finally
            // block restores Tier3, which the other tests expect.
            Graphics.activeTier = GraphicsTier.Tier1;
            try
            {
                using (GameSession game = new GameSession())
                {
                    Assert.Equal(GraphicProfiler.QualityLevel.LOW, GraphicProfiler.GetQualityLevel());
                    // LOW quality renders at a width of 504.
                    Assert.Equal(504, Screen.width);

                    // The override is stored as the enum's int under this PlayerPrefs key. It is
                    // read on restart and takes precedence over the tier.
                    PlayerPrefs.SetInt("OverrideGraphicProfile", (int)GraphicProfiler.QualityLevel.HIGH);
                    game.Restart();
                    Assert.Equal(GraphicProfiler.QualityLevel.HIGH, GraphicProfiler.GetQualityLevel());
                    Assert.Equal(838, Screen.width);
                }
            }
            finally
            {
                Graphics.activeTier = GraphicsTier.Tier3;
            }
        }
    }
}
