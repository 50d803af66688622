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
    }
}
