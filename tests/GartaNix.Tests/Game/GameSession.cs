using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GartaNix.Tests
{
    /// <summary>
    /// The game as the Player runs it: the Player's scenes on a fresh engine, a persistent data
    /// folder of its own, and the Player's commands. Restart keeps the folder, as a second run would.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        private static readonly atlas.LoopbackServer Server = new atlas.LoopbackServer();

        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "gartanix-test-" + Guid.NewGuid());

        public GameSession(bool passAgeGate = true)
        {
            Start();
            if (passAgeGate)
            {
                Run("type inputAge 25", "click genderMale", "click buttonAccept", "click Accept", "wait 1");
            }
        }

        private void Start()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, Server.Url);
            EngineHost.Reset();
            ClearGameEvents();
            Scenes.Start();
            Run("wait 1");
        }

        // Static event fields of the game outlive a scene, as they outlive nothing in a real run.
        private static void ClearGameEvents()
        {
            foreach (Type type in new[] { typeof(GameEvents), typeof(UIEvent), typeof(StatEvents), typeof(VFXEvents), typeof(TrackingGameEvents) })
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    field.SetValue(null, null);
                }
            }
            // So do the plain singletons (the wrapper's online state, the chosen language) and the
            // tracking instances, whose Init subscribes to the events cleared above.
            foreach (Type type in new[] { typeof(ElraLix.Singleton<LoopWrapper>), typeof(ElraLix.Singleton<Localization>), typeof(TrackingMgr), typeof(TrackingData) })
            {
                type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            typeof(Coppa).GetField("s_compliant", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, LoopWrapper.COMPLIANT_TYPE.UNCHECKED);
        }

        public void Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Player.Run(command);
            }
        }

        /// <summary>Types each command into the debug console and sends it.</summary>
        public void Cheat(params string[] commands)
        {
            foreach (string command in commands)
            {
                Run("type inputField " + command, "key Return");
            }
        }

        /// <summary>
        /// Plays game time in tenths of a second, at most that many seconds, until the condition holds;
        /// the stand-in server answers in real time.
        /// </summary>
        public void Until(Func<bool> condition, float seconds = 50f)
        {
            for (float t = 0f; t < seconds && !condition(); t += 0.1f)
            {
                Run("wait 0.1");
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        /// <summary>What the game and the stand-ins log while the commands run.</summary>
        public string Logged(params string[] commands)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                Run(commands);
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        /// <summary>Quits (OnApplicationQuit everywhere) and starts again on the same data.</summary>
        public void Restart()
        {
            Run("quit");
            Start();
        }

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        /// <summary>The text of the active text object of that name.</summary>
        public static string Text(string name)
        {
            return Object.FindObjectsOfType<Text>().Where(t => t.name == name).Select(t => t.text)
                .Concat(Object.FindObjectsOfType<TMP_Text>().Where(t => t.name == name).Select(t => t.text)).FirstOrDefault();
        }

        public static bool Active(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);

        public void Dispose()
        {
            EngineHost.Reset();
            ClearGameEvents();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
