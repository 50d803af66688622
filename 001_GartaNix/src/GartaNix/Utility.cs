using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace GartaNix
{
    /// <summary>
    /// Logging for the game and the wrapper. Lines logged off the main thread (native callbacks)
    /// wait in a queue until FlushLog prints them from the wrapper's update.
    /// </summary>
    public static class Utility
    {
        private static readonly int mainThreadId = Thread.CurrentThread.ManagedThreadId;
        private static readonly ConcurrentQueue<Action> pendingLogs = new ConcurrentQueue<Action>();

        public static void Log(string message)
        {
            Write(() => Debug.Log(message));
        }

        public static void LogWarning(string message)
        {
            Write(() => Debug.LogWarning(message));
        }

        public static void LogError(string message)
        {
            Write(() => Debug.LogError(message));
        }

        public static void FlushLog()
        {
            Action log;
            while (pendingLogs.TryDequeue(out log))
            {
                log();
            }
        }

        /// <summary>
        /// Tells the player, through the platform, that the back key does nothing here.
        /// </summary>
        public static void ShowCannotGoBack()
        {
            atlas.Bridge.ATLAS_ShowCannotGoBack();
        }

        private static void Write(Action log)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThreadId)
            {
                log();
            }
            else
            {
                pendingLogs.Enqueue(log);
            }
        }
    }
}
