/*
 * Drives the menu-side jobs through a fresh GameSession in each test, typing, clicking, waiting
 * and sending console cheats as a player would. It then reads mixer levels, text objects, active
 * states, profile fields, captured logs and recorded tracking events. The helpers find objects
 * across the whole scene by name, or by a child path under the first component of a type. Tests
 * that call Restart check that settings and progress come back from the session's data folder.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GartaNix.Tests
{
    /// <summary>
    /// Jobs 18-24 (settings, main menu, tutorials, saving, sound, tracking, push
    /// notifications) through the running game.
    /// </summary>
    [Collection("Engine")]
    public class MenuJobTests
    {
        /// <summary>
        /// Reads an exposed AudioMixer parameter in decibels; GetFloat's result is ignored, so an
        /// unknown name reads as 0.
        /// </summary>
        private static float Mixer(string name)
        {
            SoundMgr.Instance.currentMixer.GetFloat(name, out float db);
            return db;
        }

        /// <summary>
        /// Returns every legacy Text with that name, because popups can spawn several "(Clone)"
        /// objects that share a name.
        /// </summary>
        private static string[] Texts(string name) => Object.FindObjectsOfType<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();

        /// <summary>
        /// Starts at the first object of type T and follows a slash-separated child path; a wrong
        /// path throws NullReferenceException when .gameObject is read from the null Transform.
        /// </summary>
        private static GameObject Part<T>(string name) where T : Component => GameSession.Find<T>().transform.Find(name).gameObject;

        [Fact]
        public void SettingsMuteSoundAndMusicSwitchLanguageAndShowCredits()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click btnMainMenu", "click OpenSettings", "wait 1", "click btnSound", "click btnMusic", "click French", "click btnAbout", "wait 1");

                // -80 dB is the lowest level a Unity AudioMixer takes, so both channels are fully
                // muted.
                Assert.Equal(-80f, Mixer("SFXVolume"));
                Assert.Equal(-80f, Mixer("MusicVolume"));
                // French is chosen after both mutes, so the on/off labels are checked in French.
                Assert.Equal("Désactivé", GameSession.Text("txtSoundOnOff"));
                Assert.Equal("Désactivé", GameSession.Text("txtMusicOnOff"));
                // The about texts end in a newline, and Contains on an array needs an exact
                // element match.
                Assert.Contains("Merci de défendre la ligne !\n", Texts("content(Clone)"));
                Assert.Contains("Crédits\n", Texts("title(Clone)"));
            }
        }

        [Fact]
        public void LanguageAndMuteSurviveARestartAndALanguageWithoutATableFallsBackToEnglish()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OpenSettings", "wait 1", "click French", "click btnSound");
                // Restart keeps the data folder, so the language and the sound mute must be read
                // back from saved data.
                game.Restart();
                game.Run("click OpenSettings", "wait 1");

                Assert.Equal("Désactivé", GameSession.Text("txtSoundOnOff"));
                // Only sound was muted before the restart, so music still reads "Activé".
                Assert.Equal("Activé", GameSession.Text("txtMusicOnOff"));
                Assert.Equal(-80f, Mixer("SFXVolume"));
                Assert.True(Part<UISettingsPopup>("content/French").GetComponent<Toggle>().isOn);

                // German has no table, so the label falls back to English "On", and choosing
                // German turns the French toggle off.
                game.Run("click German");
                Assert.Equal("On", GameSession.Text("txtMusicOnOff"));
                Assert.False(Part<UISettingsPopup>("content/French").GetComponent<Toggle>().isOn);
            }
        }

        [Fact]
        public void MainMenuShowsBadgesSignsInForTheLeaderboardOpensMoreGamesAndHides()
        {
            using (GameSession game = new GameSession())
            {
                // The leaderboard sign-in and the more-games call below need the wrapper online
                // first.
                game.Until(() => GartaNix.LoopWrapper.Instance.IsOnline);
                // The wave is put straight at the prestige requirement before the menu opens; the
                // badge asserts after it rely on that state.
                SpawnManager.Instance.CurrentWave = PrestigeManager.Instance.RequiredWave;
                game.Run("click btnMainMenu", "wait 1");
                Assert.True(Part<UIMainMenu>("Display").activeSelf);
                Assert.True(Part<UIMainMenuNotification>("image").activeSelf);
                Assert.True(Part<UIMainMenu>("Display/btnMoreGame/_notificationIcon").activeSelf);

                // Logged captures Console output only while these commands run, which is where the
                // leaderboard and more-games lines are written.
                string log = game.Logged("click btnLeaderboard/button", "wait 1", "click btnMoreGame/OnClick");
                Assert.Contains("[Social stand-in] leaderboard", log);
                Assert.Contains("[IGP stand-in] more games", log);
                Assert.True(GartaNix.LoopWrapper.Instance.IsGameServiceLoggedIn());

                // Closing the menu hides its Display panel and leaves only the btnMainMenu button
                // active.
                game.Run("click btnClose", "wait 1.1");
                Assert.False(Part<UIMainMenu>("Display").activeSelf);
                Assert.True(Part<UIMainMenu>("btnMainMenu").activeSelf);

                // Escape opens the quit popup; confirming there is what sets
                // EngineHost.QuitRequested.
                game.Run("key Escape", "click OnQuitBtnClicked");
                Assert.True(EngineHost.QuitRequested);
            }
        }

        [Fact]
        public void UnpaidPurchaseAndEmptyRestoreLeaveAdsOnAndATestPaidPurchaseRemovesThem()
        {
            using (GameSession game = new GameSession())
            {
                // Purchases and restores are only tried once the wrapper reports its config
                // refreshed.
                game.Until(() => GartaNix.LoopWrapper.Instance.IsConfigRefreshed());
                string log = game.Logged("wait 1", "click UINoAdsBtn", "click UIRestoreTransactionBtn", "click btnMainMenu", "wait 6");
                Assert.Contains("[Billing stand-in] gartanix_remove_ads: not paid", log);
                Assert.Contains("[Billing stand-in] restore: nothing to restore", log);
                Assert.False(ProfileManager.Instance.userProfile.isRemovedAds);
                Assert.True(Part<UIMainMenu>("Display/boosterAdBtn/adIcon").activeSelf);

                // The purchase is completed from outside the UI, and one more second of game time
                // lets the game apply it to the profile, the ad icon and the OK popup.
                atlas.IAP.IAPManager.CompletePurchaseForTest("gartanix_remove_ads");
                game.Run("wait 1");
                Assert.True(ProfileManager.Instance.userProfile.isRemovedAds);
                Assert.False(Part<UIMainMenu>("Display/boosterAdBtn/adIcon").activeSelf);
                Assert.Equal("Purchase successful. Ads are removed!", Part<PopupManager>("popupOK/Display/description").GetComponent<TMPro.TMP_Text>().text);
            }
        }

        [Fact]
        public void EscapeOpensTheQuitPopupAndASecondEscapeClosesIt()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("key Escape");
                Assert.True(Part<UIQuitPopup>("panel").activeSelf);
                // A second Escape only closes the popup and does not request a quit.
                game.Run("key Escape");
                Assert.False(Part<UIQuitPopup>("panel").activeSelf);
                Assert.False(EngineHost.QuitRequested);
            }
        }

        [Fact]
        public void TapTutorialShowsOnTheFirstWaveAndTheMissionTutorialUntilTheMainMenuOpens()
        {
            using (GameSession game = new GameSession())
            {
                // Three seconds into the first wave, the tap tutorial is showing.
                game.Run("wait 3");
                Assert.True(Part<UITutoStep1Container>("uiTutoStep1").activeSelf);
                SpawnManager.Instance.CurrentWave = 9;
                // From wave 9, one win ends the tap tutorial and brings up the mission tutorial.
                game.Cheat("Clear All Enemies And Win");
                game.Run("wait 3");
                Assert.False(Part<UITutoStep1Container>("uiTutoStep1").activeSelf);
                Assert.True(Part<MissionTutorial>("tutorialDisplay").activeSelf);

                game.Run("click btnMainMenu");
                Assert.False(Part<MissionTutorial>("tutorialDisplay").activeSelf);
                // Opening the main menu hides the mission tutorial and records SeenStep7 in the
                // saved profile.
                Assert.True(ProfileManager.Instance.userProfile.Tutos.SeenStep7);
            }
        }

        [Fact]
        public void ProfileSkillLabAndMissionsSurviveARestart()
        {
            using (GameSession game = new GameSession())
            {
                game.Cheat("Add 1M coins");
                game.Run("click OnFirstBuy", "click btnDamage");
                game.Cheat("TowerLevel +10", "TowerLevel +10", "TowerLevel +10");
                // The skill is upgraded through the manager directly, not through the skill lab
                // UI.
                SkillLabManager.Instance.UpgradeSkill(SkillType.LASER);
                game.Cheat("WaveID +10");
                game.Cheat("Clear All Enemies And Win");
                game.Run("wait 5");
                game.Cheat("Complete Mission");
                game.Run("wait 1");
                // Coins, active mission and damage level are captured before the restart and must
                // come back unchanged.
                double coins = ProfileManager.Instance.userProfile.Currency;
                MissionID mission = MissionManager.Instance.ActiveMissionID;
                long damage = ProfileManager.Instance.userProfile.TowerProfiles[0].DamageLevel;
                game.Restart();
                game.Run("wait 3");

                Assert.Equal(coins, ProfileManager.Instance.userProfile.Currency);
                Assert.Equal(damage, ProfileManager.Instance.userProfile.TowerProfiles[0].DamageLevel);
                Assert.Equal(1, SkillLabManager.Instance.GetCurrentSkillLevel(SkillType.LASER));
                // The skill lab button is interactable after the restart only if the tower levels
                // that unlock it were saved.
                Assert.True(GameSession.Find<UISkillLabBtn>().GetComponentInChildren<Button>().interactable);
                Assert.Equal(mission, MissionManager.Instance.ActiveMissionID);
                Assert.True(MissionManager.Instance.IsActiveMissionCompleted);
            }
        }

        [Fact]
        public void SoundEffectsPlayByIdOnPooledSourcesAndTheMusicSwitchesForBossWaves()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("click OpenSettings");
                // Looks up the clip mapped to UI_POPUP_OPEN in the sound database; the assert then
                // looks for a pooled SFX channel that is playing exactly that clip.
                AudioClip open = SoundMgr.Instance.m_database.soundMappingList.Find(m => m.id == SoundDefine.ID.UI_POPUP_OPEN).data.GetClip();
                Assert.Contains(SoundMgr.Instance.sfxAudioSrcChannel, c => c.audioSource.isPlaying && c.audioSource.clip == open);

                MusicController music = GameSession.Find<MusicController>();
                Assert.True(music.IsUsingNormalSong);
                // With the wave at 3, one win moves to a wave that uses the boss song, and the
                // next win returns to the normal song.
                SpawnManager.Instance.CurrentWave = 3;
                game.Cheat("Clear All Enemies And Win");
                game.Run("wait 4");
                Assert.True(music.IsUsingBossSong);
                game.Cheat("Clear All Enemies And Win");
                game.Run("wait 4");
                Assert.True(music.IsUsingNormalSong);
            }
        }

        [Fact]
        public void TrackingEventsReachTheSdkWithTheirParameters()
        {
            using (GameSession game = new GameSession())
            {
                // Sent is cleared first so that Single only sees events from this test.
                atlas.Glot.Event.Sent.Clear();
                game.Run("click btnMainMenu");
                game.Cheat("Clear All Enemies And Win");

                // Single fails if the event was sent zero times or more than once.
                atlas.Glot.Event button = atlas.Glot.Event.Sent.Single(e => e.Type == 339683);
                // Parameters hold boxed values, so the expected value is cast to int; a boxed int
                // never equals a boxed long.
                Assert.Equal((int)TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_MAIN_MENU, button.Parameters["button_name"]);
                atlas.Glot.Event wave = atlas.Glot.Event.Sent.Single(e => e.Type == 51906);
                Assert.Equal(111513, wave.Parameters["result"]);
                // This parameter is boxed as a long, so the expected value is written as 1L.
                Assert.Equal(1L, wave.Parameters["progress_index02"]);
            }
        }

        [Fact]
        public void DebugConsoleRunsTheLineAsEditedAfterTabAndPassesATypedArgument()
        {
            using (GameSession game = new GameSession())
            {
                string arg = null;
                // The new command takes a string parameter; "Echo 42" must hand it the text after
                // the command name.
                MonoSingleton<DebugConsoleView>.Instance.AddDebugCommand("Echo", new DebugConsoleView.StringParamDelegateCommand(a => arg = a));
                game.Cheat("Echo 42");
                Assert.Equal("42", arg);

                double coins = GameManager.Instance.RealCurrency;
                long wave = SpawnManager.Instance.CurrentWave;
                // "Add 1K" is typed and Tab is pressed, but what Return sends afterwards is the
                // newly typed line: the wave moves by one and the coins stay unchanged.
                game.Run("type inputField Add 1K", "key Tab");
                game.Cheat("WaveID +1");
                // A second Tab followed by a click on the list button does not run "Add 1K"
                // either, as the unchanged coins show.
                game.Run("type inputField Add 1K", "key Tab", "click listCmdButton");
                Assert.Equal(wave + 1, SpawnManager.Instance.CurrentWave);
                Assert.Equal(coins, GameManager.Instance.RealCurrency);
            }
        }

        [Fact]
        public void LocalNotificationsAreScheduledOnPauseAndQuitAndCancelledOnResume()
        {
            using (GameSession game = new GameSession())
            {
                // Losing focus schedules four local notifications, one of them the vault-full
                // reminder.
                game.Run("focus false");
                Assert.Equal(4, atlas.OnlineLibsUtils.LocalNotifications.Count);
                Assert.Contains(atlas.OnlineLibsUtils.LocalNotifications, n => n.subject == "Your vault is full");
                // Regaining focus cancels every notification, and quitting schedules the four
                // again.
                game.Run("focus true");
                Assert.Empty(atlas.OnlineLibsUtils.LocalNotifications);
                game.Run("quit");
                Assert.Equal(4, atlas.OnlineLibsUtils.LocalNotifications.Count);
            }
        }
    }
}
