using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using GartaNix;
using UnityEngine;
using Xunit;

namespace GartaNix.Tests
{
    /// <summary>
    /// Starts the loopback stand-in of the publisher's server and the wrapper once, online, with a
    /// fresh save folder.
    /// </summary>
    public sealed class WrapperFixture : IDisposable
    {
        public readonly atlas.LoopbackServer Server = new atlas.LoopbackServer();

        public WrapperFixture()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "gartanix-wrapper-" + Guid.NewGuid()));
            Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, Server.Url);
            if (LoopWrapper.Instance.GetLoopConfig() == null)
            {
                LoopWrapper.Instance.Start();
            }
            WrapperTests.Run(() => LoopWrapper.Instance.IsConfigRefreshed());
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>An ad listener that replaces itself with a new one from inside each handler.</summary>
    public class ReplacingAdListener : DispatchProxy
    {
        internal int Calls;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls++;
            atlas.AdsManager.UnregisterAdListener((atlas.AdsManager.IAdsListener)(object)this);
            atlas.AdsManager.RegisterAdListener(Create<atlas.AdsManager.IAdsListener, ReplacingAdListener>());
            return null;
        }
    }

    public class WrapperTests : IClassFixture<WrapperFixture>
    {
        private readonly WrapperFixture fixture;

        public WrapperTests(WrapperFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Runs frames and the wrapper's update (as LoopAppUnity does) until the condition holds;
        /// server answers arrive in real time.
        /// </summary>
        internal static void Run(Func<bool> until)
        {
            for (int i = 0; i < 1000 && !until(); i++)
            {
                EngineHost.Wait(0.05f);
                LoopWrapper.Instance.Update(0.05f);
                Thread.Sleep(2);
            }
            Assert.True(until());
        }

        [Fact]
        public void OnlineFollowsTheFederationProbe()
        {
            string unanswered;
            using (atlas.LoopbackServer closed = new atlas.LoopbackServer())
            {
                unanswered = closed.Url;
            }
            LoopWrapper.INTERNET_STATUS? status = null;
            LoopWrapper.InternetStatusCallback onStatus = probed => status = probed;
            LoopWrapper.Instance.RegisterInternetStatusCallback(onStatus);

            Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, unanswered);
            LoopWrapper.Instance.ForceUpdateInternetStatus();
            Run(() => status == LoopWrapper.INTERNET_STATUS.DISCONNECTED);
            bool onlineWithoutServer = LoopWrapper.Instance.IsOnline;

            Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, fixture.Server.Url);
            LoopWrapper.Instance.ForceUpdateInternetStatus();
            Run(() => status == LoopWrapper.INTERNET_STATUS.CONNECTED);
            LoopWrapper.Instance.UnregisterInternetStatusCallback(onStatus);

            Assert.False(onlineWithoutServer);
            Assert.True(LoopWrapper.Instance.IsOnline);
        }

        /// <summary>
        /// The stand-in server's latest version is 2.8.0 (the older versions' popups are in ServiceJobTests).
        /// </summary>
        [Fact]
        public void LatestVersionShowsNoPopup()
        {
            atlas.GameConfig config = LoopWrapper.Instance.GetLoopConfig();
            string shipped = config.version;
            config.version = "2.8.0";
            string shown = null;
            Action<string, Action, Action> onQuestion = (body, update, later) => shown = "question";
            Action<string, Action> onOk = (body, update) => shown = "ok";
            Action onEnd = () => shown = shown ?? "none";
            UIEvent.UI_SHOW_QUESTION_POPUP += onQuestion;
            UIEvent.UI_SHOW_OK_POPUP += onOk;
            UIEvent.END_NEW_VERSION_POPUP += onEnd;
            GameObject check = new GameObject("NewVersion");
            check.AddComponent<NewVersionUtils>();
            Run(() => shown != null);
            UIEvent.UI_SHOW_QUESTION_POPUP -= onQuestion;
            UIEvent.UI_SHOW_OK_POPUP -= onOk;
            UIEvent.END_NEW_VERSION_POPUP -= onEnd;
            UnityEngine.Object.Destroy(check);
            config.version = shipped;

            Assert.Equal("none", shown);
        }

        // Calls a native callback of the wrapper (or the SDK wrapper) as the native side would.
        private static void Native(Type type, string callback, params object[] args)
        {
            type.GetMethod(callback, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary>
        /// Started while the server does not answer, the wrapper probes again and initialises the
        /// libraries once the server answers.
        /// </summary>
        [Fact]
        public void LibrariesInitialiseWhenAProbeAfterAFailedFirstOneIsAnswered()
        {
            LoopWrapper.Instance.OnApplicationQuit();
            typeof(ElraLix.Singleton<LoopWrapper>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            using (atlas.LoopbackServer closed = new atlas.LoopbackServer())
            {
                Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, closed.Url);
            }
            LoopWrapper.Instance.Start();
            Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, fixture.Server.Url);
            LoopWrapper.Instance.ForceUpdateInternetStatus();

            Run(() => LoopWrapper.Instance.IsAllLibsInitialized && LoopWrapper.Instance.IsOnline);
        }

        /// <summary>
        /// Each wall post reports to the callback of its own share, and a failed post as FAILED; a
        /// failed user id lookup is reported as FAILED too (the stand-in answers success, so the
        /// failures come from the native callbacks).
        /// </summary>
        [Fact]
        public void SocialResultsReachTheirOwnCallbackAndFailuresAreReportedAsFailed()
        {
            List<LoopWrapper.SocialResultCode> first = new List<LoopWrapper.SocialResultCode>();
            List<LoopWrapper.SocialResultCode> second = new List<LoopWrapper.SocialResultCode>();
            LoopWrapper.Instance.FacebookShare("Wave 12 done", "GartaNix", "share.png", "GartaNix", first.Add);
            Run(() => first.Count == 1);
            LoopWrapper.Instance.FacebookShare("Wave 13 done", "GartaNix", "share.png", "GartaNix", second.Add);
            Run(() => second.Count == 1);
            Native(typeof(LoopWrapper), "OnFacebookPostToWallResult", false, "post failed");
            Run(() => second.Count == 2);
            LoopWrapper.Instance.UnregisterFacebookPostToWallResultCallback(second.Add);

            List<LoopWrapper.SocialResultCode> userId = new List<LoopWrapper.SocialResultCode>();
            LoopWrapper.Instance.LogInGameService(null);
            Run(() => LoopWrapper.Instance.IsGameServiceLoggedIn());
            LoopWrapper.Instance.GetGameServiceUserID((code, id, error) => userId.Add(code));
            Run(() => userId.Count == 1);
            Native(typeof(LoopWrapper), "OnGameSNSGetUserIdResult", false, string.Empty, "lookup failed");
            Run(() => userId.Count == 2);

            Assert.Equal(new[] { LoopWrapper.SocialResultCode.SUCCESSFUL }, first);
            Assert.Equal(new[] { LoopWrapper.SocialResultCode.SUCCESSFUL, LoopWrapper.SocialResultCode.FAILED }, second);
            Assert.Equal(new[] { LoopWrapper.SocialResultCode.SUCCESSFUL, LoopWrapper.SocialResultCode.FAILED }, userId);
        }

        /// <summary>
        /// A config callback registered after the fetch gets the fetched config; a leaderboard
        /// reply with no callback registered is dropped.
        /// </summary>
        [Fact]
        public void LateConfigCallbackGetsTheConfigAndAnUnclaimedLeaderboardReplyIsDropped()
        {
            Run(() => LoopWrapper.Instance.GetGameCampaignStatus() == LoopWrapper.ACTION_RESULT.SUCCESSFUL);
            string delivered = null;
            LoopWrapper.Instance.SetConfigCallbackAction(config => delivered = config);
            LoopWrapper.Instance.SetConfigCallbackAction(null);
            LoopWrapper.Instance.GetTopLeaderboard();

            Assert.Null(Record.Exception(() => LoopWrapper.Instance.Update(0.05f)));
            Assert.False(string.IsNullOrEmpty(delivered));
            Assert.Equal(LoopWrapper.Instance.GetGameCampaign(), delivered);
        }

        [Fact]
        public void TheNewGenderIsSavedWithTheAge()
        {
            LoopWrapper.Instance.SetAgeAndGender(30, LoopWrapper.Gender.FEMALE);

            Assert.Contains("\"gender\":" + (int)LoopWrapper.Gender.FEMALE, LoopWrapper.Instance.LoadFileUnSafe("UserProfile.dat"));
        }

        [Fact]
        public void BuyingBeforeTheItemsAreLoadedIsRefused()
        {
            Assert.False(new LoopWrapper().BuyItem("gartanix_remove_ads"));
        }

        /// <summary>
        /// Listeners that replace themselves while handling an ad event do not stop the others
        /// from hearing it.
        /// </summary>
        [Fact]
        public void AdListenersMayReplaceThemselvesWhileHandlingAnEvent()
        {
            atlas.AdsManager.IAdsListener first = DispatchProxy.Create<atlas.AdsManager.IAdsListener, ReplacingAdListener>();
            atlas.AdsManager.IAdsListener second = DispatchProxy.Create<atlas.AdsManager.IAdsListener, ReplacingAdListener>();
            atlas.AdsManager.RegisterAdListener(first);
            atlas.AdsManager.RegisterAdListener(second);

            Native(typeof(atlas.AdsManager), "OnAdLoaded", (int)atlas.AdsManager.AdType.BANNER, 0, "test_location");

            Assert.Equal(1, ((ReplacingAdListener)(object)first).Calls);
            Assert.Equal(1, ((ReplacingAdListener)(object)second).Calls);
        }
    }
}
