using System;
using System.IO;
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
        public void RewardedAdRequestEndsInIvFinishedWithTheReward()
        {
            AdsLocation location = AdsLocation.ENTER_SECTION_SKILL_AD;
            PointcutTrigger.Fire(location);
            Run(() => PointcutTrigger.IsIVAvailable(location));

            string calls = string.Empty;
            bool? delivered = null;
            Action<AdsLocation, bool> onIvFinished = (finished, reward) => delivered = reward;
            GameEvents.ON_IV_FINISHED += onIvFinished;
            // Built as ActionPhaseAdsManager builds its requests.
            var request = new LoopWrapper.AdsIvPointcutRequest(PointcutTrigger.GetLocationString(location), false);
            request.onAdView = () => calls += "view ";
            request.onIncentivizedAdReward = (res, rewardName, pointcut) =>
            {
                calls += "reward ";
                GameEvents.ON_IV_FINISHED(location, res);
            };
            request.onAdFinished = waitingForDelivery => calls += "finished";
            request.onAdError = () => GameEvents.ON_IV_FINISHED(location, false);
            LoopWrapper.Instance.TriggerIVPointcut(request);
            Run(() => calls.EndsWith("finished"));
            GameEvents.ON_IV_FINISHED -= onIvFinished;

            Assert.Equal("view reward finished", calls);
            Assert.True(delivered);
        }

        [Fact]
        public void FailedPurchaseLeavesAdsOnAndTestPaidOneRemovesThem()
        {
            bool? noAdsButton = null;
            bool? loading = null;
            Action<bool> onNoAdsButton = active => noAdsButton = active;
            Action<bool> onLoading = shown => loading = shown;
            UIEvent.UI_SET_BTN_NO_ADS_ACTIVE += onNoAdsButton;
            UIEvent.UI_SHOW_LOADING += onLoading;
            GameObject game = new GameObject("Iap");
            game.AddComponent<ProfileManager>();
            IapManager iap = game.AddComponent<IapManager>();
            Run(() => noAdsButton == true);

            Assert.True(iap.BuyNoAdsPack());
            Run(() => loading == false);
            Assert.False(ProfileManager.Instance.userProfile.isRemovedAds);

            atlas.IAP.IAPManager.CompletePurchaseForTest("gartanix_remove_ads");
            Run(() => ProfileManager.Instance.userProfile.isRemovedAds);
            UIEvent.UI_SET_BTN_NO_ADS_ACTIVE -= onNoAdsButton;
            UIEvent.UI_SHOW_LOADING -= onLoading;
            UnityEngine.Object.Destroy(game);

            Assert.False(noAdsButton);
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
        /// The stand-in server's latest version is 2.8.0 and its required one 2.7.0.
        /// </summary>
        [Theory]
        [InlineData("2.8.0", "none")]
        [InlineData("2.7.4", "question")]
        [InlineData("2.6.0", "ok")]
        public void VersionStatusChoosesThePopup(string version, string popup)
        {
            atlas.GameConfig config = LoopWrapper.Instance.GetLoopConfig();
            string shipped = config.version;
            config.version = version;
            string shown = null;
            string message = null;
            Action<string, Action, Action> onQuestion = (body, update, later) => { shown = "question"; message = body; };
            Action<string, Action> onOk = (body, update) => { shown = "ok"; message = body; };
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

            Assert.Equal(popup, shown);
            if (popup != "none")
            {
                Assert.Contains("2.8.0 is out", message);
            }
        }
    }
}
