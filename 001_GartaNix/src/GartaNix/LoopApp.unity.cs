/*
 * Drives the LoopWrapper singleton from a Unity MonoBehaviour. Boot starts the wrapper, sets the
 * tick interval and asks for notification permission. Update forwards a throttled tick, and quit
 * and pause events are passed straight through.
 */
using UnityEngine;

namespace GartaNix
{
    class LoopAppUnity : MonoSingleton<LoopAppUnity>
    {
        float mUpdateTimer = 0;
        public void Boot(float updateFPS = 0.05f)
        {
            Singleton<LoopWrapper>.Instance.Start();
            this.UpdatePerSecond = updateFPS;
            this.mUpdateTimer = 0;

            Singleton<LoopWrapper>.Instance.AskForNotificationPermission();
        }
        public float UpdatePerSecond
        {
            set;
            get;
        }
        void Update()
        {
            // Counts down real time, unaffected by Time.timeScale. With 0.05 the wrapper ticks at
            // most about 20 times a second. Because Boot zeroes the timer, the first tick fires at
            // once.
            mUpdateTimer -= Time.unscaledDeltaTime;
            if (mUpdateTimer <= 0)
            {
                Singleton<LoopWrapper>.Instance.Update(this.UpdatePerSecond);
                mUpdateTimer = this.UpdatePerSecond;
            }
        }


        void OnApplicationQuit()
        {
            Singleton<LoopWrapper>.Instance.OnApplicationQuit();
        }

        void OnApplicationPause(bool pause)
        {
            Singleton<LoopWrapper>.Instance.OnApplicationPause(pause);
        }

    }
}
